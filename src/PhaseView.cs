/*
 * Builds one toggle per phase in a centred row with a "Phase n of m" label, and NextPhase moves
 * the single lit toggle forward.
 */
using System.Collections.Generic;
using Match3;
using UnityEngine;
using UnityEngine.UI;

public class PhaseView : MonoBehaviour {

	public GameObject togglePrefab;
	public Text PhaseText;
	public GameObject TogglesGroup;

	private List<Toggle> toggleList;
	private int currentIndex = 0;
	private int numFocalPoints = 0;

	public void InitPhasePanel(int numPoints)
	{
		numFocalPoints = numPoints;
		// Starts at -1 even though toggle 0 is lit, so the first NextPhase relights index 0 and
		// the second moves on to phase 2.
		currentIndex = -1;

		PhaseText.text = "Phase 1 of " + numFocalPoints;

		toggleList = new List<Toggle>();

		for (int i = 0; i < numFocalPoints; i++)
		{
			GameObject toggle = Instantiate(togglePrefab);
			Toggle t = toggle.GetComponent<Toggle>();
			t.transform.SetParent(TogglesGroup.transform);
			t.isOn = false;
			if(i == 0)
			{
				t.isOn = true;
			}

			// Toggles are spaced 40 units apart.
			toggle.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 40, 0);
			toggle.GetComponent<RectTransform>().localScale = new Vector3(1,1);
			toggleList.Add(t);
		}

		// Centres the row: with 3 toggles at 0, 40 and 80, the group shifts to -40, which puts the
		// middle toggle at 0.
		TogglesGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2((numFocalPoints-1) * -20, 0);
	}

	public void NextPhase()
	{
		if(currentIndex >=0 &&currentIndex < numFocalPoints)
		{
			toggleList[currentIndex].isOn = false;
		}

		currentIndex++;

		// Past the last phase, no toggle is lit and the label keeps its final text.
		if(currentIndex>=0 && currentIndex < numFocalPoints)
		{
			toggleList[currentIndex].isOn = true;
			PhaseText.text = "Phase " + (currentIndex+1) + " of " + numFocalPoints;
		} 


	}
}
