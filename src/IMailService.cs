/*
 * Mailbox contract. It exposes mail items and their count with update and gift-sent events,
 * resolves a mail's sender, and accepts mail by ID array. Calls that send gifts, request gifts or
 * invite friends answer through ResponseCode callbacks.
 */
using System.Collections.Generic;
using System;

public interface IMailService
{
    LANVANIAEvent<RedeemableItem> GiftsSentEvent { get; }
    LANVANIAEvent MailUpdatedEvent { get; }
    IEnumerable<Mail> Mailbox { get; }
    int Count { get; }

    SocialFriend GetSenderFromMail(Mail mail);
    void SendGift(IEnumerable<SocialFriend> friends, RedeemableItem gift, Action<ResponseCode> callback);
    void UpdateMail(Action<ResponseCode> callback);
    void AcceptMail(string[] mailIds);
    void RequestGift(IEnumerable<SocialFriend> friends, RedeemableItem gift, Action<ResponseCode> callback);
    void InviteFriends(IEnumerable<SocialFriend> friends, Action<ResponseCode> callback);
}
