/*
 * Runs a tutorial sequence that steps through fixed text panels over the animal story menu, with
 * the player's favorite animal (or a lion fallback) shown at AnimalLocator. Start finds the story
 * menu, hides its close button, turns off its paging and starts an asynchronous animal spawn.
 * NextPressed filters taps and calls Next, which hides the current panel and moves _currentText
 * and _currentPanel one step: Story, Chest, Crown, then Booster (only when the AnimalBoosters test
 * flag is set) and Special. animateAnimalToNext scrolls to that step's page and reveals the new
 * panel once the scroll time has passed. The Special step scrolls back to page 0, raises the
 * completion event, restores paging and the close button, and hands off to Controller or destroys
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FTUEStoryPanel : MonoBehaviour
{
	public FTUEObject Controller;
	public Transform AnimalLocator;
	public Image Backer;

	/// <summary>
	/// Set only when the asynchronous spawn hands back a non-null object; _animalController is read
	/// from it at the same time.
	/// </summary>
	private GameObject _animalObj;
	private AnimalController _animalController;

	public AutoTypingText TextStory;
	public AutoTypingText TextChest;
	public AutoTypingText TextCrown;
	public AutoTypingText TextSpecial;
	public AutoTypingText TextBooster;

	public GameObject PanelStory;
	public GameObject PanelChest;
	public GameObject PanelCrown;
	public GameObject PanelSpecial;
	public GameObject PanelBooster;

	/// <summary>
	/// Identifies the current step; Next compares it by reference against the five text fields to
	/// choose the transition.
	/// </summary>
	private AutoTypingText _currentText;
	private GameObject _currentPanel;
	private GameObject _backButton;

	/// <summary>
	/// Next resets this to 0 and NextPressed then raises it to 1, so after the first advance it
	/// stays above zero.
	/// </summary>
	private int _pressedCount = 0;
	/// <summary>
	/// True from each Next until its delayed callback runs; the Special step never clears it, so
	/// NextPressed ignores every later tap.
	/// </summary>
	private bool _isTransitioning = false;

	private ScrollPagingSnappy _scrollPaging;

	private GameObject _storyBacker;
	private GameObject _specialItemBanner;
	
	private void Start()
	{
		_currentText = TextStory;
		_currentPanel = PanelStory;

		// Looked up by object name; if it is not found, _scrollPaging, _storyBacker and
		// _backButton stay null.
		GameObject storyMenu = GameObject.Find("AnimalStoryMenu");
		if(storyMenu != null)
		{
			_scrollPaging = storyMenu.GetComponent<AnimalStoryController>().ScrollPaging;
			_storyBacker = storyMenu.GetComponent<AnimalStoryController>().Backer;
			_backButton = storyMenu.GetComponent<AnimalStoryController>().CloseButton;
			_backButton.SetActive(false);

			// Paging stays off for the whole tutorial and is turned back on only in the Special
			// step's delayed callback.
			_scrollPaging.enabled = false;
		}

		_specialItemBanner = GameObject.Find("SpecialItemBanner");

		if (AnimalLocator != null
		&& TutorialManager.instance != null)
		{
			string favAnim = PlayerState.GetFavoriteCreature();

			if(string.IsNullOrEmpty(favAnim))
			{
				favAnim = "animalLion";
			}

			// The spawn reports back through a callback, so until it does _animalController stays
			// null and the PlayAnim calls are skipped.
			AssetLoader.Spawn<WorldAnimalLoader>(gameObject, AnimalConfig.instance.GetAnimal(favAnim).PrefabName, delegate (GameObject animal)
																												  {
																														  _animalLoaded(animal);
																												  });

			TutorialManager.instance.InstantiateFTUELightRig(AnimalLocator);
		}
	}

	
	public void Next()
	{
		_isTransitioning = true;
		_pressedCount = 0;

		// Used both as the scroll duration and as the delay before the new panel appears, so the
		// panel shows when the scroll ends.
		float t = 1.626f;
		if (_currentText == TextStory)
		{			
			_currentPanel.SetActive(false);
			_currentText = TextChest;
			_currentPanel = PanelChest;

			// Sets the backer to fully transparent black.
			Backer.color = new Color(0,0,0,0);

			if(_storyBacker != null)
			{
				_storyBacker.SetActive(true);
			}

			// Each step scrolls to a fixed page: Chest 1, Crown 3, Booster 7, Special 8.
			animateAnimalToNext(1, t);
		}
		else if (_currentText == TextChest)
		{
			_currentPanel.SetActive(false);
			_currentText = TextCrown;
			_currentPanel = PanelCrown;

			if(_storyBacker != null)
			{
				_storyBacker.SetActive(false);
			}

			animateAnimalToNext(3, t);
		}
		else if (_currentText == TextCrown)
		{
			_currentPanel.SetActive(false);

			// This flag decides whether the Booster step comes between Crown and Special.
			if (GameConfig.instance.AbTests.AnimalBoosters)
			{
				_currentText = TextBooster;
				_currentPanel = PanelBooster;

				animateAnimalToNext(7, t);

				if (_storyBacker != null)
				{
					_storyBacker.SetActive(true);
				}
			}
			else
			{
				_currentText = TextSpecial;
				_currentPanel = PanelSpecial;

				if (_storyBacker != null && _specialItemBanner != null)
				{
					_storyBacker.SetActive(true);

					// worldPositionStays is false, so the backer keeps its local layout under the
					// banner's parent; sibling index 2 sets where it draws among those siblings.
					_storyBacker.transform.SetParent(_specialItemBanner.transform.parent, false);
					_storyBacker.transform.SetSiblingIndex(2);
				}

				animateAnimalToNext(8, t);
			}
		}
		else if (_currentText == TextBooster)
		{
			_currentPanel.SetActive(false);
			_currentText = TextSpecial;
			_currentPanel = PanelSpecial;

			Backer.color = new Color(0,0,0,0);

			if (_storyBacker != null && _specialItemBanner != null)
			{
				_storyBacker.SetActive(true);

				_storyBacker.transform.SetParent(_specialItemBanner.transform.parent, false);
				_storyBacker.transform.SetSiblingIndex(2);
			}

			animateAnimalToNext(8, t);
		}
		else if (_currentText == TextSpecial)
		{
			// special gets faster transition			
			t = 1f;
			
			// The Special step has no panel to reveal: it hides the backer, the panel and the
			// animal, then scrolls back to page 0 over 1 second.
			if(_storyBacker != null)
			{
				_storyBacker.SetActive(false);
			}
			
			_currentPanel.SetActive(false);
			
			AnimalLocator.gameObject.SetActive(false);			
			
			_scrollPaging.FTUEScrollToIndex(0, t, 0.417f);
				
			// Destroy takes effect only at the end of the frame, so _backButton is still activated
			// after it within this callback.
			LeanTween.delayedCall(gameObject, t, delegate()
			    {
				    WorldEventManager.TriggerEvent(WorldEventType.STORY_FTUE_COMPLETE, null);

				    _scrollPaging.enabled = true;

				    if (Controller != null)
				    {
					    Controller.OnNext();
				    }
				    else
				    {
					    Destroy(gameObject);
				    }
				    _backButton.SetActive(true);
			    }
				);
		}
	}

	/// <summary>
	/// Scrolls to page over time and, after the same time, plays the idle animation, shows the
	/// panel that is now current and clears _isTransitioning.
	/// </summary>
	private void animateAnimalToNext(int page, float time) {
		_scrollPaging.FTUEScrollToIndex(page, time, 0.417f);

		LeanTween.delayedCall(gameObject, time,
		    delegate() {
				if (_animalController != null)
				{
					_animalController.PlayAnim(AnimalConfig.instance.SafariDialogIdle);
				}
				_currentPanel.SetActive(true);
			    _isTransitioning = false;
		    }
		);
	}

	/// <summary>
	/// The first tap on a step that is still typing only finishes the text; a tap on finished text
	/// advances.
	/// </summary>
	public void NextPressed()
	{
		if (_currentText != null && !_isTransitioning)
		{
			// Trace: tap while the Story text types, and SkipToEnd runs; tap again, and IsDone is
			// true, so Next runs and the count becomes 1. Every later tap after a transition then
			// advances without waiting for typing.
			if (_pressedCount > 0)
			{
				Next();
				_pressedCount++;
			}
			else
			{
				if (_currentText.IsDone)
				{
					Next();
					_pressedCount++;
				}
				else
				{
					_currentText.SkipToEnd();
				}
			}
		}
	}
	
	private void _animalLoaded(GameObject animal)
	{
		if (animal != null)
		{
			// The layer change and the disabled collider come before reparenting; the object then
			// sits exactly at AnimalLocator because its local transform is reset.
			_animalObj = animal;
			// Move layer so raycast is not blocked by world objects
			Util.SetLayerAll(_animalObj, LayerMask.NameToLayer("FTUEWorld"));
			// Disabling box colliders since they are used as hit boxes in game world
			if (_animalObj.GetComponent<BoxCollider>() != null)
			{
				_animalObj.GetComponent<BoxCollider>().enabled = false;
			}

			_animalObj.transform.SetParent(AnimalLocator);
			Util.ResetTransformLocal(_animalObj);

			_animalController = _animalObj.GetComponent<AnimalController>();

			if(_animalController != null)
			{
				// The hat always comes from the lion, whichever animal was spawned.
				_animalController.LoadHatFromAnimalName("animalLion");
				_animalController.PlayAnim(AnimalConfig.instance.SafariDialogIdle);
			}
		}
	}

	/// <summary>
	/// Cancels pending tweens and delayed calls on this object, so no scroll callback runs on a
	/// destroyed panel.
	/// </summary>
	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
