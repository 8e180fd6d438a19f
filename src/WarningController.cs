/*
 * Reusable warning popup. Show sets the title, message and button layout and stores the callbacks;
 * each button press closes the popup before running the matching callback. ButtonCategories
 * chooses between the single-button and dual-button layouts and sets their localized labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WarningController : MonoBehaviour
{
	/// <summary>
	/// Single-button values use Single1Label; dual values fill Dual1Label and Dual2Label.
	/// </summary>
	public enum ButtonCategories
	{
		Okay,
		Redeem,
		Accept,
		Confirm,
		AcceptDecline,
        KickCancel,
        ConfirmCancel,
        ReportCancel,
        ContinueQuit,
        PlayNextLevel,
        HelpClose,
        TryOrReset
	}

    public Text TitleLabel;
    public NameFieldDetection MessageLabel;

    /// <summary>
    /// Run by the accept and okay buttons.
    /// </summary>
    private Action _acceptCallback;
	/// <summary>
	/// Run by the decline button.
	/// </summary>
	private Action _declineCallback;

    [Header("Single Button")]
    public GameObject SingleButtonObject;
    public Text Single1Label;
    public GameObject CloseButton;

    [Header("Dual Buttons")]
    public GameObject DualButtonsObject;
    public Text Dual1Label;
    public Text Dual2Label;

	private GameState lastState;

    public void Show(string title, string message, ButtonCategories buttonTypes, Action acceptCallback, Action declineCallback = null)
    {
        SoundManager.PlaySFX("popup_open");

        // A null argument keeps any callback stored by an earlier Show on this instance.
        if(acceptCallback != null)
		{
			_acceptCallback = acceptCallback;
		}

		if(declineCallback != null)
		{
            _declineCallback = declineCallback;
        }

        if(TitleLabel != null)
        {
            TitleLabel.text = title;
        }

        if (MessageLabel != null)
        {
            MessageLabel.Label.text = message;
            // Called after the text is set, so the component is notified of the new text.
            MessageLabel.TextUpdated();
        }

        UpdateButtons(buttonTypes);
    }
	
	public void AcceptButtonPressed()
	{
		// The popup begins closing before the callback runs, so anything the callback opens comes
		// after this pop.
		ClosePanel();

		if (_acceptCallback != null)
		{
			_acceptCallback();
		}
    }

    public void DeclineButtonPressed()
	{
		ClosePanel();

		if (_declineCallback != null)
		{
			_declineCallback();
		}
    }

	/// <summary>
	/// Behaves the same as AcceptButtonPressed, but is bound to the single okay button.
	/// </summary>
	public void OkayButtonPressed()
	{
		ClosePanel();

        if (_acceptCallback != null)
        {
            _acceptCallback();
        }
    }

    public void ClosePanel()
	{
        SoundManager.PlaySFX("popup_close");

        MenuManager.PopMenu(gameObject, 0.25f, false);
    }

    private void UpdateButtons(ButtonCategories buttons)
    {
		// If any label or layout object is unassigned, the buttons are left as the prefab set
		// them.
		if(Single1Label != null && Dual1Label !=null && Dual2Label != null && SingleButtonObject != null && DualButtonsObject != null)
		{
            switch (buttons)
            {
                case ButtonCategories.PlayNextLevel:
                {
                    Single1Label.text = Localizer.Key("out_of_moves_continue");
                    // CloseButton is switched on only for PlayNextLevel and HelpClose, and this
                    // method never switches it off.
                    CloseButton.SetActive(true);
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
                    break;
                }                

                case ButtonCategories.Okay:
                {
                    Single1Label.text = Localizer.Key("button_okay");
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
				    break;
			    }

			    case ButtonCategories.Redeem:
			    {
				    Single1Label.text = Localizer.Key("redeem");
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
				    break;
			    }

			    case ButtonCategories.Accept:
			    {
				    Single1Label.text = Localizer.Key("accept");
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
				    break;
			    }

                case ButtonCategories.Confirm:
                {
                    Single1Label.text = Localizer.Key("confirm");
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
                    break;
                }

                case ButtonCategories.AcceptDecline:
			    {
				    Dual1Label.text = Localizer.Key("accept");
                    Dual2Label.text = Localizer.Key("decline");
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
				    break;
			    }
                case ButtonCategories.KickCancel:
                {
                    Dual1Label.text = Localizer.Key("kick");
                    Dual2Label.text = Localizer.Key("cancel");
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
                    break;
                }
                case ButtonCategories.ConfirmCancel:
                {
                    Dual1Label.text = Localizer.Key("confirm");
                    Dual2Label.text = Localizer.Key("cancel");
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
                    break;
                }
                case ButtonCategories.ReportCancel:
                {
                    Dual1Label.text = Localizer.Key("report"); 
                    Dual2Label.text = Localizer.Key("cancel"); 
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
                    break;
                }
                case ButtonCategories.ContinueQuit:
                {
                    Dual1Label.text = Localizer.Key("out_of_moves_continue");  
                    Dual2Label.text = Localizer.Key("quit_game_button");
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
                    break;
                }
                case ButtonCategories.HelpClose:
                {
                    Single1Label.text = Localizer.Key("support");
                    CloseButton.SetActive(true);
                    SingleButtonObject.SetActive(true);
                    DualButtonsObject.SetActive(false);
                    break;
                }
                case ButtonCategories.TryOrReset:
                {
                    // This pair uses I2 localization terms directly instead of Localizer keys.
                    Dual1Label.text = I2.Loc.ScriptLocalization.try_again;
                    Dual2Label.text = I2.Loc.ScriptLocalization.reset_game;
                    SingleButtonObject.SetActive(false);
                    DualButtonsObject.SetActive(true);
                    break;
                }
                default:
			    {
                    // Reached only for enum values that have no case here.
                    Log.Warning(this, "Could not update Warning message button labels.");
                    break;
			    }
		    }
        }
    }
	private void OnDestroy()
	{
		// Drops the callback references when the popup is destroyed.
		_acceptCallback = null;
		_declineCallback = null;
	}
}
