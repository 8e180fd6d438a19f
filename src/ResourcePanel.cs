/*
 * Shows each resource tracker's progress on the label with the same index. It subscribes to every
 * tracker's collect event so the labels refresh after each collection, and it unsubscribes on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The counts of the resources collected in a level, one label per tracker.
/// </summary>
public class ResourcePanel : MonoBehaviour
{
    public Text[] Labels;

    private ResourceTrackerModel[] _trackers;

    public void InitFromResourceTrackers(ResourceTrackerModel[] trackers)
    {
        _trackers = trackers;
        if (_trackers != null)
        {
            for (int i = 0; i < _trackers.Length; i++)
            {
                _trackers[i].RegisterForResourceCollectedEvent(onCollected);
            }
        }
        // Runs even when trackers is null, so every label starts hidden instead of keeping stale
        // text.
        refresh();
    }

    private void OnDestroy()
    {
        if (_trackers != null)
        {
            for (int i = 0; i < _trackers.Length; i++)
            {
                _trackers[i].UnregisterForCollectedEvent(onCollected);
            }
        }
    }

    private void onCollected(TileModel tm, BlockModel block, float delay)
    {
        refresh();
    }

    private void refresh()
    {
        for (int i = 0; Labels != null && i < Labels.Length; i++)
        {
            // A label with no tracker is hidden. For example, with three labels and two trackers,
            // the third label is switched off.
            bool shown = _trackers != null && i < _trackers.Length;
            Labels[i].gameObject.SetActive(shown);
            if (shown)
            {
                Labels[i].text = _trackers[i].Progress.ToString();
            }
        }
    }
}
