/*
 * Clan gift contract. It exposes whether a gift can be requested, the next-request and reset
 * times, remaining gifts per ID, and the pending gift with its giver. Request, fulfil and redeem
 * calls answer through callbacks.
 */
using System;
using UnityEngine;

public interface IClanGiftingService
{
    bool CanRequestGift { get; }
    DateTime ResetTime { get; }
    DateTime NextRequestTime { get; }

    int RemainingGifts(string id);

    string GiftGiver { get; }
    RedeemableItem PendingGift { get; }
    LANVANIAEvent OnGiftUpdateEvent { get; }

    void RequestGift(string gift, Action<string> callback);

    void FulfillRequest(string requestId, string gift, Action<bool> callback);

    void RedeemGift(string playerId, string requestId, string gift, Action<bool> callback);

    void AwardPreGameGift();
}
