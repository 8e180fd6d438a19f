/*
 * Runs a three-page story intro. Each press of the next button logs an analytics step, plays the
 * next animation and, after a short delay, swaps in the next localized text. The press on page 3
 * plays the final animation, hides the controls and pops the intro action state. It also starts a
 * leaves transition once the asset manager is idle, then closes the menu. Timed steps use
 * Util.Invoke, and OnDestroy cancels all of them.
 */
using UnityEngine.UI;
using UnityEngine;

public class StoryIntroMenuController : MonoBehaviour
{
	public Animator 		MainAnim;
	public Text				Label;
	public Button			NextButton;
	public GameObject		ArrowSprite;

	public SafariParkTransitionController 	Leaves;

	private float 	_arrowDelay = 1.0f;

	private int 	_currentPage  = 1;

	/// <summary>
	/// _isAnimating blocks presses while a page change runs. It is never cleared after the page 3
	/// press, so later presses are ignored.
	/// </summary>
	private bool 	_isAnimating  = false;
	private bool	_startOutAnim = false;

	private const string _animNext2 = "StoryIntro2";
	private const string _animNext3 = "StoryIntro3";
	private const string _animNext4 = "StoryIntro4";

	public RawImage Image1;
	public RawImage Image2;
	public RawImage Image3;

	private Transform _canvas;

	private void Awake()
	{
		// The canvas stays hidden until the story prefab's images arrive.
		if (_canvas == null)
		{
			_canvas = transform.FindChild("Canvas");
			if (_canvas != null)
				_canvas.gameObject.SetActive(false);
		}

		if (Label != null)
		{
			Label.text = Localizer.Key("pillow_intro_1");
		}

		Util.Invoke(this, ShowArrow, _arrowDelay);

		AssetLoader.Spawn<AssetLoader>(gameObject, "PfSafariStory.prefab", _cbStoryLoaded);
	}

	private void _cbStoryLoaded(GameObject obj)
	{
		if (obj != null && this != null)
		{
			var go = obj.GetComponent<SafariStory>();
			if (go != null && Image1 != null && Image2 != null && Image3 != null)
			{
				Image1.texture = go.Image1;
				Image2.texture = go.Image2;
				Image3.texture = go.Image3;
			}
		}

		// The canvas is shown whether or not the textures were applied.
		if (_canvas != null)
			_canvas.gameObject.SetActive(true);
	}

	private void Update()
	{
		// Checked each frame once StartLoad has run. The flag is cleared at once, so the
		// transition starts only one time.
		if (_startOutAnim && !ServiceManager.AssetManager.IsBusy())
		{
			_startOutAnim = false;
			if (Leaves != null)
			{
				Leaves.StartTransitionIn();
			}
		}
	}

	private void ShowArrow()
	{
		if (ArrowSprite != null)
		{
			ArrowSprite.SetActive(true);
		}
	}

	public void NextButtonPressed()
	{
		if (!_isAnimating)
		{
			_isAnimating = true;

			switch (_currentPage)
			{
				case 1:
					ServiceManager.Analytics.TutorialStep(TutorialStep.Intro2, "StoryIntro-1");
					break;
				case 2:
					ServiceManager.Analytics.TutorialStep(TutorialStep.Intro3, "StoryIntro-2");
					break;
				case 3:
					ServiceManager.Analytics.TutorialStep(TutorialStep.Intro4, "StoryIntro-3");
					break;
				default:
					{
						Log.Error(this, "Undefined intro page analytics event: " + _currentPage);
						
						ServiceManager.Analytics.TutorialStep(0, "Unknown");
					}
					break;
			}

			SoundManager.PlaySFX("button_press");

			if (_currentPage < 3)
			{
				// Cancels the pending arrow and hides it, so the arrow reappears _arrowDelay after
				// this press.
				Util.CancelInvoke(this, ShowArrow);

				if (ArrowSprite != null)
				{
					ArrowSprite.SetActive(false);
					Util.Invoke(this, ShowArrow, _arrowDelay);
				}

				if (MainAnim != null)
				{
					if (_currentPage == 1)
					{
						MainAnim.Play(_animNext2);
					}
					else
					{
						MainAnim.Play(_animNext3);
					}
				}

				// The text changes at 0.33 s, while the animation runs, and presses are accepted
				// again at 1 s.
				Util.Invoke(this, UpdateText, 0.33f);
				Util.Invoke(this, ClearAnimation, 1.0f);
			}
			else
			{
				Util.Invoke(this, StartLoad, 1.0f);

				if (MainAnim != null)
				{
					MainAnim.Play(_animNext4);
				}

				if (NextButton != null)
				{
					NextButton.gameObject.SetActive(false);
				}

				if (ArrowSprite != null)
				{
					ArrowSprite.SetActive(false);
				}
                
                
                GameManager.ActionFSM.PopState(typeof(ActionIntroStory).Name);

                Util.Invoke(this, CloseMenu, 2.0f);
			}
		}
	}

	private void ClearAnimation()
	{
		_isAnimating = false;
	}

	private void StartLoad()
	{
		_startOutAnim = true;
	}

	private void CloseMenu()
	{
		MenuManager.PopMenu(gameObject, 0.25f, false);
	}

	private void UpdateText()
	{
		// Page 1 becomes 2 and shows the second text; page 2 becomes 3 and shows the third text.
		_currentPage++;

		if (Label != null)
		{
			if (_currentPage == 2)
			{
				Label.text = Localizer.Key("pillow_intro_2");
			}
			else
			{
				Label.text = Localizer.Key("pillow_intro_3");
			}
		}
	}
	
	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		Util.CancelInvoke(this, ShowArrow);
		Util.CancelInvoke(this, ClearAnimation);
		Util.CancelInvoke(this, UpdateText);
		Util.CancelInvoke(this, CloseMenu);
		Util.CancelInvoke(this, StartLoad);
	}
}
