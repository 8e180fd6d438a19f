/*
 * Finds an IconList texture by exact name, skipping nulls; the last match wins and null means none
 * found.
 */
using UnityEngine;

public class TaskIconList : MonoBehaviour {

	public Texture2D[] IconList;

	public Texture2D GetIcon(string name) {
		Texture2D retVal = null;

		if(IconList != null && IconList.Length > 0) {
			for(int i=0; i<IconList.Length; i++) {
				if(IconList[i] != null && IconList[i].name == name) {
					retVal = IconList[i];
				}
			}
		}

		return retVal;
	}

}
