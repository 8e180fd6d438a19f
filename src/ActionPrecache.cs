/// <summary>
/// Asks the asset manager's precache manager, if one exists, to cache its next item, then exits
/// immediately.
/// </summary>
public class ActionPrecache : FSMBase
{

    public ActionPrecache()
    {
    }

    public override void OnEnter()
    {
        if (ServiceManager.AssetManager.PCManager != null)
        {
            ServiceManager.AssetManager.PCManager.CacheNext();
        }
        ExitState();
    }
}
