/// <summary>
/// Enters the world-group piggy bank menu only when the manager says to notify; otherwise the state
/// exits at once.
/// </summary>
public class ActionPiggyBankNotify : ActionMenu {
    public ActionPiggyBankNotify() : base("PiggyBankMenu", GameStateGroup.WORLD) {
    }

    public override void OnEnter() {
        if (PiggyBankManager.ShouldNotify(false)) {
            base.OnEnter();
        } else {
            ExitState();
        }
    }
}
