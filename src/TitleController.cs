/*
 * Each frame, shows the portrait panel when PortraitOnly is set or the screen is taller than wide,
 * and the landscape panel otherwise. The first time portrait is chosen on a tall screen, it
 * narrows the portrait panel and moves the effects and subtitle.
 */
using UnityEngine;

/// <summary>
/// Responsible for setting the landscape and portrait title panels for the
/// game titles.
/// </summary>
public class TitleController : MonoBehaviour
{
    public bool PortraitOnly = true;

    public GameObject PortraitPanel;

    public GameObject LandscapePanel;

    public Transform EffectsT;
    public RectTransform SubTitleRT;
	// Update is called once per frame
	void Update ()
    {
	    if(PortraitPanel != null && LandscapePanel != null)
        {
            //If we're in portrait mode, turn on that panel. Otherwise use LandscapePanel.
            if (PortraitOnly || Screen.width < Screen.height)
            {
                if (!ratioSet)
                {
                    RectTransform rt = PortraitPanel.GetComponent<RectTransform>();
                    // A 1080x2340 screen gives about 2.17 and is adjusted; 1080x1920 gives about
                    // 1.78 and is not.
                    if (rt != null && (float)Screen.height / (float)Screen.width >= 2.0f )
                    {
                        rt.sizeDelta = new Vector3(280.0f, 0.0f);
                        rt.offsetMax = new Vector3(rt.offsetMax.x - 3.0f, -38.0f);
                        if (EffectsT != null)
                        {
                            EffectsT.localPosition = new Vector3(-2.0f, -8.0f, EffectsT.localPosition.z);
                        }
                        if (SubTitleRT != null)
                        {
                            Vector2 offset = SubTitleRT.anchoredPosition;
                            offset.y -= 26.0f;
                            SubTitleRT.anchoredPosition = offset;
                        }
                    }
                }
                // Set whatever the ratio, so the check runs once; the subtitle shift is relative
                // and would otherwise add up every frame.
                ratioSet = true;
                PortraitPanel.SetActive(true);
                LandscapePanel.SetActive(false);                
            }
            else
            {                
                PortraitPanel.SetActive(false);
                LandscapePanel.SetActive(true);
            }
        }
	}

    private bool ratioSet = false;

}
