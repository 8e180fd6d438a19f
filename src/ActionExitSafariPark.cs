/// <summary>
/// Closes any open safari sign menu and the safari park panel if either exists, then exits the
/// state immediately.
/// </summary>
public class ActionExitSafariPark : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		SafariSignMenuController sc = UnityEngine.Object.FindObjectOfType<SafariSignMenuController>();
		if(sc != null){
			sc.CloseButtonPressed();
		}
		if(SafariPanelController.instance != null){
			SafariPanelController.instance.CloseSafariPark(true);
		}
		
		ExitState();
	}
}
