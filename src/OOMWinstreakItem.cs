/*
 * Top-panel win streak item: Init moves it to the given x, shows the player's favorite creature,
 * pops it in from zero scale after the given delay and labels it with the current win streak.
 * ShowCross sets the cross animator's Show flag, and OnDestroy cancels the tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class OOMWinstreakItem : MonoBehaviour
{
    public RectTransform ThisRect;

    public Text WinsLabel;
    public Animator Crossmark;
    public AnimalIcon AnimalTexture;

    public void Init(float xPos, float animDelay)
    {
        transform.localScale = Vector3.zero;

        if (ThisRect != null)
        {
            ThisRect.anchoredPosition = new Vector2(xPos, ThisRect.anchoredPosition.y);
        }
        if (AnimalTexture != null)
        {
            AnimalTexture.Init(PlayerState.GetFavoriteCreature(), false);
        }
        LeanTween.scale(gameObject, Vector3.one, .5f).setEase(LeanTweenType.easeOutBack).setDelay(animDelay);
        if (WinsLabel != null)
        {
            int count = PlayerState.GetWinStreak();
            string key = Localizer.Key("win_streak_win", count.ToString());
            // The singular key is used for counts of 1 or less and the plural key above 1, so a
            // streak of 3 uses win_streak_wins.
            if (count > 1)
            {
                key = Localizer.Key("win_streak_wins", count.ToString());
            }
            WinsLabel.text = key;
        }
    }

    public void ShowCross(bool show)
    {
        if (Crossmark != null)
        {
            Crossmark.SetBool("Show", show);
        }
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
