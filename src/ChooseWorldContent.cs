using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parks tab of the task menu: a button per unlocked park that takes the player to its world.
/// </summary>
public class ChooseWorldContent : MonoBehaviour
{
    public Button WorldButtonPrefab;
    public Transform ButtonParent;

    private MultiTaskMenu _menu;

    public void Init(MultiTaskMenu menu)
    {
        _menu = menu;
        if (WorldButtonPrefab == null || ButtonParent == null)
        {
            return;
        }

        foreach (Transform child in ButtonParent)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
        {
            SafariData world = SafariConfig.instance.WorldList[i];
            // The special park is the content event's (its menu loads it), not a world of the map.
            if (world.IsUnlocked() && !world.IsSpecialPark)
            {
                int index = i;
                Button button = Instantiate(WorldButtonPrefab);
                button.transform.SetParent(ButtonParent, false);
                // The tab is still inactive while it fills (MultiTaskMenu shows it after Init).
                Text label = button.GetComponentInChildren<Text>(true);
                if (label != null)
                {
                    label.text = Localizer.Key(world.LocalizationKey);
                }
                button.onClick.AddListener(() => goToWorld(index));
            }
        }
    }

    private void goToWorld(int index)
    {
        SoundManager.PlaySFX("button_press");
        if (_menu != null)
        {
            _menu.Close();
        }

        if (index != SafariManager.GetCurrentWorldIndex())
        {
            GameManager.ActionFSM.Chain(new ActionDoorIn(index));
            GameManager.ActionFSM.Chain(new ActionLoadWorld(index));
            GameManager.ActionFSM.Chain(new ActionWaitLoading());
            GameManager.ActionFSM.Chain(new ActionDoorOut());
            GameManager.ActionFSM.PushChain(true);
        }
    }
}
