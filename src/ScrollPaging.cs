/*
 * Turns a ScrollRect into page-by-page scrolling over the children of ScrollPanel. Init steps the
 * scroll rect through each normalized position once, records the panel's local position for every
 * child, creates one indicator dot per child and then jumps to the starting element. A drag ends
 * in SnapToElement, either directly on a near-stationary release or later through ScrollChanged
 * once inertia has slowed the motion. MoveToItem and MoveOneOver instead tween to a page computed
 * from its index. Each snap or move tweens ScrollPanel with LeanTween, sets Animating until the
 * tween completes, recolours the dots and raises the scroll-ended event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollPaging : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
#region Inspector Fields
    /// <summary>
    /// Its children are the pages, and its localPosition is what gets sampled, tweened and
    /// converted to a page index.
    /// </summary>
    public RectTransform ScrollPanel;       // Panel containing elements for scrolling

    /// <summary>
    /// Parent for the dots that CreateDot instantiates, one per page.
    /// </summary>
    public UnityEngine.UI.GridLayoutGroup DotGridPanel;
    public GameObject ScrollDotPrefab;
    /// <summary>
    /// Seconds that the LeanTween move lasts, used by both SnapToElement and MoveToItem.
    /// </summary>
    public float SnapDuration = 2f; // duration of snapping to element
#endregion

#region Public Members
    // Event handler for when the ScrollPaging stops
    public delegate void ScrollEndedHandler(Vector3 toPos);
    /// <summary>
    /// Starts as an empty lambda so it can be invoked with no null check, even when nothing has
    /// subscribed.
    /// </summary>
    private event ScrollEndedHandler _scrollEnded = (a) => { return; };

    /// <summary>
    /// Set at the start of a snap or MoveToItem tween and cleared by its completion callback, by
    /// OnBeginDrag or by Init. While set, ScrollChanged will not re-snap and MoveOneOver will not
    /// page.
    /// </summary>
    [HideInInspector]
    public bool Animating;
#endregion

#region Private Members
    /// <summary>
    /// Panel localPosition recorded by Init for each child; entry i matches normalized position i /
    /// (childCount - 1).
    /// </summary>
    private List<Vector3> _elementPositions;

    private bool _horizontal = true;
    private ScrollRect _scrollRect;
    /// <summary>
    /// Panel distance between neighbouring pages, the panel size on the scroll axis divided by
    /// (childCount - 1). For example, a 900-wide panel with 4 children gives 300. It stays 0 with
    /// fewer than two children, and GetCurrentIndex then returns 0.
    /// </summary>
    private float _elementSize = 0f;

    /// <summary>
    /// One-based element that Init scrolls to after measuring.
    /// </summary>
    private int _startingElement = 1;

    // Event handler for when the user drags ScrollPaging
    public delegate void ScrollStartedHandler();
    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check.
    /// </summary>
    private event ScrollStartedHandler _scrollStarted = () => { return; };

    /// <summary>
    /// Upper speed limit for ScrollChanged to snap; faster motion keeps coasting until it drops
    /// below this value.
    /// </summary>
    float _velThreshold = 100f; // not sure how to find this threshold - no doc
    /// <summary>
    /// True between OnBeginDrag and OnEndDrag, so ScrollChanged never snaps while the content is
    /// still held.
    /// </summary>
    private bool _nowDragging = false;
    /// <summary>
    /// Dot images in page order, indexed by the value GetCurrentIndex returns.
    /// </summary>
    private List<UnityEngine.UI.Image> _dotList;
#endregion

#region Public Functions
    // Use this for initialization
    public void Init(int startElement = 1)
    {
        Animating = false;
        _startingElement = startElement;
        _scrollRect = gameObject.GetComponent<ScrollRect>();
        if (_scrollRect != null)
        {
            _horizontal = _scrollRect.horizontal;
            // add ScrollChanged to scrollRect's onValueChanged event
            _scrollRect.onValueChanged.AddListener(ScrollChanged);
            if (ScrollPanel != null)
            {
                // n children leave n - 1 gaps between pages, which is the divisor used below.
                int childCount = ScrollPanel.childCount; // amount - 1 = size

                // With zero or one child nothing is measured and _elementPositions stays null, so
                // SnapToElement does nothing.
                if(childCount > 1)
                {
                    if (_horizontal)
                    {
                        _elementSize = ScrollPanel.sizeDelta.x / (childCount - 1);
                    }
                    else
                    {
                        _elementSize = (ScrollPanel.sizeDelta.y / (childCount - 1));
                    }

                    // cache & calculate each body's position
                    _elementPositions = new List<Vector3>();
                    _dotList = new List<Image>();
                    for (int i = 0; i < childCount; i++)
                    {
                        if (_horizontal)
                        {
                            // Setting the normalized position moves the content, so the
                            // localPosition read just after is the panel position for page i. With
                            // 5 children, i = 2 gives 2 / 4 = 0.5.
                            _scrollRect.horizontalNormalizedPosition = (float)i/(float)((childCount - 1));
                        }
                        else
                        {
                            // grow from top down
                            _scrollRect.verticalNormalizedPosition = (float)i/(float)((childCount -1));
                        }

                        _elementPositions.Add(ScrollPanel.localPosition);

                        // If the prefab or the dot panel is unassigned, no dot is added and
                        // _dotList stays shorter than the page count.
                        CreateDot(i);
                    }

                    // set starting element
                    if(_startingElement <= childCount)
                    {
                        if (_horizontal)
                        {
                            // Converts the one-based element to a normalized value: element 3 of 5
                            // gives (3 - 1) / 4 = 0.5.
                            _scrollRect.horizontalNormalizedPosition = (float)(_startingElement - 1) / (float)(childCount - 1);
                        }
                        else
                        {
                            // The vertical case counts from the other end: element 1 of 5 gives (5
                            // - 1) / 4 = 1.
                            _scrollRect.verticalNormalizedPosition = (float)(childCount - _startingElement) / (float)(childCount - 1); ;
                        }
                    }
                }
            }
        }

        // Also runs when Init found no ScrollRect or too few children; the guards in SnapToElement
        // then make it return without effect.
        SnapToElement();

        // Recolours the dots from where the panel sits right now, after SnapToElement has already
        // coloured them by its target.
        UpdateCurrentDot(ScrollPanel.localPosition);
    }

    /// <summary>
    /// Instantiates one dot under DotGridPanel and caches its Image. A dot without an Image is left
    /// unparented and is not cached. SetParent keeps the world transform by default, so scale and
    /// rotation are reset to match the grid.
    /// </summary>
    private void CreateDot(int index)
    {
        if(ScrollDotPrefab != null && DotGridPanel != null)
        {
            GameObject dot = Instantiate(ScrollDotPrefab);
            if(dot != null)
            {
                if(dot.GetComponent<Image>() != null)
                {
                    dot.transform.SetParent(DotGridPanel.transform);
                    dot.transform.localScale = Vector3.one;
                    dot.transform.localRotation = Quaternion.Euler(Vector3.zero);

                    // cache the new dot
                    _dotList.Add(dot.GetComponent<Image>());
                }
            }
        }
    }

    /// <summary>
    /// Divides the panel's distance from zero on the scroll axis by _elementSize and rounds. For
    /// example, x = -620 with size 300 gives round(2.07) = 2. The result is not clamped to the page
    /// count.
    /// </summary>
    private int GetCurrentIndex(Vector3 panelPosition)
    {
        int currentIndex = 0;
        if (_horizontal)
        {
            if (_elementSize > 0f)
            {
                currentIndex = Mathf.RoundToInt(Mathf.Abs(panelPosition.x) / _elementSize);
            }
        }
        else
        {
            if (_elementSize > 0f)
            {
                currentIndex = Mathf.RoundToInt(Mathf.Abs(panelPosition.y) / _elementSize);
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Makes the dot at the computed index white and every other dot near-transparent black. An
    /// index past the list leaves all dots dimmed.
    /// </summary>
    private void UpdateCurrentDot(Vector3 panelPosition)
    {
        int currentIndex = GetCurrentIndex(panelPosition);

        if(_dotList != null)
        {
            for(int i=0;i< _dotList.Count;i++)
            {
                if(_dotList[i] != null)
                {
                    if(i == currentIndex)
                    {
                        _dotList[i].color = Color.white;
                    }
                    else
                    {
                        _dotList[i].color = new Color(0,0,0, 0.1f);
                    }
                }
            }
        }
    }

    // Handles dragging ending. Checks if we're still moving and snaps to element if not.
    public void OnEndDrag(PointerEventData data)
    {
        // Cleared first so that ScrollChanged can later snap a release that is still coasting.
        _nowDragging = false;
        if (_scrollRect != null)
        {
            // Only the velocity component along the scrolling axis counts.
            float velocity = _scrollRect.velocity.x;
            if (!_horizontal)
            {
                velocity = _scrollRect.velocity.y;
            }
            // Only releases whose axis speed is at most 1 snap here. Faster ones keep
            // their inertia and are snapped by ScrollChanged once they slow down.
            if (Mathf.CeilToInt(Mathf.Abs(velocity)) <= 1)
            {
                SnapToElement();
            }
        }
    }

    // Enables inertia on drag, indicating that the user wants to control ScrollPaging
    public void OnBeginDrag(PointerEventData data)
    {
        Animating = false;

        _nowDragging = true;

        if (_scrollRect != null)
        {
            _scrollRect.inertia = true;
        }

        _scrollStarted();

        if (ScrollPanel != null)
        {
            LeanTween.cancel(ScrollPanel.gameObject);
        }
    }
#endregion

#region Internal Functions

    // Snaps to closest element based on current position.
    private void SnapToElement()
    {
        // Needs at least two recorded positions, so it does nothing until Init has measured the
        // pages.
        if (_scrollRect != null && ScrollPanel != null && _elementPositions != null && _elementPositions.Count > 1)
        {
            Animating = true;
            // step 1 : search / find the closest element to move

            // step 2 : get the element we want to move to

            _scrollRect.inertia = false;
            // Inertia was switched off just above so the ScrollRect's own motion does not fight
            // the tween. The target is the recorded page position closest to the panel now.
            Vector3 nearestElement = FindClosestElement(ScrollPanel.localPosition);

            // step 3 : move
            LeanTween.moveLocal(ScrollPanel.gameObject, nearestElement, SnapDuration).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=> {
                // Runs only if the tween finishes; when a drag cancels the tween, OnBeginDrag
                // clears Animating instead.
                Animating = false;
            });

            // The dots and the ended event report the target at once, before the tween has moved
            // the panel.
            UpdateCurrentDot(nearestElement);

            // raise event for ScrollPaging having ended
            _scrollEnded(nearestElement);
        }

    }

    // Changes the element focused when the ScrollRect value is new
    public void ScrollChanged(Vector2 pos)
    {
        // Snaps only when not dragging, not already animating, and the axis speed is above 1 and
        // below _velThreshold. For example, coasting at 250 does nothing, while coasting at 60
        // snaps.
        if (_scrollRect != null)
        {
            float velocity = _scrollRect.velocity.x;
            if (!_horizontal)
            {
                velocity = _scrollRect.velocity.y;
            }
            if (_nowDragging == false && Animating == false && Mathf.Abs(velocity) > 1f && Mathf.Abs(velocity) < _velThreshold)
            {
                SnapToElement();
            }
        }
    }

    public void RegisterForScrollEndEvent(ScrollEndedHandler handler)
    {
        _scrollEnded += handler;
    }

    public void UnregisterForScrollEndEvent(ScrollEndedHandler handler)
    {
        _scrollEnded -= handler;
    }

    public void RegisterForScrollStartEvent(ScrollStartedHandler handler)
    {
        _scrollStarted += handler;
    }

    public void UnregisterForScrollStartEvent(ScrollStartedHandler handler)
    {
        _scrollStarted -= handler;
    }

    /// <summary>
    /// Steps one page from the rounded current index. A step off either end, or a call while a
    /// tween runs, does nothing.
    /// </summary>
    public void MoveOneOver(bool positiveDirection = true)
    {
        if ( ! Animating && ScrollPanel != null)
        {
            int currentIndex = GetCurrentIndex(ScrollPanel.localPosition);
            if (positiveDirection) { currentIndex++; }
            else { currentIndex--; }
            if(currentIndex >= 0 && currentIndex < _elementPositions.Count)
            {
                SoundManager.PlaySFX("invalid_swap");
                MoveToItem(currentIndex);
            }
        }
    }

    /// <summary>
    /// Computes the target from the page index instead of from _elementPositions. Horizontally x =
    /// -_elementSize * pageIndex, so page 2 with size 300 gives -600; vertically y = _elementSize *
    /// pageIndex. The other axes keep their current values.
    /// </summary>
    public void MoveToItem(int pageIndex, bool playSound = true)
    {
        if (ScrollPanel != null && _scrollRect != null)
        {
            _scrollStarted();
            Animating = true;
            _scrollRect.inertia = false;

            // Cancels any snap still running so that two tweens never drive the panel at once.
            if (LeanTween.isTweening(ScrollPanel.gameObject))
            {
                LeanTween.cancel(ScrollPanel.gameObject);
            }

            Vector3 moveTo = Vector3.zero;

            // step1 : move
            if (_horizontal == true)
            {
                moveTo = new Vector3(-_elementSize * pageIndex, ScrollPanel.localPosition.y, ScrollPanel.localPosition.z);
            }
            else
            {
                Vector3 tmp = ScrollPanel.localPosition;
                moveTo = new Vector3(tmp.x, _elementSize * pageIndex, ScrollPanel.localPosition.z);
            }
            LeanTween.moveLocal(ScrollPanel.gameObject, moveTo, SnapDuration).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=> {
                Animating = false;
            });

            if(playSound)
            {
                SoundManager.PlaySFX("button_press");
            }
            UpdateCurrentDot(moveTo);

            // raise event for ScrollPaging having ended
            _scrollEnded(moveTo);
        }
    }
#endregion

#region Helper Functions
    /// <summary>
    /// Linear search by Euclidean distance; on a tie the earlier element wins, and an empty list
    /// gives Vector3.zero.
    /// </summary>
    private Vector3 FindClosestElement(Vector3 start)
    {
        Vector3 closest = Vector3.zero;
        float dist = Mathf.Infinity;

        foreach (Vector3 pos in _elementPositions)
        {
            if (Vector3.Distance(start, pos) < dist)
            {
                dist = Vector3.Distance(start, pos);
                closest = pos;
            }
        }

        return closest;
    }
    #endregion

    #region OnDestroy
    // Cancels any running tween on the scroll panel
    void OnDestroy()
    {
        // Cancelling here stops a tween from moving the panel, or from calling back into this
        // component, after the component is destroyed.
        if (ScrollPanel != null)
        {
            LeanTween.cancel(ScrollPanel.gameObject);
        }
    }
    #endregion
}
