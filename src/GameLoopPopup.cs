using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup explaining the game loop: three lines of text and two pictures, filled by whoever opens
/// it. Closing it raises GAME_LOOP_POPUP_CLOSED.
/// </summary>
public class GameLoopPopup : MonoBehaviour
{
    public Text Text1;
    public Text Text2;
    public Text Text3;
    public Image Image1;
    public Image Image2;

    public void ClosePressed()
    {
        SoundManager.PlaySFX("popup_close");
        MenuManager.PopMenu(gameObject);
        WorldEventManager.TriggerEvent(WorldEventType.GAME_LOOP_POPUP_CLOSED);
    }
}
