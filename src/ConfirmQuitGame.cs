using UnityEngine;
using UnityEngine.UI;

public class ConfirmQuitGame : MonoBehaviour
{
    public Text t;
    public OOMItems OOMItems;

    /// <summary>
    /// Text priority: the infinite path warning first, then the happy hour body, else the prefab
    /// text.
    /// </summary>
    void Start()
	{
		if(t != null)
		{
			if(BoardUtil.IsInfinitePath())
			{
				t.text = Localizer.Key("quit_game_confirm_1"); //"You will lose your progress and rewards"
				t.fontSize = 16; //To prevent autosizing to a font size too big
			}
            else if(HappyHourEvent.Get() != null)
            {
                t.text = Localizer.Key("quit_app_body");
            }
		}

        if(OOMItems != null)
        {
            OOMItems.InitTopPanelItems();
        }
	}
}
