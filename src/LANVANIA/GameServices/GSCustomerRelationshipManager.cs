/*
 * Bridges server-driven customer relationship events to the game UI. A named trigger is sent to
 * ServiceManager.M3AClient, and any returned event with a sized popup is shown either as a map
 * badge or as a centered full-page popup. Full-page popups get a button handler chosen by event
 * type. That handler buys a sale package, opens links or store menus, grants gift items, moves the
 * map camera or fires another trigger, then completes the event or moves on to its next popup
 * through checkNextEvent. One badge, one full-page popup with its close callback, and the latest
 * sale event are tracked at a time. Menu pushes and world transitions hide the badge, while menu
 * exits and world transition ends queue the map sale and ready actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using gs;
using gs.crm;
using gs.data;
using gs.popup;
using gs.util;

namespace LANVANIA.GameServices {
	public class GSCustomerRelationshipManager : MonoBehaviour, ICrm {
		/// <summary>
		/// Source identifiers passed to PlayerState.Exchange and PlayerState.AddGameBonus so each
		/// grant is tagged with the CRM action that produced it.
		/// </summary>
		private const string CRM_POWERUP_EXCHANGE_ID = "crm_store_powerup";
		private const string CRM_WEBURL_INCENTIVE = "crm_weburl_incentive";
		private const string CRM_FB_CONNECT_INCENTIVE = "crm_fb_connect_incentive";
		private const string CRM_GIFT_ITEM = "crm_gift_item";
		private const string CRM_GIFT_MULTI_ITEM = "crm_gift_multi_item";
		private const string CRM_UNLIMITED_LIVES = "crm_unlimited_lives";
		/// <summary>
		/// Key in event data holding a list of item maps, each read by getGifts for its amount and
		/// subtype.
		/// </summary>
		private const string BONUS_ITEMS = "items";
		
		/// <summary>
		/// The single map badge on screen; null when none is shown, which is what IsBadgeShown
		/// reports.
		/// </summary>
		private gs.popup.Popup _badge;
		
		/// <summary>
		/// The open full-page popup and the callback to run if it is closed from outside its own
		/// buttons, by Escape, network loss or a newer event replacing it.
		/// </summary>
		private gs.popup.Popup _dismissablePopup;
		private System.Action _dismissCallback;
		
		/// <summary>
		/// Last sale event that received a handler; ShowSale and SaleTimeRemaining read it, and a
		/// finished or failed purchase clears it.
		/// </summary>
		private gs.crm.CustomerRelationshipEvent _sale;
		
		public LANVANIAEvent<CrmEventArgs> GuiEvent { get; private set; }
		public bool IsPopupShown { get; private set; }
		public bool IsBadgeShown { get { return _badge != null; } }
		
		/// <summary>
		/// menuExited is registered for both menu exits and world transition ends; OnDestroy
		/// removes the same four registrations.
		/// </summary>
		private void Awake() {
			GuiEvent = new LANVANIAEvent<CrmEventArgs>();
			
			WorldEventManager.RegisterForEvent(WorldEventType.MENU_STATE_EXITED, menuExited);
			WorldEventManager.RegisterForEvent(WorldEventType.WORLD_TRANSITION_START, worldTransitionStarted);
			WorldEventManager.RegisterForEvent(WorldEventType.WORLD_TRANSITION_END, menuExited);
			MenuManager.MenuPushedEvent.Register(menuPushed);
		}
		
		/// <summary>
		/// Asks the server only once the GameIntro-1 tutorial is done, the player has reached
		/// GameConfig.LevelToCRM and the device is online; otherwise the callback runs at once.
		/// Returns true when a popup or badge is being displayed, in which case a full-page popup
		/// holds the callback until it closes.
		/// </summary>
		public bool CheckTrigger(string trigger, System.Action callback) {
			Log.Debug(this, "CRM Trigger: " + trigger);
			
			bool displayingCrmEvent = false;
			if (PlayerState.IsTutorialCompleted("GameIntro-1") &&
				PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToCRM && DeviceManager.IsDeviceConnectedToNetwork) {
				Action callbackInternal = () => { Util.SafeInvoke(callback); };
				
				var ev = ServiceManager.M3AClient.CheckForCRMEvent(trigger);
				displayingCrmEvent = checkNextEvent(ev, callbackInternal);
			} else {
				Util.SafeInvoke(callback);
			}
			
			return displayingCrmEvent;
		}
		
		/// <summary>
		/// Trigger names embed the level number, e.g. level 12 gives round_won_level_12.
		/// </summary>
		public void CheckWonLevelTrigger(int levelNumber) {
			CheckTrigger("round_won_level_" + levelNumber, null);
		}
		
		public void CheckLostLevelTrigger(int levelNumber) {
			CheckTrigger("round_lost_level_" + levelNumber, null);
		}
		
		public void HideBadge() {
			if (_badge != null) {
				hideBadgeInternal(_badge);
			}
		}
		
		/// <summary>
		/// Reopens the remembered sale only while its expiry is set and still ahead, by firing the
		/// badge-click trigger for the sale type so the server supplies the popup.
		/// </summary>
		public void ShowSale() {
			if (_sale != null && _sale.expireAt > 0) {
				if (Util.LocalFromTimeStamp(_sale.expireAt) > DateTime.UtcNow) {
					HideBadge();
					CheckTrigger("map_badge_click_" + _sale.type, handlePopupFromBadge);
				}
			}
		}

		/// <summary>
		/// Zero when no sale is remembered; can be negative once the expiry has passed.
		/// </summary>
		public TimeSpan SaleTimeRemaining(){
			TimeSpan timeRemaining = TimeSpan.Zero;
			if(_sale != null){
				timeRemaining = Util.LocalFromTimeStamp(_sale.expireAt)-DateTime.Now;
			}
			return timeRemaining;
		}
		
		/// <summary>
		/// Finds the item list stored under the transaction id, falling back to the purchase
		/// request id saved at purchase time, grants it under the given sku, and removes both keys
		/// whether or not a list was found. Does nothing for a null or empty transaction id.
		/// </summary>
		public void GrantPendingBonus(string transactionId, string requestId, string sku) {
			if (!string.IsNullOrEmpty(transactionId)) {
				var bonus = PlayerState.GetValue("CrmBonus." + transactionId) as List<object>;
				if (bonus == null) {
					bonus = PlayerState.GetValue("CrmBonus." + requestId) as List<object>;
				}
				if (bonus != null) {
					var items = getGifts(bonus);
					PlayerState.AddGameBonus(items, sku, false);
				}
				PlayerState.Remove("CrmBonus." + transactionId);
				PlayerState.Remove("CrmBonus." + requestId);
			}
		}
		
		/// <summary>
		/// Shows the event's next popup if it has one; otherwise runs the callback and returns
		/// false, which ends the chain.
		/// </summary>
		private bool checkNextEvent(gs.crm.CustomerRelationshipEvent ev, System.Action callback) {
			bool displayingEvent = false;
			if (ev != null && ev.hasNext()) {
				displayingEvent = true;
				Log.Debug(this, "Display Event: " + ev.type);
				displayEvent(ev, callback);
			} else {
				Util.SafeInvoke(callback);
			}
			return displayingEvent;
		}
		
		/// <summary>
		/// Popups without a positive width and height are skipped and the callback runs. A new
		/// event first clears any leftover badge or full-page popup, running the old popup's
		/// callback.
		/// </summary>
		private void displayEvent(gs.crm.CustomerRelationshipEvent ev, System.Action callback) {
			if (ev != null) {
				
				var popup = ev.popup;
				
				if (popup != null && popup.width > 0 && popup.height > 0) {
					if (_badge != null) {
						Log.Warning(this, "reentered CRM state without cleaning up the previous badge");
						
						HideBadge();
					}
					
					if (_dismissablePopup != null) {
						Log.Warning(this, "reentered CRM state without cleaning up the previous full screen popup");
						
						dismissFullPagePopup(_dismissablePopup);
						if (_dismissCallback != null) { _dismissCallback(); }
					}
					
					// A badge does not block flow, so the callback runs right after it appears; a
					// full-page popup keeps the callback until a button or dismissal handles it.
					if ("map_badge".Equals(ev.type)) {
						addBadgeButtonHandler(ev, popup);
						showBadge(popup);
						Util.SafeInvoke(callback);
					}
					else {
						addFullPagePopupButtonHandler(ev, popup, callback);
						showFullPagePopup(popup);
						
						// Stored after showing so LateUpdate and the next displayEvent can close
						// this popup and still run its callback.
						_dismissablePopup = popup;
						_dismissCallback = callback;
					} 
					
					return;
				}
			}
			
			Util.SafeInvoke(callback);
		}
		
		/// <summary>
		/// Any button hides the badge; only the click id completes the event and fires the
		/// map_badge_click trigger for the type in the event data, whose popup is then routed by
		/// handlePopupFromBadge.
		/// </summary>
		private void addBadgeButtonHandler(gs.crm.CustomerRelationshipEvent ev, gs.popup.Popup popup) {
			popup.onButtonClick += (sender, e) => {
				hideBadgeInternal(popup);
				if ("click".Equals(e.id)) {
					ev.complete();
					
					if (ev.data != null) {
						CheckTrigger("map_badge_click_" + ev.data["type"], handlePopupFromBadge);
					}
				}
			};
		}
		
		/// <summary>
		/// Attaches one click handler per event type. Every path ends by running the callback
		/// directly, through checkNextEvent, or through a purchase or nested trigger.
		/// </summary>
		private void addFullPagePopupButtonHandler(gs.crm.CustomerRelationshipEvent ev, gs.popup.Popup popup, System.Action callback) {
			if ("sale".Equals(ev.type)) {
				popup.onButtonClick += (sender, e) => {
					dismissFullPagePopup(popup);
					Log.Debug(this, "CRM: SALE POPUP DISMISSED");
					
					// Accepting requires package and price in the event data; the package is
					// converted to a store sku, and any bonus items are saved under the purchase
					// request id so GrantPendingBonus can grant them later.
					if ("purchase".Equals(e.id)
						|| "ok".Equals(e.id)
						|| "click".Equals(e.id)){
						if (ev.data != null && ev.data.ContainsKey("package") && ev.data.ContainsKey("price")) {
							string pkg = ev.data["package"].ToString();
							string sku = ServiceManager.AppStore.ToSku(pkg);
							StoreProduct product = new StoreProduct(sku, ev.data["price"].ToString());
							
							List<object> crmBonus = null;
							if (ev.data.ContainsKey(BONUS_ITEMS)) {
								crmBonus = ev.data[BONUS_ITEMS] as List<object>;
							}
							
							// Succeeded and Initiated both finish the sale; any other result shows
							// the event's next popup instead.
							Action<PurchaseResult> purchaseCallback = (result) => {
								if (result.Type == PurchaseResultType.Succeeded) {
									if (_sale == ev) { _sale = null; }
									ev.complete();
									
									Util.SafeInvoke(callback);
								} else if (result.Type == PurchaseResultType.Initiated) {
									if (_sale == ev) { _sale = null; }
									ev.complete();
									
									Util.SafeInvoke(callback);
								} else {
									checkNextEvent(ev, callback);
								}
							};
							
							string requestId = ServiceManager.PurchaseService.Purchase(product, purchaseCallback, true);
							if (requestId != null && crmBonus != null) {
								PlayerState.SetValueNow("CrmBonus." + requestId, crmBonus);
							}
						} else {
							Log.Warning(typeof(GSCustomerRelationshipManager), "missing data for sale offer");
							checkNextEvent(ev, callback);
							_sale = null;
						}
					} else {
						checkNextEvent(ev, callback);
					}
				};
				
				// Remembered after the handler is attached so the badge can reopen this sale
				// later.
				_sale = ev;
			} else if ("deep_link".Equals(ev.type)) {
				// Only ok and click act on the link; other buttons dismiss and advance to the next
				// popup. After any inner type the event is completed.
				popup.onButtonClick += (sender, e) => {
					if ("ok".Equals(e.id)
						|| "click".Equals(e.id)) {
						dismissFullPagePopup(popup);
						if (ev.data != null && ev.data.ContainsKey("type")) {
							string type = (string)ev.data["type"];
							switch (type) {
								case "web_url":
									if (ev.data.ContainsKey("link")) {
										Util.OpenUrl((string)ev.data["link"]);
										
										if (ev.data.ContainsKey(BONUS_ITEMS)) {
											var crmBonus = ev.data[BONUS_ITEMS] as List<object>;
											if (crmBonus != null) {
												var items = getGifts(crmBonus);
												PlayerState.AddGameBonus(items, CRM_WEBURL_INCENTIVE, false);
											}
										}
									}
									Util.SafeInvoke(callback);
									break;
								case "store_coin":
								case "store.coin":
									MenuManager.PushMenuState(new ActionStoreMenu("CrmPopup", GameStateGroup.WORLD), false);
									Util.SafeInvoke(callback);
									break;
								case "store_powerup":
								case "store.powerup":
									if (ev.data != null && ev.data.ContainsKey("subtype")) {
										// Price and amount default to 0; the powerup is exchanged
										// for hard currency only when price is positive, so a
										// missing price grants nothing.
										int price = Data.Opt<int>(ev.data, "price", 0);
										int amount = Data.Opt<int>(ev.data, "amount", 0);
										string subType = ev.data["subtype"].ToString();
										var item = RedeemableItem.Create(subType, amount);
										if (price > 0) {
											PlayerState.Exchange(CRM_POWERUP_EXCHANGE_ID, ResourceType.HardCurrency, price, new List<RedeemableItem> { item });
										}
									}
									Util.SafeInvoke(callback);
									break;
								case "facebook_connect":
									// Skipped when already connected or a WaitingMenu is open. The
									// event is completed right after login starts, and the bonus
									// is granted only if login returns Ok.
									if (!ServiceManager.SocialService.IsSocialConnected && MenuManager.GetMenu("WaitingMenu") == null) {
										MenuManager.PushMenu("WaitingMenu", true);
										ServiceManager.SocialService.Login(SocialReferenceType.Crm, result => {
											ServiceManager.SocialService.HandleResult(result, false);
											if (result.Status == ResponseCode.Ok && ev.data.ContainsKey(BONUS_ITEMS)) {
												var crmBonus = ev.data[BONUS_ITEMS] as List<object>;
												if (crmBonus != null) {
													var items = getGifts(crmBonus);
													PlayerState.AddGameBonus(items, CRM_FB_CONNECT_INCENTIVE, false);
												}
											}
										});
										
										ev.complete();
									}
									Util.SafeInvoke(callback);
									break;
								case "inbox":
									if (GameManager.State == GameState.WORLD && StatusMenu.instance != null && StatusMenu.instance.SocialPanel != null) {
										StatusMenu.instance.SocialPanel.MessagesButtonPressed();
									}
									Util.SafeInvoke(callback);
									break;
								case "gift_item":
									// A non-numeric amount is logged and, since TryParse leaves 0,
									// the gift is still added with amount 0.
									if (ev.data.ContainsKey("subtype") && ev.data.ContainsKey("amount")) {
										int itemAmount = 0;
										string itemAmountValue = ev.data["amount"].ToString();
										if (!int.TryParse(itemAmountValue, out itemAmount)) {
											Log.Error(typeof(GSCustomerRelationshipManager), "invalid amount for gift_item: " + itemAmountValue);
										}
										string itemSubType = ev.data["subtype"].ToString();
										PlayerState.AddGameBonus(RedeemableItem.Create(itemSubType, itemAmount), CRM_GIFT_ITEM, false);
									}
									Util.SafeInvoke(callback);
									break;
								case "gift_multiple_items":
								case "gift_multi_items":
									if (ev.data.ContainsKey(BONUS_ITEMS)) {
										var crmBonus = ev.data[BONUS_ITEMS] as List<object>;
										if (crmBonus != null) {
											var itemBonus = getGifts(crmBonus);
											PlayerState.AddGameBonus(itemBonus, CRM_GIFT_MULTI_ITEM, false);
										}
									}
									Util.SafeInvoke(callback);
									break;
								case "level":
									if (GameManager.State == GameState.WORLD && PlayerManager.LocalPlayer != null && ev.data.ContainsKey("level")) {
										int levelId = -1;
										// A value that fails to parse becomes 0 through TryParse,
										// so it is then checked as level 0.
										int.TryParse(ev.data["level"].ToString(), out levelId);
										if (TrackManager.HasLevel(levelId)) {
											CameraManager.MoveToLevel(levelId, CameraManager.MovementType.OFF_SPLINE, 0f);
											GameManager.SelectNode(TrackManager.GetLevelNode(levelId));
										}
									}
									Util.SafeInvoke(callback);
									break;
								case "world":
									if (GameManager.State == GameState.WORLD && PlayerManager.LocalPlayer != null && ev.data.ContainsKey("world")) {
										int worldId = -1;
										// Parse failure also yields 0, the first track; the bounds
										// check keeps the index inside TrackList.
										int.TryParse(ev.data["world"].ToString(), out worldId);
										if (worldId >= 0 && TrackConfig.instance.TrackList.Count > worldId) {
											int firstLevel = TrackConfig.instance.TrackList[worldId].FirstLevel;
											if (TrackManager.HasLevel(firstLevel)) {
												CameraManager.MoveToLevel(firstLevel, CameraManager.MovementType.OFF_SPLINE, 0f);
											}
										}
									}
									Util.SafeInvoke(callback);
									break;
								case "settings":
									if (GameManager.State == GameState.WORLD || GameManager.State == GameState.SOCIALPANEL) {
										if (MenuManager.GetMenu("SettingsMenu") == null) {
											MenuManager.PushMenu("SettingsMenu", true);
										}
									}
									if (GameManager.State == GameState.BOARD) {
										var inGameMenuView = BoardUtil.InGameView.InGameMenu;
										if (inGameMenuView != null) {
											inGameMenuView.PausePressed();
										}
									}
									Util.SafeInvoke(callback);
									break;
								// Hands the callback to the nested trigger; when the trigger key
								// is missing the callback is not run here.
								case "fire_trigger":
									if (ev.data.ContainsKey("trigger")) {
										CheckTrigger((string)ev.data["trigger"], callback);
									}
									break;
								case "unlimited_lives": {
									// Remaining event lifetime in seconds, truncated to whole
									// minutes: 150 seconds gives 2, while anything under 60 gives
									// 0 and no item.
									var bonusLifeTime = ev.expireAt - Util.GetUTCSeconds();
									var numLifeMinutes = (int)(bonusLifeTime / 60);
									if (numLifeMinutes > 0) {
										var item = new UnlimitedLivesItem(numLifeMinutes);
										PlayerState.AddGameBonus(item, CRM_UNLIMITED_LIVES, false);
									}
									Util.SafeInvoke(callback);
									break;
								}
								default:
									Log.Error (typeof(GSCustomerRelationshipManager), "unknown deep_link type: " + type);
									Util.SafeInvoke(callback);
									break;
							}
						} else {
							Log.Error (typeof(GSCustomerRelationshipManager), "deep_link missing inner type element");
							Util.SafeInvoke(callback);
						}
						
						ev.complete();
					} else {
						dismissFullPagePopup(popup);
						checkNextEvent(ev, callback);
					}
				};
			} else if ("more_games".Equals(ev.type)) {
				popup.onButtonClick += (sender, e) => {
					dismissFullPagePopup(popup);
					
					// The pressed button id is the key into event data; its entry must carry a
					// link string, otherwise the next popup is shown.
					if (ev.data.ContainsKey(e.id) && Data.Has<string>(ev.data[e.id], "link")) {
						ev.complete();
						
						var link = Data.Get<string>(ev.data[e.id], "link");
						Util.OpenUrl(link);
						
						Util.SafeInvoke(callback);
					} else {
						checkNextEvent(ev, callback);
					}
				};
			} else {
				// Unknown types still get a handler so any button closes the popup and advances.
				Log.Warning(this, "Unhandled CRM popop, type: " + ev.type);
				popup.onButtonClick += (sender, e) => {
					dismissFullPagePopup(popup);
					checkNextEvent(ev, callback);
				};
			}
		}
		
		/// <summary>
		/// Blocks input and locks the camera while shown; dismissFullPagePopup undoes both.
		/// Centering example: on a 1920x1080 screen a 400x300 popup lands at x 760, y 390.
		/// </summary>
		private void showFullPagePopup(gs.popup.Popup popup) {
			MenuManager.PushMenu("InputBlocker", true);
			CameraManager.Lock(true);
			
			IsPopupShown = true;
			
			popup.x = (int) (Screen.width / 2f - popup.width / 2f);
			popup.y = (int) (Screen.height / 2f - popup.height / 2f);
			
			popup.show();
			GuiEvent.Invoke(CrmEventArgs.PopupShown);
			
			Log.Debug(this, "CRM: Popup Shown");
		}
		
		/// <summary>
		/// PopupDismissed fires before the popup is hidden and disposed. The stored popup is
		/// cleared only if it is this one, and _dismissCallback is left for the caller to run.
		/// </summary>
		private void dismissFullPagePopup(gs.popup.Popup popup) {
			GuiEvent.Invoke(CrmEventArgs.PopupDismissed);
			
			popup.hide();
			popup.Dispose();
			
			IsPopupShown = false;
			
			if (_dismissablePopup == popup) {
				_dismissablePopup = null;
			}
			
			MenuManager.PopMenu("InputBlocker", 0.25f, false);
			CameraManager.Lock(false);
			
			Log.Debug(this, "CRM: Popup Dismissed");
		}

		/// <summary>
		/// With MainMenu open the badge sits at the bottom-right corner; otherwise it is
		/// right-aligned at 40 percent of screen height when clans are enabled, else 25 percent,
		/// e.g. 432 or 270 on a 1080-pixel screen.
		/// </summary>
		private void showBadge(gs.popup.Popup popup) {
			_badge = popup;
			
			var mainMenu = MenuManager.GetMenu("MainMenu");
			if (mainMenu != null) {
				popup.x = Screen.width - popup.width;
				popup.y = Screen.height - popup.height;
			} else{
				popup.x = Screen.width - popup.width;
				if(GameConfig.instance.Mode.ClansEnabled){
					popup.y = (int)(Screen.height * 0.4f);
				}else{
					popup.y = (int)(Screen.height * 0.25f);
				}
			}
			
			popup.show();
			GuiEvent.Invoke(CrmEventArgs.MapBadgeShown);
			
			Log.Debug(this, "CRM: Map Badge Shown");
		}
		
		/// <summary>
		/// Hides the given popup but disposes and clears it only when it is the tracked badge;
		/// MapBadgeHidden fires either way.
		/// </summary>
		private void hideBadgeInternal(gs.popup.Popup popup) {
			popup.hide();
			
			if (popup == _badge) {
				_badge = null;
				popup.Dispose();
			} else {
				Log.Error(this, "Right now we only support 1 crm badge onscreen at a time.  If you want more than one badge, you will need to add support for it in HideBadge.");
			}
			
			GuiEvent.Invoke(CrmEventArgs.MapBadgeHidden);
			
			Log.Debug(this, "CRM: Map Badge Hidden");
		}
		
		/// <summary>
		/// In world or social panel states with no action running, pushes the map sale action then
		/// the map ready action; on the title screen it fires the play_screen trigger instead.
		/// </summary>
		private void handlePopupFromBadge() {
			switch (GameManager.State) {
				case GameState.WORLD:
				case GameState.SOCIALPANEL:
					if (GameManager.ActionFSM.GetState() == null) {
						GameManager.ActionFSM.PushState(new ActionMapSale(), true);
						GameManager.ActionFSM.PushState(new ActionMapReady(), true);
					}
					break;
				case GameState.TITLE:
					CheckTrigger("play_screen", null);
					break;
			}
		}
		
		/// <summary>
		/// Skips entries that are not maps or lack amount or subtype. A non-numeric amount is
		/// logged and becomes 0, so the item is still created.
		/// </summary>
		private List<RedeemableItem> getGifts(List<object> items) {
			var rgiItems = new List<RedeemableItem>();
			var amount = 0;
			string subType = null;
			for (var idx = 0; idx < items.Count; idx++) {
				var itemLevelMap = items[idx] as Dictionary<string, object>;
				if (itemLevelMap != null && itemLevelMap.ContainsKey("amount") && itemLevelMap.ContainsKey("subtype")) {
					var amountStr = itemLevelMap["amount"].ToString();
					if (!int.TryParse(amountStr, out amount)) {
						Log.Error(typeof(GSCustomerRelationshipManager), "invalid amount for gift_item: " + amountStr);
					}
					subType = itemLevelMap["subtype"].ToString();
					rgiItems.Add(RedeemableItem.Create(subType, amount));
				}
			}
			
			return rgiItems;
		}

		/// <summary>
		/// Runs only when no action is running, the map is showing, no map ready action is already
		/// stacked and no badge is up, which keeps a second map ready from being queued.
		/// </summary>
		private void menuExited(object param) {
			if (GameManager.ActionFSM.GetState() == null && GameManager.State == GameState.WORLD && !GameManager.ActionFSM.ContainsStateInStack(typeof(ActionMapReady).Name) && _badge == null) {
				//checks FSMs actions to ensure action ready and sale are not in the stack
				GameManager.ActionFSM.Chain(new ActionMapSale());
				GameManager.ActionFSM.Chain(new ActionMapReady());
				GameManager.ActionFSM.PushChainLast();
			}
		}
		
		private void menuPushed(string menuName) {
			HideBadge();
		}
		
		private void worldTransitionStarted(object param) {
			HideBadge();
		}
		
		/// <summary>
		/// Escape or lost connectivity closes only the full-page popup and runs its stored
		/// callback; the badge stays.
		/// </summary>
		private void LateUpdate() {
			if (Input.GetKeyUp(KeyCode.Escape) || !DeviceManager.IsDeviceConnectedToNetwork) {
				if (_dismissablePopup != null) {
					dismissFullPagePopup(_dismissablePopup);
					if (_dismissCallback != null) { _dismissCallback(); }
				}
			}
		}
		
		private void OnDestroy() {
			WorldEventManager.UnRegisterForEvent(WorldEventType.MENU_STATE_EXITED, menuExited);
			WorldEventManager.UnRegisterForEvent(WorldEventType.WORLD_TRANSITION_END, menuExited);
			WorldEventManager.UnRegisterForEvent(WorldEventType.WORLD_TRANSITION_START, worldTransitionStarted);
			MenuManager.MenuPushedEvent.UnRegister(menuPushed);
		}
	}
}
