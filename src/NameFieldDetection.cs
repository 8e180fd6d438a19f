using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Watches a label that shows a player-entered name. When the text holds characters the game font
/// can't draw (anything past the Latin ranges), it is shown on FallbackLabel instead.
/// </summary>
public class NameFieldDetection : MonoBehaviour
{
    public Text Label;
    public Text FallbackLabel;

    const char LAST_FONT_CHAR = '\u024F';

    public void TextUpdated()
    {
        if (Label != null && FallbackLabel != null)
        {
            bool useFallback = false;
            foreach (char c in Label.text)
            {
                if (c > LAST_FONT_CHAR)
                {
                    useFallback = true;
                    break;
                }
            }

            FallbackLabel.text = Label.text;
            FallbackLabel.gameObject.SetActive(useFallback);
            Label.enabled = !useFallback;
        }
    }
}
