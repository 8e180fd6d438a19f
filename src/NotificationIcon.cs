using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge with a count, hidden while the count is zero.
/// </summary>
public class NotificationIcon : MonoBehaviour
{
    public Text CountLabel;

    public void SetNotificationCount(int count)
    {
        if (CountLabel != null)
        {
            CountLabel.text = count.ToString();
        }
        gameObject.SetActive(count > 0);
    }
}
