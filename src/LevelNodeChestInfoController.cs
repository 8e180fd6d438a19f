using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Temporary hint that closes itself. It waits 4s, shrinks over 0.5s, then pops with a 0.25s fade.
/// </summary>
public class LevelNodeChestInfoController : MonoBehaviour 
{
    /// <summary>
    /// Info label that lets the player know what level required to open bonus chest.
    /// </summary>
    public Text Label;
    /// <summary>
    /// The primary panel holding objects.
    /// </summary>
    public GameObject MainPanel;

    /// <summary>
    /// Time to keep the panel open before removing it, in seconds.
    /// </summary>
    private const float _removeDelay = 4f;

    /// <summary>
    /// Initialise the menu with a level requirement.
    /// </summary>
    /// <param name="level">The required level.</param>
    public void Init(int level)
    {
        if (Label != null)
        {
            Label.text = Localizer.Key("chest_locked_info", level.ToString());
        }

        if (MainPanel != null)
        {
            // shrink down in scale and then remove
            LeanTween.scale(MainPanel, Vector3.zero, .5f).setEase(LeanTweenType.easeInBack).setDelay(_removeDelay)
                .setOnComplete(() => {
                // Runs only after the scale tween finishes, so the panel is at zero scale before
                // the pop.
                MenuManager.PopMenu(this.gameObject, .25f);
            });
        }
    }
    private void OnDestroy()
    {
        if (MainPanel != null)
        {
            // Cancels the pending tween so its completion callback never pops a destroyed menu.
            LeanTween.cancel(MainPanel);
        }
    }
}
