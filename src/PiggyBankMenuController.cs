/*
 * Shows the piggy bank popup: the coin count, a description chosen by how full the bank is, the
 * cycle countdown and the player's hard currency, refreshed on each world TICK. Start spawns the
 * bank prefab for the current tier and the pig model. Once enough coins are saved, it also looks
 * up the shop product holding the piggy bank and shows its price on the purchase button.
 * Purchasing goes through the purchase service, with a waiting menu up until OnPurchaseCompleted
 * reports the result. The info panel lists coins per star for normal and hard levels and hides
 * both models while open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PiggyBankMenuController : BaseMenuController
{
	public Canvas MainCanvas;
	public GameObject CurrencyPanel;
	public Text DescriptionText;
	public Text CoinText;
	public GameObject PurchaseButton;
	public Text PurchaseButtonText;
	public GameObject OkayButton;
	public Transform BankParent;
	public Transform PigParent;
	public Text TimerText;

	public GameObject InfoPanelObj;

	public Text InfoPanel1Norm;
	public Text InfoPanel2Norm;
	public Text InfoPanel3Norm;

	public Text InfoPanel1Hard;
	public Text InfoPanel2Hard;
	public Text InfoPanel3Hard;

	public Text InfoPanelTotalNorm;
	public Text InfoPanelTotalHard;

	public Text Currency;

	private ShopProductInfo _product = null;
	private bool _isClosing = false;

	private GameObject _bankObj;
	private Animation _bankAnim;

	private GameObject _pigObj;
	#region Init and Cleanup

	protected override void Start()
	{
		base.Start();

		// Filled before the models load so the texts are right when the menu opens; OnTick repeats
		// this each tick.
		RefreshLayout();

		CloseInfo();

		LoadBank();
		LoadPig();

		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		// event though we have our own open/close sounds, they're very soft. using the menu ones for continity
		SoundManager.PlaySFX("popup_open");

		if (Currency != null)
		{
			Currency.text = PlayerState.GetHardCurrency().ToString();
		}

		if (CurrencyPanel != null)
		{
			// Starts at zero scale and grows to full size over half a second with an overshooting
			// ease.
			CurrencyPanel.transform.localScale = Vector3.zero;
			LeanTween.scale(CurrencyPanel, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
		}

		// Below MinCoinPurchase no product is looked up, so _product stays null and only the okay
		// button shows.
		bool canPurchase = PiggyBankManager.CanPurchase();
		if(canPurchase)
		{
			// find the piggy bank shop item
			List<ShopProductInfo> products = ServiceManager.PurchaseService.GetShopItems();

			if (products != null)
			{
				for (int i = 0; i < products.Count; i++)
				{
					ShopProductInfo product = products[i];

					// Products without a definition or item list are skipped, and the first one
					// with HasPiggyBank is used.
					if (product.ProductDefinition != null && product.ProductDefinition.Items != null)
					{
						if (product.HasPiggyBank)
						{
							_product = product;
							break;
						}
					}
				}
			}
		}

		if (_product != null)
		{
			if(OkayButton != null)
			{
				OkayButton.SetActive(false);
			}

			// The purchase button is shown only when its label exists to carry the price.
			if (PurchaseButtonText != null)
			{
                PurchaseButtonText.text = _product.GetDisplayPrice();
				PurchaseButton.SetActive(true);
			}
		}
		else
		{
			if(PurchaseButton != null)
			{
				PurchaseButton.SetActive(false);
			}
		}

		WorldEventManager.RegisterForEvent(WorldEventType.TICK, OnTick);
	}
	#endregion

	#region Event Methods
	private void OnTick(object param = null)
	{
		RefreshLayout();
	}
	#endregion

	#region Private Methods
	private void LoadPig()
	{
		AnimalData animalData = AnimalConfig.instance.GetAnimal("animalPig");

		if (animalData != null && !string.IsNullOrEmpty(animalData.PrefabName))
		{
			AssetLoader.Spawn<AssetLoader>(gameObject, animalData.PrefabName, (animObj) =>
			{
				// The load finishes later, so this != null checks that the menu was not destroyed
				// in the meantime.
				if (animObj != null && this != null)
				{
					_pigObj = animObj;
					_pigObj.transform.SetParent(PigParent);
					Util.ResetTransformLocal(_pigObj);

					AnimalController animCtr = animObj.GetComponent<AnimalController>();
					// The whole spawned hierarchy is moved onto the AnimalUI layer, as the bank is
					// in LoadBank.
					Util.SetLayerAll(_pigObj, LayerMask.NameToLayer("AnimalUI"));

					if (animCtr != null)
					{
						animCtr.SetOrthographicMaterials();
						animCtr.UpdateAppearance("animalPig", null);
						animCtr.PlayAnim("PiggyBank_Idle");
					}
				}
			});
		}
	}

	private void LoadBank()
	{
		// Any earlier bank is despawned first, so a reload never leaves two models under
		// BankParent.
		if(_bankObj != null)
		{
			AssetLoader.Despawn(gameObject, _bankObj);
			_bankObj = null;
			_bankAnim = null;
		}

		// Tiers are tested from the top down, with the same thresholds as the map badge. With
		// silver 100, gold 200 and max 300, 250 coins loads the large prefab.
		string bankPrefab = "PfPiggyBank_small.prefab";

		int amount = PiggyBankManager.GetCoins();
		if(amount >= GameConfig.instance.PiggyBank.MaxCoins)
		{
			bankPrefab = "PfPiggyBank_full.prefab";
		}
		else if(amount >= GameConfig.instance.PiggyBank.GoldThresholdAmount)
		{
			bankPrefab = "PfPiggyBank_large.prefab";
		}
		else if(amount >= GameConfig.instance.PiggyBank.SilverThresholdAmount)
		{
			bankPrefab = "PfPiggyBank_medium.prefab";
		}

		AssetLoader.Spawn<AssetLoader>(gameObject, bankPrefab, (chestObj) =>
		{
			// Without the menu or BankParent, the spawned object is not adopted and _bankAnim
			// stays null.
			if (chestObj != null && this != null && BankParent != null)
			{
				_bankObj = chestObj;
				_bankAnim = _bankObj.GetComponentInChildren<Animation>();

				_bankObj.transform.SetParent(BankParent.transform);
				_bankObj.transform.localScale = Vector3.one;
				_bankObj.transform.localPosition = Vector3.zero;
				_bankObj.transform.localRotation = Quaternion.identity;
				Util.SetLayerAll(_bankObj, LayerMask.NameToLayer("AnimalUI"));

				if(_bankAnim != null)
					_bankAnim.Play("Idle");
			}
		});
	}

	private void RefreshLayout()
	{
		int coins = PiggyBankManager.GetCoins();

		//determine what text should be used
		string descText = null;
		int minCoins = GameConfig.instance.PiggyBank.MinCoinPurchase;
		// Below the purchase minimum the low text is used, with MaxCoins inserted in blue. Below
		// the cap the min text is used, and at or above the cap the full text.
		if(coins < minCoins)
		{
			descText = Localizer.Key("piggy_bank_desc_low", "<color=#0069ff>" + (GameConfig.instance.PiggyBank.MaxCoins).ToString() + "</color>");
		}
		else if(coins < GameConfig.instance.PiggyBank.MaxCoins)
		{
			descText = Localizer.Key("piggy_bank_desc_min");
		}
		else
		{
			descText = Localizer.Key("piggy_bank_desc_full");
		}

		if (DescriptionText != null)
		{
			DescriptionText.text = descText;
		}

		if (CoinText != null)
		{
			CoinText.text = coins.ToString();
		}

		if (TimerText != null)
		{
			long seconds = PiggyBankManager.TimeLeft();
			TimerText.text = Util.GetTimerString(TimeSpan.FromSeconds(seconds));
		}
	}
	#endregion

	#region UI Events
	public void ClosePressed()
	{
		// _isClosing blocks a second pop; while the info panel is open, a press closes only the
		// panel.
		if (!_isClosing)
		{
			if (InfoPanelObj != null && InfoPanelObj.activeInHierarchy)
			{
				CloseInfo();
			}
			else
			{
				_isClosing = true;

				MenuManager.PopMenu(gameObject, 0.01f);
			}
		}
	}

	public void PlayOnPressed()
	{
        // Every queued action is popped before the menu closes, and then starting the latest level
        // is pushed last.
        GameManager.ActionFSM.PopAll();

		MenuManager.PopMenu(gameObject, 0.01f);
		GameManager.ActionFSM.PushLast(new ActionStartLatestLevel());
	}

	public void OnPurchasePressed()
	{
		if(!_isClosing)
		{
			if(_product != null)
			{
				// Covers the screen until OnPurchaseCompleted hides it.
				MenuManager.ShowWaitingMenu(30);
				ServiceManager.PurchaseService.Purchase(_product.StoreProduct, OnPurchaseCompleted, false);
			}
		}
	}

	public void OnPurchaseCompleted(PurchaseResult result)
	{
		MenuManager.HideWaitingMenu();

		// A failure message is skipped when the purchase service suppresses errors, but cancelled,
		// pending and missing-product results are still shown.
		if (result.Type == PurchaseResultType.Succeeded)
		{
			ClosePressed();
		}
		else if (!ServiceManager.PurchaseService.IsSupressingErrorMessaging && result.Type == PurchaseResultType.Failed)
		{
			// A missing DeviceManager is treated like having no network.
			if (DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork)
			{
				MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
			}
			else
			{
				MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_purchase_error_desc"));
			}
		}
		else if (result.Type == PurchaseResultType.Cancelled)
		{
			MenuManager.ShowWarning(Localizer.Key("popup_purchase_cancelled_title"), Localizer.Key("popup_purchase_cancelled_desc"));
		}
		else if (result.Type == PurchaseResultType.Initiated)
		{
			MenuManager.ShowWarning(Localizer.Key("popup_purchase_pending_title"), Localizer.Key("popup_purchase_pending_desc"));
		}
		else if (result.Type == PurchaseResultType.DoesntExist)
		{
			MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_no_product_description"));
		}
	}

	public void OnInfo()
	{
		if (InfoPanelObj != null)
		{
			InfoPanelObj.SetActive(true);

			if (InfoPanel1Norm != null && InfoPanel2Norm != null && InfoPanel3Norm != null &&
				InfoPanel1Hard != null && InfoPanel2Hard != null && InfoPanel3Hard != null)
			{
				InfoPanel1Norm.text = GameConfig.instance.PiggyBank.Normal1Star.ToString();
				InfoPanel2Norm.text = GameConfig.instance.PiggyBank.Normal2Star.ToString();
				InfoPanel3Norm.text = GameConfig.instance.PiggyBank.Normal3Star.ToString();

				InfoPanel1Hard.text = GameConfig.instance.PiggyBank.Hard1Star.ToString();
				InfoPanel2Hard.text = GameConfig.instance.PiggyBank.Hard2Star.ToString();
				InfoPanel3Hard.text = GameConfig.instance.PiggyBank.Hard3Star.ToString();
			}

			if (InfoPanelTotalNorm != null && InfoPanelTotalHard != null)
			{
				// A level cleared with three new stars at once gets the 3-, 2- and 1-star values
				// from GetCoinsForStars, so each sum is what one level gives for all three stars.
				InfoPanelTotalNorm.text = (GameConfig.instance.PiggyBank.Normal1Star +
										GameConfig.instance.PiggyBank.Normal2Star +
										GameConfig.instance.PiggyBank.Normal3Star).ToString();
			
				InfoPanelTotalHard.text = (GameConfig.instance.PiggyBank.Hard1Star +
										GameConfig.instance.PiggyBank.Hard2Star +
										GameConfig.instance.PiggyBank.Hard3Star).ToString();
			}

            // Models are hidden while the panel is open, and CloseInfo shows them again.
            if (_pigObj != null)
            {
                _pigObj.SetActive(false);
            }
            if (_bankObj != null)
            {
                _bankObj.SetActive(false);
            }
		}
	}

	public void CloseInfo()
	{
		if (InfoPanelObj != null)
		{
			InfoPanelObj.SetActive(false);
		}
        if (_pigObj != null)
        {
            _pigObj.SetActive(true);
        }
        if (_bankObj != null)
        {
            _bankObj.SetActive(true);
        }
	}
	#endregion

	#region Cleanup

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (CurrencyPanel != null)
		{
			// Stops the opening scale tween so it does not keep driving a destroyed panel.
			LeanTween.cancel(CurrencyPanel);
		}

		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, OnTick);
	}
	#endregion
}
