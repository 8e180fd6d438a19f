/*
 * Pages a horizontal ScrollRect one viewport width at a time and shows a row of StoryNavDot
 * markers. Callers add dots with AddNavDot before Init, because Init lays out only the dots that
 * already exist. Init sizes ContentPanelRT to childCount viewport widths, records the content
 * position of each child by stepping the normalized position, lays out and highlights the dots,
 * and raises ItemSelected. OnBeginDrag records the start time and x, and OnEndDrag turns them into
 * a speed that either pages by one or snaps to the nearest page. Every move is a LeanTween on
 * ContentPanelRT whose completion sets _curIndex and raises ItemSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollPagingSnappy : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
#region Inspector Fields
    /// <summary>
    /// Only HasReferences reads this field.
    /// </summary>
    public GameObject PageItemRef;
    public GameObject NavDotRef;
    public RectTransform ViewportRT;
    public RectTransform NavRT;
    public RectTransform ContentPanelRT;
    public Text PageNumber;
#endregion

#region Public Members
    public LANVANIAEvent<PointerEventData> ScrollEndedEvent = new LANVANIAEvent<PointerEventData>();
    public LANVANIAEvent<PointerEventData> ScrollStartedEvent = new LANVANIAEvent<PointerEventData>();
    /// <summary>
    /// Raised with the page index at the end of Init and when a move tween completes.
    /// </summary>
    public LANVANIAEvent<int> ItemSelected = new LANVANIAEvent<int>();
#endregion

#region Private Members
    private List<Vector3> _elementPositions;
    private List<GameObject> _dots = null;

    /// <summary>
    /// Holds Time.time at drag start; OnEndDrag then overwrites it with the elapsed seconds.
    /// </summary>
    private float _swipeTimeDelta = 0f;
    /// <summary>
    /// Holds the content x at drag start; OnEndDrag then overwrites it with the distance moved.
    /// </summary>
    private float _swipeXDelta = 0f;
    /// <summary>
    /// Content x speed, in units per second, above which a release counts as a swipe and pages by
    /// one.
    /// </summary>
    const float SWIPE_THRESHOLD = 300f;

    /// <summary>
    /// Page shown or being moved to; Previous and Next step from it, and the dot highlight follows
    /// it.
    /// </summary>
    private int _curIndex;     // starting index

    private ScrollRect _scrollRect = null;
#endregion

#region Public Functions
    // Use this for initialization
    public void Init(int defaultIndex = 0)
    {
        _scrollRect = gameObject.GetComponent<ScrollRect>();
        if (_scrollRect != null)
        {
            // Only horizontal scroll rects are measured. Otherwise _elementPositions stays null
            // and MoveToIndex does nothing, but the nav dots and ItemSelected still run.
            if (_scrollRect.horizontal)
            {
                if (ContentPanelRT != null)
                {
                    int childCount = ContentPanelRT.childCount;
                    // Sizes the content first, so the normalized positions below fall on whole
                    // viewport widths.
                    resizeContentPanel(childCount);
                    if (childCount > 1)
                    {
                        // cache & calculate each body's position
                        _elementPositions = new List<Vector3>();

                        for (int i = 0; i < childCount; i++)
                        {
                            // With 4 children the sampled values are 0, 1/3, 2/3 and 1.
                            _scrollRect.horizontalNormalizedPosition = (float)i / (float)((childCount - 1));
                            _elementPositions.Add(ContentPanelRT.localPosition);
                        }

                        _curIndex = defaultIndex;
                        // With 4 pages, defaultIndex 2 puts the content at 2 / 3.
                        _scrollRect.horizontalNormalizedPosition = (float)_curIndex / (float)((childCount - 1));
                    }
                }
            }

            buildNav();

            highlightNavDot(_curIndex);

            ItemSelected.Invoke(_curIndex);
        }
    }

    /// <summary>
    /// True only when PageItemRef, ViewportRT and ContentPanelRT are assigned; NavRT and PageNumber
    /// are not checked.
    /// </summary>
    public bool HasReferences()
    {
        bool flag = PageItemRef != null && ViewportRT != null && ContentPanelRT != null;

        return flag;
    }

    /// <summary>
    /// Returns zero when ViewportRT is unassigned, which makes resizeContentPanel set the width to
    /// 0.
    /// </summary>
    public Vector2 GetViewportSize()
    {
        Vector2 size = Vector2.zero;

        if (ViewportRT != null)
        {
            size = new Vector2(ViewportRT.rect.width, ViewportRT.rect.height);
        }

        return size;
    }

    /// <summary>
    /// Spaces the dots evenly across the NavRT width. With 3 dots on a 400-wide nav the offset is
    /// 100, so the dots sit at x = 100, 200 and 300. Nothing happens when no dots were added.
    /// </summary>
    private void buildNav()
    {
        if (_dots != null && _dots.Count > 0)
        {
            for (int i = 0; i < _dots.Count; i++)
            {
                float offset = (NavRT.rect.width) / (_dots.Count + 1);
                GameObject item = _dots[i];
                item.transform.SetParent(NavRT);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;

                item.GetComponent<RectTransform>().anchoredPosition = new Vector2(offset * (i + 1), 0);
            }

            highlightNavDot(_curIndex);
        }
    }

    /// <summary>
    /// A dot is kept only if the prefab carries StoryNavDot, which is given the page model and this
    /// pager. Otherwise the instance stays unparented and is not cached.
    /// </summary>
    public void AddNavDot(GameObject NavPrefab, StoryPageModel pageModel)
    {
        if (NavRT != null && NavPrefab != null)
        {
            if (_dots == null)
            {
                _dots = new List<GameObject>();
            }

            GameObject itemContainer = Instantiate(NavPrefab) as GameObject;

            if (itemContainer != null) 
            {
                StoryNavDot storyNavDot = itemContainer.GetComponent<StoryNavDot>();

                if (storyNavDot != null)
                {
                    storyNavDot.Init(pageModel, this);
                    _dots.Add(itemContainer);
                }
            }
        }
    }

    // determine which is the active and flip it.
    private void highlightNavDot(int index)
    {
        // Each dot's running tween is cancelled before Select or Deselect. An index outside the
        // list deselects every dot.
        if(_dots != null)
        {
            for (int i = 0; i < _dots.Count; i++)
            {
                LeanTween.cancel(_dots[i]);
                if (i == index)
                {
                    _dots[i].GetComponent<StoryNavDot>().Select();
                    if(PageNumber != null)
                    {
                        // The label shows the rank requirement of the selected dot, not a page
                        // number.
                        PageNumber.text = "Rank " + _dots[i].GetComponent<StoryNavDot>().GetRankReq();
                    }
                }
                else
                {
                    _dots[i].GetComponent<StoryNavDot>().Deselect();
                }
            }
        }
    }

    // this is not the best way to organize content
    // https://docs.unity3d.com/560/Documentation/Manual/UICanvas.html
    public void resizeContentPanel( int items )
    {
        if(ContentPanelRT != null)
        {
            // Width is items times the viewport width, for example 5 items at 320 gives 1600; the
            // height is unchanged.
            ContentPanelRT.sizeDelta = new Vector2(items * GetViewportSize().x, ContentPanelRT.sizeDelta.y);
        }
    }
    #endregion

    #region Event Listeners

    // Stops any running snap and records where the swipe started.
    public void OnBeginDrag(PointerEventData data)
    {
        if(ContentPanelRT != null)
        {
            // Stops any page tween so the drag alone controls the content.
            LeanTween.cancel(ContentPanelRT.gameObject);
            ScrollStartedEvent.Invoke(data);
            _swipeTimeDelta = Time.time;
            _swipeXDelta = ContentPanelRT.localPosition.x;
        }
    }

    // Pages forward or back on a fast swipe, otherwise snaps to the closest page.
    public void OnEndDrag(PointerEventData data)
    {
        if (ContentPanelRT != null)
        {

            // use this to hook up audio queue
            ScrollEndedEvent.Invoke(data);

            // Reuses the start fields in place; after this line and the next they hold elapsed
            // time and x distance.
            _swipeTimeDelta = Time.time - _swipeTimeDelta; // time it took for the swipe
            _swipeXDelta = ContentPanelRT.localPosition.x - _swipeXDelta; // distance in swipe

            // For example, 150 units in 0.25 s gives 600, which is above 300, so the page changes.
            // Positive x movement goes to the previous page.
            float velocity = _swipeXDelta / _swipeTimeDelta;

            if (Mathf.Abs(velocity) > SWIPE_THRESHOLD)
            {
                if (velocity > 0)
                {
                    Previous(0.15f);
                }
                else
                {
                    Next(0.15f);
                }
            }
            else
            {
                // Snap back to the closest page
                MoveToIndex(findClosestElement(ContentPanelRT.localPosition), 0.2f);
            }
        }
    }

    public void Previous(float speed = 0.2f)
    {
        // At page 0 this asks for -1, which the bounds check in MoveToIndex rejects.
        MoveToIndex(_curIndex - 1, speed);
    }

    public void Next(float speed = 0.2f)
    {
        MoveToIndex(_curIndex + 1, speed);
    }

    public void MoveToIndex(int index, float speed, bool lockScroll = false)
    {
        // The sound plays before the checks, so it also plays when the move is rejected.
        SoundManager.PlaySFX("story_swipe");

        if (_elementPositions != null && ContentPanelRT != null && _scrollRect != null && _scrollRect.enabled && index >= 0 && index < _elementPositions.Count)
        {
            LeanTween.cancel(ContentPanelRT.gameObject);

            // With lockScroll, dragging is disabled during the tween and _curIndex keeps its old
            // value until completion. Without it, _curIndex changes at once, so repeated Next
            // calls step from the target.
            if (lockScroll)
            {
                SetScrollingActive(false);
            }
            else
            {
                _curIndex = index;
            }
            
            
            highlightNavDot(index);

            // Completion sets the index, re-enables the ScrollRect in both modes and raises
            // ItemSelected. A tween cancelled by a drag or another move never reaches this
            // callback.
            LeanTween.moveLocal(ContentPanelRT.gameObject, _elementPositions[index], speed).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                _curIndex = index;
                SetScrollingActive(true);
                ItemSelected.Invoke(_curIndex);
            });
        }
    }

    //This will Move to new Story if any is availabe 
    public void MoveToNewest()
    {
        // Moves to the first dot, in dot order, whose NewNotification object is active.
        if (_dots != null)
        {
            for (int i = 0; i < _dots.Count; i++)
            {
                StoryNavDot storyNavDot = _dots[i].GetComponent<StoryNavDot>();
                if (storyNavDot != null && storyNavDot.NewNotification.activeSelf)
                {
                    MoveToIndex(i, 0.2f);
                    break;
                }
            }
        }
    }

    public void FTUEScrollToIndex( int index, float speed, float delay = 0.417f)
    {
        SoundManager.PlaySFX("story_swipe");

        // Unlike MoveToIndex, this does not check the ScrollRect's enabled state and has no scroll
        // lock. It waits delay seconds before moving, while the index and highlight change at
        // once.
        if (_elementPositions != null && ContentPanelRT != null && _scrollRect != null && index >= 0 && index < _elementPositions.Count)
        {
            LeanTween.cancel(ContentPanelRT.gameObject);

            _curIndex = index;
            highlightNavDot(index);

            LeanTween.moveLocal(ContentPanelRT.gameObject, _elementPositions[index], speed).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
                _curIndex = index;
                ItemSelected.Invoke(_curIndex);
            }).setDelay(delay);
        }

    }

    private void setPage(int index)
    {
        if(PageNumber != null)
        {
            // Shows a one-based page number: index 0 displays "1".
            PageNumber.text = (index + 1).ToString();
        }
    }

    public void SetScrollingActive( bool flag)
    {
        if(_scrollRect != null)
        {
            _scrollRect.enabled = flag;
        }
    }

    public bool GetScrollingActive()
    {
        // Reports true when no ScrollRect has been cached.
        bool isScrollingActive = true;
        if (_scrollRect != null)
        {
            isScrollingActive = _scrollRect.enabled;
        }

        return isScrollingActive;
    }
    #endregion

    #region Internal Functions
    /// <summary>
    /// Returns the index of the nearest recorded page, preferring the earlier one on a tie, and 0
    /// when nothing is recorded.
    /// </summary>
    private int findClosestElement(Vector3 start)
    {
        int closest = 0;
        float dist = Mathf.Infinity;
        if (_elementPositions != null)
        {
            for (int i = 0; i < _elementPositions.Count; i++)
            {
                Vector3 pos = _elementPositions[i];
                if (Vector3.Distance(start, pos) < dist)
                {
                    dist = Vector3.Distance(start, pos);
                    closest = i;
                }
            }
        }

        return closest;
    }
    #endregion

    #region OnDestroy
    // Cancels any running tween on the content panel
    void OnDestroy()
    {
        if (ContentPanelRT != null)
        {
            // Cancelling here stops the tween from moving the panel or calling back after the
            // component is destroyed.
            LeanTween.cancel(ContentPanelRT.gameObject);
        }
    }
    #endregion
}
