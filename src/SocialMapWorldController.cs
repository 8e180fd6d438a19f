/*
 * Drives one world entry on the social map. Init stores the track's level range and the owning map
 * panel, fills the name, number, icon and level-range labels, then calls RefreshProgress.
 * RefreshProgress shows the unlocked panel, sums earned stars against three per level and rebuilds
 * the friend list through LoadDetails. LoadDetails picks app friends and the local player whose
 * current level falls in the world, caps and sorts them, places a marker for each in a zigzag
 * column and sizes the panel; GetHeight and GetFriendsHeight later report the space this used. The
 * send-all button gifts lives to listed friends not on request timeout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialMapWorldController : MonoBehaviour
{
    public Text NameLabel;
    public Text WorldNumberLabel;
    public Text LevelsLabel;
    public Image IconImage;
    public GameObject LockedPanel;
    public GameObject UnlockedPanel;
    public Text StarCountLabel;
    public RectTransform DetailItemPanel;
    public GameObject SendAllButton;
    public GameObject SendCheckmark;

    private TrackData _thisData;
    private int _starTotal;
    /// <summary>
    /// Markers placed by the last LoadDetails; when it is zero GetFriendsHeight drops both buffers.
    /// </summary>
    private int _numFriendItems;
    private bool _itemUnlocked = true;
    private const float BASE_HEIGHT = 55.0f;
    private const float FRIEND_HEIGHT = 20.0f;
    private const float _friendBuffer = 15.0f;
    /// <summary>
    /// Extra height under the markers for the send-all button: LoadDetails sets it to 0 when only
    /// the local player is listed and to 30 when the button is shown.
    /// </summary>
    private float _panelBuffer = 30.0f;
    private MapPanelController _thisController;
    
    /// <summary>
    /// A child with this name is kept when the detail panel is cleared.
    /// </summary>
    private const string MAPBG_NAME = "MapBG";

    /// <summary>
    /// Players shown by the last LoadDetails; SendLivesToFriendsInWorld gifts from this list.
    /// </summary>
    private List<SocialPlayer> socialPlayers;
    /// <summary>
    /// The local player's entry, kept so sending can skip it by reference; LoadDetails builds a new
    /// one each time.
    /// </summary>
    private SocialPlayer _myTempSocialPlayer;

    public void Init(TrackData data, MapPanelController controller, int worldNumber)
    {
        _thisData = data;
        _thisController = controller;
        // Reset so that RefreshProgress toggles the panels again after every Init.
        _itemUnlocked = false;

        if (_thisData != null)
        {
            // Three stars per level over the inclusive range: levels 11 to 20 give (20 - 11 + 1) *
            // 3 = 30.
            _starTotal = (_thisData.LastLevel - _thisData.FirstLevel + 1) * 3;
            if (NameLabel != null)
            {
                NameLabel.text = Localizer.Key(_thisData.WorldLocKey);
            }
            if (WorldNumberLabel != null)
            {
                WorldNumberLabel.text = worldNumber.ToString();
            }

            if (IconImage != null && !string.IsNullOrEmpty(_thisData.IconPath))
            {
                IconImage.sprite = GameResourceManager.instance.LoadSprite(_thisData.IconPath);
            }

            if (LevelsLabel != null)
            {
                LevelsLabel.text = Localizer.Key("level_title_v0", _thisData.FirstLevel.ToString()) + "-" + _thisData.LastLevel.ToString();
            }
        }

        RefreshProgress();
    }
    
    public void RefreshProgress()
    {
        if (_thisData != null)
        {
            // Only the first call after Init toggles the panels; later calls leave them as set.
            if (!_itemUnlocked)
            {
                _itemUnlocked = true;
                if (UnlockedPanel != null)
                {
                    UnlockedPanel.SetActive(_itemUnlocked);
                }
                if (LockedPanel != null)
                {
                    LockedPanel.SetActive(!_itemUnlocked);
                }
            }

            if (DetailItemPanel != null)
            {
                // The panel collapses to zero height here, and LoadDetails regrows it only when it
                // lists at least one player.
                DetailItemPanel.sizeDelta = new Vector3(DetailItemPanel.sizeDelta.x, 0);
            }

            if (StarCountLabel != null)
            {
                int starTotal = 0;
                for (int i = _thisData.FirstLevel; i <= _thisData.LastLevel; i++)
                {
                    var record = PlayerState.GetLevelRecord(i);
                    // Levels without a record count as zero stars.
                    if (record != null)
                    {
                        starTotal += record.Stars;
                    }
                }

                StarCountLabel.text = starTotal.ToString() + "/" + _starTotal;
            }
            LoadDetails();
        }
    }

    public void OnPress()
    {
        if (_thisController != null && _thisData != null)
        {
            SoundManager.PlaySFX("button_press");
            if (StatusMenu.instance != null)
            {
                StatusMenu.instance.SocialPanel.AnimateMainPanel(false);
            }
            // The camera move starts 0.75 s after the main panel animation is started; the tween
            // is tied to this gameObject.
            LeanTween.delayedCall(gameObject, 0.75f, delegate()
            {
                CameraManager.MoveToLevel(_thisData.FirstLevel, CameraManager.MovementType.OFF_SPLINE);
            });
        }
    }

    private void destroyItemsInPanel()
    {
        if (DetailItemPanel != null)
        {
            foreach (Transform child in DetailItemPanel.transform)
            {
                if (child.name != MAPBG_NAME)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    private void LoadDetails()
    {
        // The count restarts at zero even when the panel or controller is missing, so heights then
        // report no friends.
        _numFriendItems = 0;

        if (_thisController != null && DetailItemPanel != null)
        {
            destroyItemsInPanel();
            if (SendAllButton != null)
            {
                SendAllButton.SetActive(false);
            }

            socialPlayers = new List<SocialPlayer>();

            int maxLevel = GameManager.MaxPlayableLevel;
            // When the world's last level is at or past the max playable level, players beyond the
            // last level still count; e.g. world 81 to 90 with max 90 keeps a friend on level 95,
            // since 95 >= 81.
            bool isJammed =  (_thisData.LastLevel >= maxLevel);
            bool focusItemSet = false; 

            if (ServiceManager.SocialService.AppFriends != null)
            {
                // Friends are listed when connected or when jamming is allowed; otherwise only the
                // local player can appear.
                if (ServiceManager.SocialService.IsSocialConnected || GameManager.CanJam)
                {
                    foreach (SocialPlayer player in ServiceManager.SocialService.AppFriends)
                    {
                        // Current level is one past HighestLevel, the same value the friend marker
                        // displays.
                        int currentLevel = player.MyPlayerData.HighestLevel + 1;

                        if (currentLevel <= _thisData.LastLevel || isJammed)
                        {
                            if (currentLevel >= _thisData.FirstLevel)
                            {
                                socialPlayers.Add(player);
                            }
                        }
                    }

                    while (socialPlayers.Count > GameConfig.instance.MaxFriendsOnSocialMap)
                    {
                        // Random entries are removed until the list fits the cap, so which friends
                        // appear can change between refreshes.
                        socialPlayers.RemoveAt(UnityEngine.Random.Range(0, socialPlayers.Count));
                    }
                }
            }

            // Add local player

            if (PlayerState.CurrentLevel <= _thisData.LastLevel || isJammed)
            {
                if (PlayerState.CurrentLevel >= _thisData.FirstLevel)
                {
                    // At the cap, one random friend gives way so adding the local player does not
                    // exceed it.
                    if (socialPlayers.Count == GameConfig.instance.MaxFriendsOnSocialMap)
                    {
                        socialPlayers.RemoveAt(UnityEngine.Random.Range(0, socialPlayers.Count));
                    }

                    var myPlayerData = new PlayerData("local", 
                                                    PlayerState.MaxLevelCompleted,
                                                    PlayerState.GetFavoriteCreature(), 
                                                    isInAnimalMinigame: false,
                                                    displayName: Localizer.Key("you"));

                    var mySocialFriend = new SocialFriend(name: Localizer.Key("you"));
                    _myTempSocialPlayer = new SocialPlayer(mySocialFriend, myPlayerData);
                    socialPlayers.Add(_myTempSocialPlayer);

                    // Marks that the local player is in the list, which decides the panel sizing
                    // below.
                    focusItemSet = true;
                }
            }

            if (socialPlayers.Count > 1)
            {
                socialPlayers.Sort(delegate(SocialPlayer x, SocialPlayer y) {
                    // Sorts by HighestLevel, highest first.
                    return y.MyPlayerData.HighestLevel - x.MyPlayerData.HighestLevel;
                });
            }

            if (socialPlayers != null && socialPlayers.Count > 0)
            {
                for (int i = 0; i < socialPlayers.Count; i++)
                {
                    GameObject friendItem = Instantiate(_thisController.FriendPrefab);
                    if (friendItem != null)
                    {
                        SocialMapFriendController friendController = friendItem.GetComponent<SocialMapFriendController>();
                        if (friendController != null)
                        {
                            // Counts only markers that have the component, so this can be less
                            // than socialPlayers.Count and it drives the vertical spacing.
                            _numFriendItems += 1;
                            friendController.transform.SetParent(DetailItemPanel.transform);
                            friendController.InitWithSocialPlayer(socialPlayers[i], maxLevel);

                            float leftRightOffset = 48.0f;
                            // Even indexes go left at -48 and odd ones right at +48, giving a
                            // zigzag.
                            if (i % 2 == 0)
                            {
                                leftRightOffset = -48.0f;
                            }

                            // y = -(n - 1) * 20 - 15: the first marker sits at -15, the second at
                            // -35, the third at -55.
                            friendController.transform.localPosition = new Vector3(leftRightOffset,
                                                                        -1 * (_numFriendItems - 1) * FRIEND_HEIGHT - _friendBuffer,
                                                                        0) ;
                            // SetParent keeps the world transform by default, so scale and
                            // rotation are reset to match the panel's local space.
                            friendController.transform.localScale = Vector3.one;
                            friendController.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        }
                    }
                }

                // e.g. three markers: 3 * 20 + 15 + 12 = 87.
                float totalFriendHeight = _numFriendItems * FRIEND_HEIGHT + _friendBuffer + 12;
                // With only the local player listed, the panel fits the marker alone and the
                // send-all button stays hidden.
                if (focusItemSet && socialPlayers.Count == 1)
                {
                    DetailItemPanel.sizeDelta = new Vector3(DetailItemPanel.sizeDelta.x, totalFriendHeight);
                    _panelBuffer = 0.0f;
                }
                else if (socialPlayers != null && socialPlayers.Count > 0 && SendAllButton != null)
                {
                    // Otherwise 30 extra units hold the button below the markers: with 87 the
                    // panel is 117 high and the button sits at y = -115.
                    _panelBuffer = 30.0f;
                    DetailItemPanel.sizeDelta = new Vector3(DetailItemPanel.sizeDelta.x, totalFriendHeight + _panelBuffer);

                    RectTransform rectTransform = SendAllButton.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(-50, -totalFriendHeight - 28);
                    SendAllButton.SetActive(true);
                }
            }
        }
    }

    public void SendLivesToFriendsInWorld()
    {
        if (SendAllButton != null && socialPlayers != null && socialPlayers.Count > 0)
        {
            Button thisButton = SendAllButton.GetComponent<Button>();
            // The button is disabled at once to block repeat presses; onLifeSent enables it again
            // only on failure.
            thisButton.interactable = false;

            List<SocialFriend> friends = new List<SocialFriend>();
            foreach (var player in socialPlayers)
             {
                if (player != _myTempSocialPlayer)
                {
                    // Skip friends still on gift request timeout
                    if (ServiceManager.SocialService.IsFriendOnRequestTimeout(player.MySocialFriend, (RequestLogType.SendGift))) 
                    {
                        Log.Debug(typeof(SocialMapWorldController), "Not sending because " + player.MySocialFriend.Name + " is on timeout");
                        continue;
                    }
                    
                    // Only friends not on gift-request timeout are collected; the local entry is
                    // left out by reference.
                    friends.Add(player.MySocialFriend);
                }
            }
            if (friends.Count > 0)
            {
                var reward = new LivesItem(1);
                ServiceManager.Mail.SendGift(friends, reward, onLifeSent);
            }
            else
            {
                // With nobody eligible the completion runs directly with Ok, so the checkmark
                // still appears.
                onLifeSent(ResponseCode.Ok);
            }
        }
    }

    private void onLifeSent(ResponseCode result)
    {
        // Any error message is shown first, then the button state is chosen from the result.
        MenuManager.MessageUserIfError(result);

        if (result == ResponseCode.Ok)
        {
            // success, show big checkmark and disable button
            if(SendCheckmark != null)
            {
                Button thisButton = SendAllButton.GetComponent<Button>();
                thisButton.interactable = false;
            
                // turn off all children, turn on checkmark
                for (int i = 0; i < SendAllButton.transform.childCount; i++)
                {
                    SendAllButton.transform.GetChild(i).gameObject.SetActive(false);
                }
                SendCheckmark.SetActive(true);
            }
        }
        else if (SendAllButton != null)
        {
            // error - leave button active to allow user to retry, message is above
            Button thisButton = SendAllButton.GetComponent<Button>();
            // On failure the button is enabled again so the player can retry.
            thisButton.interactable = true;
        }
    }
    
    public float GetHeight()
    {
        // e.g. three markers with the button shown: 55 + (3 * 20 + 15 + 30) = 160.
        return BASE_HEIGHT + GetFriendsHeight();
    }

    public float GetFriendsHeight()
    {
        float friendBuffer = 0;
        float panelBuffer = 0;
        // With no markers the height is zero and both buffers are ignored.
        if (_numFriendItems > 0)
        {
            friendBuffer = _friendBuffer;
            panelBuffer = _panelBuffer;
        }

        return _numFriendItems * FRIEND_HEIGHT + friendBuffer + panelBuffer;
    }
    private void OnDisable()
    {
        // Markers are destroyed when the entry is disabled; RefreshProgress rebuilds them through
        // LoadDetails.
        destroyItemsInPanel();
    }

    private void OnDestroy()
    {
        LeanTween.cancel(DetailItemPanel.gameObject);
    }
}
