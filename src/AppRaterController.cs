/*
 * Marks the rating prompt as seen when shown. Yes opens the store, No opens the support link, and
 * every button closes it with a sound.
 */
using UnityEngine;

public class AppRaterController : MonoBehaviour {
	private void OnEnable() {
		PlayerState.SetSeenAppRater();
	}

	public void OnYesPressed() {
		ServiceManager.M3AClient.GoToStore();
		close();
	}

	public void OnNoPressed() {
		ServiceManager.M3AClient.SupportLink();
		close();
	}

	public void OnClosePressed() {
		close();
	}

	private void close() {
		SoundManager.PlaySFX("popup_close");
		MenuManager.PopMenu(gameObject, GameConfig.instance.UI.MoveOutAnimTime, true);
	}

	private void OnDestroy() {
		LeanTween.cancel(gameObject);
	}
}
