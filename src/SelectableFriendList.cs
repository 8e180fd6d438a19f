/*
 * Builds a checklist of friends under ScrollContent and tracks the selected ones alongside a
 * select-all toggle. Init destroys the previous rows, creates one FriendElement per friend and
 * sizes the content. Row changes reach OnFriendToggled through each row's OnElementSelected, and
 * the select-all handler is OnSelectAllToggled. Both handlers update _selectedElements and
 * broadcast FRIEND_SELECTION_UPDATED with whether any friend is selected. _isReverseToggling
 * brackets every place where the code sets toggles itself, so callbacks raised during those
 * changes are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SelectableFriendList : MonoBehaviour
{
    public Toggle SelectAllToggle;
    public RectTransform ScrollContent;
    public FriendElement FriendElementPrefab;
    
    /// <summary>
    /// Its Count is compared with the selection count to decide the select-all state.
    /// </summary>
    private FriendList<SocialFriend> _allFriends;

    private List<FriendElement> _friendElements = new List<FriendElement>();
    private List<FriendElement> _selectedElements = new List<FriendElement>();

    public IEnumerable<SocialFriend> SelectedFriends
    {
        get
        {
            // The selected rows are projected to their friends again on each enumeration.
            return _selectedElements.Select(f => f.Context);
        }
    }

    /// <summary>
    /// Content height given to each row.
    /// </summary>
    private float _friendHeight = 18;

    /// <summary>
    /// True while the code sets toggles itself, so both handlers ignore the callbacks those changes
    /// may raise.
    /// </summary>
    private bool _isReverseToggling = false;

    public void Init(FriendList<SocialFriend> friends)
    {
        ClearElements();
        // When friends is null, old rows are still cleared and _allFriends keeps its previous
        // list, which RefreshLayout then rebuilds.
        if (friends != null)
        {
            _allFriends = friends;
            _friendElements = new List<FriendElement>(_allFriends.Count);
            _selectedElements = new List<FriendElement>(_allFriends.Count);
        }
        RefreshLayout();
    }

    private void ClearElements()
    {
        foreach (FriendElement element in _friendElements)
        {
            if (element != null)
            {
                // Unsubscribes before destroying, so a destroyed row can no longer call
                // OnFriendToggled.
                element.OnElementSelected -= OnFriendToggled;
                Destroy(element.gameObject);
            }
        }
        _friendElements.Clear();
        _selectedElements.Clear();
    }

    private void RefreshLayout()
    {
        if (FriendElementPrefab != null && SelectAllToggle != null && ScrollContent != null && _allFriends != null)
        {
            // Counts only the rows that were actually created.
            int contentHeight = 0;

            foreach (SocialFriend item in _allFriends)
            {
                FriendElement element = Instantiate(FriendElementPrefab);

                if (element != null)
                {
                    contentHeight++;
                    _friendElements.Add(element);
                    element.gameObject.transform.SetParent(ScrollContent.transform, false);
                    element.Init(item, false);
                    element.OnElementSelected += OnFriendToggled;
                }
            }

            // make the content height always even
            contentHeight += (contentHeight & 1);

            // For example, 7 friends rounds up to 8 rows, giving 8 × 18 = 144 units of height.
            ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, contentHeight * _friendHeight);

            SelectAllToggle.isOn = false;
            if (SelectAllToggle.isOn)
            {
                selectAll();
                UpdateEvent();
            }
        }
    }

    public void OnSelectAllToggled()
    {
        // Ignored while the code is setting toggles, or while the object is inactive.
        if ( ! _isReverseToggling && gameObject.activeSelf )
        {
            SoundManager.PlaySFX("button_press");
            selectAll();
            UpdateEvent();
        }
    }

    public void OnFriendToggled(FriendElement element, bool isOn)
    {
        if (!_isReverseToggling && _selectedElements != null)
        {
            SoundManager.PlaySFX("button_press");
            if (isOn)
            {
                _selectedElements.Add(element);
            }
            else
            {
                _selectedElements.Remove(element);
            }

            if (SelectAllToggle != null)
            {
                // The flag stops the select-all handler from re-running selectAll when its toggle
                // is set here. For example, 5 of 5 rows selected turns it on, and deselecting one
                // turns it off.
                _isReverseToggling = true;
                if (_selectedElements.Count != _allFriends.Count)
                {
                    SelectAllToggle.isOn = false;
                }
                else
                {
                    SelectAllToggle.isOn = true;
                }
                _isReverseToggling = false;
            }

            UpdateEvent();
        }
    }

    /// <summary>
    /// Copies the select-all state onto every row that has a Context. Rows are added only when the
    /// state is on, so turning it off leaves the selection empty. The flag stops each row's
    /// callback from adding that row a second time.
    /// </summary>
    private void selectAll()
    {
        _selectedElements.Clear();

        foreach (FriendElement element in _friendElements)
        {
            if (element.Context != null)
            {
                if (SelectAllToggle.isOn)
                    _selectedElements.Add(element);

                _isReverseToggling = true;
                element.MyToggle.isOn = SelectAllToggle.isOn;
                _isReverseToggling = false;
            }
        }
    }

    private void UpdateEvent()
    {
        // The event carries true when at least one friend is selected.
        bool enableButton = _selectedElements.Count > 0;

        WorldEventManager.TriggerEvent(WorldEventType.FRIEND_SELECTION_UPDATED, enableButton);
    }
}
