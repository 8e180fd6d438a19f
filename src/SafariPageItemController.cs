/*
 * Controls one park icon in the safari page strip. Init stores the entry and subscribes to the
 * ScrollPaging start and end events; when loadStart is set, it also raises and enlarges the icon
 * and asks the panel to load that park. Every scroll start returns each item to its resting pose.
 * On scroll end, the item whose local x matches the scroll offset becomes selected and loads its
 * park, while the others settle back. LoadInfo shades locked icons. For a selected park whose
 * intro has not played, it waits for PARK_UNLOCKED to restore the icon with a bounce. Tapping an
 * unselected icon moves the pager to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafariPageItemController : MonoBehaviour
{
    public Image IconImage;
    public GameObject LockedIcon;                   // The icon to display while the park is locked

    private SafariData _thisEntry;
    private SafariPanelController _controller;
    private int _pageIndex;
    private ScrollPaging _scrollPage;
    private bool _selected;

    public void Init(SafariData entry, SafariPanelController controller, int index, ScrollPaging scrollPage, bool loadStart = false)
    {
        _controller = controller;
        _pageIndex = index;
        _scrollPage = scrollPage;
        _thisEntry = entry;
        _selected = false;

        if (_scrollPage != null)
        {
            _scrollPage.RegisterForScrollStartEvent(ScrollStarted);
            _scrollPage.RegisterForScrollEndEvent(ScrollEnded);
        }

        if (loadStart && _controller != null)
        {
            // The selected pose is y -21 at scale 1.3; the resting pose is y -24 at scale 1.
            LeanTween.moveLocalY(gameObject, -21f, 0.3f);
            LeanTween.scale(gameObject, Vector3.one * 1.3f, 0.3f).setEase(LeanTweenType.easeOutExpo);

            _selected = true;
            _controller.LoadPark(_thisEntry);
        }

        LoadInfo();
    }

    private void LoadInfo()
    {
        if (_thisEntry != null)
        {
            // A park is locked while the best completed level is below its unlock level. For
            // example, with MaxLevelCompleted 9 and LevelToUnlock 10 it is locked, and at 10 it is
            // not.
            bool isLocked = PlayerState.MaxLevelCompleted < _thisEntry.LevelToUnlock;
            // The unlock animation is reserved for the selected entry, for a park with a positive
            // unlock level, and only until its intro has played.
            bool playUnlockAnim = _selected && _thisEntry.LevelToUnlock > 0 && !PlayerState.HasSafariParkIntroPlayed(_thisEntry.Name);

            if (IconImage != null)
            {
                IconImage.sprite = GameResourceManager.instance.LoadSprite(_thisEntry.IconPath);

                if (isLocked || playUnlockAnim)
                {
                    // Locked icons, and icons still waiting for their unlock animation, show as a
                    // near-transparent black silhouette with alpha 0.12.
                    IconImage.color = new Color(0f, 0f, 0f, 0.12f);
                }
                else
                {
                    IconImage.color = Color.white;
                }
            }

            if (LockedIcon != null)
            {
                LockedIcon.SetActive(isLocked);
            }

            // Have to play the end unlock animation after the unlock screen has gone away
            if (playUnlockAnim)
            {
                // The icon stays shaded until PARK_UNLOCKED arrives, and UpdateIconUnlock then
                // restores it.
                WorldEventManager.RegisterForEvent(WorldEventType.PARK_UNLOCKED, UpdateIconUnlock);
            }
        }
    }

    private void UpdateIconUnlock(object param)
    {
        if (IconImage != null)
        {
            // The icon returns to full colour, squeezes to 0.9 and bounces back. The handler then
            // unsubscribes, so it runs once per registration.
            IconImage.color = Color.white;

            LeanTween.scale(IconImage.gameObject, Vector3.one * 0.9f, 0.1f).setOnComplete(() =>
            {
                LeanTween.scale(IconImage.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            });
        }

        WorldEventManager.UnRegisterForEvent(WorldEventType.PARK_UNLOCKED, UpdateIconUnlock);
    }

    private void ScrollStarted()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, -24f, transform.localPosition.z);
        transform.localScale = Vector3.one;
    }

    private void ScrollEnded(Vector3 pos)
    {
        if (_controller != null)
        {
            // Both values are rounded to whole units and the pager offset is taken as an absolute
            // value before comparing. For example, pos.x -300.4 matches an item at local x 300.
            int scrollPos = Mathf.RoundToInt(Mathf.Abs(pos.x));
            if (scrollPos.Equals(Mathf.RoundToInt(transform.localPosition.x)))
            {
                _selected = true;
                LeanTween.moveLocalY(gameObject, -21f, 0.3f);
                // Growth starts 0.1 s after the move begins and takes 0.5 s.
                LeanTween.scale(gameObject, Vector3.one * 1.3f, 0.5f).setDelay(0.1f).setEase(LeanTweenType.easeOutExpo);
                _controller.LoadPark(_thisEntry);
            }
            else
            {
                // Every item that is not centred is deselected and eased back to the resting pose
                // over 0.2 s.
                _selected = false;
                LeanTween.moveLocalY(gameObject, -24f, 0.2f);
                LeanTween.scale(gameObject, Vector3.one, 0.2f);
            }
        }
    }

    public void PanelPressed()
    {
        // A tap on the already selected item does nothing.
        if (_controller != null && _controller.PagePanel != null && !_selected)
        {
            _controller.PagePanel.MoveToItem(_pageIndex, true);
        }
    }

    private void OnDestroy()
    {
        if (_scrollPage != null)
        {
            _scrollPage.UnregisterForScrollStartEvent(ScrollStarted);
            _scrollPage.UnregisterForScrollEndEvent(ScrollEnded);
        }

        LeanTween.cancel(gameObject);
        if (IconImage != null)
        {
            LeanTween.cancel(IconImage.gameObject);
        }
    }
}
