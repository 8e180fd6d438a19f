/*
 * Draws phase dividers along a bar and animates progress through them. InitPhase spawns one
 * divider per focal point, spaced across 160 units and scaled to zero, with the first divider's
 * first child visible. AnimateIn pops the dividers in one after another. Each NextPhase call swaps
 * the previous divider's first child for its second and reveals the next divider's first child.
 * With one point or fewer the whole object is hidden, and OnDestroy cancels outstanding tweens.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhaseController : MonoBehaviour
{
	public GameObject PhaseBarObject;
	public GameObject PhaseDividerPrefab;

	private int _focalPointCount;
	private int _currentPhase;
	private List<GameObject> _dividerObjects;
	
	public void InitPhase(int numPoints)
	{
		_focalPointCount = numPoints;
		
		if (numPoints <= 1)
		{
			gameObject.SetActive(false);
			return;
		}
		
		_dividerObjects = new List<GameObject>();
		_currentPhase = 0;

		// Integer division: 5 points give a spacing of 40 and positions 0 to 160, while 4 points
		// give 53 and end at 159.
		int spacing = 160 / (numPoints - 1);

		if (PhaseDividerPrefab != null)
		{
			for (int i = 0; i < _focalPointCount; ++i)
			{
				GameObject go = Instantiate(PhaseDividerPrefab);
				if (go != null)
				{
					go.transform.SetParent(PhaseBarObject.transform.parent, false);
					if (i == 0)
					{
						go.transform.GetChild(0).gameObject.SetActive(true);
						go.transform.GetChild(0).transform.localScale = Vector3.one;
					}
					go.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * spacing, 0.0f);
					// Dividers start at zero scale and stay invisible until AnimateIn grows them.
					go.transform.localScale = Vector3.zero;
					_dividerObjects.Add(go);
				}
			}
		}
	}
	
	public void AnimateIn(float delay)
	{
		if (_dividerObjects != null)
		{
			float tween = delay;
			for (int i = 0; i < _dividerObjects.Count; i++)
			{
				LeanTween.scale(_dividerObjects[i], Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setDelay(tween);
				// Each divider starts 0.15 s after the one before it, so with a delay of 0.5 the
				// third begins at 0.8 s.
				tween += 0.15f;
			}
		}
	}
	
	public void NextPhase()
	{
		_currentPhase++;
		// The first call only moves to phase 1. From the second call on, phase p animates dividers
		// p-2 and p-1, e.g. phase 2 touches dividers 0 and 1. Calls beyond the point count do
		// nothing.
		if (_currentPhase > 1 && _currentPhase <= _focalPointCount)
		{
			if (_dividerObjects.Count > 0 && _dividerObjects[_currentPhase - 2] != null)
			{
				if(_dividerObjects[_currentPhase - 2].transform.GetChild(0) != null)
				{
					LeanTween.scale(_dividerObjects[_currentPhase - 2].transform.GetChild(0).gameObject, Vector3.zero, 0.5f).setOnComplete(delegate() {
						_dividerObjects[_currentPhase - 2].transform.GetChild(0).gameObject.SetActive(false);
					});
				}

				if (_dividerObjects[_currentPhase - 2].transform.GetChild(1) != null)
				{
					_dividerObjects[_currentPhase - 2].transform.GetChild(1).gameObject.SetActive(true);
					LeanTween.scale(_dividerObjects[_currentPhase - 2].transform.GetChild(1).gameObject, Vector3.one, 0.5f);
				}

				LeanTween.scale(_dividerObjects[_currentPhase - 2], Vector3.one, 1f).setEase(LeanTweenType.punch).setDelay(0.5f);


				if (_dividerObjects[_currentPhase - 1].transform.GetChild(0) != null)
				{
					_dividerObjects[_currentPhase - 1].transform.GetChild(0).gameObject.SetActive(true);
					LeanTween.scale(_dividerObjects[_currentPhase - 1].transform.GetChild(0).gameObject, Vector3.one, 1f)
								.setDelay(1.0f)
								.setEase(LeanTweenType.easeOutElastic);
				}
			}
		}
	}

	private void OnDestroy()
	{
		if (PhaseBarObject != null)
		{
			LeanTween.cancel(PhaseBarObject);
		}
		if (_dividerObjects != null)
		{
			for (int i = 0; i < _dividerObjects.Count; i++)
			{
				LeanTween.cancel(_dividerObjects[i]);
				LeanTween.cancel(_dividerObjects[i].transform.GetChild(0).gameObject);
				LeanTween.cancel(_dividerObjects[i].transform.GetChild(1).gameObject);
			}
		}
		
	}
}
