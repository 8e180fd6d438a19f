/*
 * Rebuilds the event scroll list on enable. It destroys the existing children, adds an item per
 * active event, optionally a "coming soon" item, and then an item per upcoming event. Finally it
 * sizes the content to fit the number of items created.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialEventPanelController : MonoBehaviour {
  public RectTransform ScrollView;
  public GameObject DefaultEventPrefab;
  public GameObject ComingSoonPrefab;

  /// <summary>
  /// Height of each list item, used to size the scroll content.
  /// </summary>
  private float _eventHeight = 155f;

  private void OnEnable() {
    RefreshEvents();
  }

  private void RefreshEvents() {
    if (DefaultEventPrefab != null && ScrollView != null) {

      // Clear stale events.
      foreach (Transform transform in ScrollView.transform) {
        // Unity's Destroy is deferred to the end of the frame, but the height below counts only
        // newly created items.
        GameObject.Destroy(transform.gameObject);
      }

      int numEventIcons = 0;

      // Add active events.
      SocialEvent[] activeEvents = ServiceManager.SocialEventsManager.GetActiveEvents();
      if (activeEvents != null && activeEvents.Length > 0) {
        for (int i = 0; i < activeEvents.Length; i++) {

          // Create and initialize.
          GameObject eventItem = Instantiate(DefaultEventPrefab);
          if (eventItem != null) {

            // Assign parent.
            eventItem.transform.SetParent(ScrollView.transform);
            // Resets the local transform after parenting, so each item sits at the default local
            // position within the list.
            Util.ResetTransformLocal(eventItem);

            if (eventItem.GetComponent<SocialEventItem>() != null) {
              eventItem.GetComponent<SocialEventItem>().Init(activeEvents[i]);
            }

            numEventIcons++;
          }
        }
      }

      // Go through upcoming events.
      SocialEvent[] upcomingEvents = ServiceManager.SocialEventsManager.GetUpcomingEvents();
      if (ComingSoonPrefab != null) {
        // The coming-soon item is added when there are no active events or there are upcoming
        // ones. With 2 active and 0 upcoming events it is skipped.
        if (activeEvents.Length == 0 || (upcomingEvents.Length > 0)) {
          GameObject comingSoonItem = Instantiate(ComingSoonPrefab);
          if (comingSoonItem != null) {
            comingSoonItem.transform.SetParent(ScrollView.transform);
            Util.ResetTransformLocal(comingSoonItem);

            // The description text is replaced only when upcoming events follow.
            if (upcomingEvents.Length > 0) {
              Transform description = comingSoonItem.transform.Find("Description");
              if (description != null && description.GetComponent<Text>() != null) {
                description.GetComponent<Text>().text = "The following events will be starting shortly. Come back soon!";
              }
            }

            numEventIcons++;
          }
        }
      }

      // Add upcoming events.
      if (upcomingEvents != null && upcomingEvents.Length > 0) {
        for (int i = 0; i < upcomingEvents.Length; i++) {

          // Create upcoming icon.
          GameObject eventItem = Instantiate(DefaultEventPrefab);
          if (eventItem != null) {
            // Assign parent.
            eventItem.transform.SetParent(ScrollView.transform);
            Util.ResetTransformLocal(eventItem);

            if (eventItem.GetComponent<SocialEventItem>() != null) {
              eventItem.GetComponent<SocialEventItem>().Init(upcomingEvents[i]);
            }

            numEventIcons++;
          }
        }
      }

      // Resize the scroll area for future scrolling with items.
      ScrollView.sizeDelta = new Vector2(ScrollView.sizeDelta.x, numEventIcons * _eventHeight);
    }
  }
}
