/*
 * Drives the safari park screen. Start builds one scrollable page per configured world, picks the
 * starting park, and hooks currency, orientation, tutorial and scroll events that OnDestroy
 * removes again. LoadPark transitions out, swaps the park and camera, and calls LoadParkData,
 * which decides the locked and new state; UpdateProgress then counts unlocked nodes to fill the
 * progress bar and, once it is full, drops in the chest. Opening the chest spawns reward items
 * that DismissRewards later destroys. The flags _isTransitioning and _isFavoriting gate swipes,
 * taps and menus, ShowMainUI hides or restores the panel around tutorial steps, and closing
 * returns the game to the world state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SafariPanelController : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before the screen starts and after it
	/// is gone.
	/// </summary>
	public static SafariPanelController instance;
	
	public GameObject MainCanvas;
	public Animator MainAnim;
	public GameObject RewardGroup;
	public GameObject SafariPagePrefab;
	public RectTransform MainScrollPanel;
	public ScrollPaging PagePanel;
	public Camera RenderCam;
	public GameObject SelectionSprite;
	public GameObject LoadingScreen;
	public Text UnlockTextPopup;
	public GameObject LockedPanel;
	public Text LockedLabel;
	public ParticleSystem UnlockExpParticles;
	public GameObject HatBadgeObject;
	public Text CurrencyLabel;
	public GameObject HatButton;
	public Text TitleLabel;
	public SafariParkTransitionController Transition;
	public GameObject ChestInfoPanel;
	public GameObject SoftInfoPanel;
	public GameObject TutorialArrow;
	public GameObject FavoritePanel;
	public Image FavoriteBackPanel;

	public Animator NewUnlockPanel;
	public Image NewUnlockIcon;
	public Text NewUnlockLabel;
	public GameObject NewUnlockTitleLabel;

	[Header("Progress Bar")]
	public RectTransform ProgressObject;
	public RectTransform ProgressGroup;
	public Image ProgressBar;
	public Text GoalLabel;
	public GameObject ProgressBarChest;
	public RectTransform ParticleChestDestination;

	[Header("Chest Reward")]
	public GameObject RewardPrefab;
	public Button CollectButton;
	public Transform[] Rewards1Locators;
	public Transform[] Rewards2Locators;
	public Transform[] Rewards3Locators;

	/// <summary>
	/// The park currently shown. LoadPark replaces it before the delayed load runs, so a second
	/// call with the same entry takes the re-show branch instead of reloading.
	/// </summary>
	private SafariData _parkEntry;
	/// <summary>
	/// Controllers created in ChestOpened. They stay here until the delayed callback in
	/// DismissRewards destroys their objects and clears the list.
	/// </summary>
	private List<SafariParkRewardController> _rewardItems = new List<SafariParkRewardController>();

	/// <summary>
	/// Screen position where the current first touch began. Update compares it with the end
	/// position to detect a swipe.
	/// </summary>
	private Vector2 _startPos;

	/// <summary>
	/// Names of Animator states played on MainAnim; they must match the state names in the
	/// controller asset.
	/// </summary>
	private const string _animRewards = "SafariChestRewardAnim";
	private const string _animRewardsOut = "SafariChestRewardOut";
	private const string _animPanelIn = "SafariPanelIn";
	private const string _animPanelOut = "SafariPanelOut";

	/// <summary>
	/// Horizontal distance between page items. The scroll panel width is derived from it, so
	/// changing it moves both the pages and the scroll limits.
	/// </summary>
	private int entrySpacing = 50;
	/// <summary>
	/// Fractions of screen width and height. For a 1000 px wide screen a swipe needs more than 250
	/// px horizontally, and on a 1000 px tall screen it must drift less than 100 px vertically.
	/// </summary>
	private float _minSwipeDistXRatio = 0.25f;
	private float _maxSwipeYRatio = 0.1f;
	/// <summary>
	/// Final uniform scale of the chest, used by both the animated and the instant placement in
	/// LoadChestObject.
	/// </summary>
	private float _chestScale = 0.55f;
	/// <summary>
	/// Seconds after the GameIntro-16 tutorial completes before the back-button arrow appears;
	/// ShowMainUI(false) and ShowProgressBar(false) cancel the pending call.
	/// </summary>
	private float _timeUntilArrow = 8f;

	/// <summary>
	/// Recomputed from scratch on every UpdateProgress call and read later by its delayed tween
	/// callbacks.
	/// </summary>
	private int _playerProgress;
	private int _totalObjects;

	private string _animalSelected;
	/// <summary>
	/// Set when LoadPark starts a transition and cleared only through EndTransition. While it is
	/// set, swipes, animal taps and the soft currency menu are ignored.
	/// </summary>
	private bool _isTransitioning;
	private bool _isFavoriting;
	/// <summary>
	/// False while waiting for a hint tutorial to play; CloseButtonPressed does nothing until
	/// onTutorialPlayed turns it back on.
	/// </summary>
	private bool _enableBackButton;
	/// <summary>
	/// True for a park with a nonzero unlock level whose intro has not been viewed; cleared by
	/// HideParkUnlock.
	/// </summary>
	private bool _isNewPark;
	/// <summary>
	/// Created lazily from a Resources prefab on the first full progress bar and reused for later
	/// parks.
	/// </summary>
	private SafariChestController _chestObject;

	private void Start()
	{
		// Assigned first so that page controllers initialised below can already reach this
		// instance.
		instance = this;
		SoundManager.PlaySFX("popup_open");
		SoundManager.PlaySafariMusic();

		int pageCount = 0;
		// One-based index handed to PagePanel.Init; it stays 1 when no world name matches
		// lastPark.
		int currentPageIdx = 1;
		// Falls back to the last park the player viewed; until GameIntro-16 is completed the
		// tutorial park is forced instead.
		string lastPark = PlayerState.GetLastSafariParkLoaded();

		if (!PlayerState.IsTutorialCompleted("GameIntro-16"))
		{
			lastPark = "RnForest_Park_A";
		}

		if (MainScrollPanel != null && SafariConfig.instance != null)
		{
            // Each world gets one page. For three worlds the pages sit at x = 0, 50 and 100, and
            // the scroll panel width below becomes 100.
            for (int i = 0; i < SafariConfig.instance.WorldList.Count; i++)
			{
				GameObject pageItem = (GameObject)Instantiate(SafariPagePrefab);

				if (pageItem != null)
				{
					pageCount++;

					pageItem.transform.SetParent(MainScrollPanel.transform);

					if (pageItem.GetComponent<SafariPageItemController>() != null)
					{
						bool selected = SafariConfig.instance.WorldList[i].Name == lastPark;

						if (selected)
						{
							// Converts the zero-based world index to the one-based page index
							// PagePanel expects.
							currentPageIdx = i + 1;
						}

						pageItem.GetComponent<SafariPageItemController>().Init(
		                    SafariConfig.instance.WorldList[i],
		                    this, i,
		                    PagePanel,
		                    selected
		                );
					}

					// pageCount was already incremented, so subtracting one puts the first page at
					// x = 0.
					pageItem.transform.localPosition = new Vector3((pageCount - 1) * entrySpacing, -24, 0);
					pageItem.transform.localScale = Vector3.one;
					pageItem.transform.localRotation = Quaternion.Euler(Vector3.zero);
				}
			}

			// Resize the scrollpanel so that you can't scroll too far right or left
			MainScrollPanel.sizeDelta = new Vector2((pageCount - 1) * entrySpacing, MainScrollPanel.sizeDelta.y);
		}

		// Switches off world rendering while this screen is up; close turns it back on.
		CameraManager.EnableWorldRendering(false);

		// Update the rendercam fov on init, and on device rotation
		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(OnOrientationChange);

			// Applies the correct field of view immediately, since the event fires only on later
			// rotations.
			OnOrientationChange(DeviceManager.instance.IsOnPortrait());
		}

		WorldEventManager.RegisterForEvent(WorldEventType.SOFT_CURRENCY_CHANGED, UpdateCurrency);

		UpdateCurrency();

		if (HatButton != null)
		{
			HatButton.SetActive(ModeConfig.Current.HatsEnabled);
		}
		
		if (PagePanel != null)
		{
			PagePanel.Init(currentPageIdx);

			PagePanel.RegisterForScrollStartEvent(ScrollStarted);
			PagePanel.RegisterForScrollEndEvent(ScrollEnded);
		}

		if (Transition != null)
		{
			Transition.gameObject.SetActive(true);
		}

		if (StatusMenu.instance != null)
		{
			StatusMenu.instance.ShowSafariNotice();
		}

		// During the hint tutorials the back button stays disabled until the matching
		// TUTORIAL_PLAYED event arrives.
		if (checkWaitForTutorialPlay())
		{
			WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_PLAYED, onTutorialPlayed);
			WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, onTutorialDone);
			_enableBackButton = false;
		}
		else
		{
			_enableBackButton = true;
		}

		CheckHatNotice();

        // Delayed half a second so that the scene set up above is in place before the first
        // tutorial can hide the UI.
        Util.Invoke(this, CheckTutorial, 0.5f);
	}

	private void Update()
	{
		// Only the first touch is read. Its start is stored on Began and the swipe is judged on
		// Ended, so a swipe crossing a transition start is still checked against _isTransitioning
		// at release.
		if (Input.touchCount > 0)
		{
			if (PagePanel != null && MainCanvas != null && !_isTransitioning)
			{
				Touch touch = Input.touches[0];
				switch (touch.phase)
				{
				case TouchPhase.Began:
					_startPos = touch.position;
					break;
				case TouchPhase.Ended:
					Vector2 moveDirX = new Vector3(touch.position.x, 0f) - new Vector3(_startPos.x, 0f);
					float actionMoveDist = moveDirX.magnitude;

                    Vector2 moveDirY = new Vector3(0f, touch.position.y) - new Vector3(0f, _startPos.y);
                    float actionMoveDistY = moveDirY.magnitude;

					// Check that bottom ui is the desired distance and all conditions have been met
					if (actionMoveDist / Screen.width > _minSwipeDistXRatio &&
						_startPos.y >= 200 &&
                        Mathf.Abs(actionMoveDistY) / Screen.height < _maxSwipeYRatio &&
                        !ServiceManager.AssetManager.IsBusy() &&
						MainCanvas.activeInHierarchy &&
						!TutorialManager.IsPlayingTutorial() &&
						GameManager.State == GameState.SAFARI && 
						!_isFavoriting)
					{
						// A qualifying swipe always has a nonzero horizontal distance. Moving
						// right gives +1 and pages back with MoveOneOver(false); moving left gives
						// -1 and pages forward.
						var sw = Mathf.Sign(touch.position.x - _startPos.x);
						if (sw > 0f)
						{
							PagePanel.MoveOneOver(false);
						}
						else if (sw < 0f)
						{
							PagePanel.MoveOneOver(true);
						}
					}
					break;
				}
			}
		}
	}

	private void CheckHatNotice()
	{
		// The badge is only ever turned on here; OnHatButtonPressed turns it off.
		string hat = PlayerState.GetNewestHat();

		if (!string.IsNullOrEmpty(hat) && hat.Length > 0)
		{
			if (HatBadgeObject != null)
			{
				HatBadgeObject.SetActive(true);
			}
		}
	}

	private void CheckTutorial()
	{
		// Before the first intro tutorial is done, the state is forced to SAFARI and the main
		// panel is hidden so the tutorial has the screen.
		if (!PlayerState.IsTutorialCompleted("GameIntro-1") && TutorialManager.instance != null)
		{
			GameManager.State = GameState.SAFARI;
			
			ShowMainUI(false);
		}
	}

	// Waiting for tutorials with hints played
	private bool checkWaitForTutorialPlay()
	{
		bool waitValue = false;

		// Returns true only for the two hint tutorials tied to max level 1 (GameIntro-6) and max
		// level 2 (GameIntro-14).
		if ((!PlayerState.IsTutorialCompleted("GameIntro-6") && PlayerState.MaxLevelCompleted == 1) ||
			(!PlayerState.IsTutorialCompleted("GameIntro-14") && PlayerState.MaxLevelCompleted == 2))
		{
			waitValue = true;
		}

		return waitValue;
	}

	/// <summary>
	/// Also the handler for SOFT_CURRENCY_CHANGED; the event parameter is unused.
	/// </summary>
	private void UpdateCurrency(object param = null)
	{
		if (CurrencyLabel != null)
		{
			CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
		}
	}

	private void onTutorialPlayed(object param = null)
	{
		// The event parameter is cast straight to string, so it is expected to be the tutorial
		// name.
		string paramString = (string)param;

		// Those two hints are what Start waits for. Once they play, the back button is enabled and
		// the panel is hidden for the hint.
		if (paramString == "GameIntro-6" || paramString == "GameIntro-14")
		{
			_enableBackButton = true;
			ShowMainUI(false);
		}
		else if (paramString == "GameIntro-10")
		{
			// Forced, so the panel comes back even though a tutorial is playing.
			ShowMainUI(true, true);
		}
	}

	private void onTutorialDone(object param = null)
	{
		string tutorialName = (string)param;
		if (tutorialName == "GameIntro-16")
		{
			// Show UI again
			ShowMainUI(true);

		    // Queued after the panel returns; it is cancelled if the panel or progress bar is
		    // hidden before it fires.
		    Util.Invoke(this, ShowTutorialBackButton, _timeUntilArrow);
		}
	}

	private void ShowTutorialBackButton()
	{
		if (TutorialArrow != null)
		{
			TutorialArrow.SetActive(true);
		}
	}

	public void AnimalTapped(string animalName)
	{
		// Two ways in: a normal tap while the panel is idle, or a tap during the safari outro
		// tutorial, which also forces the UI back and advances the tutorial.
		if (!string.IsNullOrEmpty(animalName) && 
			!_isTransitioning &&
			MainCanvas != null &&
			UnlockTextPopup != null &&
			RewardGroup != null)
		{
			// Regular favorite action
			if (MainCanvas.activeInHierarchy &&
				!UnlockTextPopup.gameObject.activeInHierarchy &&
				!RewardGroup.activeInHierarchy)
			{
				_animalSelected = animalName;
				_isFavoriting = true;

				if (FavoriteBackPanel != null)
				{
					// Fully transparent backing on a normal favorite, against a 40% black backing
					// in the tutorial branch below.
					FavoriteBackPanel.color = new Color(0f, 0f, 0f, 0f);
				}

				if (FavoritePanel != null)
				{
					FavoritePanel.SetActive(true);
				}
			}
			// Excited to favorite
			else if (TutorialManager.IsPlayingSafariOutro(true))
			{
				ShowMainUI(true, true);
				_animalSelected = animalName;
				_isFavoriting = true;

				if (FavoriteBackPanel != null)
				{
					FavoriteBackPanel.color = new Color(0f, 0f, 0f, 0.4f);
				}

				if (FavoritePanel != null)
				{
					FavoritePanel.SetActive(true);
				}

				if (TutorialManager.IsPlayingTutorial())
				{
                    TutorialManager.instance.ContinueSafariTutorial(0.01f, true);
				}
			}
		}
	}

	public void FavoritePressed()
	{
		// Does nothing when no animal was tapped. During a tutorial it also marks GameIntro-20
		// complete and advances the safari tutorial before closing.
		if (!string.IsNullOrEmpty(_animalSelected))
		{
			SoundManager.PlaySFX("favorite_animal");

			PlayerState.FavoriteCreature(_animalSelected);

			if (TutorialManager.IsPlayingTutorial())
			{
				PlayerState.TutorialCompleted("GameIntro-20", true);
				TutorialManager.instance.ContinueSafariTutorial(0.01f, true);
			}

			CloseFavorite();
		}
	}

	public void CloseFavoritePressed()
	{
		// During a tutorial the panel can only be closed by favoriting.
		if (!TutorialManager.IsPlayingTutorial())
		{
			CloseFavorite();
		}
	}

	private void CloseFavorite()
	{
		_isFavoriting = false;

		if (FavoritePanel != null)
		{
			FavoritePanel.SetActive(false);
		}
	}

	/// <summary>
	/// A null entry or the park already shown skips the reload and just replays the title pop-in
	/// and the progress bar.
	/// </summary>
	public void LoadPark(SafariData entry)
	{
		if (entry != null && entry != _parkEntry)
		{
			// Stops any unlock popup, chest or progress tweens from the previous park before
			// switching.
			CancelUnlockAnim();

			if (Transition != null)
			{
				_isTransitioning = true;

				// The first load has no park to transition out of, so it waits only 0.05 s; later
				// loads wait for the out animation plus 0.05 s.
				float transitionOutAnimationDuration = 0f;

				if (_parkEntry != null)
				{
					transitionOutAnimationDuration = Transition.TransitionOut();
				}

				// Assigned before the delayed call, so LoadParkData inside it works on the new
				// entry.
				_parkEntry = entry;

				SoundManager.PlaySFX("switch_parks");

				LeanTween.delayedCall(gameObject, transitionOutAnimationDuration + 0.05f, () =>
				{
					// since camera node depends on park, map node data will be available from SafariManager
					RenderCam.transform.position = SafariManager.GetCameraNode(entry.Name).pos;
					// The camera pose comes from the park's camera node and is set before the old
					// park is unloaded and the new one loaded.
					RenderCam.transform.rotation = SafariManager.GetCameraNode(entry.Name).rot;

					SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);

					// Runs before SafariManager.LoadPark, so locked or new state and the
					// TransitionIn call are set up first.
					LoadParkData();

					SafariManager.LoadPark(entry, SafariParkLoadType.SAFARI_PARK);
					PlayerState.SetLastSafariParkLoaded(entry.Name);

					SoundManager.StopSFX("discover_animal");
				});
			}		
		}
		else
		{
			if (TitleLabel != null)
			{
				TitleLabel.transform.localScale = Vector3.zero;
				LeanTween.scale(TitleLabel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
			}

			if (_parkEntry != null && _parkEntry.HasChest)
			{
				ShowProgressBar();
			}
		}
	}

	public void ChestOpened(Vector3 chestPos)
	{
		if (_parkEntry != null)
		{
			// Only acts when the current park names a reward that resolves. The reward item count
			// picks the locator set.
			RewardContainer reward = RewardContainer.GetReward(_parkEntry.RewardName);

			if (reward != null)
			{
				if (MainAnim != null)
				{
					MainAnim.Play(_animRewards);
				}

				if (RewardGroup != null)
				{
					RewardGroup.SetActive(true);
				}

				if (CollectButton != null)
				{
					CollectButton.interactable = true;
				}

				Transform[] animLocators = new Transform[0];

				// Counts other than 1 to 3 log an error and leave an empty locator array. Each
				// item is then still created and tracked but not animated.
				switch (reward.Items.Count)
				{
				case 1:
					animLocators = Rewards1Locators;
					break;
				case 2:
					animLocators = Rewards2Locators;
					break;
				case 3:
					animLocators = Rewards3Locators;
					break;
				default:
					Log.Error(this, "Invalid number of rewards");
					break;
				}
				
				if (RewardGroup != null && RewardPrefab != null)
				{
					for (int i = 0; i < reward.Items.Count; i++)
					{
						GameObject rewardItem = (GameObject)Instantiate(RewardPrefab);

						if (rewardItem != null)
						{
							SafariParkRewardController controller = rewardItem.GetComponent<SafariParkRewardController>();

							if (controller != null)
							{
								controller.gameObject.transform.SetParent(RewardGroup.transform);

								RedeemableItem redemableItem = RedeemableItem.Create(reward.Items[i]);

								if (redemableItem != null)
								{
									Sprite sprite = redemableItem.GetRewardSprite();
									string amountStr = redemableItem.Amount.ToString();

									if (reward.Items[i].Id == "UnlimitedLives")
									{
										amountStr += redemableItem.GetLocalization();
									}
									
									// Staggers the returns: items 0, 1 and 2 wait 1.0, 1.3 and 1.6
									// seconds.
									float returnDelay = 1f + (i * 0.3f);

									if (_chestObject != null && reward != null)
									{
										// The spawn point comes from the chest object, not from
										// the chestPos argument.
										Vector3 chestPosition = _chestObject.GetRewardSpawnPosition();
										
										if (i < animLocators.Length)
                                        {
											controller.transform.localScale = animLocators[i].localScale;
											controller.transform.rotation = animLocators[i].rotation;

											Vector3 endPosition = animLocators[i].position;

											controller.AnimateReward(sprite, amountStr, chestPosition, endPosition, returnDelay);
                                        }
										else
										{
											Log.Error(this, "Locator array length doesn't match rewards count");
										}
									}

									// Tracked even when no animation ran, so DismissRewards still
									// destroys it.
									_rewardItems.Add(controller);
								}
							}
						}
					}
				}
			}
		}
	}

	public void ShootEffectToChest(Vector3 startPosition)
	{
		// The effect is created at this object's position and moved to the converted screen point
		// just below.
		GameObject particle = ParticleManager.instance.CreateSafariParkUnlockEffect(transform.position);

		if (particle != null)
		{
			Vector3 screenPos = new Vector3();

			if (RenderCam != null)
			{
				// Projects the world point through RenderCam, then places it back in the world at
				// two units less than the canvas plane distance. If RenderCam is missing the
				// effect stays at the origin.
				Vector3 screenPoint = RenderCam.WorldToScreenPoint(startPosition);

				Canvas mainCanvas = MainCanvas.GetComponent<Canvas>();

				if (mainCanvas != null)
				{
					screenPoint.z = mainCanvas.planeDistance - 2f;
					screenPos = RenderCam.ScreenToWorldPoint(screenPoint);
				}
			}

			particle.transform.position = screenPos;

			ParticleGravitateToPoint2D gravitateEffect = particle.GetComponentInChildren<ParticleGravitateToPoint2D>();

			if (gravitateEffect != null && ParticleChestDestination != null)
			{
				Vector3 dest = ParticleChestDestination.position;
				// Sends the particles toward the chest icon on the progress bar.
				gravitateEffect.DestPoint = dest;
			}
		}
	}

	public void OpenProgressBarChest()
	{
		// Plays named clips on the first Animation found under the chest icon. ShowUnlockText
		// pairs the open with a close 3 seconds later.
		if (ProgressBarChest != null)
		{
			Animation anim = ProgressBarChest.GetComponentInChildren<Animation>();
			if (anim != null)
			{
				anim.Play("Chest Open Anim");
			}
		}
	}

	public void CloseProgressBarChest()
	{
		if (ProgressBarChest != null)
		{
			Animation anim = ProgressBarChest.GetComponentInChildren<Animation>();
			if (anim != null)
			{
				anim.Play("Chest Close Anim");
			}
		}
	}
	
	public void DismissRewards()
	{
		if (MainAnim != null)
		{
			MainAnim.Play(_animRewardsOut);
		}

		// Each item starts 0.1 s after the previous one. With three items the last starts at 0.2
		// s, initialDelay ends at 0.3 s, and cleanup runs after 1.8 s.
		float initialDelay = 0f;

		if (_rewardItems != null)
		{
			foreach (SafariParkRewardController sc in _rewardItems)
			{
				sc.DismissReward(initialDelay, 0.3f);

				ParticleManager.instance.CreateSafariParkRewardDismissEffect(sc.transform.position);
				
				initialDelay += 0.1f;
			}
		}

		if (CollectButton != null)
		{
			// Disabled right away so a second press cannot start a second dismissal.
			CollectButton.interactable = false;
		}

		LeanTween.delayedCall(
			gameObject,
			initialDelay + 0.5f + 1f, 
			() =>
		{
			if (_rewardItems != null)
			{
				foreach (SafariParkRewardController sc in _rewardItems)
				{
					Destroy(sc.gameObject);
				}

				_rewardItems.Clear();
			}

			if (RewardGroup != null)
			{
				RewardGroup.SetActive(false);
			}
		});
	}

	/// <summary>
	/// Cancels every unlock-related tween and hides the chest, popup and particles, so a park
	/// switch never inherits animations from the previous park.
	/// </summary>
	private void CancelUnlockAnim()
	{
		if (ProgressBar != null)
		{
			LeanTween.cancel(ProgressBar.gameObject);
		}

		if (_chestObject != null)
		{
			LeanTween.cancel(_chestObject.gameObject);
			_chestObject.gameObject.SetActive(false);
		}

		if (UnlockTextPopup != null)
		{
			LeanTween.cancel(UnlockTextPopup.gameObject);
			UnlockTextPopup.gameObject.SetActive(false);
		}

		if (UnlockExpParticles != null)
		{
			UnlockExpParticles.Stop();
		}

		if (ProgressObject != null)
		{
			LeanTween.cancel(ProgressObject.gameObject);
			// Restored because UpdateProgress tweens this object's scale to 1.05 or 0 and a
			// cancelled tween would leave it there.
			ProgressObject.transform.localScale = Vector3.one;
		}

		if (GoalLabel != null)
		{
			LeanTween.cancel(GoalLabel.gameObject);
		}
	}

	public void ShowLoading(bool show = true)
	{
		if (LoadingScreen != null)
		{
			LoadingScreen.SetActive(show);
		}

		// Hiding the loading screen brings the progress bar up for parks that have a chest.
		if (!show && _parkEntry != null && _parkEntry.HasChest)
		{
			ShowProgressBar();
		}
	}

	private void LoadParkData()
	{
		if (_parkEntry != null)
		{
			// For example, LevelToUnlock 10 with MaxLevelCompleted 9 is locked; at 10 it is
			// unlocked.
			bool locked = PlayerState.MaxLevelCompleted < _parkEntry.LevelToUnlock;

			// Parks with LevelToUnlock 0 are never treated as new.
			_isNewPark = _parkEntry.LevelToUnlock > 0 && !PlayerState.HasSafariParkIntroPlayed(_parkEntry.Name);

			if (TitleLabel != null)
			{
				TitleLabel.transform.localScale = Vector3.zero;

				// If unlocked but hasn't seen the pop up, show ??? for now
				if ((locked || _isNewPark))
				{
					// Locked and not-yet-introduced parks show a placeholder title; HideParkUnlock
					// later writes the real name.
					TitleLabel.text = "???";
				}
				else
				{
					TitleLabel.text = Localizer.Key(_parkEntry.LocalizationKey);
				}

				LeanTween.scale(TitleLabel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
			}

			// Unlocked
			if (!locked)
			{
				if (LockedPanel != null)
				{
					LockedPanel.SetActive(false);
				}

				if (_parkEntry.HasChest)
				{
					// Without animation: it sets the fill directly and places the chest at once if
					// every node is unlocked.
					UpdateProgress(false);
				}
				else
				{
					ShowProgressBar(false);
				}

				// The pop-up needs to be active before fully transitioning into the park
				if (_isNewPark)
				{
					Transition.SafariNewUnlock = true;
				}
			}
			else if (_chestObject != null)
			{
				// A locked park hides any chest left over from the previous one.
				_chestObject.gameObject.SetActive(false);
			}

			if (Transition != null)
			{
				// Called for every park, locked or not, after the new-unlock flag has been set.
				Transition.TransitionIn(_parkEntry);
			}
		}
	}

	public void ShowParkUnlock()
	{
		if (_parkEntry != null)
		{
			// Mark that this bubble has been shown
			PlayerState.SafariParkIntroViewed(_parkEntry.Name);

			SoundManager.PlaySFX("trophy_reveal_1");

            WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_UNLOCKED, null);

			if (NewUnlockIcon != null)
			{
				NewUnlockIcon.sprite = GameResourceManager.instance.LoadSprite(_parkEntry.IconPath);
			}

			if (NewUnlockLabel != null)
			{
				NewUnlockLabel.text = Localizer.Key(_parkEntry.LocalizationKey);
			}

			if (NewUnlockPanel != null)
			{
				NewUnlockPanel.enabled = true;
				NewUnlockPanel.gameObject.SetActive(true);
			}

			// HideParkUnlock runs after the configured duration; OnDestroy cancels it if the
			// screen closes first.
			Util.Invoke(this, HideParkUnlock, GameConfig.instance.UI.NewParkUnlockDuration);
		}
	}

	public void HideParkUnlock()
	{
		// Needs the panel, a park and the transition; otherwise nothing changes and the new-park
		// flag stays set.
		if (NewUnlockPanel != null && _parkEntry != null && Transition != null)
		{
			_isNewPark = false;
			Transition.SafariNewUnlock = false;

			// Re-run with SafariNewUnlock cleared, so the transition now proceeds as for a normal
			// park.
			Transition.TransitionIn(_parkEntry);

			NewUnlockPanel.enabled = false;
			
			if (NewUnlockTitleLabel != null)
			{
				LeanTween.scale(NewUnlockTitleLabel, Vector3.zero, 0.3f);
			}

			if (NewUnlockLabel != null)
			{
				LeanTween.scale(NewUnlockLabel.gameObject, Vector3.zero, 0.3f);
			}

			if (NewUnlockIcon != null && TitleLabel != null)
			{
				SoundManager.PlaySFX("bonus_breaker_made");

				LeanTween.move(NewUnlockIcon.gameObject, TitleLabel.transform.position, 0.5f);

				// The icon flies to the title and shrinks over 0.5 s. When it finishes, the unlock
				// event fires, the new park menu opens and the real title replaces the
				// placeholder.
				LeanTween.scale(NewUnlockIcon.gameObject, Vector3.zero, 0.5f).setOnComplete(() =>
				{
					WorldEventManager.TriggerEvent(WorldEventType.PARK_UNLOCKED);

					MenuManager.PushMenu("SafariNewParkMenu", true);

					NewUnlockPanel.gameObject.SetActive(false);

					TitleLabel.text = Localizer.Key(_parkEntry.LocalizationKey);
				});
			}
		}
	}

	public void ShowLockedPanel()
	{
		if (LockedPanel != null && LockedLabel != null)
		{
			// Inserts the park's unlock level, wrapped in color markup, into the localized locked
			// message.
			LockedLabel.text = Localizer.Key("safari_locked", "<color=#FFFF00FF>" + _parkEntry.LevelToUnlock + "</color>");
			LockedPanel.SetActive(true);
		}
	}

	/// <summary>
	/// The only place that clears _isTransitioning; it must be called from outside once the park
	/// transition ends.
	/// </summary>
	public void EndTransition()
	{
		_isTransitioning = false;
	}

	public bool IsTransitioning()
	{
		return _isTransitioning;
	}

	public bool IsFavoriting()
	{
		return _isFavoriting;
	}

	public bool IsNewParkUnlock()
	{
		return _isNewPark;
	}

	public string GetSafariUnlockKey()
	{
		// Returns an empty string when no park is loaded.
		string newUnlockKey = string.Empty;

		if (_parkEntry != null)
		{
			newUnlockKey = _parkEntry.NewUnlockKey;
		}

		return newUnlockKey;
	}

	public void ShowUnlockText(string objectName, Vector3 animalPos, string animalUniqueName)
	{
		if (UnlockTextPopup != null && _parkEntry != null)
		{
			// Chest shake animation
			if (_parkEntry.HasChest)
			{
				ShootEffectToChest(animalPos);
				OpenProgressBarChest();

                Util.Invoke(this, CloseProgressBarChest, 3f);
			}

			UnlockTextPopup.text = Localizer.Key("animal_unlock", objectName);

			UnlockTextPopup.transform.localScale = Vector3.zero;
			UnlockTextPopup.gameObject.SetActive(true);

            SoundManager.PlaySFX("popup_open");

			// Start and finish unlock popup
			LeanTween.scale(UnlockTextPopup.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() =>
			{
				LeanTween.scale(UnlockTextPopup.gameObject, Vector3.zero, 0.3f).setDelay(3.25f - 1f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
				{
					UnlockTextPopup.gameObject.SetActive(false);

					// Only the giraffe unlock advances the safari tutorial and hides the panel
					// once the popup is gone.
					if (TutorialManager.instance != null && animalUniqueName == "animalGiraffe")
					{
						TutorialManager.instance.ContinueSafariTutorial(0.1f, false);
						ShowMainUI(false);
					}
				});

				// Progress is re-counted with animation as soon as the popup has popped in, not
				// after it closes.
				if (_parkEntry != null && _parkEntry.HasChest)
				{
					if (UnlockExpParticles != null)
					{
						UnlockExpParticles.Play();
					}

					UpdateProgress(true);
				}
			});
		}
	}

	public void ShowProgressBar(bool show = true)
	{
		if (ProgressObject != null)
		{
			if (show)
			{
				// Pending slide tweens are cancelled first, so the last show or hide call decides
				// where the bar ends up.
				LeanTween.cancel(ProgressObject.gameObject);

				// Unlocked parks slide the bar up to y = 50; locked parks snap it to y = -50 out
				// of view.
				if (_parkEntry != null && PlayerState.MaxLevelCompleted >= _parkEntry.LevelToUnlock)
				{
					LeanTween.value(ProgressObject.gameObject, ProgressObject.anchoredPosition.y, 50f, 0.5f).
						setEase(LeanTweenType.easeOutBack).
						setOnUpdate(ProgressMoveCallback);
				}
				else
				{
					ProgressObject.anchoredPosition = new Vector2(ProgressObject.anchoredPosition.x, -50f);
				}
			}
			else
			{
                // Hiding the bar also drops a pending tutorial arrow and closes the chest info
                // panel.
                Util.CancelInvoke(this, ShowTutorialBackButton);

				LeanTween.cancel(ProgressObject.gameObject);
				LeanTween.value(ProgressObject.gameObject, ProgressObject.anchoredPosition.y, -50f, 0.2f).
					setEase(LeanTweenType.easeInBack).
					setOnUpdate(ProgressMoveCallback);

				if (ChestInfoPanel != null)
				{
					LeanTween.cancel(ChestInfoPanel);
					ChestInfoPanel.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Counts every unlock node as a goal, minus nodes listed in the mode's hidden animals, and
	/// counts as progress each node whose override animal is unlocked or whose achievement has
	/// granted its rewards.
	/// </summary>
	public void UpdateProgress(bool animate = true)
	{
		if (_parkEntry != null)
		{
			_playerProgress = 0;
			_totalObjects = 0;

			foreach (SafariNodeData nodes in _parkEntry.UnlockNodes)
			{
				_totalObjects++;

				if (ModeConfig.Current.AnimalsHidden != null)
				{
					for (int i = 0; i < ModeConfig.Current.AnimalsHidden.Length; i++)
					{
						// At most one decrement per node, thanks to the break, even if the hidden
						// list names the same ID twice.
						if (ModeConfig.Current.AnimalsHidden[i].Equals(nodes.UniqueID))
						{
							_totalObjects--;
							break;
						}
					}
				}

                if (!string.IsNullOrEmpty(nodes.AnimalOverride))
                {
                    if (PlayerState.IsAnimalUnlocked(nodes.AnimalOverride))
                    {
                        _playerProgress++;
                    }
                }
                else
				{
					string achievementId = string.Empty;

					// Id is being specified
					if (!string.IsNullOrEmpty(nodes.AchievementOverride))
					{
						achievementId = nodes.AchievementOverride;
					}
					else
						// Grab the achievements by the node stat
					{
						// Without an explicit achievement ID, the achievement whose requirements
						// use this node's stat is looked up.
						achievementId = ServiceManager.Achievement.GetAchievementByStatInRequirements("safariNode." + nodes.UniqueID);
					}

					if (!string.IsNullOrEmpty(achievementId) &&
						ServiceManager.Achievement.GetAchievementState(achievementId) == AchievementState.RewardsGranted)
					{
						_playerProgress++;
					}
				}
			}

			if (GoalLabel != null)
			{
				if (animate)
				{
					// The label squashes after a 1.5 s delay, then takes the new count and springs
					// back, so the text change lines up with the bar fill.
					LeanTween.scale(GoalLabel.gameObject, new Vector3(1.05f, 0.95f, 1f), 0.3f).setDelay(1.5f).setOnComplete(() =>
					{
						GoalLabel.text = Localizer.Key("in_game_goals") + " " + _playerProgress + "/" + _totalObjects;
						LeanTween.scale(GoalLabel.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic);
					});
				}
				else
				{
					GoalLabel.text = Localizer.Key("in_game_goals") + " " + _playerProgress + "/" + _totalObjects;
				}
			}
			
			if (ProgressBar != null && ProgressObject != null)
			{
				// The fill is a fraction of goals: 3 of 4 gives 0.75. With no goals it stays 0.
				float fillAmount = 0f;

				if (_totalObjects > 0)
				{
					fillAmount = (float)_playerProgress / (float)_totalObjects;
				}

				LeanTween.cancel(ProgressBar.gameObject);

				if (animate)
				{
					SoundManager.PlaySFX("bar_fillup");

					LeanTween.scale(ProgressObject.gameObject, new Vector3(1.05f, 1.05f, 1f), 0.5f).setOnComplete(() =>
					{
						// The group pulses between scale 1 and 1.05 in 0.07 s steps while the bar
						// fills.
						LeanTween.scale(ProgressGroup.gameObject, Vector3.one * 1.05f, 0.07f).setEase(LeanTweenType.easeInOutExpo).setLoopPingPong().setRepeat(20);

						LeanTween.value(ProgressBar.gameObject, ProgressBar.fillAmount, fillAmount, 1.5f).
							setEase(LeanTweenType.easeOutQuad).
							setOnUpdate(ProgressBarCallback).
							setOnComplete(() =>
						              {
										  // A full bar shrinks away and slides down, and the chest
										  // is dropped into the park. With zero goals the bar
										  // counts as full as well.
										  if (_playerProgress >= _totalObjects)
											{
												LeanTween.scale(ProgressObject.gameObject, Vector3.zero, 0.3f);

												LeanTween.value(gameObject, ProgressObject.anchoredPosition.y, -50f, 0.3f).
													setEase(LeanTweenType.easeInBack).
													setOnUpdate(ProgressMoveCallback);

												LoadChestObject();
											}
											else
											{
												LeanTween.scale(ProgressObject.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);
											}
										});
							});
				}
				else
				{
					ProgressBar.fillAmount = fillAmount;

					if (_playerProgress >= _totalObjects)
					{
						// Without animation a full bar is hidden and the chest placed at once;
						// otherwise the bar is shown and any chest hidden.
						ProgressObject.gameObject.SetActive(false);

						LoadChestObject(false);
					}
					else
					{
						ProgressObject.transform.localScale = Vector3.one;

						ProgressObject.gameObject.SetActive(true);

						if (_chestObject != null)
						{
							_chestObject.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	private void LoadChestObject(bool animate = true)
	{
		if (_parkEntry != null)
		{
			if (_chestObject == null)
			{
				// Loaded from Resources only when no chest exists yet. Later calls reuse the same
				// object and re-initialise it for the current park.
				GameObject chestObject = Instantiate(Resources.Load("Prefabs/SafariChest")) as GameObject;

				if (chestObject != null && chestObject.GetComponent<SafariChestController>() != null)
				{
					_chestObject = chestObject.GetComponent<SafariChestController>();
				}
			}

			if (_chestObject != null)
			{
				if (animate)
				{
					// The chest starts at a fixed point and travels a curved path to the park's
					// chest node, using the midpoint raised by 10 units as the control points.
					Vector3 controlStart = new Vector3(-400, 0, 10);

					Vector3 endPoint = SafariManager.GetChestNode(_parkEntry.Name).pos;

					Vector3 controlEnd = Vector3.Lerp(controlStart, endPoint, 0.5f);

					Vector3 scaleTarget = Vector3.one * _chestScale;

					controlEnd.y += 10;

					_chestObject.Init(_parkEntry, true);
					// It grows from zero to _chestScale over the same 1 s as the move, and
					// IntroDone is called when the scale finishes.
					_chestObject.transform.localScale = Vector3.zero;

					_chestObject.transform.rotation = SafariManager.GetChestNode(_parkEntry.Name).rot;

					_chestObject.gameObject.SetActive(true);

					LeanTween.scale(_chestObject.gameObject, scaleTarget, 1f).setOnComplete(() =>
					{
						_chestObject.IntroDone();
					});

					LeanTween.move(_chestObject.gameObject, new Vector3[] {controlStart, controlEnd, controlEnd, endPoint}, 1f).setEase(LeanTweenType.easeInQuad).
						setOnComplete(() =>
					              {
											if (ParticleManager.instance != null)
											{
												ParticleManager.instance.PlaceGroundSmokeEffect(endPoint);
											}
					              });
				}
				else
				{
					// The instant path puts the chest straight on the chest node at full scale.
					_chestObject.Init(_parkEntry);
					_chestObject.transform.localScale = Vector3.one * _chestScale;

					_chestObject.transform.position = SafariManager.GetChestNode(_parkEntry.Name).pos;
                    _chestObject.transform.rotation = SafariManager.GetChestNode(_parkEntry.Name).rot;

					_chestObject.gameObject.SetActive(true);
				}
			}
		}
	}

	private void ScrollStarted()
	{
		if (SelectionSprite != null)
		{
			// Scrolling hides the selection sprite, the title and the progress bar; ScrollEnded
			// brings back only the sprite, while LoadPark brings back the title and progress bar.
			SelectionSprite.transform.localScale = Vector3.zero;
		}

		if (TitleLabel != null)
		{
			TitleLabel.transform.localScale = Vector3.zero;
		}

		ShowProgressBar(false);
	}

	private void ScrollEnded(Vector3 pos)
	{
		if (SelectionSprite != null)
		{
			LeanTween.scale(SelectionSprite, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutExpo).setDelay(0.1f);
		}
	}

	private void ProgressMoveCallback(float value)
	{
		// x is pinned to 0 on every update, so the bar only ever moves vertically.
		ProgressObject.anchoredPosition = new Vector2(0, value);
	}

	private void ProgressBarCallback(float value)
	{
		ProgressBar.fillAmount = value;
	}

	public void CloseButtonPressed()
	{
		// Ignored outside the safari state and while a hint tutorial is still pending.
		if (GameManager.State == GameState.SAFARI && _enableBackButton)
		{
		    CloseSafariPark();
		}
	}

	public void ChestInfoPressed()
	{
		if (ChestInfoPanel != null)
		{
			// The first press pops the panel in and auto-closes it after 3 seconds; a press while
			// it is open cancels that and shrinks it at once.
			if (!ChestInfoPanel.activeInHierarchy)
			{
				ChestInfoPanel.transform.localScale = Vector3.zero;
				ChestInfoPanel.SetActive(true);

				SoundManager.PlaySFX("button_press");

				LeanTween.scale(ChestInfoPanel, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
				{
					LeanTween.scale(ChestInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setDelay(3f).setOnComplete(() =>
					{
						ChestInfoPanel.SetActive(false);
					});
				});
			}
			else
			{
				LeanTween.cancel(ChestInfoPanel);
				ChestInfoPanel.transform.localScale = Vector3.one;

				LeanTween.scale(ChestInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
				{
					ChestInfoPanel.SetActive(false);
				});
			}
		}
	}

	public void SoftCurrencyInfo()
	{
		// A balance of zero or less opens the complete-more menu instead of the info panel, unless
		// a transition or favorite is in progress.
		if (PlayerState.GetLeavesBalance() <= 0)
		{
			if (!_isTransitioning && !_isFavoriting)
			{
				MenuManager.PushMenu("CompleteMoreMenu", true);
			}
		}
		else
		{
			if (SoftInfoPanel != null)
			{
				if (!SoftInfoPanel.activeInHierarchy)
				{
					SoftInfoPanel.transform.localScale = Vector3.zero;
					SoftInfoPanel.SetActive(true);

					SoundManager.PlaySFX("button_press");

					LeanTween.scale(SoftInfoPanel, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
						{
							LeanTween.scale(SoftInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setDelay(3f).setOnComplete(() =>
								{
									SoftInfoPanel.SetActive(false);
								});
						});
				}
				else
				{
					LeanTween.cancel(SoftInfoPanel);
					SoftInfoPanel.transform.localScale = Vector3.one;

					LeanTween.scale(SoftInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
						{
							SoftInfoPanel.SetActive(false);
						});
				}
			}
		}
	}

	public void CloseSafariPark(bool shouldExitWorld = false)
	{
		// Until GameIntro-4 is done, closing marks GameIntro-1 complete and runs the menu
		// transition, with the parameterless close as its callback; shouldExitWorld is not passed
		// on in that case.
		if(!PlayerState.IsTutorialCompleted("GameIntro-4"))
		{
			PlayerState.TutorialCompleted("GameIntro-1", true);
			SafariParkTransitionController.TransitionMenuOutAndIn(new System.Action(close));
		}
		else
		{
			close(shouldExitWorld);
		}
	}

	/// <summary>
	/// Parameterless overload so close can be passed where a System.Action is expected.
	/// </summary>
	private void close()
	{
		close(false);
	}

	private void close(bool shouldExitWorld = false)
	{
		if(Transition != null)
			Transition.TransitionOutFinishedEvent.UnRegister(close);
		
		SoundManager.StopSFX("discover_animal");

		SoundManager.PlaySFX("popup_close");

		// Returns to the world state when the canvas is missing, when it is visible, or when the
		// caller asks to exit.
		if (MainCanvas == null ||
			(MainCanvas != null && MainCanvas.activeInHierarchy) || shouldExitWorld)
		{
			GameManager.State = GameState.WORLD;
		}

		// While a tutorial plays after GameIntro-4, closing completes GameIntro-10 the first time
		// and GameIntro-16 after that, then advances the safari tutorial and unlocks the camera.
		if (TutorialManager.IsPlayingTutorial() && PlayerState.IsTutorialCompleted( "GameIntro-4" ))
		{
			GameManager.ActionFSM.PopState(typeof(ActionSafariTutorialCheck).Name);

			if (!PlayerState.IsTutorialCompleted("GameIntro-10"))
			{
				PlayerState.TutorialCompleted("GameIntro-10", true);
			}
			else
			{
				PlayerState.TutorialCompleted("GameIntro-16", true);
			}

			TutorialManager.instance.ContinueSafariTutorial(0.01f, true);

			CameraManager.Lock(false);
		}
		
		// Show affected UI
		CameraManager.EnableWorldRendering(true);
		SoundManager.PlayWorldMusic();

		MenuManager.PopMenu("SafariParkMenu", 0.01f, false);
		ServiceManager.Analytics.AppPopupClicked("SafariParkMenu", ClickType.close);

		GameManager.ActionFSM.PopState(typeof(ActionPostGameSafari).Name);
	}

	public void ShowMainUI(bool show, bool force = false)
	{
		if (MainCanvas != null && MainAnim != null)
		{
			if (show)
			{
				// Ignore if we're not taking over the UI
				if (!TutorialManager.IsPlayingTutorial() || force || TutorialManager.IsPlayingSafariOutro(false))
				{
					if (FavoritePanel != null)
					{
						FavoritePanel.SetActive(false);
					}

					MainAnim.Play(_animPanelIn);
				}
			}
			else
			{
                // Hiding also cancels the pending tutorial arrow and closes both info panels
                // without animation.
                Util.CancelInvoke(this, ShowTutorialBackButton);

				MainAnim.Play(_animPanelOut);

				if (ChestInfoPanel != null)
				{
					LeanTween.cancel(ChestInfoPanel);
					ChestInfoPanel.SetActive(false);
				}

				if (SoftInfoPanel != null)
				{
					LeanTween.cancel(SoftInfoPanel);
					SoftInfoPanel.SetActive(false);
				}
			}
		}
	}

	public void OnHatButtonPressed()
	{
		ShowMainUI(false);

		if(HatBadgeObject != null)
		{
			HatBadgeObject.SetActive(false);
		}	

		// The hat menu receives the render camera's current pose.
		MenuManager.PushMenu("HatSelectionMenuNew", RenderCam.transform.position, RenderCam.transform.localRotation, 0.1f, true);
	}

	private void OnOrientationChange(bool portrait)
	{
		if (RenderCam != null)
		{
			if (portrait)
			{
				// Portrait takes the converted portrait FOV and widens it for wider screens;
				// landscape uses the converted value as is.
				var unityFOV = CameraManager.MayaToUnityFOV(GameConfig.instance.Cam.FOVSafariPortrait);
				RenderCam.fieldOfView = unityToSafariRenderPortraitFOV(unityFOV);
			}		
			else
			{
				RenderCam.fieldOfView = CameraManager.MayaToUnityFOV(GameConfig.instance.Cam.FOVSafariLandscape);
			}
		}
	}

	/// <summary>
	/// Widens the FOV in proportion to how far the main camera's aspect exceeds 0.5625. An aspect
	/// of 0.75 gives a difference of 0.1875 and adds about 3.35 degrees.
	/// </summary>
	float unityToSafariRenderPortraitFOV(float inFov)
	{
		float outFov = inFov;

		var cam = CameraManager.GetCamera();
		if (cam != null && cam.aspect > 0.5625f)
		{
			float aspectDiff = cam.aspect - 0.5625f;

			outFov = inFov + 17.8496f * aspectDiff;
		}

		return outFov;
	}

	private void OnDestroy()
	{
        // Pending delayed calls are cancelled first so none of them runs on a destroyed
        // controller.
        Util.CancelInvoke(this, CloseProgressBarChest);
        Util.CancelInvoke(this, ShowTutorialBackButton);
        Util.CancelInvoke(this, HideParkUnlock);

		instance = null;

		WorldEventManager.UnRegisterForEvent(WorldEventType.SOFT_CURRENCY_CHANGED, UpdateCurrency);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_PLAYED, onTutorialPlayed);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, onTutorialDone);

		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(OnOrientationChange);
		}

		SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);
		// The map's park, which the unload takes whichever screen loaded it, is loaded back for the map.
		if (ParkController.instance != null)
			SafariManager.LoadPark(ParkController.instance.GetCurrentPark(), SafariParkLoadType.SAFARI_PARK, true);
		// Cancels tweens on this object and on each referenced UI object, including the delayed
		// calls queued on gameObject.
		LeanTween.cancel(gameObject);

		if (FavoritePanel != null)
			LeanTween.cancel(FavoritePanel);

		if (ChestInfoPanel != null)
			LeanTween.cancel(ChestInfoPanel);

		if (SoftInfoPanel != null)
			LeanTween.cancel(SoftInfoPanel);

		if (_chestObject != null)
		{
			LeanTween.cancel(_chestObject.gameObject);
			// The chest was instantiated here without a parent, so it is destroyed explicitly.
			Destroy(_chestObject.gameObject);
		}

		if (SelectionSprite != null)
			LeanTween.cancel(SelectionSprite);

		if (ProgressBar != null)
			LeanTween.cancel(ProgressBar.gameObject);
            
        if (GoalLabel != null)
            LeanTween.cancel(GoalLabel.gameObject);

        if (UnlockTextPopup != null)
            LeanTween.cancel(UnlockTextPopup.gameObject);

        if (ProgressObject != null)
            LeanTween.cancel(ProgressObject.gameObject);

        if (CollectButton != null)
            LeanTween.cancel(CollectButton.gameObject);

        if (TitleLabel != null)
            LeanTween.cancel(TitleLabel.gameObject);

        if (NewUnlockTitleLabel != null)
            LeanTween.cancel(NewUnlockTitleLabel);

        if (NewUnlockLabel != null)
            LeanTween.cancel(NewUnlockLabel.gameObject);

        if (NewUnlockIcon != null)
            LeanTween.cancel(NewUnlockIcon.gameObject);

		if (PagePanel != null)
		{
			// Unregisters the scroll handlers added in Start.
			PagePanel.UnregisterForScrollStartEvent(ScrollStarted);
			PagePanel.UnregisterForScrollEndEvent(ScrollEnded);
		}
	}
}
