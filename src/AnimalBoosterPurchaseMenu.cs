/*
 * Popup that offers to fill the animal booster meter in exchange for hard currency. On Start it
 * sets up the canvas, shows the cost of the `AddAnimalMeterFull` exchange and the player's live
 * balance, and pulls the booster meter onto the foreground canvas. It also shows one or two
 * booster icons taken from the favourite animal. `Purchase` runs the exchange: on success it
 * closes and triggers `ANIMAL_METER_PURCHASED`; on failure it fires the CRM `out_of_currency`
 * trigger with `showStore` as callback. `showStore` and `storeClosed` move the meter out of and
 * back into the foreground around the store, and `Close` undoes all listener and hierarchy changes
 * before returning the game to `BOARD`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimalBoosterPurchaseMenu : MonoBehaviour
{
	public Text DescriptionText;

	public Image Reward1;

	public Image Reward2;

	public Text CostText;

	public Text CurrencyText;

	private InventoryExchange _exchange;

	ForegroundManipulator _manipulator;

	// Use this for initialization
	void Start () {
		init();
	}
	
	private void init()
	{
		SoundManager.PlaySFX("popup_open");

		Canvas c = GetComponentInChildren<Canvas>();
		if (c != null)
		{
			c.worldCamera = CameraManager.GetUICamera();
			c.planeDistance = 7.5f;
		}

		// When this exchange is null, `CostText` keeps its prefab text and `Purchase` does
		// nothing.
		_exchange = GameConfig.instance.AddAnimalMeterFull;
		if (_exchange != null)
		{
			CostText.text = _exchange.Cost.ToString();
		}

		if (CurrencyText != null)
		{
			// Registered only when `CurrencyText` exists; `Close` unregisters it either way.
			WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, updateCurrency);
			CurrencyText.text = PlayerState.GetHardCurrency().ToString();
		}

		// move foreground for tutorials
		_manipulator = BoardUtil.InGameView.InGameMenu.GetComponent<ForegroundManipulator>();
		if( _manipulator != null )
		{
			_manipulator.MoveToForegroundCanvas( ForegroundManipulator.MoveableTutorialItem.BoosterMeterNoArrow );
		}
		
		Reward1.gameObject.SetActive(false);
		Reward2.gameObject.SetActive(false);
		
		Goal boosterGoal = BoardUtil.InGameModel.MyLevelDefinition.BoosterGoal;
		// Used when the level has no booster goal; otherwise the goal colour's enum name is
		// lowercased (a value `Blue` becomes "blue") and passed as the single argument of the
		// localized description.
		string col = "red";
		if( boosterGoal != null ) 
		{
			col = boosterGoal.Color.ToString().ToLower();
		}

		if (DescriptionText != null)
		{
			DescriptionText.text = Localizer.Key("animal_booster_purchase_desc", new string[]{col} );
		}
		
		// recall rewards from json
		AnimalData favoriteAnimal = AnimalConfig.instance.GetAnimal( PlayerState.GetFavoriteCreature() );
		if( favoriteAnimal != null )
		{
			List<BlockTypes> rewards = favoriteAnimal.GetBoosters();
			// switch positions based on count
			if( rewards != null )
			{
				// Both icons were hidden above, so a count other than 1 or 2 leaves them hidden.
				// One reward sits centred at x 0; two sit symmetrically at x -20 and +20, all at y
				// 30.
				if( rewards.Count == 1 )
				{
					Reward1.sprite = SpriteFromType(rewards[0]);
					Reward1.gameObject.SetActive(true);
					
					// center the reward
					Reward1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3( 0, 30, 0 );
				}
				else if( rewards.Count == 2 )
				{
					Reward1.sprite = SpriteFromType(rewards[0]);
					Reward1.gameObject.SetActive(true);
					
					Reward2.sprite = SpriteFromType(rewards[1]);
					Reward2.gameObject.SetActive(true);
					
					// login to handle this
					Reward1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3( -20, 30, 0 );
					Reward2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3( 20, 30, 0 );
				}
			}
		}

		ServiceManager.Analytics.AppPopupShowed("apu_test", "apu_animal" ); 
	}

	public static Sprite SpriteFromType(BlockTypes type)
	{
		// A block type named `Bomb`, for example, loads the sprite "bomb_booster".
		string spriteName = type.ToString().ToLower() + "_booster";
		Sprite s = GameResourceManager.instance.LoadSprite(spriteName);
		return s;
	}

	public void Purchase()
	{
		if (_exchange != null)
		{
			// `Close` runs before `ANIMAL_METER_PURCHASED` is triggered, so the menu is already
			// popped and the state set to `BOARD` by then.
			bool success = PlayerState.Exchange(_exchange.Id, _exchange.Resource, _exchange.Cost, RedeemableItem.Create(_exchange.Items));

			//exit out
			if (success)
			{
				Close();
				WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_METER_PURCHASED, null);
			}
            else
            {
				ServiceManager.CRM.CheckTrigger("out_of_currency", showStore);
            }
		}
	}

	private void showStore()
    {
		// move any canvas objects back if they were somewhere else
		if (_manipulator != null)
		{
			// The meter leaves the foreground while the store is up; `storeClosed` moves it back.
			_manipulator.RestoreAllItemsToOriginalHierarchy();
		}

		MenuManager.PushMenuState(new ActionStoreMenu("AnimalBoosterPurchaseMenu", GameStateGroup.BOARD), false);
		// Registered each time the store opens. `storeClosed` removes itself after one call, and
		// `Close` also removes it in case the popup closes first.
		WorldEventManager.RegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
	}

	private void storeClosed(object param = null)
    {
		if (_manipulator != null)
		{
			_manipulator.MoveToForegroundCanvas(ForegroundManipulator.MoveableTutorialItem.BoosterMeterNoArrow);
		}

		WorldEventManager.UnRegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
	}

	private void updateCurrency(object param)
	{
		if (CurrencyText != null)
		{
			CurrencyText.text = PlayerState.GetHardCurrency().ToString();
		}
	}

	public void Close()
	{
		if (_manipulator != null)
		{
			_manipulator.RestoreAllItemsToOriginalHierarchy();
		}

		WorldEventManager.UnRegisterForEvent(WorldEventType.STORE_CLOSED, storeClosed);
		WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, updateCurrency);
		SoundManager.PlaySFX( "popup_close" );
		MenuManager.PopMenu( gameObject );
		GameManager.State = GameState.BOARD;
	}
}
