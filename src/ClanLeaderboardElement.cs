/*
 * Displays one leaderboard row for either a clan or a single player, and opens the matching info
 * view when pressed. Each data init stores two resource amounts, sets the entry type, fills the
 * name, icon or badge, and ends by calling RefreshResources. OnEnable calls RefreshResources again
 * to rewrite the amount labels whenever a data-initialized row is re-enabled. HandleRank turns a
 * challenge placement into place text and trophy visibility. InitIntroClanElement writes strings
 * directly and stores nothing, so OnEnable leaves its labels alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

// The element that is instantiated into a leaderboard, c.f. player icon with player info and pic or team badge with team info
public class ClanLeaderboardElement : MonoBehaviour
{
    /// <summary>
    /// Ranks 1 to TOP_PRIZE_RANK show the trophy, and a rank of NONPARTICIPANT_RANK or lower shows
    /// no place. Example: 2 gives "2" plus trophy, 5 gives "5" only, 0 gives a blank label.
    /// </summary>
    protected const int TOP_PRIZE_RANK = 3;
    protected const int NONPARTICIPANT_RANK = 0;

    //Need reference to server data so we don't need to hold it all within the element
    public ClanModel MyClanModel;
    public ClanPlayerModel MyPlayerModel;

    // Labels to hold team information
    public Text PlaceLabel;
    public GameObject TrophyTop3Object;
    public NameFieldDetection ClanNameLabel;
    public NameFieldDetection  NameLabel;
    public Image      ProfilePicture;
    public ImageUpdater Updater;
    public AnimalIcon AnimalIcon;
    public Image      ClanBadge;
    public Image      Resource1Icon; //Pack Goal => Max Level, Player other team View Goal
    public Image      Resource2Icon; //Pack Goal => Pack Average, Player Gift Count
    public Text       Resource1Label;
    public Text       Resource2Label;

    /// <summary>
    /// Long so it can hold a challenge Score; the simple player init stores MaxLevel here instead.
    /// </summary>
    private long _res1Amount;
    /// <summary>
    /// Rounded clan average, gifts given or max level, depending on which init ran.
    /// </summary>
    private int _res2Amount;
    /// <summary>
    /// Stays false for intro rows, so OnEnable never overwrites their directly written score text
    /// with 0.
    /// </summary>
    private bool _entryInitialized;

    /// <summary>
    /// True for player rows and false for clan rows; ElementPressed branches on it.
    /// </summary>
    private bool _isPackEntry;

    // Store the data from the server and then call load info to display information
    public void InitIntroClanElement(string clanName, string badge, string score, Sprite goalSprite, string rank)
    {
        if(ClanNameLabel != null)
        {
            ClanNameLabel.Label.text = clanName;
            ClanNameLabel.gameObject.SetActive(true);
            ClanNameLabel.TextUpdated();
        }
        if(Resource1Label != null)
        {
            Resource1Label.text = score;
            Resource1Label.gameObject.SetActive(true);
        }
        if(Resource1Icon != null)
        {
            Resource1Icon.sprite = goalSprite;
            Resource1Icon.gameObject.SetActive(true);
        }
        if (ClanBadge != null)
        {
            // The badge is shown even if loading fails, keeping the prefab's sprite.
            Sprite spr = ClanUtils.LoadBadge(badge);
            if(spr != null)
            {
                ClanBadge.sprite = spr;
            }
            ClanBadge.gameObject.SetActive(true);
        }
        if (PlaceLabel != null)
        {
            PlaceLabel.text = rank;
            PlaceLabel.gameObject.SetActive(true);
        }
    }

    // Store the data from the server and then call load info to display information
    public void InitClanElement(ChallengeLeaderboardData placement, ClanModel model, List<RedeemableItem> rewards, string goalName)
    {
        _entryInitialized = true;
        MyClanModel = model;
        _isPackEntry = false;
        _res1Amount = placement.Score;
        // Mathf.Round sends halves to the even number, so an average of 12.5 shows 12 and 13.5
        // shows 14.
        _res2Amount = (int)Mathf.Round(model.AverageLevel);

        HandleRank(placement.Rank);

        // Check to make sure we are not missing stuff
        if (NameLabel != null)
        {
            NameLabel.Label.text = MyClanModel.ClanName;
            NameLabel.TextUpdated();
        }
        if (AnimalIcon != null)
        {
            // Clan rows show the badge instead of an animal icon.
            AnimalIcon.gameObject.SetActive(false);
        }
        if (ClanBadge != null)
        {
            Sprite spr = ClanUtils.LoadBadge(model.Badge);
            if (spr != null)
            {
                ClanBadge.sprite = spr;
            }
            ClanBadge.gameObject.SetActive(true);
        }
        //Resource 1
        if(!String.IsNullOrEmpty(goalName) && Resource1Icon != null)
        {
            // The icon is replaced only for a non-empty goal name with a matching sprite,
            // otherwise the prefab's sprite stays.
            Sprite goalSpr = LevelEditor.LevelEditorUtil.GetSpriteForBlockType(goalName);
            if(goalSpr != null)
            {
                Resource1Icon.sprite = goalSpr;
            }
        }

        RefreshResources();
    }

    /// <summary>
    /// The place comes straight from the caller's sort order, so HandleRank is not used and the
    /// trophy is always hidden.
    /// </summary>
    public void InitPlayerElement(int place, ClanPlayerModel player)
    {
        _entryInitialized = true;
        MyPlayerModel = player;
        _isPackEntry = true;
        _res1Amount = player.MaxLevel;
        // Gifts given goes in the second slot, so RefreshResources hides it for players with no
        // gifts.
        _res2Amount = player.GiftsGiven;

        if(PlaceLabel != null)
        {
            PlaceLabel.text = place.ToString();
        }

        TrophyTop3Object.SetActive(false);

        // Check to make sure we are not missing stuff
        if (NameLabel != null)
        {
            NameLabel.Label.text = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(player.UniqueID);
            NameLabel.TextUpdated();
        }
        if (AnimalIcon != null && ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(player.UniqueID))
        {
            PlayerData data = ServiceManager.PlayerDisplayDataTracker.Players[player.UniqueID];
            if (data != null)
            {
                AnimalIcon.Init(data, false);
                AnimalIcon.gameObject.SetActive(true);
            }
        }
        if (ClanBadge != null)
        {
            ClanBadge.gameObject.SetActive(false);
        }
        if (Updater != null)
        {
            // The profile picture is loaded through the tracker's loader for this player ID.
            Updater.SetImageFromLoader(ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(player.UniqueID));
        }

        RefreshResources();
    }

    public void InitPlayerElement(ChallengeLeaderboardData placement, ClanPlayerModel player, List<RedeemableItem> rewards, string goalName = "")
    {
        _entryInitialized = true;
        MyPlayerModel = player;
        _isPackEntry = true;
        _res1Amount = placement.Score;
        // For challenge rows the score takes the first slot and max level moves to the second.
        _res2Amount = player.MaxLevel;

        HandleRank(placement.Rank);

        // Check to make sure we are not missing stuff
        if (NameLabel != null)
        {
            NameLabel.Label.text = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(player.UniqueID);
            NameLabel.TextUpdated();
        }
        if (AnimalIcon != null && ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(player.UniqueID))
        {
            PlayerData data = ServiceManager.PlayerDisplayDataTracker.Players[player.UniqueID];
            if (data != null)
            {
                AnimalIcon.Init(data, false);
                AnimalIcon.gameObject.SetActive(true);
            }
        }
        //Icons are not exactly logical here but is to be correct with goal names
        if (ClanBadge != null)
        {
            ClanBadge.gameObject.SetActive(false);
        }
        if (Updater != null)
        {
            Updater.SetImageFromLoader(ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(player.UniqueID));
        }

        //Resource 1
        if (!String.IsNullOrEmpty(goalName) && Resource1Icon != null)
        {
            Sprite goalSpr = LevelEditor.LevelEditorUtil.GetSpriteForBlockType(goalName);
            if (goalSpr != null)
            {
                Resource1Icon.sprite = goalSpr;
            }
        }

        RefreshResources();
    }

    private void OnEnable()
    {
        if (_entryInitialized)
        {
            RefreshResources();
        }
    }

    private void RefreshResources()
    {
        if(Resource1Label != null)
        {
            Resource1Label.text =  _res1Amount.ToString();
        }

        if(Resource2Label != null)
        {
            Resource2Label.text = _res2Amount.ToString();
        }

        // The icon's parent is toggled, so everything sharing that parent is hidden when the
        // amount is 0 or less.
        if (Resource2Icon != null)
        {
            //Hide the resource if it has a value of 0
            Resource2Icon.transform.parent.gameObject.SetActive(_res2Amount > 0);
        }
    }

    public void ElementPressed()
    {
        if (ClanInfoController.instance != null)
        {
            if (_isPackEntry)
            {
                // None of the player inits set MyClanModel, so this passes whatever that field
                // already holds.
                ClanInfoController.instance.ShowPlayerInfo(MyPlayerModel, MyClanModel);
            }
            else if (MyClanModel != null)
            {
                // The array is sized to the member count, and the counter check keeps writes
                // inside it.
                string[] playerIDs = new string[MyClanModel.ClanPlayers.Count];
                int playerCounter = 0;
                //Cache player data
                foreach(string key in MyClanModel.ClanPlayers.Keys)
                {
                    if(playerCounter < playerIDs.Length)
                    {
                        playerIDs[playerCounter] = key;
                        playerCounter++;
                    }
                }
                //Get the player data from the server before load
                ServiceManager.PlayerDisplayDataTracker.Fetch(playerIDs, delegate
                {
                    // Runs from the Fetch callback so the clan view opens with member display data
                    // requested first; instance is checked only before the request.
                    ClanInfoController.instance.ShowClanInfo(MyClanModel);
                });
            }
        }
    }

    protected void HandleRank(int rank)
    {
        if (PlaceLabel != null)
        {
            // Ranks of 0 or below mean no placement and leave the label blank.
            if (rank > NONPARTICIPANT_RANK)
            {
                PlaceLabel.text = rank.ToString();
            }
            else
            {
                PlaceLabel.text = String.Empty;
            }
        }

        if(TrophyTop3Object != null)
        {
            // Example: rank 3 shows the trophy, rank 4 or 0 hides it.
            TrophyTop3Object.SetActive(rank <= TOP_PRIZE_RANK && rank > NONPARTICIPANT_RANK);
        }
    }
}
