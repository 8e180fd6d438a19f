using System.Collections.Generic;
using gs;
using gs.data;
using UnityEngine;

/// <summary>
/// A class that represents the results of get mail and
/// a mail can be redeemed.
/// </summary>
public class Mail
{
	/// <summary>
	/// Initializes a new instance of the <see cref="Mail"/> class.
	/// </summary>
	public Mail()
	{
		// Message starts empty, so in FromObject "subject" fills it unless an adminGift already
		// set it.
		Message = string.Empty;

		AcceptCompletedEvent = new LANVANIAEvent<ResponseCode>();
	}
	
	public Mail(string mailId, RedeemableItem gift, MailCategory category, string fromId, string message, bool isSocialOnly)
	{
		// This constructor leaves ClanId null and IsFree false.
		AcceptCompletedEvent = new LANVANIAEvent<ResponseCode>();
		this.MailId = mailId;
		this.Gift = gift;
		this.Category = category;
		this.FromId = fromId;
		this.Message = message;
		this.IsSocialOnly = isSocialOnly;
	}

	public string MailId { get; private set; }
	public RedeemableItem Gift { get; private set; }
	public string ClanId { get; private set; }
	public string FromId { get; private set; }
	public string Message { get; private set; }
	public MailCategory Category { get; set; }
	public bool IsSocialOnly { get; private set; }
	public bool IsFree { get; private set; }
	
	public string CompletedMessage
	{
		get 
		{
			// This stays null when there is no gift.
			string retVal = null;
			if (Gift != null)
			{
				retVal = getCompletedMessage(this.Category, this.Gift);
			}
			
			return retVal;
		}
	}

	public string DeclinedMessage
	{
		get
		{
			return getDeclinedMessage();
		}
	}	

	public bool IsRedeemed { get; private set; }
	
	/// <summary>
	/// Gets the friend who sent this mail.
	/// </summary>
	public SocialFriend Sender
	{
		get
		{
			// The sender is looked up through the mail service on every read, not stored.
			return ServiceManager.Mail.GetSenderFromMail(this);
		}
	}
	
	/// <summary>
	/// Gets the complete event.
	/// </summary>
	/// <value>The complete event.</value>
	public LANVANIAEvent<ResponseCode> AcceptCompletedEvent { get; private set; }

	/// <summary>
	/// Accepts the request.
	/// </summary>
	public void Accept()
	{
		// Only MailId is sent. AcceptCompletedEvent is raised later through OnAcceptCompleted.
		ServiceManager.Mail.AcceptMail(new[] { this.MailId });
	}

	/// <summary>
	/// Places the mail in a state of being redeemed.
	/// No updates should happen for that reward
	/// after it has been called.
	/// </summary>
	public void MarkAsRedeemed()
	{
		IsRedeemed = true;
	}

	public void OnAcceptCompleted(ResponseCode status)
	{
		AcceptCompletedEvent.Invoke(status);
	}

	/// <summary>
	/// Fasctory method that creates a new Mail from 
	/// an object.
	/// </summary>
	/// <returns>
	/// The new Mail class.
	/// </returns>
	/// <param name='obj'>
	/// The object, must not be null.
	/// </param>
	public static Mail FromObject(object obj)
	{
		// A null obj yields null. Any missing key leaves its property at the default.
		Mail mail = null;
		
		if (obj != null)
		{
			mail = new Mail();
			
			if (Data.Has<string>(obj, "id"))
			{
				mail.MailId = Data.Get<string>(obj, "id");
			}
			if (Data.Has<string>(obj, "fromId"))
			{
				mail.FromId = Data.Get<string>(obj, "fromId");
			}
			// Mail Category
			if (Data.Has<string>(obj, "type"))
			{
				// For adminmail, convert to generic gift
				if (Data.Get<string>(obj, "type").Equals("adminGift"))
				{
					mail.Category = MailCategory.Gift;
					// This localized text is kept over any "subject", which only fills an empty
					// Message. ToObject later writes the category as "Gift".
					mail.Message = Localizer.Key("admin_gift");
				}
				else
				{
					mail.Category = Util.ParseEnum<MailCategory>(Data.Get<string>(obj, "type"));					
				}
			}
			// Mail Message
			if (Data.Has<string>(obj, "subject") && string.IsNullOrEmpty(mail.Message))
			{
				mail.Message = Data.Get<string>(obj, "subject");
			}
			// Mail Data
			if (Data.Has<object>(obj, "data"))
			{
				// Clan Invite Mail
				if (mail.Category == MailCategory.ClanInvite)
				{
					// Clan invites carry only a clanId, so their data never becomes a Gift.
					object mailData = Data.Get<object>(obj, "data");
					if (Data.Has<string>(mailData, "clanId")) 
					{
						mail.ClanId = Data.Get<string>(mailData, "clanId");
					}					
				}
				else 
				{
					// Gift Data
					object mailData = Data.Get<object>(obj, "data");
					if (mailData != null)
					{
						string itemType = null;
						int amount = 0;
						
						if (Data.Has<string>(mailData, "type"))
						{
							itemType = Data.Get<string>(mailData, "type");
						}					
						if (Data.Has<string>(mailData, "subType")) 
						{
							// "subType" overrides "type" and is first mapped from admin names. For
							// example, subType "hearts" with quantity 3 gives item type "lives",
							// amount 3.
							itemType = toRedeemableItemType(Data.Get<string>(mailData, "subType"));
						}
						if (Data.Has<int>(mailData, "num"))
						{
							amount = Data.Get<int>(mailData, "num");
						}
						if (Data.Has<int>(mailData, "quantity")) 
						{
							// "quantity" overrides "num" when both are present.
							amount = Data.Get<int>(mailData, "quantity");
						}
						if (Data.Has<bool>(mailData, "isFree")) 
						{
							mail.IsFree = Data.Get<bool>(mailData, "isFree");
						}
						
						mail.Gift = RedeemableItem.Create(itemType, amount);
					}
				}
			}
			// Social Only
			if (Data.Has<bool>(obj, "social"))
			{
				mail.IsSocialOnly = Data.Get<bool>(obj, "social");
			}
		}
		
		return mail;
	}
	
	/// <summary>
	/// Converts the mail instance into an object, suitable
	/// for putting in Cloud.
	/// </summary>
	/// <param name='persisting'>
	/// Indicates that we should output a version that is suitable for
	/// persisting to Cloud storage.
	/// </param>
	/// <returns>
	/// The object.
	/// </returns>
	public IDictionary<string, object> ToObject(bool persisting = false)
	{
		IDictionary<string, object> obj = Data.Obj();

		if (!string.IsNullOrEmpty(MailId))
		{
			Data.Set<string>(obj, "id", this.MailId);
		}
		if (!string.IsNullOrEmpty(FromId))
		{
			Data.Set<string>(obj, "fromId", this.FromId);
		}
		// "type" is always written, even when Category holds its default value.
		Data.Set<string>(obj, "type", this.Category.ToString());
		if (!string.IsNullOrEmpty(Message))
		{
			Data.Set<string>(obj, "subject", Message);
		}
		// Gift data takes priority over ClanId. It is written as "type" and "num", which
		// FromObject reads back unchanged because no "subType" is written.
		if (Gift != null && !string.IsNullOrEmpty(Gift.Type))
		{
			IDictionary<string, object> data = Data.Obj();
			Data.Set<string>(data, "type", Gift.Type);
			Data.Set<int>(data, "num", Gift.Amount);
			Data.Set<bool>(data, "isFree", IsFree);
			Data.Set<object>(obj, "data", data);
		}
		else if (ClanId != null)
		{
			Data.Set(obj, "data", Data.Obj("clanId", ClanId));
		}

		if (persisting)
		{
			// "social" is written only when persisting and true. An omitted key reads back as
			// false.
			if (IsSocialOnly)
			{
				Data.Set<bool>(obj, "social", IsSocialOnly);
			}
		}
		
		return obj;
	}
	
	static string toRedeemableItemType(string adminItemType)
	{
		string itemType;

		// This maps admin item names to redeemable item types, for example "hearts" to "lives".
		// Unknown names pass through unchanged.
		switch (adminItemType)
		{
			case "coins":
				itemType = ResourceType.HardCurrency.ToString();
				break;
			case "hearts":
				itemType = "lives";
				break;
			case "unlimited_lives":
				itemType = "UnlimitedLives";
				break;
			default:
				itemType = adminItemType;
				break;
		}

		return itemType;
	}

	/// <summary>
	/// Gets the accepted message, suitable for display to the user.
	/// </summary>
	/// <param name='category'>
	/// Category that was accepted (gift, request, etc).
	/// </param>
	/// <param name='item'>
	/// The gift that the user received.
	/// </param>
	static string getCompletedMessage(MailCategory category, RedeemableItem item)
	{
		string message = string.Empty;
		
		if (item != null)
		{
			switch (category)
			{
				case MailCategory.Gift:
				case MailCategory.ChainedGift:
					message = Localizer.Key("inbox_redeemed_gift", item.GetLocalization());
					break;
				case MailCategory.ChainedRequest:
					message = Localizer.Key("inbox_sent_gift", item.GetLocalization());
					break;
				// Any other category logs a warning, and the message stays empty.
				default:
					// Default if we don't have them in the switch statement.
					Log.Warning(typeof(Mail), "Unexpected case, no completed message for category: " + category);
					break;
			}
		}
		else
		{
			// There is no item to redeem
			message = Localizer.Key("inbox_accepted");
		}
		
		return message;
	}

	/// <summary>
	/// Gets the declined message, suitable for display to the user.
	/// </summary>
	static string getDeclinedMessage()
	{
		string retVal = Localizer.Key("inbox_declined");
		return retVal;
	}
	
	public override string ToString()
	{
		// FromId is printed as Sender, so ToString triggers no mail service lookup.
		return string.Format("[SocialRequest MailId={0}, Gift={1}, Sender={2}, Message={3}]", MailId, Gift != null ? Gift.ToString() : "null", FromId, Message);
	}
}
