/*
 * Sends gameplay, ad, social, economy and purchase analytics to the tracking client at
 * ServiceManager.M3AClient, and keeps per-round match statistics for the round-end report. Each
 * public method builds a flat, alternating key/value argument list and passes it to
 * trackEventInternal, or to trackMTXInternal for store purchases. Both helpers check the list with
 * isParameterListAllowed, wrap it with Data.Obj and hand it to the client. A RoundInfo held in
 * _round exists only between RoundStart and RoundEnd; the round-stat methods add to it and are
 * ignored when it is null. Level, room, round and balance values come from static helpers that
 * read PlayerState, GameManager and ServiceManager each time they are called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using gs.data;
using gs;
using gs.judi;
using UnityEngine;
using DataDictionary = System.Collections.Generic.IDictionary<string, object>;

namespace LANVANIA.GameServices
{
    /// <summary>
    /// Client analytics implementaion.
    /// It can return null values of paramters because of many paths of initialization.
    /// </summary>
    public class GSAnalytics : MonoBehaviour, IAnalytics
    {

        /// <summary>
        /// Event names passed as the first argument to trackEventInternal. The string values, not
        /// the constant names, reach the client: for example, STREAK_EVENT sends "WIN_STREAK_EVENT"
        /// and TRANSITION_SOFT_LAUNCH sends "SOFT_LAUNCH_TRANSITION".
        /// </summary>
        public class Event { 

            //Events
            public const string APP_CONFIG = "APP_CONFIG";
            public const string APP_ERROR = "APP_ERROR";
            public const string GAME_BONUS = "GAME_BONUS";
            public const string GAME_ITEMBUY = "GAME_ITEMBUY";
            public const string GAME_POWERUP = "GAME_POWERUP";
            public const string GAME_STOREBUY = "GAME_STOREBUY";
            public const string APP_INIT_END = "APP_INIT_END";
            public const string APP_INIT_START = "APP_INIT_START";
            public const string APP_ITEMLOAD_END = "APP_ITEMLOAD_END";
            public const string APP_ITEMLOAD_START = "APP_ITEMLOAD_START";
            public const string APP_POPUP_CLICKED = "APP_POPUP_CLICKED";
            public const string APP_POPUP_SHOWED = "APP_POPUP_SHOWED";
            public const string GAME_TUTORIALSKIP = "GAME_TUTORIALSKIP";
            public const string GAME_TUTORIALSTEP = "GAME_TUTORIALSTEP";
            public const string LEVEL_UP = "LEVEL_UP";
            public const string ROUND_END = "ROUND_END";
            public const string ROUND_START = "ROUND_START";
            public const string SOCIAL_ASKGIFT = "SOCIAL_ASKGIFT";
            public const string SOCIAL_CLICK = "SOCIAL_CLICK";
            public const string SOCIAL_CONNECT = "SOCIAL_CONNECT";
            public const string SOCIAL_CONNECT_START = "SOCIAL_CONNECT_START";
            public const string SOCIAL_INVITE = "SOCIAL_INVITE";
            public const string SOCIAL_RECEIVEGIFT = "SOCIAL_RECEIVEGIFT";
            public const string SOCIAL_SENDGIFT = "SOCIAL_SENDGIFT";
            public const string SOCIAL_SHARE = "SOCIAL_SHARE";
            public const string SESSION_DATA = "SESSION_DATA";
            public const string TRANSITION_SOFT_LAUNCH = "SOFT_LAUNCH_TRANSITION";
            public const string TASK_START = "TASK_START";
            public const string TASK_UPDATE = "TASK_UPDATE";

            public const string TRANSACTION = "TRANSACTION_";
            public const string TRANSACTION_INVENIO = "TRANSACTION (INVENIO)";

            public const string END_SESSION = "END_SESSION";
            public const string START_SESSION = "START_SESSION";
            public const string ABTEST_GROUP = "ABTEST_GROUP";
            
            //Events missing from doc
            public const string APP_ITEM_CLICKED = "APP_ITEM_CLICKED";
            public const string APP_ITEM_SHOWED = "APP_ITEM_SHOWED";
            public const string GAME_ACHIEVEMENT = "GAME_ACHIEVEMENT";
            public const string GAME_ITEMUNLOCK = "GAME_ITEMUNLOCK";
            public const string SAFARI_PARK_ENTER = "SAFARI_PARK_ENTER";
            public const string SAFARI_PARK_INTERACT = "SAFARI_PARK_INTERACT";
            public const string GACHA_CONTAINER = "GACHA_CONTAINER";

            //new event (pending DD approval)
            public const string GAME_BALANCE = "GAME_BALANCE";
            
            // Progress Manager
            public const string STREAK_EVENT = "WIN_STREAK_EVENT";
            public const string PREV_ANIMALS = "p_a";
            public const string PREV_ANIMALS_LIFETIME = "p_a_lt";
            public const string PREV_HARD_CURRENCY = "p_hc";
            public const string PREV_HARD_BONUS_LIFETIME = "p_hc_lt_b";
            public const string PREV_HARD_PAID_LIFETIME = "p_hc_lt_p";
            public const string PREV_HARD_USED_LIFETIME = "p_hc_lt_u";
            public const string PREV_SOFT_CURRENCY = "p_sc";
            public const string PREV_SOFT_LIFETIME = "p_sc_lt";
            public const string PREV_HATS_BONUS = "p_h_b";
            public const string PREV_HATS_LIFETIME = "p_h_lt"; 
        }

        /// <summary>
        /// Private key names for event parameters. They appear at the even positions of the
        /// alternating lists given to trackEventInternal, and isParameterListAllowed rejects a list
        /// only when one of those key positions is null.
        /// </summary>
        class Param {

            public const string EVENT_ID = "event_id";
            public const string SUB_EVENT_ID = "sub_event_id";
            public const string TASK_ID = "task_id";
            public const string TASK_REQ_QTY = "task_req_qty";
            public const string ITEM_ID = "item_id";

            public const string LEVEL_CD = "level_cd";
            public const string ITEM_SKU = "item_sku";
            public const string ROOM_ID = "room_id";
            public const string ROOM_VERSION = "room_ver";
            public const string ROUND_ID = "round_id";

            public const string ERROR_CD = "error_cd";
            public const string ERROR_DESC = "error_desc";
            public const string EXTERNAL_ERROR_CD = "external_error_cd";

            public const string CURRENCY_CD = "currency_cd";
            public const string AMOUNT = "amount";
            public const string ACHIEVEMENT_ID = "achievement_id";
            public const string STEP_NUM = "step_num";
            public const string PREMIUM_CURRENCY = "hc_bal";

            public const string GIFT_ID = "gift_id";
            public const string RECIPIENT_ID = "recipient_id";
            public const string SENDER_ID = "sender_id";
            public const string BUNDLE_ID = "bundle_id";

            public const string STARS_WON = "stars_won";
            public const string SCORE = "score";
            public const string MATCH_4 = "match_4";
            public const string MATCH_5 = "match_5";
            public const string MATCH_SQUARE = "match_square";
            public const string NO_MATCHES = "no_matches";
            public const string NUM_BOOSTER_1_USED = "num_booster_1_used";
            public const string NUM_BOOSTER_2_USED = "num_booster_2_used";
            public const string NUM_BOOSTER_3_USED = "num_booster_3_used";
            public const string NUM_EXTRA_MOVES_USED = "num_extra_moves_used";
            public const string NUM_BOOSTERS_PURCHASED = "num_boosters_purchased";
            public const string MOVES_LEFT = "moves_left";
            public const string RESULT_TYPE = "result_type";
            public const string COMBINATIONS = "combinations";
            public const string PATH_STEPS_REMAINING = "path_steps_remaining";

            public const string EGGS_REMAINING = "eggs_remaining";
            public const string PARAKEETS_REMAINING = "parakeets_remaining";
            public const string BAMBOO_REMAINING = "bamboo_remaining";
            public const string HIPPOS_LOCATIONS = "hippos_locations";
            public const string HIPPOS_DURATION = "hippos_durations";
            public const string REMAINING_ITEMS = "ri";
            public const string ROUND_DURATION = "round_duration";

            public const string CONFIG_ID = "config_id";
            public const string CONFIG_VAL = "config_val";

            public const string POPUP_CD = "popup_cd";
            public const string CLICK_CD = "click_cd";
            public const string SRC = "src";

            public const string REQUEST_ID = "request_id";
            public const string SOCIAL_REF = "social_ref";
            public const string NETWORK_ID = "network_id";
            public const string FACEBOOK_ID = "facebook_id";
            public const string USER_NAME = "user_name";
            public const string USER_GENDER = "user_gender";
            public const string USER_EMAIL = "user_email";
            public const string LAST_INVITE_REQUEST_ID = "last_invite_request_id";
            public const string INBOX_SIZE = "inbox_size";

            public const string SHARE_TYPE_CD = "share_type_cd";

            public const string SESSION_TYPE = "session_type";
            public const string BACKEND_ID = "backend_id";
            public const string TOKEN_ID = "token_id";
            public const string JUDI = "judi";
            public const string LOC = "loc";
            public const string ADVERTISER_ID = "advertiser_id";
            public const string CONNECTION_TYPE = "connection_type";
            public const string ITEM_QTY = "item_qty";

            public const string TUTORIAL_NAME = "tutorial_name";
            public const string LIVES_COUNT = "lives_count";
            public const string LEAVES = "leaves";
            public const string OWNED_ANIMALS = "owned_animals";
            public const string OBJECT_ID = "object_id";
            public const string INTERACTION_ID = "interaction_id";
            public const string RESPONSE = "response";
            public const string APU_ANIMAL = "apu_animal";
            public const string APU_METER = "apu_meter";
            public const string APU_NUM = "apu_num";
            public const string JSIZE = "jsize";
            public const string JITEM_BAL = "jitem_bal";
            public const string JITEM_PREV = "jitem_prev";

            public const string PRODUCT_SKU = "product_sku";

            public const string ITEM_TYPE = "item_type";

            public const string ITEM_BAL = "item_bal";

            public const string AD_NETWORK = "ad_network";

            public const string DATA_PARAMS = "data_params";

            public const string PARK = "park";
            public const string ANIMAL = "animal";
            public const string TASK = "task";
            public const string INDEX = "index";

            public const string DESC = "desc";
        }

        /// <summary>
        /// Key names for the store purchase payload built in GameStoreBuy and for the per-item
        /// entries made by generateProductDetails. These lists go to trackMTXInternal, not to
        /// trackEventInternal.
        /// </summary>
        public class MTX {
            public const string MARKET_ID = "market_id";
            public const string RESPONSE_CODE = "response_code";
            public const string STORE_TRANSACTION_ID = "store_transaction_id";
            public const string STORE_TRANSACTION_DETAILS = "store_transaction_id";
            public const string QUANTITY = "quantity";
            public const string PRICE = "price";
            public const string LOC_COUNTRY_CODE = "loccountry_cd";
            public const string LOC_CURR_VAL = "loccurr_val";
            public const string LOC_CURR_CODE = "loccurr_cd";
            public const string PRODUCT_DETAILS = "product_details";
            public const string ITEMS = "items";
            public const string TYPE = "type";
            public const string ITEM_QUANTITY = "quantity";
            public const string ITEM_BALANCE = "balance";
            public const string EVENT_UNIX_TM = "event_unix_tm";

        }

        /// <summary>
        /// Currency code reported in place of a resource name. GameBonusWithCurrency uses it for
        /// ResourceType.Leaves, GameItemBuy uses it for HardCurrency, and GameStoreBuy always
        /// reports it as currency_cd.
        /// </summary>
        private const string COINS = "coins";

        /// <summary>
        /// Statistics for the round in progress. RoundStart creates it and RoundEnd clears it.
        /// Every round-stat method checks it for null, so calls made outside a round change
        /// nothing.
        /// </summary>
        private RoundInfo _round; 

        #region Manager Events

        /// <summary>
        /// App Init Start.
        /// </summary>
        public void AppInitStart()
        {
            trackEventInternal(Event.APP_INIT_START);
        }

        /// <summary>
        /// App Init End.
        /// </summary>
        public void AppInitEnd()
        {
            trackEventInternal(Event.APP_INIT_END);
        }

        /// <summary>
        /// Session Data Event.
        /// The params.
        /// session_type: The type of the session.
        /// backend_id: The client id.
        /// token_id: The token id.
        /// judi: JudiManager.GetJUDI().
        /// loc: The locale.
        /// advertiser_id: The advertiser id.
        /// connection_type: Internet reachability.
        /// </summary>
        /// <param name="sessionType">Session type.</param>
        /// <param name="reachability">Reachability level.</param>
        public void SessionData(SessionType sessionType, NetworkReachability reachability, string clientId, string locale, string tokenId = "", string advertiserId = "")
        {
            // Enum arguments are sent by their ToString names. tokenId and advertiserId default to
            // an empty string, so their keys are still sent, with empty values, when callers omit
            // them.
            trackEventInternal(Event.SESSION_DATA, Param.SESSION_TYPE, sessionType.ToString(), Param.BACKEND_ID, clientId, Param.TOKEN_ID, tokenId, Param.JUDI, JudiManager.GetJUDI(), Param.LOC, locale, Param.ADVERTISER_ID, advertiserId, Param.CONNECTION_TYPE, reachability.ToString());
        }

        public void AppConfig(AppConfigType configType, string configVal)
        {
            // config_id is the enum name of configType; configVal is sent unchanged.
            trackEventInternal(Event.APP_CONFIG, Param.CONFIG_ID, configType.ToString(), Param.CONFIG_VAL, configVal);
        }

        #endregion
        #region Ad Events

        /// <summary>
        /// Tell analytics that an ad was clicked.
        /// itemId The id of the ad clicked
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public void AppItemClicked(string itemId)
        {
            // itemId must be non-null because Contains is called on it. When the id contains the
            // current ad provider's name, as ids from GetIdForAdSource do, the ad_network key is
            // added; otherwise the event carries only item, level and room.
            if (itemId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.APP_ITEM_CLICKED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.AD_NETWORK, ServiceManager.AdProvider.Name);
            }
            else
            {
                trackEventInternal(Event.APP_ITEM_CLICKED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
            }
        }

        /// <summary>
        /// Tell analytics that an ad was clicked.
        /// </summary>
        /// <param name="itemId">The id of the ad clicked</param>
        /// <param name="data">Additional params for the shown event</param>
        public void AppItemClickedWithData(string itemId, Dictionary<string, object> data)
        {
            // The ad_network branch needs a non-null itemId and non-null data. A null data
            // therefore drops ad_network even for a provider id, and the else branch still sends
            // data_params, possibly with a null value. isParameterListAllowed permits that because
            // it checks only keys.
            if (itemId != null && data != null && itemId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.APP_ITEM_CLICKED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.AD_NETWORK, ServiceManager.AdProvider.Name,Param.DATA_PARAMS,data);
            }
            else
            {
                trackEventInternal(Event.APP_ITEM_CLICKED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.DATA_PARAMS, data);
            }
        }

        /// <summary>
        /// Tell analytics that an ad showed.
        /// itemId The id of the ad clicked
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public void AppItemShowed(string itemId)
        {
            // Same provider-name test as AppItemClicked, so itemId must not be null here either.
            if (itemId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.APP_ITEM_SHOWED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.AD_NETWORK, ServiceManager.AdProvider.Name);
            }
            else
            {
                trackEventInternal(Event.APP_ITEM_SHOWED, Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
            }
        }

        #endregion
        #region Animal Events
        /// <summary>
        /// Reported as a popup click on "MultiTaskMenu" with click code "favorite". The extra
        /// data_params dictionary carries the target and source animal ids and the player's current
        /// win streak from PlayerState.
        /// </summary>
        public void AnimalFavorited(string animalId, string animalFrom) {

            int currentWinSteak = PlayerState.GetWinStreak();
            var dataParams = new Dictionary<string, object>();
            dataParams.Add("transition_to", animalId);
            dataParams.Add("transition_from", animalFrom);
            dataParams.Add("currentWinStreak", currentWinSteak);
            trackEventInternal(Event.APP_POPUP_CLICKED, Param.POPUP_CD, "MultiTaskMenu", Param.CLICK_CD, "favorite",
                               Param.ITEM_ID, $"favorite_{animalId}", Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.DATA_PARAMS, dataParams);
        }

        /// <summary>
        /// Tell analytics that the animal with the provided id was unlocked
        /// </summary>
        public void AnimalUnlocked(string animalId)
        {
            // The item id is prefixed with "CREATURE_", so animal "7" is reported as "CREATURE_7".
            trackEventInternal(Event.GAME_ITEMUNLOCK, Param.ITEM_ID, "CREATURE_" + animalId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
        }

        #endregion
        #region Level Events

        /// <summary>
        /// Level up event.
        /// </summary>
        /// <param name="levelNumber">Level number.</param>
        public void LevelUp(int levelNumber)
        {
            // room_id comes from the selected level, round_id is the attempt count recorded for
            // levelNumber (0 when there is no record), and level_cd is the clamped next
            // uncompleted level.
            trackEventInternal(Event.LEVEL_UP, Param.ROOM_ID, getRoomId(), Param.ROUND_ID, getRoundId(levelNumber), Param.LEVEL_CD, getLevelCd(), Param.PREMIUM_CURRENCY, getPremiumCurrency());            
        }

        /// <summary>
        /// Track the start of a round.
        /// </summary>
        /// <param name='levelNumber'>
        /// Level number.
        /// </param>
        /// <param name='levelVersion'>
        /// Level version.
        /// </param>
        /// <param name="animalPowerupId">ID of the Animal Power Up</param>
		public void RoundStart(int levelNumber, string levelVersion, int totalNumMoves, List<Vector2Int> heatmapPositions, string animalPowerupId)
        {
            // Replaces any earlier round data, so stats from a round that never reached RoundEnd
            // are discarded. The start time for the round-end duration is taken when this object
            // is built.
            _round = new RoundInfo(totalNumMoves, heatmapPositions, animalPowerupId);
            // level_cd here is computed the same way as in getLevelCd, but as an int so it can be
            // compared with 24 below. It is the player's progress level, not the level being
            // played.
            var level = GameManager.ClampLevelGlobal(PlayerState.MaxLevelCompleted + 1);
            // Unlike most events, room_id here is the levelNumber argument rather than
            // GameManager.SelectedLevel.
            trackEventInternal(Event.ROUND_START, Param.ROOM_ID, levelNumber.ToString(), Param.ROOM_VERSION, levelVersion, Param.ROUND_ID, getRoundId(levelNumber), Param.LEVEL_CD, level.ToString(), Param.PREMIUM_CURRENCY, getPremiumCurrency());
            
            // Progress levels 1 through 24 also send a tutorial step. For example,
            // MaxLevelCompleted 3 gives level 4, which sends "pregameLevel4_play".
            if (level <= 24) {
                TutorialStep("pregameLevel" + level.ToString() + "_play");
            }
        }

        /// <summary>
        /// Track the end of a round.
        /// </summary>
        /// <param name="levelNumber"></param>
        /// <param name="levelVersion"></param>
        /// <param name="result"></param>
        /// <param name="score"></param>
        /// <param name="movesLeft"></param>
        /// <param name="pathStepsRemaining"></param>
        /// <param name="levelRecord"></param>
        /// <param name="chestType"></param>
        public void RoundEnd(int levelNumber, string levelVersion, RoundResultType result, int score, int movesLeft, int pathStepsRemaining, LevelRecord levelRecord, ChestType chestType)
        {
            // Takes the round and clears the field in one step, so round-stat calls arriving after
            // this are ignored until the next RoundStart.
            var round = _round; _round = null; // reset for next round
            // Without a round from RoundStart or a level record, nothing is tracked, no tutorial
            // step is sent and nothing is flushed.
            if (round != null && levelRecord != null)
            {
                // Duration is wall-clock seconds since the RoundInfo was created. On a win,
                // moves_left reports the count stored by BonusTime instead of the argument: a win
                // with movesLeft 0 after BonusTime(5) reports 5, and a loss reports movesLeft as
                // given.
                var roundDurationSeconds = (DateTime.Now - round.StartTime).TotalSeconds;
                // bonus time moves left
                var displayMovesLeft = (result == RoundResultType.win) ? round.BonusTimeMovesLeft : movesLeft;
                var hippoInfo = round.getHeatmapInfo();
                // round_id is taken directly from levelRecord.Attempts, not through getRoundId.
                // stars_won comes from the level record, and the booster counts map rocket, cross
                // and rainbow to booster 1, 2 and 3 as counted by GamePowerup.
                trackEventInternal(Event.ROUND_END, Param.ROOM_ID, levelNumber.ToString(), Param.ROUND_ID, levelRecord.Attempts, Param.ROOM_VERSION, levelVersion, Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.LEVEL_CD, getLevelCd(),
                                   Param.STARS_WON, levelRecord.Stars, Param.SCORE, score,
                                   Param.MATCH_4, round.Match4Count, Param.MATCH_5, round.Match5Count, Param.MATCH_SQUARE, round.MatchSquareCount, Param.NO_MATCHES, round.ShuffleCount,
                                   Param.NUM_BOOSTER_1_USED, round.RocketUseCount, Param.NUM_BOOSTER_2_USED, round.CrossUseCount, Param.NUM_BOOSTER_3_USED, round.RainbowUseCount,
                                   Param.ROUND_DURATION, roundDurationSeconds, Param.NUM_EXTRA_MOVES_USED, round.ExtraMovesPurchasedCount, Param.NUM_BOOSTERS_PURCHASED, round.NumBoostersPurchased, Param.MOVES_LEFT, displayMovesLeft, Param.RESULT_TYPE, result.ToString(), Param.COMBINATIONS, round.CombinationCount,
                                   Param.PATH_STEPS_REMAINING, pathStepsRemaining,
                                   Param.REMAINING_ITEMS, hippoInfo, 
                                   Param.APU_ANIMAL, round.AnimalPowerupId, Param.APU_METER, round.DidAnimalPowerupMeterFill, Param.APU_NUM, round.AnimalPowerupTriggerCount);

                // Uses the played levelNumber, not the progress level, and a strict bound. Levels
                // 1 to 23 send "postgameLevelN_end"; level 24 sends nothing.
                if (levelNumber < 24)
                {
                    TutorialStep("postgameLevel" + levelNumber.ToString() + "_end");
                }

                // Flushes only when a round-end event was actually built.
                ServiceManager.M3AClient.FlushAnalytics();
            }
        }
        #endregion

        #region Match Marathon

        public void MatchMarathonRoundEnd(int score, int boardsCleared){

            // Reuses the ROUND_END name and marks the mode with event_id "MatchMarathon". It
            // neither reads nor clears _round.
            trackEventInternal(Event.ROUND_END,
                "event_id", "MatchMarathon",
                "score", score,
                "boards", boardsCleared,
                Param.LEVEL_CD, getLevelCd(),
                Param.ROOM_ID, getRoomId()
            );
        }

        public void MatchMarathonRoundStart(){
            
            // Like the round-end above, this shares ROUND_START with normal rounds and does not
            // create a RoundInfo.
            trackEventInternal(Event.ROUND_START,
                "event_id", "MatchMarathon",
                Param.LEVEL_CD, getLevelCd(),
                Param.ROOM_ID, getRoomId()
            );
        }

        #endregion 


        #region Item Events

        /// <summary>
        /// Record usage of game powerups (boosters, helpers, etc.).
        /// </summary>
        public void GamePowerup(BoosterType type)
        {
            // Booster counts go into the round only while a round is active. The event itself is
            // sent either way.
            if (_round != null)
            {
                switch (type)
                {
                    case BoosterType.ROCKET: _round.RocketUseCount++; break;
                    case BoosterType.CROSS: _round.CrossUseCount++; break;
                    case BoosterType.RAINBOW: _round.RainbowUseCount++; break;
                    // An unrecognised booster type is only logged; the GAME_POWERUP event below is
                    // still sent for it.
                    default: Log.Warning(this, "Unknown game powerup: " + type.ToString()); break;                        
                }                
            }
            // Room and round come from the selected level. item_bal is the player's stored count
            // for that booster type, and item_qty is always 1.
            var level = getCurrentLevel();
            trackEventInternal(Event.GAME_POWERUP, Param.ITEM_ID, type.ToString(), Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, level.ToString(),
                               Param.ROUND_ID, getRoundId(level), Param.ITEM_BAL, getPowerupBalance(type), Param.ITEM_QTY, 1, Param.PREMIUM_CURRENCY, getPremiumCurrency());
        }

        public void AppItemLoadStart(int levelNumber)
        {
            // Level-load variant: item_id is the level number as text. The string overload below
            // handles ad loads.
            trackEventInternal(Event.APP_ITEMLOAD_START, Param.ITEM_ID, levelNumber.ToString(), Param.LEVEL_CD, getLevelCd());
        }

        public void AppItemLoadEnd(int levelNumber)
        {
            trackEventInternal(Event.APP_ITEMLOAD_END, Param.ITEM_ID, levelNumber.ToString(), Param.LEVEL_CD, getLevelCd());
        }

        /// <summary>
        /// Record the first time an ad is loaded/shown
        /// </summary>
        /// <param name="itemId"></param>
        public void AppItemLoadStart(string itemId)
        {
            // Ad load request, tagged with item_type "sdk_request". itemId must be non-null, and
            // ad_network is added only when the id contains the provider name.
            if (itemId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.APP_ITEMLOAD_START, Param.ITEM_ID, itemId, Param.ITEM_TYPE, "sdk_request", Param.AD_NETWORK, ServiceManager.AdProvider.Name, Param.LEVEL_CD, getLevelCd());
            }
            else
            {
                trackEventInternal(Event.APP_ITEMLOAD_START, Param.ITEM_ID, itemId, Param.ITEM_TYPE, "sdk_request", Param.LEVEL_CD, getLevelCd());
            }
        }

        /// <summary>
        /// Record the response of the ad request
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="didLoad"></param>
        public void AppItemLoadEnd(string itemId, bool didLoad)
        {
            // The load result is reported as "y" or "n" under the response key.
            var adLoaded = (didLoad) ? "y" : "n";
            if (itemId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.APP_ITEMLOAD_END, Param.ITEM_ID, itemId, Param.ITEM_TYPE, "sdk_request", Param.AD_NETWORK, ServiceManager.AdProvider.Name, Param.RESPONSE, adLoaded, Param.LEVEL_CD, getLevelCd());
            }
            else
            {
                trackEventInternal(Event.APP_ITEMLOAD_END, Param.ITEM_ID, itemId, Param.ITEM_TYPE, "sdk_request", Param.RESPONSE, adLoaded, Param.LEVEL_CD, getLevelCd());
            }
        }

        #endregion
        #region Popup Events

        /// <summary>
        /// The ClickType overload sends the enum name; the string overload sends clickType as
        /// given.
        /// </summary>
        public void AppPopupClicked(string popupCode, ClickType clickType)
        {
            trackEventInternal(Event.APP_POPUP_CLICKED, Param.POPUP_CD, popupCode, Param.CLICK_CD, clickType.ToString(), Param.LEVEL_CD, getLevelCd());
        }

        public void AppPopupClicked(string popupCode, string clickType)
        {
            trackEventInternal(Event.APP_POPUP_CLICKED, Param.POPUP_CD, popupCode, Param.CLICK_CD, clickType, Param.LEVEL_CD, getLevelCd());
        }

        /// <summary>
        /// Adds product_sku so store popups can be tied to the product that was clicked.
        /// </summary>
        public void AppPopupClicked(string popupCode, string sku, ClickType clickType)
        {
            trackEventInternal(Event.APP_POPUP_CLICKED, Param.POPUP_CD, popupCode, Param.PRODUCT_SKU, sku, Param.CLICK_CD, clickType.ToString(), Param.LEVEL_CD, getLevelCd());
        }

        public void AppPopupShowed(string popupCode, string popupSource)
        {
            // These two safari dialog codes are never reported as shown; the method returns before
            // tracking.
            if (popupCode == "GenericSafariDialog" || popupCode == "GenericSafariDialogReversed")
                return;
            trackEventInternal(Event.APP_POPUP_SHOWED, Param.POPUP_CD, popupCode,Param.LEVEL_CD, getLevelCd(), Param.SRC, popupSource);
        }

        #endregion
        #region Error Events

        /// <summary>
        /// Application errors.
        /// </summary>
        public void AppError(string errorCode, string errorDescription)
        {
            // external_error_cd is always sent as 0.
            trackEventInternal(Event.APP_ERROR, Param.ERROR_CD, errorCode, Param.ERROR_DESC, errorDescription, 
                               Param.EXTERNAL_ERROR_CD, 0);            
        }

        #endregion

        #region Transition Events

        public void SoftLaunchTransition(Dictionary<string, object> prevData)
        {
            // Nothing is sent for null prevData. Otherwise jsize is the entry count and the whole
            // dictionary is sent under jitem_prev.
            if (prevData != null) { 
                trackEventInternal(Event.TRANSITION_SOFT_LAUNCH, Param.LEVEL_CD, getLevelCd(), Param.PREMIUM_CURRENCY, getPremiumCurrency(), 
                               Param.JSIZE, prevData.Count, Param.JITEM_PREV, prevData);
            }            
        }


        #endregion

        #region Game Achievement Events

        public void AnimalRankAchievement(string animalId, int rankNumber)
        {
            // The achievement id is built from its parts: animal "lion", rank 3 gives
            // "lion_rank_3".
            gameAchievement(animalId + "_rank_" + rankNumber);
        }

        public void AnimalDecorationAchievement(string animalId, int decorationNumber)
        {
            gameAchievement(animalId + "_decoration_" + decorationNumber);
        }

        //Because of unclear specifications for these landmark events this is as generic as possible.
        void gameAchievement(string achievementId)
        {
             // Shared sender for the rank and decoration achievements. It sends only level, room
             // and achievement id, with no item or amount.
             trackEventInternal(Event.GAME_ACHIEVEMENT, 
                                Param.LEVEL_CD, getLevelCd(), 
                                Param.ROOM_ID, getRoomId(), 
                                Param.ACHIEVEMENT_ID, achievementId);
        }

        /// <summary>
        /// Parameterized GAME_ACHIEVEMENT event
        /// Required parameters: achievement id
        /// Optional parameters: item id, amount
        /// </summary>
        /// <param name="achievementId"> Achievement Id</param>
        /// <param name="itemId">Item Id</param>
        /// <param name="amount">Amount</param>
        public void GameAchievement(string achievementId, string itemId, string amount)
        {
            // The item id goes under currency_cd, and amount is a string passed through unchanged.
            trackEventInternal(Event.GAME_ACHIEVEMENT, Param.CURRENCY_CD, itemId, Param.AMOUNT, amount, 
                               Param.LEVEL_CD, getLevelCd(), 
                               Param.ROOM_ID, getRoomId(), 
                               Param.ACHIEVEMENT_ID, achievementId);
        }

#endregion

        #region Piggy Bank Events

        public void PiggyBankStart()
        {
            int tmpDate = 0;
            // task_id is today's date as an eight-digit year-month-day number, so every call on
            // the same day shares one task id. If the parse fails, it stays 0.
            int.TryParse(DateTime.Now.ToString("yyyyMMdd"), out tmpDate);
            trackEventInternal(Event.TASK_START, Param.EVENT_ID, "piggy_bank", Param.SUB_EVENT_ID,"standard", Param.TASK_ID, tmpDate, Param.TASK_REQ_QTY, GameConfig.instance.PiggyBank.MaxCoins, Param.LEVEL_CD, getLevelCd());
        }
        public void PiggyBankUpdate() {
            int tmpDate = 0;
            int.TryParse(DateTime.Now.ToString("yyyyMMdd"), out tmpDate);
            // Same day-based task id as PiggyBankStart. The current coin count is sent under the
            // score key next to the configured maximum.
            trackEventInternal(Event.TASK_UPDATE, Param.EVENT_ID, "piggy_bank", Param.SUB_EVENT_ID, "standard", Param.TASK_ID, tmpDate, Param.TASK_REQ_QTY, GameConfig.instance.PiggyBank.MaxCoins, Param.LEVEL_CD, getLevelCd(), Param.SCORE, PiggyBankManager.GetCoins());
        }
        public void TaskUpgradeButtonPressed(int parkIndex, string task, string animal, int index)
        {
            // Reported as a MultiTaskMenu popup click with click code "task". The park and slot
            // indices are sent as strings.
            trackEventInternal(Event.APP_POPUP_CLICKED, Param.PARK, parkIndex.ToString(), Param.TASK, task, Param.ANIMAL, animal, Param.INDEX, index.ToString(), Param.POPUP_CD, "MultiTaskMenu", Param.CLICK_CD, "task", Param.LEVEL_CD, getLevelCd());
        }
        #endregion

        #region Tutorial Events

        public void TutorialSkip(TutorialStep step)
        {
            // Sends only the numeric step value, with no level or room.
            trackEventInternal(Event.GAME_TUTORIALSKIP, Param.STEP_NUM, (int)step);
        }

        /// <summary>
        /// Track each tutorial step, keeping track of the room and level.
        /// </summary>
        public void TutorialStep(TutorialStep step, string name)
        {
            // Forwards the enum's integer value with an empty description.
            this.TutorialStep((int)step, name, string.Empty);
        }

        public void TutorialStep(int step, string name, string desc)
        {
            trackEventInternal(Event.GAME_TUTORIALSTEP, Param.STEP_NUM, step, Param.TUTORIAL_NAME, name, 
                               Param.DESC, desc, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
        }

        public void TutorialStep(string desc)
        {
            // Description-only form used by RoundStart and RoundEnd; it sends no step number or
            // name.
            trackEventInternal(Event.GAME_TUTORIALSTEP, Param.DESC, desc, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
        }
#endregion
#region Social Events

        /// <summary>
        /// Social action when friends asked for a gift.
        /// </summary>
        /// <param name="friendIds">Friends listl.</param>
        /// <param name="itemId">Gift Id.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="requestId">Request identifier.</param>
        public void SocialAskGift(string[] friendIds, string itemId, int amount, string requestId) {
		    // A null friend list or null item ends the call with a warning and sends no event.
		    if (friendIds == null) {
			    Log.Warning(this, "Friends are null!");
			    return;
            }
		    if (itemId == null) {
			    Log.Warning(this, "Gift is null!");
			    return;
		    }

            // One event per recipient, so an empty array sends nothing. The item id fills both
            // gift_id and currency_cd.
            foreach (string id in friendIds) {
                trackEventInternal(Event.SOCIAL_ASKGIFT, 
                                   Param.GIFT_ID, itemId, Param.RECIPIENT_ID, id, Param.CURRENCY_CD, itemId,
                                   Param.AMOUNT, amount, 
                                   Param.LEVEL_CD, getLevelCd(), 
                                   Param.ROOM_ID, getRoomId(), 
                                   Param.REQUEST_ID, requestId);
            }
	    }

        /// <summary>
        /// Social Interaction Click
        /// </summary>
        /// <param name="reference">What got clicked</param>
        public void SocialClick(SocialReferenceType reference)
        {
            trackEventInternal(Event.SOCIAL_CLICK, Param.SOCIAL_REF, reference.ToString(), Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd());
        }

        /// <summary>
        /// Track an event for succesful social connection.  An example of the main connection method could be to Facebook.
        /// Gender, email and last invite are all optional.
        /// </summary>
        /// <param name="network">The social network to which the user connected.</param>
        /// <param name="facebookId">The social network id for the player.</param>
        /// <param name="userName">The name of the user as much as possible, these parts must be multiple attributes.</param>
        /// <param name="userGender">The social network gender for the player (in whatever format they have), optional.</param>
        /// <param name="reference">The reference point that the connection happened from.</param>
        /// <param name="userEmail">The email of the player from the social network, optional.</param>
        /// <param name="lastInviteRequestId">The last invite id from a social request, optional because it is difficult to supply properly to analytics at this time.</param>
        public void SocialConnect(SocialNetworkType network, string facebookId, string userName, string userGender, string userEmail, SocialReferenceType reference, string lastInviteRequestId)
        {
            // All values are sent as given. Optional ones may be null, which
            // isParameterListAllowed accepts because only key positions are checked.
            trackEventInternal(Event.SOCIAL_CONNECT, Param.NETWORK_ID, network.ToString(), Param.FACEBOOK_ID, facebookId, Param.USER_NAME, userName, Param.USER_GENDER, userGender, Param.USER_EMAIL, userEmail,
                               Param.SOCIAL_REF, reference.ToString(), 
                               Param.LAST_INVITE_REQUEST_ID, lastInviteRequestId,
                               Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd());
        }

        /// <summary>
        /// Track the start of a social connection attempt.
        /// </summary>
        /// <param name="reference">The reference point from which the action was started.</param>
        public void SocialConnectStart(SocialReferenceType reference)
        {
            trackEventInternal(Event.SOCIAL_CONNECT_START, Param.SOCIAL_REF, reference.ToString(), Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd());
        }

        /// <summary>
        /// Track the sending of social invites
        /// </summary>
        /// <param name="friendIds">The list of friends to receive the invite.</param>
        /// <param name="requestId">The request id.</param>
        public void SocialInvite(string[] friendIds, string requestId)
        {
            // One invite event per friend id. A null list is logged and sends nothing.
            if (friendIds != null)
            {
                foreach (string id in friendIds)
                {
                    trackEventInternal(Event.SOCIAL_INVITE, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.REQUEST_ID, requestId, Param.RECIPIENT_ID, id);
                }
            }
            else
            {
                Log.Warning(this, "Friends are null!");
            }
        }

        /// <summary>
        /// Track the sending of social gifts
        /// </summary>
        /// <param name="friendIds">The list of friends to receive the gift.</param>
        /// <param name="requestId">The request id.</param>
        public void SocialSendGift(string[] friendIds, string requestId, string itemId, int amount)
        {
            // Null friends or a null item stop the call before any event. amount is accepted but
            // not part of the sent data.
            if (friendIds == null)
            {
                Log.Warning(this, "Friends are null!");
                return;
            }

            if (itemId == null)
            {
                Log.Warning(this, "Gift is null!");
                return;
            }

            foreach (string id in friendIds)
            {
                trackEventInternal(Event.SOCIAL_SENDGIFT, Param.GIFT_ID, itemId, Param.RECIPIENT_ID, id, Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd(), Param.REQUEST_ID, requestId);
            }
        }
#endregion
    
        #region Economy Events

        public void SocialReceiveGift(string senderId, string itemId, int amount)
        {
            // Only the sender is checked for null; a null itemId is sent as null values.
            if (senderId == null)
            {
                Log.Warning(this, "Sender is null!");
                return;
            }
            // The item id fills both gift_id and currency_cd. inbox_size is the mail count at the
            // time of the call.
            var credit = itemId;   
            trackEventInternal(Event.SOCIAL_RECEIVEGIFT, Param.GIFT_ID, credit, Param.SENDER_ID, senderId, Param.CURRENCY_CD, credit, 
                                Param.AMOUNT, amount, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), Param.INBOX_SIZE, getMailCount(),
                                Param.PREMIUM_CURRENCY, getPremiumCurrency());
        }

        /// <summary>
        /// Track a social share action.
        /// </summary>
        /// <param name="shareType">The type of share that was performed.</param>
        public void SocialShare(SocialShareType shareType)
        {
            trackEventInternal(Event.SOCIAL_SHARE, Param.SHARE_TYPE_CD, shareType.ToString(), Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId());
        }

#region Economy Events
        /// <summary>
        /// Track item bonus with the requested currency.
        /// </summary>
        /// <param name="addReason">The event that caused the grant of the bonus currency.</param>
        /// <param name="currency">The currency type that was bonused.</param>
        /// <param name="amount">The amount bonused.</param>
        public void GameBonusWithCurrency(string addReason, ResourceType currency, int amount)
        {
            string credit;
            // Leaves are reported under the COINS code; every other resource uses its enum name.
            if (currency == ResourceType.Leaves)
            {
                credit = COINS;
            }
            else
            {
                credit = currency.ToString();
            }

            // addReason must be non-null. It is sent as both item_id and bundle_id, and ad_network
            // is added when it names the current ad provider.
            if (addReason.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.GAME_BONUS, Param.ITEM_ID, addReason, Param.LEVEL_CD, getLevelCd(), Param.CURRENCY_CD, credit, Param.AMOUNT, amount,
                    Param.ITEM_QTY, 1, Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.BUNDLE_ID, addReason, Param.AD_NETWORK, ServiceManager.AdProvider.Name);
            }
            else
            {
                trackEventInternal(Event.GAME_BONUS, Param.ITEM_ID, addReason, Param.LEVEL_CD, getLevelCd(), Param.CURRENCY_CD, credit, Param.AMOUNT, amount,
                    Param.ITEM_QTY, 1, Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.BUNDLE_ID, addReason);
            }
        }

        /// <summary>
        /// Track item bonus without a currency grant.
        /// </summary>
        /// <param name="itemId">The item name or core.</param>
        /// <param name="itemAmount">The item amount.</param>
        /// <param name="bundleId">The bundle id or descriptor.</param>
        public void GameBonusWithoutCurrency(string bundleId, string itemId, int itemAmount)
        {
            // bundleId must be non-null. Provider bundles are checked first, so an ad-granted
            // Leaves bonus takes this branch and gets no item_bal.
            if (bundleId.Contains(ServiceManager.AdProvider.Name))
            {
                trackEventInternal(Event.GAME_BONUS, Param.BUNDLE_ID, bundleId, Param.ITEM_ID, itemId, Param.ITEM_QTY, itemAmount,
                                   Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd(), Param.CURRENCY_CD, string.Empty, 
                                   Param.AMOUNT, string.Empty,
                                   Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.AD_NETWORK, ServiceManager.AdProvider.Name);
            }
            else if(itemId == ResourceType.Leaves.ToString()){
                // Leaves bonuses not from an ad add item_bal from PlayerState's leaves balance.
                // They also carry ad_network, even though their bundle id does not contain the
                // provider name.
                trackEventInternal(Event.GAME_BONUS, Param.BUNDLE_ID, bundleId, Param.ITEM_ID, itemId, Param.ITEM_QTY, itemAmount,
                                Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd(), Param.CURRENCY_CD, string.Empty, 
                                Param.AMOUNT, string.Empty,
                                Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.ITEM_BAL, getLeavesBalance(), Param.AD_NETWORK, ServiceManager.AdProvider.Name);
            }
            else
            {
                trackEventInternal(Event.GAME_BONUS, Param.BUNDLE_ID, bundleId, Param.ITEM_ID, itemId, Param.ITEM_QTY, itemAmount,
                                   Param.ROOM_ID, getRoomId(), Param.LEVEL_CD, getLevelCd(), Param.CURRENCY_CD, string.Empty, 
                                   Param.AMOUNT, string.Empty,
                                   Param.PREMIUM_CURRENCY, getPremiumCurrency());
            }
        }
        
        /// <summary>
        /// Track in store purchasing.
        /// </summary>
        /// <param name="itemSku">The item skew.</param>
        /// <param name="hardCurrencyAmount">The hard currency amount paid.</param>
        /// <param name="receipt">The platform store receipt.</param>
        /// <param name="transactionId">The MTX transaction id.</param>
        /// <param name="transactionDetails">The transaction details and signature from the store.</param>
        /// <param name="localizedPrice">Localized price.</param>
        /// <param name="purchasedItems">Purchased items.</param>
        public void GameStoreBuy(String itemSku, int hardCurrencyAmount, string receipt, string transactionId, string transactionDetails, string localizedPrice, List<RedeemableItem> purchasedItems)
        {
            // The GAME_STOREBUY event is sent before the price is parsed, so it goes out even if
            // parsing or region lookup fails. currency_cd is always COINS, and amount is the hard
            // currency granted.
            trackEventInternal(Event.GAME_STOREBUY, Param.CURRENCY_CD, COINS, Param.AMOUNT, hardCurrencyAmount,
                                Param.ITEM_SKU, itemSku, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), MTX.STORE_TRANSACTION_ID, transactionId,
                                Param.PREMIUM_CURRENCY, getPremiumCurrency());
            double priceAmount = 0.0;
            try
            {
                // Parses with the current culture and currency style, so a string with the
                // culture's own currency symbol parses directly. localizedPrice must be non-null
                // because only FormatException is caught.
                priceAmount = Double.Parse(localizedPrice, NumberStyles.Currency);
            }
            catch (System.FormatException e)
            {
                Log.Error(this, e.Message);
                // Fallback keeps only digits, '.' and ',' before parsing again. "1.99 USD" becomes
                // "1.99" and then 1.99. A string with no digits becomes empty, that parse fails,
                // and priceAmount stays 0.0.
                string cleaned = string.Empty; 
                for(int i = 0; i < localizedPrice.Length; i++)
                {
                    var ch = localizedPrice[i];
                    if (char.IsNumber(ch) || ch == '.' || ch == ','){
                        cleaned = cleaned + ch;
                    }
                }
                try {
                    priceAmount = Convert.ToDouble(cleaned);
                } catch (System.FormatException e1) {
                    Log.Error(this, e1.Message);
                }
                 
            }

            // The country is the last '-' segment of the locale, so "en-US" gives "US". A locale
            // without '-' is used whole.
            var localeInfo = Locale.GetLocale().Split('-');
            var country = localeInfo[localeInfo.Length - 1];
            var localCurrency = ServiceManager.AppStore.LocalCurrencyCode;          
            RegionInfo getRegionInfo = null;
            try
            {
                // The RegionInfo constructor throws for an unknown region name. The bare catch
                // logs the error, leaves the region null and keeps the store's currency code.
                getRegionInfo = new RegionInfo(country);
            }
            catch
            {
                Log.Error(this, "Country code is invalid for region info");
            }
            // The region's ISO currency code ("US" gives "USD") replaces the store's code when it
            // is shorter than 4 characters. Otherwise a short local symbol is tried, and failing
            // both the store's LocalCurrencyCode is kept.
            if (getRegionInfo != null && getRegionInfo.ISOCurrencySymbol != null)
            {
                if (getRegionInfo.ISOCurrencySymbol.Length < 4)
                {
                    localCurrency = getRegionInfo.ISOCurrencySymbol;
                }
                else if (getRegionInfo.CurrencySymbol.Length < 4)
                {
                    localCurrency = getRegionInfo.CurrencySymbol;
                }
            }

            // The product id is the SKU, quantity is always 1, the raw localized string is sent as
            // price beside the parsed number, and product_details may be null when no items were
            // passed.
            trackMTXInternal(itemSku, MTX.QUANTITY, 1,
                                      MTX.STORE_TRANSACTION_ID, transactionDetails, MTX.RESPONSE_CODE, receipt, MTX.MARKET_ID, getMtxAppStore(),
                                      MTX.PRICE, localizedPrice, MTX.LOC_COUNTRY_CODE, country,
                                      MTX.LOC_CURR_CODE, localCurrency, MTX.LOC_CURR_VAL, priceAmount, MTX.PRODUCT_DETAILS, generateProductDetails(purchasedItems));

            // Sent after both the event and the purchase record so that both are flushed together.
            ServiceManager.M3AClient.FlushAnalytics(); // Flush it immediately in case the user closes.
        }

        /// <summary>
        /// Track in game item buying.
        /// </summary>
        /// <param name="currency">The currency used to purchase.</param>
        /// <param name="currencyCost">The amount of currency spent.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="itemAmount">The amount of the item that the user recieved.</param>
        /// <param name="itemBalance">The amount of the item that the user has remaining after this transaction.</param>
        /// <param name="bundleId">The bundle id granted from this purchase</param>
        public void GameItemBuy(ResourceType currency, int currencyCost, string itemId, int itemAmount, int itemBalance, string bundleId)
        {
            int leavesBalance = PlayerState.GetLeavesBalance();
            // Converts the currency enum to its name and forwards to the string overload, which
            // maps hard currency to COINS.
            GameItemBuy(currency.ToString(), currencyCost, leavesBalance ,itemId, itemAmount, itemBalance, bundleId);
        }

        public void GameItemBuy(string currency, int currencyCost, int leavesBalance, string itemId, int itemAmount, int itemBalance, string bundleId)
        {
            // Case-insensitive match on the enum name, so "hardcurrency" is also reported as
            // COINS; other names pass through unchanged.
            if (currency.Equals(ResourceType.HardCurrency.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                currency = COINS;
            }

            trackEventInternal(Event.GAME_ITEMBUY, Param.CURRENCY_CD, currency, Param.AMOUNT, currencyCost, 
                               Param.ITEM_ID, itemId, Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), 
                               Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.BUNDLE_ID, bundleId, 
                               Param.ITEM_QTY, itemAmount,
                               Param.ITEM_BAL, itemBalance);
        }

#endregion
#region Safari Mini-Game Events
        public void SafariParkEnter()
        {
            // Lives come from DeviceState, and the owned-animal count from PlayerState's unlocked
            // animals.
            trackEventInternal(Event.SAFARI_PARK_ENTER,Param.LIVES_COUNT, getLivesCount(), Param.OWNED_ANIMALS, getOwnedAnimals(), Param.LEVEL_CD, getLevelCd());
        }

        public void SafariParkInteract(SafariParkInteraction interaction, string animalId)
        {
            trackEventInternal(Event.SAFARI_PARK_INTERACT, Param.INTERACTION_ID, interaction.ToString(), Param.OBJECT_ID, animalId, Param.LIVES_COUNT, getLivesCount(), Param.OWNED_ANIMALS, getOwnedAnimals(), Param.LEVEL_CD, getLevelCd());                               
        }
#endregion

        public void GachaContainer(ChestSource source, ChestType type)
        {
            // The literal "src" is the same key as Param.SRC. Both values are enum names, and no
            // level or room is sent.
            trackEventInternal(Event.GACHA_CONTAINER, "src", source.ToString(), Param.ITEM_ID, type.ToString()); 
        }

        public void GameBalance(DataDictionary items)
        {
            // Null items send nothing. Otherwise jsize is the entry count and the dictionary goes
            // under jitem_bal.
            if (items != null)
            {
                trackEventInternal(Event.GAME_BALANCE, Param.PREMIUM_CURRENCY, getPremiumCurrency(), Param.LEVEL_CD, getLevelCd(), Param.ROOM_ID, getRoomId(), 
                                   Param.JSIZE, items.Count, Param.JITEM_BAL, items);    
            }           
        }

#endregion

        /// <summary>
        /// Common path for every non-purchase event. A malformed list is logged with its reason but
        /// is still wrapped and sent, and each sent event is also logged at debug level as JSON.
        /// </summary>
        void trackEventInternal(string eventId, params object[] parameters)
        {
            if (!isParameterListAllowed(parameters))
            {
                Log.Error(this, "Parameter list error:" + getParameterError(parameters));
            }
            // parameters is the alternating key/value array built by the caller, for example
            // ("item_id", "X", "level_cd", "5").
            var data = Data.Obj(parameters);
            ServiceManager.M3AClient.TrackEvent(eventId, data);
            Log.Debug(this, "Analytics event triggered: " + eventId+ "\n" + JSON.Stringify(data));
        }

        /// <summary>
        /// Same validation, wrapping and logging as trackEventInternal, but the data goes to the
        /// client's TrackMTX under the product id instead of an event name.
        /// </summary>
        void trackMTXInternal(string productId, params object[] parameters)
        {
            if (!isParameterListAllowed(parameters))
            {
                Log.Error(this, "Parameter list error: " + getParameterError(parameters));
            }
            var data = Data.Obj(parameters);
            ServiceManager.M3AClient.TrackMTX(productId, data);
            Log.Debug(this, "Analytics MTX event triggered: " + productId + "\n" + JSON.Stringify(data));
        }

        /// <summary>
        /// Accepts a non-null, even-length list whose key positions (0, 2, 4 …) are all non-null;
        /// null values at odd positions are allowed.
        /// </summary>
        bool isParameterListAllowed(params object[] parameters)
        {
            int counter = 0;
            // The lambda increments counter as Any walks the array, so counter is each element's
            // index. Any stops at the first null key. Example: ("a", null, "b", 1) passes, and
            // (null, 1) fails.
            return parameters != null 
                  && !Enumerable.Any(parameters, p => {bool itemFail = (p == null && counter % 2 == 0); counter++; return itemFail; }) 
                  && parameters.Length % 2 == 0;
        }

        /// <summary>
        /// Builds the message logged by the track helpers and returns an empty string when it finds
        /// nothing to report.
        /// </summary>
        string getParameterError(params object[] parameters)
        {
            string error = string.Empty;
            if (parameters == null)
            {
                error = "(Parameter list is null)";
            }
            else
            {
                // Unlike isParameterListAllowed, this lists every null position, keys and values
                // alike. The odd-length check runs only when there are no nulls at all, so a list
                // with a null value and odd length reports only the null.
                var noNulls = Enumerable.Any(parameters, p => p == null);
                if (noNulls)
                {
                    for (int paramIndex = 0; paramIndex < parameters.Length; paramIndex++)
                    {
                        if (parameters[paramIndex] == null)
                        {
                            error += "(Parameter " + paramIndex + " is null)";
                        }
                    }
                }
                else
                {
                    if (parameters.Length % 2 != 0)
                    {
                        error = "(Parameter list is odd.  Needs one parameter type per value.)";
                    }
                }
            }
            return error;
        }

        #region Round Stats

        /// <summary>
        /// Counts special matches for the round-end report. Four in a row or column counts as
        /// match_4, a square as match_square, and both five and six-or-seven matches count as
        /// match_5. Other types are ignored.
        /// </summary>
        public void ComboMatch(MatchCombo combo)
		{
			// Track the basic matches for analytics purposes.
			if (_round != null && combo != null)
			{
				if (combo.type == MatchCombo.MatchTypes.MATCH_4_COLUMN || combo.type == MatchCombo.MatchTypes.MATCH_4_ROW)
				{
					_round.Match4Count++;
				}

				if (combo.type == MatchCombo.MatchTypes.MATCH_4_SQUARE)
				{
					_round.MatchSquareCount++;
				}

				if (combo.type == MatchCombo.MatchTypes.MATCH_5 || combo.type == MatchCombo.MatchTypes.MATCH_6_7)
				{
					_round.Match5Count++;
				}
			}
		}

		/// <summary>
		/// Each powerup combination adds one to the combinations value sent at round end.
		/// </summary>
		public void PowerupCombine()
		{
			if (_round != null)
			{
				_round.CombinationCount++;
			}
		}

		/// <summary>
		/// Adds the number of moves bought, not the number of purchases, so two purchases of 5
		/// report 10.
		/// </summary>
		public void MovesPurchased(int numMoves)
		{
			if (_round != null)
			{
				_round.ExtraMovesPurchasedCount += numMoves;
			}
		}

		public void Shuffle()
		{
			if (_round != null)
			{
				_round.ShuffleCount++;
			}
		}

		/// <summary>
		/// Stores the moves left when bonus time starts. RoundEnd reports this value instead of its
		/// own argument when the round is won, and a later call overwrites it.
		/// </summary>
		public void BonusTime(int movesLeft)
		{
			if (_round != null)
			{
				_round.BonusTimeMovesLeft = movesLeft;
			}
		}

		/// <summary>
		/// Popsicle, gold and waffle collections are recorded through the round's parakeet, gold
		/// and bamboo flags respectively, and they feed the remaining-items data built by
		/// getHeatmapInfo at round end.
		/// </summary>
		public void PopsicleCollected(Vector2Int position)
		{
			if (_round != null)
			{
				_round.FlagParakeetAsCollected(position);
			}
		}

		public void GoldCollected(Vector2Int position)
		{
			if (_round != null)
			{
				_round.FlagGoldAsCollected(position);
			}
		}

		public void WaffleCollected(Vector2Int position)
		{
			if (_round != null)
			{
				_round.FlagBambooAsCollected(position);
			}
		}

		/// <summary>
		/// Track a hippo spawning during a round, keeping track of where and when it happened.
		/// </summary>
		/// <param name="position">Row/Column of grid the hippo spawned in.</param>
		public void HippoSpawned(Vector2Int position)
		{
			// Records where a hippo appeared together with the number of moves made so far, which
			// is 0 when no board model is available.
			if(_round != null)
			{
                int movesMade = getMovesMade();
                _round.AddHippoSpawn(position, movesMade);
            }
		}

		/// <summary>
		/// Track a hippo despawning during a round, keeping track of where and when it happened.
		/// </summary>
		/// <param name="position">Row/Column of grid the hippo despawned in.</param>
		public void HippoDespawned(Vector2Int position)
		{
			// Same move-count timing as HippoSpawned, so the spawn and despawn moves can be paired
			// in the round-end data.
			if(_round != null)
			{
                int movesMade = getMovesMade();
                _round.AddHippoDespawn(position, movesMade);
			}
		}

        /// <summary>
        /// Sets a flag that stays true for the rest of the round and is reported as apu_meter.
        /// </summary>
        public void RecordAnimalPowerupMeterFilled()
        {
            if (_round != null)
            {
                _round.DidAnimalPowerupMeterFill = true;
            }
        }

        /// <summary>
        /// Each trigger adds one to the apu_num value sent at round end.
        /// </summary>
        public void IncrementAnimalPowerupTriggerCount()
        {
            if (_round != null)
            {
                _round.AnimalPowerupTriggerCount++;
            }
        }
		#endregion

	#region common functions

		/// <summary>
		/// Ad ids built here contain the provider name, so the ad events above add the ad_network
		/// key for them. For example, source Rewarded with provider name P gives "Rewarded - P".
		/// </summary>
		public string GetIdForAdSource(AdSource adSource)
		{
			return adSource.ToString() + " - " + ServiceManager.AdProvider.Name;
		}

		static string getLevelCd()
		{
			// The level after the highest completed one, clamped by GameManager. With
			// MaxLevelCompleted 9, level_cd is "10" unless the clamp changes it.
			return GameManager.ClampLevelGlobal(PlayerState.MaxLevelCompleted + 1).ToString(); 
		}

		/// <summary>
		/// Get the currently selected level.
		/// </summary>
		static int getCurrentLevel()
		{      
            // The selected level is used as the room for most events, so it can differ from
            // level_cd when the player replays an earlier level.
            return GameManager.SelectedLevel;
		}

		static string getRoomId()
		{
			return getCurrentLevel().ToString();
		}

		static int getRoundId(int levelNumber)
		{             
            // Number of recorded attempts for the level, or 0 when PlayerState has no record for
            // it.
            int roundNum = 0;
            LevelRecord levelRecord = PlayerState.GetLevelRecord(levelNumber);
            if (levelRecord != null)
            {
				roundNum = levelRecord.Attempts;
            }
			return roundNum;
		}

		static string getPremiumCurrency()
		{
			// The hard currency balance as text, sent under the hc_bal key.
			return PlayerState.GetHardCurrency().ToString();
		}


		static int getPowerupBalance(BoosterType type)
		{
			// Current stored count for the given booster type.
			return PlayerState.GetPowerups(type);
		}

		static int getMovesMade()
		{
            int movesMade = 0;
            // Returns 0 when no board or moves model exists, for example outside a game board.
            if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null)
            {
				movesMade = BoardUtil.InGameModel.MyMovesModel.MovesMade;
            }
            return movesMade;
        }

		static int getMailCount()
		{
			return ServiceManager.Mail.Count;
		}

		static string getMtxAppStore()
		{
			return ServiceManager.AppStore.AnalyticsId;
		}

		static int getOwnedAnimals()
		{
			return PlayerState.GetUnlockedAnimalCount();
		}

		static int getLeavesBalance()
		{
			return PlayerState.GetLeavesBalance();
		}

		static int getLivesCount()
		{
			return DeviceState.GetLives();
		}

		/// <summary>
		/// Adds the purchased amount to the round's booster total; nothing is recorded outside a
		/// round.
		/// </summary>
		public void BoosterPurchased(int amount)
		{
			if (_round != null)
			{
				_round.NumBoostersPurchased += amount;
			}
		}

		/// <summary>
		/// Builds the product_details payload for purchases, containing per-item type, quantity and
		/// balance plus room, level and round at purchase time.
		/// </summary>
		Dictionary<string, object> generateProductDetails(List<RedeemableItem> purchasedItems)
		{
			Dictionary<string, object> productDetails = null;
			// A null or empty list returns null, and trackMTXInternal then sends product_details
			// with a null value.
			if (purchasedItems != null && purchasedItems.Count > 0)
			{
				productDetails = new Dictionary<string, object>();
				// The array keeps the list's length and order; a null entry leaves a null slot at
				// the same index.
				object[] items = new object[purchasedItems.Count];
				for (int i = 0; i < purchasedItems.Count; i++)
				{
					if (purchasedItems[i] != null)
					{
						items[i] = Data.Obj(MTX.TYPE, purchasedItems[i].Type, MTX.ITEM_QUANTITY, purchasedItems[i].Amount, MTX.ITEM_BALANCE, purchasedItems[i].Balance);
					}
				}
				// Items are stored as one array under the items key. For two items it holds two
				// Data objects, each with type, quantity and balance.
				productDetails.Add(MTX.ITEMS, items);

				string roomId = getRoomId();
				productDetails.Add(Param.ROOM_ID, roomId);

				productDetails.Add(Param.LEVEL_CD, getLevelCd());
				// round_id is the attempt count of the selected level, looked up at the moment of
				// purchase.
				productDetails.Add(Param.ROUND_ID, getRoundId(getCurrentLevel()));
			}
			return productDetails;
		}

		#endregion
	}
}
