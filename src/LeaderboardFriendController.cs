/*
 * Leaderboard row for a friend. It tints the rank backing gold, silver or bronze for ranks 1 to 3
 * and uses the score color for other ranks, and it gives the local player's score and name their
 * own color. Selecting the row opens the send-lives popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFriendController : BasicLeaderboardItem 
{
	
	public Image RankBacker;

	private Color _goldColor = new Color(0.91f, 0.73f, 0.04f);
	private Color _silverColor = new Color(0.55f, 0.55f, 0.55f);
	private Color _bronzeColor = new Color(0.72f, 0.37f, 0.16f);
	private Color _scoreColor = new Color(0.9f, 0.34f, 0.05f);
	private Color _meColor = new Color(0.04f, 0.44f, 1.0f);

	public override void SetRank ()
	{
		base.SetRank();
		// Coloring runs after the base update and keys off Rank, e.g. rank 2 gives silver and rank
		// 7 the score color.
		SetRankColor(Rank);
	}

	protected override void setLocal ()
	{
		base.setLocal ();
		if (IsLocal)
		{
			// Both texts are recolored only when the score text, the name text and its label all
			// exist; otherwise their colors stay unchanged.
			if(ScoreText != null && NameText != null && NameText.Label != null)
			{
				ScoreText.color = _meColor;
				NameText.Label.color = _meColor;
			}
		}
		else
		{
			if(ScoreText != null && NameText != null && NameText.Label != null)
			{
				ScoreText.color = _scoreColor;
				NameText.Label.color = _scoreColor;
			}
		}
	}

	public void OnSelected()
	{
        MenuManager.PushMenuState(new ActionSocialMenu("SendLivesPopup", GameStateGroup.NONE), false);
	}

	private void SetRankColor (int rank)
	{
		switch (rank)
		{
			case (1):
				RankBacker.color = _goldColor;
				break;
			case (2):
				RankBacker.color = _silverColor;
				break;
			case (3):
				RankBacker.color = _bronzeColor;
				break;
			default:
				RankBacker.color = _scoreColor;
				break;
		}
	}
}
