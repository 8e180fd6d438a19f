using System;
using System.Collections.Generic;
using System.Linq;
using gs.data;
using LANVANIA.GameServices;
using UnityEngine;

/// <summary>
/// The player's inbox on the game server. Gifts and gift requests are sent to friends as mail;
/// accepting a gift gives its item, accepting a request sends the asked-for gift back.
/// </summary>
public class MailService : MonoBehaviour, IMailService
{
	private const string ADMIN_ID = "admin";

	private List<Mail> _mailbox = new List<Mail>();

	public LANVANIAEvent<RedeemableItem> GiftsSentEvent { get; private set; }
	public LANVANIAEvent MailUpdatedEvent { get; private set; }

	private void Awake()
	{
		GiftsSentEvent = new LANVANIAEvent<RedeemableItem>();
		MailUpdatedEvent = new LANVANIAEvent();
	}

	public IEnumerable<Mail> Mailbox
	{
		get { return _mailbox; }
	}

	public int Count
	{
		get { return _mailbox.Count; }
	}

	/// <summary>
	/// An app friend, the admin, or else the sender as the display data knows them.
	/// </summary>
	public SocialFriend GetSenderFromMail(Mail mail)
	{
		SocialFriend sender = null;
		if (mail.FromId == ADMIN_ID)
		{
			sender = ServiceManager.M3AClient.Admin;
		}
		else
		{
			SocialPlayer friend = ServiceManager.SocialService.AppFriends.FirstOrDefault(f => f.MySocialFriend.Id == mail.FromId);
			sender = friend != null ? friend.MySocialFriend : new SocialFriend(mail.FromId, ServiceManager.PlayerDisplayDataTracker.GetDisplayName(mail.FromId),
				ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(mail.FromId));
		}
		return sender;
	}

	public void SendGift(IEnumerable<SocialFriend> friends, RedeemableItem gift, Action<ResponseCode> callback)
	{
		send(friends, MailCategory.Gift, RequestLogType.SendGift, gift, callback);
	}

	public void RequestGift(IEnumerable<SocialFriend> friends, RedeemableItem gift, Action<ResponseCode> callback)
	{
		send(friends, MailCategory.ChainedRequest, RequestLogType.RequestGift, gift, callback);
	}

	/// <summary>
	/// Invitations go out through the social network, which takes none without a sign-in.
	/// </summary>
	public void InviteFriends(IEnumerable<SocialFriend> friends, Action<ResponseCode> callback)
	{
		ResponseCode status = ServiceManager.SocialService.IsSocialConnected ? ResponseCode.Ok : ResponseCode.Failed;
		if (status == ResponseCode.Ok)
		{
			foreach (SocialFriend friend in friends)
			{
				SocialService.LogRequest(friend, RequestLogType.Invite);
			}
		}
		Util.SafeInvoke(callback, status);
	}

	/// <summary>
	/// Fetches the inbox; mail already accepted stays out of it.
	/// </summary>
	public void UpdateMail(Action<ResponseCode> callback)
	{
		ServiceManager.M3AClient.AsyncOp(new RetrieveInboxMessagesOp(false), (ResponseCode status, Mail[] mails) =>
		{
			if (mails != null)
			{
				HashSet<string> redeemed = new HashSet<string>(_mailbox.Where(m => m.IsRedeemed).Select(m => m.MailId));
				_mailbox = mails.Where(m => !redeemed.Contains(m.MailId)).ToList();
				MailUpdatedEvent.Invoke();
			}
			Util.SafeInvoke(callback, status);
		});
	}

	/// <summary>
	/// Gives each mail's gift once, then deletes the mails from the server. A gift that can't be
	/// given now (lives full, a happy hour running) keeps its mail.
	/// </summary>
	public void AcceptMail(string[] mailIds)
	{
		List<Mail> accepted = _mailbox.Where(m => mailIds.Contains(m.MailId) && !m.IsRedeemed
			&& (m.Gift == null || m.Category == MailCategory.ChainedRequest || m.Gift.CanRedeem())).ToList();
		foreach (Mail mail in accepted)
		{
			if (mail.Gift != null)
			{
				if (mail.Category == MailCategory.ChainedRequest)
				{
					send(new[] { mail.Sender }, MailCategory.ChainedGift, RequestLogType.SendGift, mail.Gift, null);
				}
				else if (mail.FromId == ADMIN_ID)
				{
					PlayerState.AddAdminMailGift(mail.Gift, mail.FromId, false);
				}
				else
				{
					PlayerState.AddFriendMailGift(mail.Gift, mail.FromId);
				}
			}
			mail.MarkAsRedeemed();
		}
		_mailbox.RemoveAll(m => m.IsRedeemed);
		MailUpdatedEvent.Invoke();

		ServiceManager.M3AClient.AsyncOp(new DeleteMessagesOp(accepted.Select(m => m.MailId).ToArray()), (ResponseCode status, EmptyGSResponse response) =>
		{
			foreach (Mail mail in accepted)
			{
				mail.OnAcceptCompleted(status);
			}
		});
	}

	private void send(IEnumerable<SocialFriend> friends, MailCategory category, RequestLogType requestType, RedeemableItem gift, Action<ResponseCode> callback)
	{
		List<SocialFriend> to = friends.Where(f => f != null).ToList();
		string[] ids = to.Select(f => f.Id).ToArray();
		object data = Data.Obj("type", gift.Type, "num", gift.Amount);
		ServiceManager.M3AClient.AsyncOp(new SendMessageToFriendsOp(ids, category, string.Empty, data), (ResponseCode status, EmptyGSResponse response) =>
		{
			if (status == ResponseCode.Ok)
			{
				foreach (SocialFriend friend in to)
				{
					SocialService.LogRequest(friend, requestType);
				}
				if (category != MailCategory.ChainedRequest)
				{
					GiftsSentEvent.Invoke(gift);
				}
			}
			Util.SafeInvoke(callback, status);
		});
	}
}
