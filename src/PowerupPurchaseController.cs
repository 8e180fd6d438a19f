/*
 * Runs the booster purchase popup opened by PowerupMenuObject. Init shows the cost, the type's
 * banner and description and the player's hard currency, and disables the pause button.
 * PurchasePressed prepares the booster counter animation and attempts the purchase. On success it
 * closes the popup after one second; on failure it re-enables the popup and raises the
 * out-of-currency trigger, which can open the store. ClosePressed undoes Init's event registration
 * and pause lock.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PowerupPurchaseController : MonoBehaviour
{
	public GameObject	PowerUpBanner_Single;
	public GameObject	PowerUpBanner_Rainbow;
	public GameObject	PowerUpBanner_Cross;

	public Text CountLabel;
	public Text DescriptionLabel;
	public Text CostLabel;
	public Text BankLabel;

	public Canvas MyCanvas;
	public Button PurchaseButton;

	private BoosterGameModel _booster;

	public LANVANIAEvent PurchaseMadeEvent
	{
		get;
		private set;
	}

	private void Awake()
	{
		this.PurchaseMadeEvent = new LANVANIAEvent();
	}

	public void Init ( BoosterGameModel booster )
	{
		_booster = booster;
		
		SoundManager.PlaySFX("popup_open");

		if( booster != null )
		{
			if( this.CostLabel != null )
			{
				this.CostLabel.text = booster.Cost.ToString();
			}
			updateView();
		}

		if( BoardUtil.InGameView != null )
		{
			BoardUtil.InGameView.SetPauseButtonInteractable( false );
		}

		// Currency updates are registered only when BankLabel exists. ClosePressed unregisters
		// either way.
		if( this.BankLabel != null )
		{
			WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, UpdateBank);
			this.BankLabel.text = PlayerState.GetHardCurrency().ToString();
		}

		if( this.MyCanvas != null )
		{
			this.MyCanvas.worldCamera = CameraManager.GetUICamera();
		}
	}

	private void UpdateBank(object param)
	{
		if( this.BankLabel != null )
		{
			this.BankLabel.text = PlayerState.GetHardCurrency().ToString();
		}
	}
	
	private void updateView()
	{
		if( this.DescriptionLabel != null )
		{
			// Only ROCKET, CROSS and RAINBOW set a banner and a description, and other types leave
			// both unchanged. Nothing is shown if DescriptionLabel is missing.
			switch ( _booster.Type )
			{
				case BoosterType.ROCKET:
					if( PowerUpBanner_Single.gameObject != null )
					{
						PowerUpBanner_Single.gameObject.SetActive( true );
					}
					DescriptionLabel.text = Localizer.Key("powerup_1_desc");
				break;
			
				case BoosterType.CROSS:
					if( PowerUpBanner_Cross.gameObject != null )
					{
						PowerUpBanner_Cross.gameObject.SetActive( true );
					}
					DescriptionLabel.text = Localizer.Key("powerup_2_desc");
				break;

				case BoosterType.RAINBOW:
					if( PowerUpBanner_Rainbow.gameObject != null )
					{
						PowerUpBanner_Rainbow.gameObject.SetActive( true );
					}
					DescriptionLabel.text = Localizer.Key("powerup_3_desc");
				break;
			}
		}
	}

	public void ClosePressed()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, UpdateBank);
		if( BoardUtil.InGameView != null )
		{
			BoardUtil.InGameView.SetPauseButtonInteractable( true );
		}
		MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
	}

	public void PurchasePressed()
	{
		if (BoosterController.instance != null && PurchaseButton != null)
		{
			// Both calls come before TryToPurchase, so they are in place when the purchase changes
			// the booster. PowerupMenuObject reads EffectSource as the start point of its purchase
			// effect.
			BoosterController.instance.DisableBoosterCounterAutoUpdate(_booster.Type);
			BoosterController.instance.EffectSource = PurchaseButton.gameObject.transform;
			
			CanvasGroup cg = GetComponent<CanvasGroup>();
			if (cg != null)
			{
				// Blocks further presses during the purchase. Failure re-enables the popup, and
				// success closes it.
				cg.interactable = false;
			}
		}
		
		bool success = _booster.TryToPurchase();
		if (success)
		{
            SoundManager.PlaySFX("booster_click");

            // Closing is delayed one second, while the sounds below play immediately.
            LeanTween.delayedCall(gameObject, 1.0f, () =>
            {
                ClosePressed();
            });

            SoundManager.PlaySFX("star_fly_level_node");
            SoundManager.PlaySFX("leaf_to_task_upgrade", 0.8f);
            SoundManager.PlaySFX("leaf_to_task_upgrade", 1.0f);
            SoundManager.PlaySFX("leaf_to_task_upgrade", 1.2f);
        }
        else
        {
			CanvasGroup cg = GetComponent<CanvasGroup>();
			if (cg != null)
			{
				cg.interactable = true;
			}
			// On failure, the CRM trigger decides whether showStore runs.
			ServiceManager.CRM.CheckTrigger("out_of_currency", showStore);
        }
	}

    private void showStore()
    {
        MenuManager.PushMenuState(new ActionStoreMenu("PowerupPurchaseMenu", GameStateGroup.BOARD));
    }

	private void OnDestroy()
	{
		// Destroying the popup always sets the game state back to BOARD.
		GameManager.State = GameState.BOARD;
	}
}
