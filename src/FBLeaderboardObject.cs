/*
 * Shows a leaderboard entry's score and icons and removes the entry with an animation once the
 * tracked player object reaches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBLeaderboardObject : MonoBehaviour
{
	public Text ScoreLabel;

	private bool _isAnimating;

	private Transform _playerObject;

	public ImageUpdater IconImageUpdater;

	public Image AnimalIcon;

	public void Init(string playerId, int score, ILoader<Texture2D> imageLoader, PostgameMenuController menuRef, Transform playerObj = null)
	{
		// Without a player object the score panel is hidden and Update never starts the exit
		// animation.
		if ((bool)playerObj)
		{
			_playerObject = playerObj;
			// "N0" adds group separators and no decimals, so 12345 shows as 12,345 in an English
			// culture.
			ScoreLabel.text = score.ToString("N0");
		}
		else
		{
			ScoreLabel.transform.parent.gameObject.SetActive(false);
		}
		if ((bool)IconImageUpdater)
		{
			IconImageUpdater.SetImageFromLoader(imageLoader);
		}
		if ((bool)AnimalIcon)
		{
			string creature = ServiceManager.PlayerDisplayDataTracker.GetCreature(playerId);
			if (creature != null)
			{
				AnimalIcon.sprite = GameResourceManager.instance.LoadSprite(AnimalConfig.instance.GetIconName(creature));
			}
		}
	}

	private void Update()
	{
		if ((bool)_playerObject)
		{
			Vector3 position = _playerObject.position;
			// _isAnimating makes the exit run once even though the player stays past this entry on
			// later frames.
			if (position.x >= base.transform.position.x && !_isAnimating)
			{
				AnimateOut();
			}
		}
	}

	public void AnimateOut()
	{
		_isAnimating = true;
		ScoreLabel.transform.parent.gameObject.SetActive(false);
		LeanTween.rotateZ(base.gameObject, 180f, 1f).setEase(LeanTweenType.easeOutExpo);
		// The object is destroyed when the 0.8-second drop ends, shortly before the 1-second spin
		// finishes.
		LeanTween.moveLocalY(base.gameObject, -100f, 0.8f).setEase(LeanTweenType.easeInSine).setOnComplete((System.Action)delegate
		{
			Object.Destroy(base.gameObject);
		});
	}
}
