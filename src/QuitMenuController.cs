using UnityEngine;

/// <summary>
/// The quit confirmation ("QuitMenu") that the in-level settings open. Quit ends the round as quit: the life the
/// level took at its start is not given back, and the game returns to the map. Close goes back to the level.
/// </summary>
public class QuitMenuController : MonoBehaviour
{
	public void QuitPressed()
	{
		MenuManager.PopMenu("QuitMenu", 0f);
		InGameView view = BoardUtil.InGameView;
		if (view != null && view.MyInGameModel != null)
		{
			SwapController.CanSwap = false;
			int moves = view.MyInGameModel.MyMovesModel != null ? view.MyInGameModel.MyMovesModel.MovesLeft : -1;
			int pathStepsRemaining = BoardUtil.BoardModel != null ? BoardUtil.BoardModel.PathStepsRemaining : -1;
			GameManager.OnGameFinished(RoundResultType.quit, view.MyInGameModel.MyScoreModel.Score, moves, pathStepsRemaining, false, view.MyInGameModel.ResourceTrackers);
		}
	}

	public void ClosePressed()
	{
		MenuManager.PopMenu("QuitMenu");
		if (BoardUtil.InGameView != null)
		{
			BoardUtil.InGameView.SetPauseButtonInteractable(true);
		}
	}
}
