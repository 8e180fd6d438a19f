/// <summary>
/// Enters the board piggy bank menu after a won game that shows post-game info and earned new
/// stars, while the piggy bank is active. Otherwise it exits.
/// </summary>
public class ActionPostPiggyBankMenu : ActionMenu {
    public ActionPostPiggyBankMenu() : base("PostPiggyBankMenu", GameStateGroup.BOARD) {
    }

    public override void OnEnter() {
        if (PiggyBankManager.IsActive(true) && GameManager.PostGameInfo.showPost && GameManager.PostGameInfo.wonGame && GameManager.PostGameInfo.newStars > 0) {
            base.OnEnter();
            if (_menuGO == null) {
                ExitState();
            }
        } else {
            ExitState();
        }
    }
}
