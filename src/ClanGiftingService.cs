/*
 * Keeps the player's clan gift state: the outgoing request and its cooldown, a received gift
 * waiting to be claimed, and how many gifts of each type the player has given since the last
 * reset. All of this lives in PlayerState under "Gift." and "GiftUsed." keys. After each write,
 * updateFromState reloads the fields from PlayerState and raises OnGiftUpdateEvent. RequestGift,
 * FulfillRequest and RedeemGift check the gift, the gifting access and the clan, call
 * GiftingAccess with the clan's UniqueID, and change state only inside the async success callback.
 * Update moves the reset time to the next day and zeroes the usage counts.
 */
using System;
using UnityEngine;

public class ClanGiftingService : MonoBehaviour, IClanGiftingService
{
	/// <summary>
	/// Id of the outgoing request, loaded from "Gift.Request". A later successful request cancels
	/// it in chat, and RedeemGift stores a gift only when its requestId matches this value.
	/// </summary>
	private string _requested;
	
	/// <summary>
	/// UTC time before which no new request is allowed. It stays MinValue until one is loaded or
	/// set, so a player with no saved time can request at once.
	/// </summary>
	private DateTime _requestTime = DateTime.MinValue;
	
	/// <summary>
	/// Local time of the next usage reset. Because it starts at MinValue, the first Update call
	/// after Awake resets unless a saved time is loaded and still ahead.
	/// </summary>
	private DateTime _resetTime = DateTime.MinValue;
	
	public Boolean CanRequestGift
	{
		get
		{
			// A request needs both an expired cooldown and no unclaimed gift, so a received gift
			// must be taken through GetPreGameGift or AwardPreGameGift before the next request.
			return _requestTime < DateTime.UtcNow && PendingGift == null;
		}
	}
	
	public DateTime ResetTime
	{
		get
		{
			return _resetTime;
		}
	}
	
	public DateTime NextRequestTime
	{
		get
		{
			return _requestTime;
		}
	}
	
	public String GiftGiver
	{
		get;
		private set;
	}
	
	public RedeemableItem PendingGift
	{
		get;
		private set;
	}
	
	public LANVANIAEvent OnGiftUpdateEvent
	{
		get;
		private set;
	}
	
	public ClanGiftingService()
	{
		
	}
	
	public void Awake()
	{
		// The event is created here, so before Awake it is null and every invoke is skipped by its
		// null check.
		OnGiftUpdateEvent = new LANVANIAEvent();
		
		updateFromState();
	}
	
	public void Update()
	{
		DateTime now = DateTime.Now;
		
		// If reset time has passed, reset gift usage.
		if (_resetTime < now)
		{
			// Update reset time
			DateTime tomorrow = now.AddDays(1);
			// Always the configured hour of the day after "now". With ClanGiftResetTime 9 and now
			// at 22:30 on the 3rd, the reset becomes 09:00 on the 4th. It is stored as ticks,
			// which updateFromState reads back as local time.
			_resetTime = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, GameConfig.instance.ClanGiftResetTime, 0, 0);
			PlayerState.SetValue("Gift.ResetTime", _resetTime.Ticks);
			
			// Clear all usage counts.
			if (GameConfig.instance.ClanGifts != null)
			{
				for (var i = 0; i < GameConfig.instance.ClanGifts.Count; ++i)
				{
					// Zeroes the same "GiftUsed.<Id>" keys that RemainingGifts and FulfillRequest
					// use, one for each configured gift.
					PlayerState.SetValue("GiftUsed." + GameConfig.instance.ClanGifts[i].Id, 0);
				}
			}
			
			// Report update
			if (OnGiftUpdateEvent != null)
			{
				OnGiftUpdateEvent.Invoke();
			}
		}
	}
	
	/// <summary>
	///  Gets how many gifts of specific type the player has remaining before the
	///  reset.
	/// </summary>
	public int RemainingGifts(string type)
	{
		int maxGifts = GameConfig.instance.ClanMaxGiftsDefault;
		if (GameConfig.instance.ClanGiftLimits != null && GameConfig.instance.ClanGiftLimits.ContainsKey(type))
		{
			// A per-type limit overrides ClanMaxGiftsDefault.
			maxGifts = GameConfig.instance.ClanGiftLimits[type];
		}
		
		int giftsUsed = PlayerState.GetInt("GiftUsed." + type);
		// Clamped at zero. With a limit of 3 and 5 used, this returns 0 rather than -2.
		return Math.Max(maxGifts - giftsUsed, 0);
	}
	
	private void updateFromState()
	{
		// Persisted data
		if (PlayerState.HasValue("Gift.ResetTime"))
		{
			_resetTime = new DateTime(PlayerState.GetLong("Gift.ResetTime"), DateTimeKind.Local);
		}
		if (PlayerState.HasValue("Gift.RequestTime"))
		{
			_requestTime = new DateTime(PlayerState.GetLong("Gift.RequestTime"), DateTimeKind.Utc);
		}
		string gift = PlayerState.GetString("Gift.Pending");
		// An empty string and "NONE" both mean there is no pending gift.
		if (!String.IsNullOrEmpty(gift) && !gift.Equals("NONE"))
		{
			SerializedRedeemableItem item = SerializedRedeemableItem.FromColonSeparatedString(gift);
			if (item != null && !String.IsNullOrEmpty(item.Id))
			{
				PendingGift = RedeemableItem.Create(item);
			}
			else
			{
				// If the stored text does not parse to an item with an Id, the item is built from
				// the raw string with the value 1.
				PendingGift = RedeemableItem.Create(gift, 1);
			}
		}
		else
		{
			PendingGift = null;
		}
		_requested = PlayerState.GetString("Gift.Request");
		GiftGiver  = PlayerState.GetString("Gift.Player");
		
		// Report update.
		if (OnGiftUpdateEvent != null)
		{
			OnGiftUpdateEvent.Invoke();
		}
	}
	
	public void RequestGift(String item, Action<String> callback)
	{
		GiftingAccess gifter = ServiceManager.M3AClient.GiftingAccess;
		ClanModel clan = ServiceManager.ClanService.MyClan;
		Boolean isValid = validateGift(item);
		
		// If any check fails, the callback gets null right away and no server call is made.
		if (isValid && gifter != null && clan != null)
		{
			gifter.Request(clan.UniqueID, item, null,
				(Boolean success, String id) =>
			{
				// Handle success
				if (success)
				{
					// The previous request is cancelled only after the new one succeeds, so a
					// failed request leaves the old one in place.
					if (!String.IsNullOrEmpty(_requested))
					{
						// If we had any old request, cancel it.
						ServiceManager.ChatService.CancelRequest(_requested);
					}
					_requestTime = DateTime.UtcNow.AddSeconds(GameConfig.instance.ClanGiftRequestCooldown);
					PlayerState.SetValue("Gift.Request", id);
					PlayerState.SetValue("Gift.RequestTime", _requestTime.Ticks);
					// Reloading picks up the new request id into _requested and raises the update
					// event.
					this.updateFromState();
				}
				
				// Report result
				Util.SafeInvoke(callback, (success == true) ? id : null);
			});
		}
		else
		{
			Util.SafeInvoke(callback, (String)null);
		}
	}
	
	/// <summary>
	/// Gives the item to another player's request. On server success it counts the gift against
	/// this player's usage for that gift's Id.
	/// </summary>
	public void FulfillRequest(String requestId, String item, Action<Boolean> callback)
	{
		Boolean isValid = validateGift(item);
		GiftingAccess gifter = ServiceManager.M3AClient.GiftingAccess;
		ClanModel clan = ServiceManager.ClanService.MyClan;
		
		if (isValid && gifter != null && clan != null)
		{
			gifter.Fulfill(clan.UniqueID, requestId, (Boolean success) =>
			{
				// Handle success
				if (success && item != null)
				{
					PlayerState.IncrementInt("GiftUsed." + SerializedRedeemableItem.FromColonSeparatedString(item).Id, 1);
					ServiceManager.ChatService.Fulfill(requestId);
				}
				
				// Report result
				Util.SafeInvoke(callback, success);
			});
		}
		else
		{
			Util.SafeInvoke(callback, false);
		}
	}
	
	public void RedeemGift(String playerId, String requestId, String giftData, Action<Boolean> callback)
	{
		GiftingAccess gifter = ServiceManager.M3AClient.GiftingAccess;
		ClanModel clan = ServiceManager.ClanService.MyClan;
		
		if (gifter != null && clan != null && giftData != null)
		{
			gifter.Accept(clan.UniqueID, requestId, (Boolean success) =>
			{
				// Handle success
				if (success && _requested == requestId)
				{
					PlayerState.SetValue("Gift.Request", string.Empty);
					PlayerState.SetValue("Gift.Pending", giftData);
					PlayerState.SetValue("Gift.Player", playerId);
					this.updateFromState();
				}
				
				// Report result
				Util.SafeInvoke(callback, success);
			});
		}
	}
	
	public RedeemableItem GetPreGameGift()
	{
		// The item is read before the saved data is cleared, so this consumes the gift: a second
		// call returns null.
		RedeemableItem item = PendingGift;
		PlayerState.SetValue("Gift.Pending", string.Empty);
		PlayerState.SetValue("Gift.Player", string.Empty);
		this.updateFromState();
		
		return item;
	}
	
	public void AwardPreGameGift()
	{
		// The giver is read first, because GetPreGameGift clears "Gift.Player".
		String giver = GiftGiver;
		
		// Reset the saved data.
		RedeemableItem item = GetPreGameGift();
		
		// Award the gift.
		if (item != null)
		{
			PlayerState.AddFriendClanGift(item, giver);
		}
	}
	
	/// <summary>
	/// Returns true only when the item parses to a non-empty Id that exactly matches the Id of an
	/// entry in GameConfig.ClanGifts. An empty item or a missing gift table gives false.
	/// </summary>
	private Boolean validateGift(String item)
	{
		Boolean isValid = false;
		
		if (!String.IsNullOrEmpty(item) && GameConfig.instance.ClanGifts != null)
		{
			// Validate as a serialized redeemable item.
			SerializedRedeemableItem deserialized = SerializedRedeemableItem.FromColonSeparatedString(item);
			if (deserialized != null && !string.IsNullOrEmpty(deserialized.Id))
			{
				// Step over the gift table and make sure the item can be found.
				SerializedRedeemableItem entry;
				for (var i = 0; i < GameConfig.instance.ClanGifts.Count; ++i)
				{
					entry = GameConfig.instance.ClanGifts[i];
					if (entry != null && !string.IsNullOrEmpty(entry.Id) && deserialized.Id.Equals(entry.Id))
					{
						isValid = true;
						break;
					}
				}
			}
		}
		
		return isValid;
	}
}
