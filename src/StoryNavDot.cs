/*
 * Drives one dot in a paged story navigation strip. Init stores the page model and the snapping
 * scroller, picks a medal, chest or booster icon for pages that are unseen or locked, and then
 * calls Deselect to show the resting look. Select and Deselect swap the dot sprite, using crown
 * variants keyed on CrownName, tween the dot's scale and switch which item image is visible.
 * OnClick asks the scroller to move, and OnDestroy cancels any running tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryNavDot : MonoBehaviour
{

    public Sprite BasicDotTex;
    public Sprite SelectedDotTex;

    public Sprite ChestSel;
    public Sprite ChestDes;
    public Sprite MedalSel;
    public Sprite MedalDes;
    public Sprite CrownSel;
    public Sprite CrownDes;
    public Sprite CrownSilverSel;
    public Sprite CrownSilverDes;
    public Sprite BoosterSel;

    public Image ItemDes;
    public Image ItemSel;

    public GameObject NewNotification;

    private Image _image;
    private ScrollPagingSnappy _scrollPaging;
    private StoryPageModel _pageModel;
    /// <summary>
    /// Starts true and is cleared only in Init when no item case matches, so Select and Deselect
    /// then leave the item images alone.
    /// </summary>
    private bool _hasItem = true;

    public void Init(StoryPageModel pageModel, ScrollPagingSnappy scrollPaging)
    {
        _pageModel = pageModel;
        _scrollPaging = scrollPaging;
        _image = GetComponent<Image>();

        if (pageModel != null)
        {
            if (pageModel.IsUnSeen() && NewNotification != null)
            {
                NewNotification.SetActive(true);
            }

            // The order of these checks sets priority, so a "Special_Prop_01" page shows the medal
            // even if it also has a chest. Each case applies only while the page is unseen or
            // locked.
            if (pageModel.CrownName == "Special_Prop_01" && (pageModel.IsUnSeen() || pageModel.IsLocked()))
            {
                // Both images get the same sprite, so selection shows only through which one is
                // active.
                ItemDes.sprite = MedalSel;
                ItemSel.sprite = MedalSel;
            }
            else if (pageModel.HasChest() && (pageModel.IsUnSeen() || pageModel.IsLocked()))
            {
                ItemDes.sprite = ChestSel;
                ItemSel.sprite = ChestSel;
            }
            else if (GameConfig.instance.AbTests.AnimalBoosters && pageModel.BoosterUpgrade && (pageModel.IsUnSeen() || pageModel.IsLocked()))
            {
                ItemDes.sprite = BoosterSel;
                ItemSel.sprite = BoosterSel;
            }
            else
            {
                _hasItem = false;
            }
        }

        // Runs after _image is fetched above, since Deselect does nothing without it.
        Deselect();
    }

    public void OnClick()
    {
        if (_pageModel != null && _scrollPaging != null)
        {
            // While the new marker shows, a click calls MoveToNewest instead of moving to this
            // page's MyIndex over 0.2 seconds.
            if (!NewNotification.activeSelf)
            {
                _scrollPaging.MoveToIndex(_pageModel.MyIndex, 0.2f, false);
            }
            else
            {
                _scrollPaging.MoveToNewest();
            }
        }
    }

    public void Select()
    {
        if (_image != null && SelectedDotTex != null)
        {
            if (_pageModel != null && _pageModel.CrownName == "crownSilver")
            {
                _image.sprite = CrownSilverSel;
            }
            else if (_pageModel != null && _pageModel.CrownName == "crownGold")
            {
                _image.sprite = CrownSel;
            }
            else
            {
                _image.sprite = SelectedDotTex;
            }

            // A selected dot grows to 1.5 times its size over 0.2 seconds, and Deselect tweens it
            // back to 1.1.
            LeanTween.scale(gameObject, Vector3.one * 1.5f, 0.2f);

            // Hiding the marker here means later clicks on this dot go to its own index.
            if (NewNotification != null && NewNotification.activeInHierarchy)
            {
                NewNotification.SetActive(false);
            }

            if (_hasItem)
            {
                ItemDes.gameObject.SetActive(false);
                ItemSel.gameObject.SetActive(true);
            }
        }
    }
    public void Deselect()
    {
        if (_image != null && BasicDotTex != null)
        {
            if(_pageModel != null && _pageModel.CrownName == "crownSilver")
            {
                _image.sprite = CrownSilverDes;
            }
            else if(_pageModel != null && _pageModel.CrownName == "crownGold")
            {
                _image.sprite = CrownDes;
            }
            else
            {
                _image.sprite = BasicDotTex;
            }

            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f);

            if (_hasItem)
            {
                ItemDes.gameObject.SetActive(true);
                ItemSel.gameObject.SetActive(false);
            }
        }
    }

    public int GetRankReq()
    {
        // Stays 0 when Init had no page model.
        int r = 0;
        if(_pageModel != null)
        {
            r = _pageModel.RequiredRank;
        }
        return r;
    }

    private void OnDestroy()
    {
        // Stops pending scale tweens so none keep running on a destroyed object.
        LeanTween.cancel(gameObject);
    }

}
