/*
 * Fills one friend marker on the social map from a SocialPlayer: name label, level label and
 * animal icon.
 */
using UnityEngine;
using UnityEngine.UI;
public class SocialMapFriendController : MonoBehaviour
{
    public NameFieldDetection NameLabel;
    public Text LevelLabel;
    public AnimalIcon Animal;

    private SocialFriend _mySocialFriend;
    private PlayerData _myPlayerData;


    public void InitWithSocialPlayer(SocialPlayer player, int maxDisplayLevel)
    {
        _mySocialFriend = player.MySocialFriend;
        _myPlayerData = player.MyPlayerData;

        if (_mySocialFriend != null && NameLabel.Label.text != null)
        {
            NameLabel.Label.text = _mySocialFriend.Name;
            NameLabel.TextUpdated();
        }

        if (LevelLabel.text != null && _myPlayerData != null)
        {
            // The shown level is one past HighestLevel, clamped to 0..maxDisplayLevel; e.g.
            // HighestLevel 41 with max 40 shows 40, and -1 shows 0.
            int displayLevel = Mathf.Clamp(_myPlayerData.HighestLevel + 1, 0, maxDisplayLevel);
            LevelLabel.text = Localizer.Key("level_title_v0", displayLevel.ToString());
        }

        if (Animal != null)
        {
            Animal.Init(_myPlayerData, false);
        }
    }
}
