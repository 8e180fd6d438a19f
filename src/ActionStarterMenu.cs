/// <summary>
/// Opens the starter menu. Once an animal is favorited, it doubles the camera FOV over 3 seconds
/// and exits after 2.5.
/// </summary>
public class ActionStarterMenu : FSMBase
{
	/// <summary>
	/// OnEnter handler.
	/// </summary>
	
	public override void OnEnter()
	{		
        WorldEventManager.QueueForEvent(WorldEventType.ANIMAL_FAVORITED, AnimalSelected);
		MenuManager.PushMenu("StarterSmallMenu", true);			
	}
    private void AnimalSelected(object param)
    {
        CameraManager.AnimateFOV(CameraManager.GetFOV() * 2.0f, 3.0f);
        LeanTween.delayedCall_NoObject(2.5f, ExitState);
    }
}
