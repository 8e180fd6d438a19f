using UnityEngine;
using UnityEngine.UI;

public class SafariBoosterInfoController : MonoBehaviour
{
    public Text Label;
    public RectTransform ThisPanel, Arrow;
    public GameObject MainPanel;

	private const float _removeDelay = 2f;
	private const float _screenMult = 3.6f;

	private const float _arrowMax = 240f;
	private const float _xOffsetMax = 70f;

    /// <summary>
    /// Places a booster hint near the button at localPos. With topScreen the whole hint is flipped
    /// vertically.
    /// </summary>
    public void Init(Vector2 localPos, string infoText, string animalLoc, bool topScreen = false)
    {
		float flipMult = 1.0f;
		if(topScreen)
		{
			flipMult = -1.0f;
		}

        if (ThisPanel != null)
        {
            //need to offset the panel to be exactly centered with the button, but ONLY if it's at least 70f in - otherwise bring it in
            //everything centered at +/-70f
            float xValue = 0;

            // Buttons within 70 of centre leave the panel at x 0. Beyond that the panel is pulled
            // in by 70: x 100 gives 30, and x -90 gives -20.
            if (localPos.x > _xOffsetMax)
            {
                xValue = localPos.x - _xOffsetMax;
            }
            else if (localPos.x < -_xOffsetMax)
            {
                xValue = localPos.x + _xOffsetMax;
            }

            ThisPanel.anchoredPosition = new Vector2(xValue, localPos.y + 20f);
        }

        if (Arrow != null)
        {
            //need to offset the arrow a bit, since it has the same transform as the panel and not the button - and everything is in Unit blocks

            float xArrow = localPos.x * _screenMult;
            //cap at 240
            if (xArrow > 0)
            {
                xArrow = Mathf.Min(_arrowMax, xArrow);
            }
            else
            {
                xArrow = Mathf.Max(xArrow, -_arrowMax);
            }
            Arrow.anchoredPosition = new Vector2(xArrow, Arrow.anchoredPosition.y);
        }

        if (Label != null)
        {
            Label.text = Localizer.Key("powerup_sign_info", infoText, Localizer.Key(animalLoc));
			// The label is flipped along with the root, so the two flips cancel and the text stays
			// upright.
			Label.transform.localScale = new Vector3(1, flipMult * 1, 1);
        }

        transform.localScale = new Vector3(0.4f, flipMult * 0.4f, 0.4f);

        if (MainPanel != null)
        {
            LeanTween.cancel(MainPanel);
            MainPanel.transform.localScale = Vector3.zero;

            // Pops to 0.7 over 0.2 seconds, holds for 2 seconds, then shrinks over 0.3 seconds and
            // deactivates. Cancelling first lets a repeated Init restart the sequence.
            LeanTween.scale(MainPanel, Vector3.one * 0.7f, 0.2f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                LeanTween.scale(MainPanel, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setDelay(_removeDelay).setOnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                });             
            });
        }

    }

    private void OnDisable()
    {
        if (MainPanel != null)
        {
            // Stops a pending shrink once the hint is hidden.
            LeanTween.cancel(MainPanel);
        }
    }

    private void OnDestroy()
    {
        if (MainPanel != null)
        {
            LeanTween.cancel(MainPanel);
        }
    }
}
