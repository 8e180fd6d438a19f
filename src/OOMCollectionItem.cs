using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One collectible line in the out-of-moves panel, showing have/needed and a check or cross mark.
/// </summary>
public class OOMCollectionItem : MonoBehaviour
{
    public RectTransform ThisRect;
    public Image PieceIcon;
    public Text AmountLabel;
    public Animator Crossmark;
    public Animator Checkmark;

    int _needed;
    int _haveAmount;

    //xPos is to set the collectible item position to match with the collectible's goal count label. 
	// The collectible panel is positioned dynamically because of OOMItems panel being loaded at runtime,
    //therefore we can't just utilize the positioning from editor	
    public void Init(float xPos, int collAmount, int amountNeeded, Sprite collSprite, float animDelay)
    {
        this._haveAmount = collAmount;
        this._needed = amountNeeded;

        //Scale and position setup
        transform.localScale = Vector3.zero;
        if(ThisRect != null)
        {
            ThisRect.anchoredPosition = new Vector2(xPos, ThisRect.anchoredPosition.y);
        }      

        //Amount UI element
        if(AmountLabel != null)
        {
            AmountLabel.text = _haveAmount + " / " + _needed;
        }

        //Animation
        LeanTween.scale(gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack)
        .setDelay(animDelay);

        //Collectible sprite setup
        if(PieceIcon != null && collSprite != null)
        {
            PieceIcon.sprite = collSprite;
        }

        //Show checkmark if player has enough of the collectible
        if(Checkmark != null)
        {
            // The checkmark shows when have is at least needed, e.g. 5 / 5.
            Checkmark.SetBool("Show", (_haveAmount >= _needed));
        }
    }

    //Based on whether or not the player has enough of the designated collectible,
    //we want to show the correct animation for the UI. 
    public void ShowCross(bool show)
    {
        if(Checkmark != null && Crossmark != null)
        {
            Crossmark.SetBool("Show", show);
            // Hiding the cross restores the checkmark to match the amount; showing it always hides
            // the checkmark.
            if(!show)
            {
                Checkmark.SetBool("Show", (_haveAmount >= _needed));
            }
            else
            {
                Checkmark.SetBool("Show", false);
            }
        }
    }

    void OnDestroy()
    {
        // Cancels any pending scale tween so it never runs on a destroyed object.
        LeanTween.cancel(gameObject);
    }
}
