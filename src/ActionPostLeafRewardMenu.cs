/// <summary>
/// Shows the board leaf reward menu only after a won game with post-game info whose level was
/// completed for the first time. If no menu object results, it logs a warning and exits.
/// </summary>
public class ActionPostLeafRewardMenu : ActionMenu {
    public ActionPostLeafRewardMenu() : base ("LeavesRewardPostMenu", GameStateGroup.BOARD) {
    }

    public override void OnEnter() {
        if (GameManager.PostGameInfo.showPost && GameManager.PostGameInfo.wonGame && GameManager.PostGameInfo.firstTimeLevelCompleted) {
            base.OnEnter();
            if (
                (_menuGO == null)
            ) {
                Log.Warning(this, "Post game leaf reward menu not found.");
                ExitState();
            }

        } else {
            ExitState();
        }
    }
}
