/*
 * Hides the loading screen once the asset manager is idle, checking first after InitialDuration
 * and then every 0.1 seconds.
 */
using UnityEngine;

public class LoadingScreenController : BaseMenuController
{
	public GameObject LoadLabel;
	public float InitialDuration = 0.5f;

	void OnEnable()
	{
		ProfileTimer.StartTimer("FirstLoad");

		Util.Invoke(this, CheckIdle, InitialDuration);
	}

	void CheckIdle()
	{
		if (!ServiceManager.AssetManager.IsBusy())
		{
			if (LoadLabel != null)
			{
				LoadLabel.SetActive(false);
			}

			ProfileTimer.StopTimer("FirstLoad");

			MenuManager.PopMenu(this.gameObject, 0.5f, false);
		}
		else
		{
			Util.Invoke(this, CheckIdle, 0.1f);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Cancels any pending idle check so none runs after destruction.
		base.CancelInvoke();
	}
}
