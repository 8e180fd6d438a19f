using UnityEngine;

/// <summary>
/// Values run 0 to 2: Invite, SendGift, RequestGift.
/// </summary>
public enum RequestLogType { Invite, SendGift, RequestGift }

public enum SocialNetworkType
{
    /// <summary>
    /// FB is the only member.
    /// </summary>
    FB
};

/// <summary>
/// Values are implicit, so inserting a member shifts every later reference type.
/// </summary>
public enum SocialReferenceType
{
    Developer,                  // When calling Login from the code, like #connectdebug
    MainMenu,                   // When clicking the FB button in the menu
    Settings,                   // From settings
    ConnectToFacebookIncentive, // From the collection screen
    AutoConnect,                // Immediately upon app opening, we attempt to get permission from FB.
    Pregame,                    // From Pregame
    LifeMenu,                   // From the life/date menu
    OutOfLives,                 // From the out of lives pop up
    MessagePanel,               // From the message/messagePanel class
    SafariParkSign,             // Safari park sign
    Crm,                        // Global CRM Trigger
	Share,						// Sharing button to share score or achieving product launches
	Reconnect,						// From the reconnect popup
};

public enum SocialShareType
{
    BeatPlayer,
    CompleteLevel,
    CombineSpecialPiece,
    BoastScore
};
