/*
 * Hosts leaderboard rows inside a ScrollRect. Init first destroys any rows it already holds, then
 * takes the new list and looks up the ScrollRect and the GridLayoutGroup on its content. It then
 * moves every row under that content and grows the content to fit them. The static SortAndRank
 * needs no instance: it orders models by score and writes their ranks. This component owns the
 * rows and destroys them when Init replaces them or when it is itself destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BasicLeaderboard : MonoBehaviour
{
    public GameObject LeaderboardItem;

    [HideInInspector]
    public ScrollRect ScrollRect;

    [HideInInspector]
    public List<BasicLeaderboardItem> Items;

    protected GridLayoutGroup _gridLayoutGroup;
    protected RectTransform _rectTransform;
    /// <summary>
    /// Set in OnEnable and never cleared in this class, so subclasses can tell the component has
    /// been enabled at least once.
    /// </summary>
    protected bool _enabled;


    public virtual void Init(List<BasicLeaderboardItem> items)
    {
        // The old rows are destroyed and the old list is emptied before the new list is stored.
        // Passing the same list instance again would therefore empty it.
        clearItems();

        Items = items;

        ScrollRect = GetComponent<ScrollRect>();
        _rectTransform = GetComponent<RectTransform>();

        if (ScrollRect != null && ScrollRect.content != null)
        {
            _gridLayoutGroup = ScrollRect.content.GetComponent<GridLayoutGroup>();
        }

        parentItemsToPanel();
        scaleContentPanel();
    }

    protected virtual void OnEnable()
    {
        _enabled = true;
    }

    protected virtual void parentItemsToPanel()
    {
        if (Items != null)
        {
            for (int i = 0; i < Items.Count; ++i)
            {
                Items[i].transform.SetParent(ScrollRect.content);
                // Scale and position are reset after reparenting so each row starts at unit scale,
                // and the grid layout decides where it sits.
                Items[i].transform.localScale = Vector3.one;
                Items[i].transform.localPosition = Vector3.zero;
            }
        }
    }

    protected virtual void scaleContentPanel()
    {
        if (_gridLayoutGroup != null && Items != null && ScrollRect != null && ScrollRect.content != null)
        {
            // Example: cellSize.y 100, spacing.y 10, top padding 20 and 5 rows give 110 * 5 + 20 =
            // 570. In a 400-high panel the content becomes 570 high, while 2 rows (240) still get
            // 400, so the content is never shorter than the panel.
            float totalHeight = (_gridLayoutGroup.cellSize.y + _gridLayoutGroup.spacing.y) * Items.Count + _gridLayoutGroup.padding.top;
            float panelHeight = _rectTransform.rect.height;
            ScrollRect.content.sizeDelta = new Vector2(ScrollRect.content.sizeDelta.x, Mathf.Max(totalHeight, panelHeight));
        }
    }

    protected static int sortComparer(BasicLeaderboardModel x, BasicLeaderboardModel y)
    {
        // Returns -1 when x has the higher score, so Sort puts the highest score first. Equal
        // scores return 0, and List.Sort is not stable, so tied players may land in either order
        // and still receive distinct consecutive ranks.
        int temp = 0;

        if (x.Score > y.Score)
        {
            temp = -1;
        }
        else if (y.Score > x.Score)
        {
            temp = 1;
        }

        return temp;
    }

    public static List<BasicLeaderboardModel> SortAndRank(List<BasicLeaderboardModel> leaderboard)
    {
        if (leaderboard != null)
        {
            leaderboard.Sort(sortComparer);

            for (int i = 0; i < leaderboard.Count; ++i)
            {
                leaderboard[i].Rank = i + 1;
            }
        }

        return leaderboard;
    }

    protected virtual void clearItems()
    {
        if (Items != null)
        {
            for (int i = Items.Count - 1; i >= 0; --i)
            {
                Destroy(Items[i].gameObject);
            }

            Items.Clear();
        }
    }

    protected virtual void OnDestroy()
    {
        clearItems();

        // Stops any LeanTween tweens tied to this object, such as the ones a subclass starts, so
        // they do not run on a destroyed object.
        LeanTween.cancel(gameObject);
    }
}
