/// <summary>
/// Collects string labels used to name items in analytics. They cover survey popups (invite
/// friends, send lives, ask for lives), ad popups for out of lives, out of moves and pregame, and
/// the APU test popup and APU animal. There is also a rank-up exchange label, the LEVEL_ and
/// CREATURE_ prefixes, and an SDK request label.
/// </summary>
public class AnalyticsItem
{
    #region Survey Const
    public const string INVITE_FRIENDS_POPUP = "InviteFriendsPopup";
    public const string SEND_LIVES_POPUP = "SendLivesPopup";
    public const string ASK_FOR_LIVES_POPUP = "AskForLivesPopup";
    #endregion Survey Const

    // Adcolony popup types
    public const string ADCOLONY_OUT_OF_LIVES_POPUP    = "AdOutOfLives";
    public const string ADCOLONY_OUT_OF_MOVES_POPUP    = "AdOutOfMoves";
    public const string ADCOLONY_PREGAME_POPUP         = "AdPregame";

    // APU test popup
    public const string APU_TEST_POPUP                 = "apu_test";

    // APU Animals
    public const string APU_ANIMAL                     = "apu_animal";

    public const string RANK_UP_EXCHANGE               = "RankUp";

    public const string LEVEL_PREFIX                   = "LEVEL_";

    public const string CREATURE_PREFIX                = "CREATURE_";

    public const string SDK_REQUEST                    = "sdk_request";
}
