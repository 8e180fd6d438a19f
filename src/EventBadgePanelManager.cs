/*
 * Spawns one copy of each badge prefab under this panel, links each copy's EventBadgeController
 * back to the panel, then stacks the active children vertically.
 */
using UnityEngine;

public class EventBadgePanelManager : MonoBehaviour {

	public GameObject[] BadgePrefabs;

	// Use this for initialization
	void Start () {
		if(BadgePrefabs != null)
		{
			for(int i=0; i<BadgePrefabs.Length; i++)
			{
				GameObject go = GameObject.Instantiate(BadgePrefabs[i]);
				go.transform.SetParent(transform);
				Util.ResetTransformLocal(go);
				// Restores the prefab's own local position after the reset.
				go.transform.localPosition = BadgePrefabs[i].transform.localPosition;

				EventBadgeController ebc = go.GetComponent<EventBadgeController>();
				if(ebc != null)
				{
					ebc.BadgeManager = this;
				}
			}
		}

		ArrangeBadges();
	}


	public void ArrangeBadges()
	{
		int y = 0;

		for(int i=0; i<this.transform.childCount; i++)
		{
			var child = this.transform.GetChild(i) as RectTransform;

			if ((child != null) && (child.gameObject.activeInHierarchy))
			{
				child.localPosition = new Vector3(child.localPosition.x, y, child.localPosition.z);
				// Stacks downward with a 10-unit gap: a 50-high badge at y 0 puts the next one at
				// -60.
				y -= (int)child.sizeDelta.y+10;
			}
		}
	}
}
