using UnityEngine;
using UnityEngine.UI;
using System;

public class AcceptDeclineController : MonoBehaviour {

	// Variables
	protected Action _acceptCallback;
	protected Action _declineCallback;

	public Text TextLabel;
	public Canvas MyCanvas;

	/// <summary>
	/// A null callback argument leaves any callback already stored from an earlier Init in place;
	/// it does not clear it.
	/// </summary>
	public virtual void Init( Action acceptCallback, Action declineCallback = null, string txt = "" ) {
		SoundManager.PlaySFX( "popup_open" );

		if ( acceptCallback != null ) {
			_acceptCallback = acceptCallback;
		}

		// Set callbacks
		if ( declineCallback != null ) {
		    _declineCallback = declineCallback;
		}

		if ( TextLabel != null ) {
			TextLabel.text = txt;
		}

		if ( MyCanvas != null ) {
			MyCanvas.worldCamera = CameraManager.GetUICamera();
		}
	}

	public void CloseButtonPressed() {
		// Call Decline Callback
		if ( null != _declineCallback ) {
			_declineCallback();
		}

		SoundManager.PlaySFX( "popup_close" );
		MenuManager.PopMenu( gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime );
	}

	public void PlayOnPressed() {		
		// Call Accept Callback
		if ( null != _acceptCallback ) {
			// The accept callback runs before the pop, so it can open the next menu while this one
			// fades.
			_acceptCallback();
		}

		SoundManager.PlaySFX( "popup_close" );
		// Delay that pop slightly so we can smooth it into opening the next menu
		MenuManager.PopMenu( gameObject, 0.25f, false );
	}
}
