/*
 * Snaps a horizontal ScrollRect to a single item when a drag ends. When a drag starts, it stops
 * any tween on the content, hides the details' special panel and zeroes the velocity. When the
 * drag ends, it turns the leftover horizontal speed into a number of 35-unit steps. It then finds
 * the item whose X is closest to the projected position and calls that item's Pressed, which
 * slides the content to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class AnimalStreakScroll : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
	private ScrollRect _sr;

	public AnimalStreakContentSubway AnimalStreakSubway;
	public RectTransform ContentRT;

	void Start()
	{
		if (_sr == null)
		{
			_sr = GetComponent<ScrollRect>();
		}
	}

    void goToClosestItem(bool right, int count)
    {
		AnimalStreakSelectButton item = null;
		if (AnimalStreakSubway != null && ContentRT != null)
        {
			// Items sit 35 units apart, matching AnimalStreakSelectButton.Init, so count steps
			// move the projection by count * 35. Moving right lowers content x, hence the
			// negation.
			float offset = count * 35;
			if (right)
            {
				offset *= -1;
            }
			float destinationX = ContentRT.anchoredPosition.x + offset;

			float distance = float.MaxValue;
			for(int i = 0; i < AnimalStreakSubway.Items.Count; i++)
            {
				AnimalStreakSelectButton pressItem = AnimalStreakSubway.Items[i];
				if (pressItem != null)
				{
					// When an item is centred, content x equals minus that item's X, so
					// -destinationX is compared with each X. On a tie, the first item found is
					// kept.
					float distanceWithPoint = Mathf.Abs(-destinationX - pressItem.X);

					if (distanceWithPoint < distance)
					{
						distance = distanceWithPoint;
						item = pressItem;
					}
				}
            }

			if (item != null)
			{
				item.Pressed();
			}
		}
	}

	public void OnBeginDrag(PointerEventData data)
	{
		if (ContentRT != null)
		{
			LeanTween.cancel(ContentRT.gameObject);
		}
		if (AnimalStreakSubway != null && AnimalStreakSubway.StreakDetails != null && AnimalStreakSubway.StreakDetails.SpecialAnimalSmallPanel != null)
		{
			AnimalStreakSubway.StreakDetails.SpecialAnimalSmallPanel.SetActive(false);
		}
		if (_sr != null)
		{
			_sr.velocity = Vector2.zero;
		}
	}
    
    public void OnEndDrag(PointerEventData data)
    {
		if (_sr != null)
		{
			float velocityX = Mathf.Abs(_sr.velocity.x);
			bool goRight = _sr.velocity.x < 0;
			int numberToStream = 0;

			// Speed buckets: under 50 stays on the nearest item, under 200 moves one step, under
			// 500 moves two, and faster moves speed / 150 steps. For example, a speed of 900 gives
			// 6 steps.
			if (velocityX < 50)
			{
				numberToStream = 0;
			}
			else if (velocityX < 200)
			{
				numberToStream = 1;
			}
			else if (velocityX < 500)
			{
				numberToStream = 2;
			}
			else if (velocityX >= 500)
			{
				numberToStream = (int)velocityX / 150;
			}
			// Zeroing the velocity stops the ScrollRect's own inertia from moving the content
			// while Pressed tweens it.
			_sr.velocity = Vector2.zero;
			this.goToClosestItem (goRight, numberToStream);
		}
	}
}
