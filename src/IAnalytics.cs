/*
 * Contract for an analytics sink. Each method reports one kind of app-lifecycle, gameplay, store,
 * social, tutorial or park event and returns nothing, except GetIdForAdSource, which maps an
 * AdSource to a string ID. Several events come as overloads that take either typed enums or raw
 * strings. Paired calls such as AppInitStart and AppInitEnd, or the load start and end calls,
 * bracket a phase.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IAnalytics
{
    void AppInitStart();

    void AppInitEnd();

    /// <summary>
    /// tokenId and advertiserId are optional parameters, so callers may leave them out.
    /// </summary>
    void SessionData(SessionType sessionType, NetworkReachability reachability, string clientId, string locale, string tokenId = "", string advertiserId = "");

    void AppItemClicked(string itemId);

    void AppItemClickedWithData(string itemId, Dictionary<string, object> data);

    void AppItemShowed(string itemId);

    void AnimalFavorited(string animalId, string animalFrom);

    void AnimalUnlocked(string animalId);

    void LevelUp(int levelNumber);

    /// <summary>
    /// Takes the outcome as RoundResultType, so quit rounds are reported here as well as wins and
    /// losses, together with moves and path steps left.
    /// </summary>
    void RoundEnd(int levelNumber, string levelVersion, RoundResultType result, int score, int movesLeft, int pathStepsRemaining, LevelRecord levelRecord, ChestType chestType);

    void MatchMarathonRoundStart();

    void MatchMarathonRoundEnd(int score, int boardsCleared);

    /// <summary>
    /// heatmapPositions are board cells as Vector2Int, alongside the total move count and the
    /// animal powerup ID.
    /// </summary>
    void RoundStart(int levelNumber, string levelVersion, int totalNumMoves, List<Vector2Int> heatmapPositions, string animalPowerupId);

    void GamePowerup(BoosterType type);

    /// <summary>
    /// Load start and end each come in a level-number overload and a string-ID overload. Only the
    /// string-ID end overload reports whether the load succeeded.
    /// </summary>
    void AppItemLoadStart(int levelNumber);

    void AppItemLoadStart(string itemId);

    void AppItemLoadEnd(int levelNumber);

    void AppItemLoadEnd(string itemId, bool didLoad);

    void AppError(string errorCode, string errorDescription);

    void AnimalRankAchievement(string animalId, int rankNumber);

    void AnimalDecorationAchievement(string animalId, int decorationNumber);

    void GameAchievement(string achievementId, string itemId, string amount);

    /// <summary>
    /// Three TutorialStep overloads take a numeric step with name and description, a TutorialStep
    /// enum with a name, or a description alone.
    /// </summary>
    void TutorialStep(int step, string name, string desc);

    void TutorialStep(TutorialStep step, string name);

    void TutorialStep(string desc);

    void TutorialSkip(TutorialStep step);

    void SocialAskGift(string[] friendIds, string itemId, int amount, string requestId);

    void GameBonusWithCurrency(string addReason, ResourceType currency, int amount);

    void GameBonusWithoutCurrency(string bundleId, string itemId, int itemAmount);

    /// <summary>
    /// Reports a store purchase with its receipt, transaction ID and details, the hard currency
    /// amount, and the redeemable items granted.
    /// </summary>
    void GameStoreBuy(
        string itemSku,
        int hardCurrencyAmount,
        string receipt,
        string transactionId,
        string transactionDetails,
        // Raw base-10 number suited for calculations, like to subtract from a wallet, etc.
        string localizedPrice,
        List<RedeemableItem> purchasedItems);

    /// <summary>
    /// Two overloads: this one names the currency by ResourceType; the next takes it as a string
    /// and also passes a leaves balance.
    /// </summary>
    void GameItemBuy(ResourceType currency, int currencyCost, string itemId, int itemAmount, int itemBalance, string bundleId);
    void GameItemBuy(string currency, int currencyCost, int leavesBalance, string itemId, int itemAmount, int itemBalance, string bundleId);

    void AppConfig(AppConfigType configType, string configVal);

    /// <summary>
    /// Popup clicks can be reported with a ClickType, with a raw string click type, or with a SKU
    /// plus ClickType.
    /// </summary>
    void AppPopupClicked(string popupCode, ClickType clickType);

    void AppPopupClicked(string popupCode, string clickType);

    void AppPopupClicked(string popupCode, string sku, ClickType clickType);

    void AppPopupShowed(string popupCode, string popupSource);

    void SocialClick(SocialReferenceType reference);

    /// <summary>
    /// Carries the profile fields gathered on connect, the reference that led to it and the last
    /// invite request ID, while SocialConnectStart takes only the reference.
    /// </summary>
    void SocialConnect(
        SocialNetworkType network,
        string facebookId,
        string userName,
        string userGender,
        string userEmail,
        SocialReferenceType reference,
        string lastInviteRequestId);

    void SocialConnectStart(SocialReferenceType reference);

    void SocialInvite(string[] friendIds, string requestId);

    void SocialSendGift(string[] friendIds, string requestId, string itemId, int amount);

    void SocialReceiveGift(string senderId, string itemId, int amount);

    void SocialShare(SocialShareType shareType);

    void SafariParkEnter();

    void SafariParkInteract(SafariParkInteraction interaction, string animalId);

    void ComboMatch(MatchCombo match);

    void PowerupCombine();

    void MovesPurchased(int numMoves);

    void Shuffle();

    void BonusTime(int movesLeft);

    /// <summary>
    /// Collection events take the board position of the collected item.
    /// </summary>
    void PopsicleCollected(Vector2Int position);
    void GoldCollected(Vector2Int position);
    void WaffleCollected(Vector2Int position);

    /// <summary>
    /// Spawn and despawn are reported separately, each with its board position.
    /// </summary>
    void HippoSpawned(Vector2Int position);

    void HippoDespawned(Vector2Int position);

    void RecordAnimalPowerupMeterFilled();

    void IncrementAnimalPowerupTriggerCount();

    void GachaContainer(ChestSource source, ChestType type);

    void BoosterPurchased(int amount);

    void GameBalance(IDictionary<string, object> items);

    string GetIdForAdSource(AdSource adSource);

    void SoftLaunchTransition(Dictionary<string, object> previous);

    void PiggyBankStart();

    void PiggyBankUpdate();

    /// <summary>
    /// Identifies the pressed upgrade by park index, task, animal and index.
    /// </summary>
    void TaskUpgradeButtonPressed(
        int parkIndex,
        string task,
        string animal,
        int index);
}
