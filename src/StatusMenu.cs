/*
 * Drives the game's heads-up display: it shows and hides the top status bar (lives, gold, leaves,
 * event badges, chests, piggy bank, social panel) and the bottom buttons (journal, go-to-park,
 * play, current park, favorite animal). Start registers for HUD-state, menu push/pop and
 * camera-parked events, and Animate turns GameManager.HUDState plus any open modal into calls to
 * AnimateTopMenu and AnimateBottomMenu, which fan out to the per-widget Show methods. Several of
 * those methods keep the last requested state in _anim*View flags so Animator clips play only on a
 * real change. Button callbacks act by queuing actions on GameManager.ActionFSM, either one
 * PushState or a PopAll, several Chain calls and a PushChain. Delayed calls through Util.Invoke
 * and LeanTween tweens are cancelled in OnDestroy, which also removes the event listeners added in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
public class StatusMenu : MonoBehaviour 
{
	//Instance
	public static StatusMenu instance { get; private set; }

	//Exposed vars
	public CanvasGroup MainCanvas;
	public Canvas CameraCanvas;
	public Animator PanelAnimator;
	public LifeController LifeMenu;
	public EventBadgePanelManager EventBadges;
	public StarChestMapController StarChest;
	public SocialPanelController SocialPanel;
	public GameObject SpinnerButton;
	public GameObject ToggleMapButton;
	public GameObject PlayButton;
	public GameObject GoToCurrentParkButton;

	public GameObject GoToParkButton;
	public GameObject GoToParkButtonMiddle;
	public Button FavoriteAnimalButton;
	public AnimalIcon FavoriteAnimalIcon;
	public Text FavoriteButtonLabel;

	public GameObject SoftPanelPopup;
	public RectTransform SettingsButton;
	public GameObject CRMButton;
	public QuestPopupController QuestPopup;
	public TimedChestBadgeController ChestButton;
	public PiggyBankMapController PiggyButton;
	public ClanChatController ClanChat;

	public GameObject FX_Dest;
	public GameObject NoticeEffectLocator;

	public GameObject HeartGroup;

	public Text WelcomeText;
	public Text StreakText;
	public Transform StreakTextOffset;

	//Public
	public bool EventBadgePressed {
		// Setting true schedules ClearBadgePress 0.5 s later, and that method resets the backing
		// field directly. The flag therefore works as a half-second debounce that
		// SafariButtonPressed checks before it acts again.
		get { return _eventBadgePressed; }
		set {
			_eventBadgePressed = value;
			if(_eventBadgePressed)
			{
				Util.Invoke(this, ClearBadgePress, 0.5f);
			}
		}
	}

	[Header("Safari Test")]
	public GameObject BottomSafariMenu;
	public GameObject SafariPagePrefab;
	public RectTransform MainScrollPanel;
	public ScrollPaging PagePanel;
	public GameObject SelectionSprite;
	public Text SafariTitleLabel;
	public GameObject UpgradeNotice;
	public Camera PerspectiveCamera;
	public Transform NotificationButterflyRoot;

	//Private
	const string _animSoftChange = "GemsChanging";
	const string _animHardChange = "GoldChanging";
	const string _notifIdle		 = "NotificationIdle";
	const string _notifHidden	 = "NotificationHide";
	const string _notifIntro	 = "NotificationIntro";
	const string _animWelcome    = "WelcomeText";
	const string _animWinStreak  = "StreakText";
	/// <summary>
	/// Animal currently shown on the favorite button; FavAnimal reads it when the button is
	/// pressed.
	/// </summary>
	string _animalSelected;
	/// <summary>
	/// The view flags start true, so they assume the panels are visible at load. For example,
	/// ShowPlayerLives(true) does nothing until a ShowPlayerLives(false) has played the hide clip
	/// and flipped the flag.
	/// </summary>
	bool _animLivesView = true;
	bool _animSoftView = true;
	bool _animHardView = true;
	bool _animSocialPanelView = true;
	bool _eventBadgePressed = false;

	#region Unity Overrides

	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		//Event listeners
		WorldEventManager.RegisterForEvent(WorldEventType.HUD_STATE_CHANGED, Animate);
		// Each registration here has a matching unregister in OnDestroy; Animate ignores its
		// argument, so it fits all three event signatures.
		WorldEventManager.RegisterForEvent(WorldEventType.CAMERA_PARKED, OnCameraParked);
		
		MenuManager.MenuPushedEvent.Register(Animate);
		MenuManager.MenuPoppedEvent.Register(Animate);
		
		// In the starter state, or before the first intro tutorial step is done, both HUD halves
		// are hidden. The calls below still run afterwards, and each one shows its widget again if
		// that widget's own conditions allow.
		if(GameManager.State == GameState.STARTER || !PlayerState.IsTutorialCompleted("GameIntro-1")){
			AnimateTopMenu(false);
			AnimateBottomMenu(false);
		}
		ShowChestButton(true);
		ShowPiggyBank(true);
		ShowStarChest(true);
		ShowEventBadges(true);
		ShowJournalButton(true);
		ShowGoToParkButton(true);
		ShowPlayButton(true);
		// Treats the camera as not parked at startup. This can show the go-to-park button, hide
		// the play button and clear any animal selection.
		OnCameraParked(false);
		UpdateEventAnchor();
		if(CameraCanvas != null){
			// A camera-space canvas draws through the UI camera, so the camera is fetched at
			// runtime rather than set in the scene.
			CameraCanvas.worldCamera = CameraManager.GetUICamera();
		}

		// On devices with a top screen bar the middle go-to-park button is lifted to 25 units
		// above its anchor.
		if(DeviceManager.HasTopScreenBar() && GoToParkButtonMiddle != null)
		{
			RectTransform rt = GoToParkButtonMiddle.GetComponent<RectTransform>();
			if(rt != null)
			{
				rt.anchoredPosition = new Vector2(0.0f, 25.0f);
			}
		}

		RefreshBottomSafari();
	}

	#endregion

	#region Popups

	public void ShowQuestPopup(string desc, bool playSound=false, string iconPath="")
	{
		// A popup that is already visible is left as it is, so its text is not replaced while it
		// shows.
		if(QuestPopup != null && !QuestPopup.gameObject.activeInHierarchy){
			QuestPopup.Init(desc, iconPath);
			QuestPopup.gameObject.SetActive(true);
		}
	}

	//Status animations
	public void ShowPlayerLives(bool show=true)
	{
		// The guard keeps a repeated request from restarting the clip. Hide clips are played on
		// their own layer (1 lives, 2 gold, 3 leaves) from normalized time 0, so they always start
		// from the beginning.
		if(PanelAnimator != null && show != _animLivesView)
		{
			_animLivesView = show;
			if(show){
				PanelAnimator.Play("LivesShow");
			}
			else{
				PanelAnimator.Play("LivesHide", 1, 0.0f);	
			}
		}
	}

	public void ShowHardCurrency(bool show=true)
	{
		if(PanelAnimator != null && show != _animHardView)
		{
			_animHardView = show;
			if(show){
				PanelAnimator.Play("GoldShow");
			}
			else{
				PanelAnimator.Play("GoldHide", 2, 0.0f);	
			}
		}
	}

	public void ShowLeaves(bool show=true)
	{	
		if(PanelAnimator != null && show != _animSoftView)
		{
			_animSoftView = show;
			if(show){
				PanelAnimator.Play("GemsShow");
			}
			else{
				PanelAnimator.Play("GemsHide", 3, 0.0f);	
			}
		}

		//Hide popup
		if(SoftPanelPopup != null){
			// Cancelling first stops any running tween from acting on the popup once it is
			// inactive.
			LeanTween.cancel(SoftPanelPopup);
			SoftPanelPopup.SetActive(false);
		}
	}

	#endregion

	#region Safari Tab

	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	public void SafariButtonPressed()
	{
		if(!_eventBadgePressed)
		{
			// Only acts while the bottom half of the HUD is visible.
			if(GameManager.HUDState == HUDState.BOTTOM || GameManager.HUDState == HUDState.ALL)
			{
				EventBadgePressed = true;
				ServiceManager.Analytics.AppPopupClicked("StatusBanner", "Open_TaskMenuButton");
				OpenTaskMenu();
			}
		}
	}

	public void OpenTaskMenu()
	{
		CameraManager.Lock(false);
		// A running tutorial is ended first. For the win-streak tutorial the task menu is pushed
		// on its own, and the queue is not cleared or chained.
		if(TutorialManager.IsPlayingTutorial())
		{
			TutorialManager.instance.EndCurrentTutorial(true);
			if(TutorialManager.instance.CurrentlyPlaying.name == "WinStreakTutorial-1")
			{
				GameManager.ActionFSM.PushState(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false), true);
				return;
			}
		}
		// Any queued actions are cleared, then the steps are chained in order: optionally go to
		// the park, open the task menu, show the full HUD, map sale, map ready. PushChain then
		// starts them.
		GameManager.ActionFSM.PopAll();

		if(GameConfig.instance.Cam.TaskGoesToPark){
			GameManager.ActionFSM.Chain(new ActionGoToPark(true));
		}
		GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS));
		GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
		GameManager.ActionFSM.Chain(new ActionMapSale());
		GameManager.ActionFSM.Chain(new ActionMapReady());
		GameManager.ActionFSM.PushChain(true);
	}

	public void GoToPark()
	{
		// Ignored while any action is running, so repeated taps cannot stack park trips.
		if(GameManager.ActionFSM.IsEmpty())
		{
			ServiceManager.Analytics.AppPopupClicked ("StatusBanner", "GoToParkButton");
			SoundManager.PlaySFX("popup_close");
			GameManager.ActionFSM.Chain(new ActionGoToPark(true));
			GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			GameManager.ActionFSM.PushChain(true);
		}
	}
	
	/// <summary>
	/// Builds the same chain as OpenTaskMenu but with world content and no park step or tutorial
	/// handling. The social panel is closed first.
	/// </summary>
	public void ChooseWorldButton()
	{
		if(SocialPanel != null)
		{
			SocialPanel.AnimateMainPanel(false);
		}
		GameManager.ActionFSM.PopAll();
		GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.WORLDS));
		GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
		GameManager.ActionFSM.Chain(new ActionMapSale());
		GameManager.ActionFSM.Chain(new ActionMapReady());
		GameManager.ActionFSM.PushChain(true);
	}

	/// <summary>
	/// The Animator's hidden flag is set to the opposite of the check. The reveal animation is
	/// scheduled 0.5 s later only when a notice is due and UpgradeNotice is not showing. The result
	/// is returned even when there is no Animator.
	/// </summary>
	public bool ShowSafariNotice()
	{
		bool noticeShown = CanShowTaskNotice();
		if(PanelAnimator != null)
		{
			PanelAnimator.SetBool(_notifHidden, !noticeShown);
			if(noticeShown && !UpgradeNotice.activeSelf)
			{
				Util.Invoke(this, RevealSafariParkNotification, 0.5f);
			}
		}
		return noticeShown;
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	public bool CanShowTaskNotice()
	{
		// There are two cases. If the current park has a task exchange, the notice shows when the
		// leaves balance covers its cost (cost 50: balance 60 shows it, 40 does not). Otherwise it
		// shows when the park's gate is ready to unlock.
		bool showNotification = false;

		InventoryExchange invEx = SafariManager.GetExchangeForTaskInCurrentPark();
		if(invEx != null)
		{
			if(PlayerState.GetLeavesBalance() >= invEx.Cost)
			{
				showNotification = true;
			}
		}
		else
		{
			if(SafariManager.IsGateReadyForUnlock(SafariManager.CurrentData))
			{
				showNotification = true;
			}
		}

		return showNotification;
	}

	#endregion
	
	#region Badges

	public void ShowEventBadges(bool show=true)
	{
		if(EventBadges != null){
			EventBadges.gameObject.SetActive(show);
		}
	}

	#endregion

	#region Chest Button

	public void ShowChestButton(bool show=true, bool firstTime=false)
	{
		if(ChestButton != null)
		{
			// Requires cards to be enabled and either a level past the timed-chest requirement or
			// the card tutorial finished. For example, LevelReq 5 needs MaxLevelCompleted 6. When
			// this fails the chest is hidden whatever show asked for.
			if(GameConfig.instance.Mode.CardsEnabled && 
			  (PlayerState.MaxLevelCompleted >= GameConfig.instance.Gacha.TimedChest.LevelReq + 1 || PlayerState.IsCardTutorialComplete()))
			{
				ChestButton.Show(show, firstTime);
			}
			else
			{
				ChestButton.Show(false);
			}

		}
	}

	#endregion

	#region Piggy Bank

	public void ShowPiggyBank(bool show=true)
	{
		if(PiggyButton != null)
		{
			// show != false is the same as show; the button is hidden whenever the manager is
			// inactive.
			if(PiggyBankManager.IsActive() && show != false)
			{
				PiggyButton.gameObject.SetActive(true);
				// The intro plays on every show call, even when the button was already active.
				PiggyButton.PlayIntro();
			}
			else
			{
				PiggyButton.gameObject.SetActive(false);
			}
		}
	}

	#endregion

	#region Star Chest


	public void StarChestClicked()
	{
		// Clicks are ignored while the piggy bank menu is open. With enough stars the chest opens;
		// otherwise an info popup is pushed.
		if(MenuManager.GetMenu("PiggyBankMenu") == null)
		{
			if(PlayerState.GetStarCurrency() >= GameConfig.instance.StarChest.StarsRequired)
			{
				OpenStarChest();
			}
			else
			{
				GameManager.ActionFSM.PushState(new ActionMenu("StarChestInfoPopup", GameStateGroup.NONE), true);
			}
		}
	}

	public void ShowStarChest(bool show=true)
	{
		if(StarChest != null)
		{
			// show2 is the visibility actually applied; it is forced false when the feature is off
			// or the level minimum is not met. With 30 required and 12 stars, the bar reads 12/30,
			// the chest is set empty and the animator gets false.
			bool show2 = show;
			bool full = false;
			if(GameConfig.instance.Mode.StarChestEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.StarChest.MinimumLevelRequired)
			{
				int required = GameConfig.instance.StarChest.StarsRequired;
				int starCurrency = PlayerState.GetStarCurrency();
				full = starCurrency >= required;
				if(full)
				{
					StarChest.SetFull();
				}
				else
				{
					StarChest.UpdateBar(starCurrency, required);
					StarChest.SetEmpty();
				}
			}
			else
			{
				show2 = false;
			}
			// The animator is always told whether the chest is full; this stays false in the
			// disabled branch.
			StarChest.SetActive(show2);
			StarChest.SetAnimator(full);
		}
	}

	public void UpdateEventAnchor()
	{
		if(EventBadges != null){
			EventBadges.ArrangeBadges();
		}
	}

	public void OpenStarChest()
	{
		// Stars are checked again here because this method is public and can be called without
		// StarChestClicked. Rewards are generated for exactly the required number of stars.
		if(PlayerState.GetStarCurrency() >= GameConfig.instance.StarChest.StarsRequired)
		{
			List<RedeemableItem> rewards = PlayerState.GenerateStarChestRewards(GameConfig.instance.StarChest.StarsRequired);
			GameManager.ActionFSM.PushNext(new ActionRewardChestOpen(rewards, ChestType.ChestStar, true));
		}
	}

	#endregion

	#region Popup Animals

	public void ShowGoToParkButton(bool show=true)
	{
		//Old button
		if(GameConfig.instance.Cam.TogglePlayButton && GoToParkButton != null){
			LeanTween.cancel(GoToParkButton);
			// Shown only when requested, past the soft-currency level requirement and while the
			// camera is not parked.
			if(show && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft && !CameraManager.IsParked)
			{
				// The button pops from zero scale with easeOutBack over 0.4 s; hiding shrinks it
				// over 0.1 s and deactivates it when the tween completes.
				GoToParkButton.transform.localScale = Vector3.zero;
				GoToParkButton.SetActive(true);
				LeanTween.scale(GoToParkButton, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
			}
			else{
				LeanTween.scale(GoToParkButton, Vector3.zero, 0.1f).setOnComplete(() => {
					GoToParkButton.SetActive(false);
				});
			}
		}
		//New button
		if(GameConfig.instance.Cam.ToParkButton && GoToParkButtonMiddle != null){
			if(show && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft && !CameraManager.IsParked)
			{
				// An already visible button is left alone, so a repeated show does not restart its
				// pop.
				if(!GoToParkButtonMiddle.activeInHierarchy){
					LeanTween.cancel(GoToParkButtonMiddle);
					GoToParkButtonMiddle.transform.localScale = Vector3.zero;
					GoToParkButtonMiddle.SetActive(true);
					LeanTween.scale(GoToParkButtonMiddle, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
				}
			}
			else{
				LeanTween.cancel(GoToParkButtonMiddle);
				LeanTween.scale(GoToParkButtonMiddle, Vector3.zero, 0.1f).setOnComplete(() => {
					GoToParkButtonMiddle.SetActive(false);
				});
			}
		}
	}

	//Journal button
	public void ShowJournalButton(bool show=true)
	{
		if(ToggleMapButton != null)
		{
			// Same pop-in and shrink-out pattern as the go-to-park buttons, but it does not depend
			// on camera parking.
			if(show && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft)
			{
				if(!ToggleMapButton.activeInHierarchy){
					LeanTween.cancel(ToggleMapButton);
					ToggleMapButton.transform.localScale = Vector3.zero;
					ToggleMapButton.SetActive(true);
					LeanTween.scale(ToggleMapButton, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
				}
			}
			else{
				LeanTween.cancel(ToggleMapButton);
				LeanTween.scale(ToggleMapButton, Vector3.zero, 0.1f).setOnComplete(() => {
					ToggleMapButton.SetActive(false);
				});
			}
		}
	}

	private void OnCameraParked(object param)
	{
		if(!GameConfig.instance.Board.PlayFromParkOnly)
		{
			// param must be a boxed bool; any other value makes this unboxing throw. Nothing here
			// runs when play is allowed only from the park.
			bool parked = (bool)param;
			if(parked){
				// When parked, the go-to-park buttons are hidden and the play button may be shown.
				// When not parked, the reverse happens, and any favorite-animal selection is
				// cleared while the journal button is visible.
				if(GoToParkButton.activeInHierarchy || GoToParkButtonMiddle.activeInHierarchy){
					ShowGoToParkButton(false);
				}
				if(GameConfig.instance.Cam.TogglePlayButton && GameManager.HUDState == HUDState.ALL && !PlayButton.activeInHierarchy){
					ShowPlayButton(true);
				}
			}
			else{
				if(GameManager.HUDState == HUDState.ALL && !GoToParkButton.activeInHierarchy){
					ShowGoToParkButton(true);
				}
				if(GameConfig.instance.Cam.TogglePlayButton && PlayButton.activeInHierarchy){
					ShowPlayButton(false);
				}
				if(ToggleMapButton.activeInHierarchy){
					AnimalDeselected();
				}
			}
		}
	}

	public void AnimalDeselected()
	{
		HideFavoriteAnimalButton();
		// Broadcasting an empty name tells listeners that no animal is selected.
		WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_SELECTED, string.Empty);
	}

	void HideFavoriteAnimalButton()
	{
		if(FavoriteAnimalButton != null){
			// The button is checked again inside the callback because it may be destroyed during
			// the 0.1 s shrink.
			LeanTween.scale(FavoriteAnimalButton.gameObject, Vector3.zero, 0.1f).setOnComplete(() => {
				if(FavoriteAnimalButton != null){
					FavoriteAnimalButton.gameObject.SetActive(false);
				}
			});
		}
	}

	public void AnimalSelected(string animalName)
	{
		// Requires a name and all three favorite-button references; otherwise the call does
		// nothing.
		if(!string.IsNullOrEmpty(animalName) && FavoriteAnimalButton != null && FavoriteAnimalIcon != null && FavoriteButtonLabel != null)
		{
			// Shows the button when it is hidden, or refreshes it when it is visible for a
			// different animal. Selecting the animal that is already shown does nothing.
			if(!FavoriteAnimalButton.gameObject.activeInHierarchy || (FavoriteAnimalButton.gameObject.activeInHierarchy && !animalName.Equals(_animalSelected)))
			{
				FavoriteAnimalButton.interactable = true;

				if(TutorialManager.IsPlayingTutorial() && TutorialManager.instance != null)
				{
					TutorialManager.instance.ContinueSafariTutorial();
				}
				
				string buttonText = Localizer.Key("select");
				// If the animal is already the favorite, the button shows the "already selected"
				// text and cannot be pressed.
				if(animalName.Equals(PlayerState.GetFavoriteCreature()))
				{
					buttonText = Localizer.Key("animal_selected");
					FavoriteAnimalButton.interactable = false;
				}
				
				_animalSelected = animalName;
				FavoriteAnimalIcon.Init(animalName, false);
				FavoriteButtonLabel.text = buttonText;
				
				FavoriteAnimalButton.transform.localScale = Vector3.zero;
				FavoriteAnimalButton.gameObject.SetActive(true);
				LeanTween.scale(FavoriteAnimalButton.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
				// Listeners get the new selection only after the button has been set up.
				WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_SELECTED, _animalSelected);
			}
		}
	}

	public void AnimalFavoritePressed()
	{
		if(!string.IsNullOrEmpty(_animalSelected))
		{
			FavAnimal();
		}
	}

	void FavAnimal()
	{
		if(!string.IsNullOrEmpty(_animalSelected)){
			SoundManager.PlaySFX ("favorite_animal");
			// Stores the favorite before analytics and before the tutorial changes below.
			PlayerState.FavoriteCreature(_animalSelected);
			ServiceManager.Analytics.SafariParkInteract(SafariParkInteraction.Select, _animalSelected);

			// During a tutorial, choosing a favorite returns to the world state, marks several
			// intro steps as completed and moves the safari tutorial on.
			if(TutorialManager.IsPlayingTutorial()){
				CameraManager.Lock(false);
				GameManager.ActionFSM.PushState(new ActionSetGameState(GameState.WORLD), true);
				PlayerState.TutorialCompleted("GameIntro-18", true);
				PlayerState.TutorialCompleted("GameIntro-20", true);
				PlayerState.TutorialCompleted("GameIntro-12", true);
				PlayerState.TutorialCompleted("GameIntro-12-2", true);
				PlayerState.TutorialCompleted("GameIntro-17", true);
				TutorialManager.instance.ContinueSafariTutorial();
			}

			// The button is always hidden and the selection cleared after a favorite is chosen.
			AnimalDeselected ();
		}
	}

	public void ShowPlayButton(bool show=true)
	{
		if(PlayButton != null)
		{
			// The level is clamped before use. If it passes the track's last level, or play from
			// the safari park is not allowed, the current park button takes the show request and
			// the play button is hidden. For example, with LastLevel 100 and target 101 the play
			// button hides.
			int target = GameManager.ClampLevelGlobal(PlayerState.CurrentLevel);
			if(target > TrackManager.LastLevel || !GameConfig.instance.Board.AllowPlayFromSafariPark){
				ShowCurrentParkButton(show);
				show = false;
			}

			if(show)
			{
				// Below the soft level requirement the play button shrinks away unless
				// PlayFromParkOnly is set. In every hide path the favorite button is deactivated
				// at once, with no tween.
				if(PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft || GameConfig.instance.Board.PlayFromParkOnly)
				{
					Text lbl = PlayButton.GetComponentInChildren<Text>();
					if(lbl != null){
						// The play button's label is the clamped level number.
						lbl.text = target.ToString();
					}
					if(!PlayButton.activeInHierarchy){
						LeanTween.cancel(PlayButton);
						PlayButton.transform.localScale = Vector3.zero;
						PlayButton.SetActive(true);
						LeanTween.scale(PlayButton, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
					}
				}
				else
				{
					LeanTween.scale(PlayButton, Vector3.zero, 0.1f).setOnComplete(() => {
						if(PlayButton != null){
							PlayButton.SetActive(false);
						}
					});
					
					if(FavoriteAnimalButton != null)
					{
						FavoriteAnimalButton.gameObject.SetActive(false);
					}
				}
			}
			else{
				LeanTween.scale(PlayButton, Vector3.zero, 0.1f).setOnComplete(() => {
					if(PlayButton != null){
						PlayButton.SetActive(false);
					}
				});
				
				if(FavoriteAnimalButton != null)
				{
					FavoriteAnimalButton.gameObject.SetActive(false);
				}
			}
		}
	}

	// Current Park play button
	public void ShowCurrentParkButton(bool show=true)
	{
		if(GoToCurrentParkButton != null)
		{
			if(show)
			{
				Text lbl = GoToCurrentParkButton.GetComponentInChildren<Text>();
				if(lbl != null){
					int target = GameManager.ClampLevelGlobal(PlayerState.CurrentLevel);
					// Uses the same clamped level as ShowPlayButton, so both buttons show the same
					// number.
					lbl.text = target.ToString();
				}
				
				if(!GoToCurrentParkButton.activeInHierarchy){
					LeanTween.cancel(GoToCurrentParkButton);
					GoToCurrentParkButton.transform.localScale = Vector3.zero;
					GoToCurrentParkButton.SetActive(true);
					LeanTween.scale(GoToCurrentParkButton, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
				}
			}
			else{
				LeanTween.scale(GoToCurrentParkButton, Vector3.zero, 0.1f).setOnComplete(() => {
					if(GoToCurrentParkButton != null){
						GoToCurrentParkButton.SetActive(false);
					}
				});
			}
		}
	}

	#endregion
	
	#region Button Callbacks

	public void ContinueToCurrentParkPressed()
	{
		// Starts the latest level only while the bottom HUD is visible; it records the same
		// analytics key as PlayButtonPressed.
		if(GameManager.HUDState == HUDState.BOTTOM || GameManager.HUDState == HUDState.ALL)
		{
			ServiceManager.Analytics.AppPopupClicked ("StatusBanner", "Enter_GreenPlayButton");
			GameManager.ActionFSM.PushState(new ActionStartLatestLevel(), true);
		}
	}

	public void PlayButtonPressed()
	{
		if(GameManager.HUDState == HUDState.BOTTOM || GameManager.HUDState == HUDState.ALL)
		{
			ServiceManager.Analytics.AppPopupClicked ("StatusBanner", "Enter_GreenPlayButton");
			SoundManager.PlaySFX("pre_game_menu_in");
			GameManager.ActionFSM.PushState(new ActionStartLatestLevel(), true);
			
			// Pressing play during a tutorial closes the speech bubble and ends the tutorial.
			if(TutorialManager.instance != null && TutorialManager.IsPlayingTutorial())
			{
				MenuManager.PopMenu("TutorialSpeechBubble", 0.25f, false);
				TutorialManager.instance.EndCurrentTutorial(false);
			}
		}
	}

	public void OnReturnToMainMenuPressed()
	{
		// Returns to the main menu only from the world view, with no action running and no
		// tutorial playing.
		if(GameManager.State == GameState.WORLD && GameManager.ActionFSM.GetState() == null && !TutorialManager.IsPlayingTutorial())
		{
			GameManager.ReturnToMainMenu();
		}
	}
	
	#endregion

	#region Utility

	void Animate(object param = null)
	{
		bool showTop = false;
		bool showBot = false;

		// Maps HUD states to visibility: NONE hides both, TOP shows the top only, BOTTOM shows the
		// bottom only, ALL shows both. Any other state leaves both hidden.
		if(GameManager.HUDState == HUDState.NONE)
		{
			showTop = false;
			showBot = false;
		}
		if(GameManager.HUDState == HUDState.TOP)
		{
			showTop = true;
			showBot = false;
		}
		else if(GameManager.HUDState == HUDState.BOTTOM)
		{
			showBot = true;
			showTop = false;
		}
		
		if(GameManager.HUDState == HUDState.ALL)
		{
			showTop = true;
			showBot = true;
		}
		
		// An open modal menu hides the whole HUD, whatever the HUD state is.
		if(MenuManager.HasModal)
		{
			showBot = false;
			showTop = false;
		}
		
		// The top is applied before the bottom, so for widgets in both lists the bottom value
		// wins. With HUDState.TOP, ShowChestButton(true) is followed by ShowChestButton(false) and
		// the chest ends up hidden.
		AnimateTopMenu(showTop);
		AnimateBottomMenu(showBot);
	}

	public void AnimateTopMenu(bool inToView = true)
	{
		ShowPlayerLives(inToView);
		ShowHardCurrency(inToView);
		ShowLeaves(inToView);
		ShowEventBadges(inToView);
		ShowChestButton(inToView);
		ShowPiggyBank(inToView);
		ShowStarChest(inToView);
		ShowSocialPanel(inToView);
		// Badges are rearranged after their visibility has changed.
		UpdateEventAnchor();
	}
	
	public void ShowSocialPanel(bool show)
	{
		// Same change-only guard as the other view flags.
		if(SocialPanel != null && show != _animSocialPanelView)
		{
			_animSocialPanelView = show;
			SocialPanel.Animate(show);
		}
	}
	
	public void AnimateBottomMenu(bool inToView = true)
	{
		ShowChestButton(inToView);
		ShowJournalButton(inToView);
		ShowGoToParkButton(inToView);
		ShowPlayButton(inToView);
		if(CRMButton != null){
			// The CRM button is switched on or off directly, with no tween.
			CRMButton.SetActive(inToView);
		}
		UpdateEventAnchor();
	}

	public void RevealSafariParkNotification()
	{
		//Is in tutorial?
		if(!TutorialManager.IsPlayingTutorial() && PanelAnimator != null)
		{
			//Revert spinning butterfly
			if(PerspectiveCamera != null && NotificationButterflyRoot != null){
				Vector3 screenButterflyPos = PerspectiveCamera.WorldToScreenPoint(NotificationButterflyRoot.position);
				// Halving the screen depth moves the butterfly halfway toward the camera along its
				// own screen ray. For example, depth 10 becomes 5, and its on-screen position
				// stays the same.
				screenButterflyPos.z = screenButterflyPos.z * 0.5f;
				NotificationButterflyRoot.position = PerspectiveCamera.ScreenToWorldPoint(screenButterflyPos);
				NotificationButterflyRoot.localScale = Vector3.one * 0.5f;
			}
			//Play animation
			SoundManager.PlaySFX("park_notification", 0.5f);
			PanelAnimator.Play(_notifIntro);
		}
	}

	#endregion
	
	#region Gold/Leaves

	public void HardChanged(float delay)
	{
		if(PanelAnimator!= null)
		{
			// The bool is set for the given number of seconds and then cleared by HardClear.
			// LeavesChanged does the same with SoftClear.
			PanelAnimator.SetBool(_animHardChange, true);
			Util.Invoke(this, HardClear, delay);
		}
	}

	void HardClear()
	{
		if(PanelAnimator != null)
		{
			PanelAnimator.SetBool(_animHardChange, false);
		}
	}

	public void LeavesChanged(float delay)
	{
		if(PanelAnimator != null)
		{
			PanelAnimator.SetBool(_animSoftChange, true);
			Util.Invoke(this, SoftClear, delay);
		}
	}
	
	void SoftClear()
	{
		if(PanelAnimator != null)
		{
			PanelAnimator.SetBool(_animSoftChange, false);
		}
	}
	
	public void SoftPanelPressed()
	{
		// Starts the game-loop intro only from the world view while no action is running.
		if(GameManager.ActionFSM.IsEmpty() && GameManager.State == GameState.WORLD)
		{
			GameManager.ActionFSM.PushState(new ActionIntroGameLoop(true), true);
		}
	}
	
	#endregion

	#region Safari Menu

	public void RefreshBottomSafari()
	{
		if(BottomSafariMenu != null)
		{
			// The bottom safari panel follows the config flag on every call.
			BottomSafariMenu.SetActive(GameConfig.instance.Mode.BottomMapSafariPanel);
		}
	}
	
	public void UpdateSafariTitle(string title)
	{
		if(SafariTitleLabel != null)
		{
			SafariTitleLabel.text = title;
		}
	}

	/// <summary>
	/// When a scroll starts, the selection sprite and title collapse at once. When it ends they
	/// grow back, the sprite after 0.1 s and the title after 0.2 s.
	/// </summary>
	void ScrollStarted()
	{
		if(SelectionSprite != null)
		{
			LeanTween.cancel(SelectionSprite);
			SelectionSprite.transform.localScale = Vector3.zero;
		}
		if(SafariTitleLabel != null)
		{
			LeanTween.cancel(SafariTitleLabel.gameObject);
			SafariTitleLabel.transform.localScale = Vector3.zero;
		}
	}

	void ScrollEnded(Vector3 pos)
	{
		if(SelectionSprite != null)
		{
			LeanTween.scale(SelectionSprite, Vector3.one, 0.2f).setDelay(0.1f).setEase(LeanTweenType.easeOutExpo);
		}
		if(SafariTitleLabel != null)
		{
			LeanTween.scale(SafariTitleLabel.gameObject, Vector3.one, 0.5f).setDelay(0.2f).setEase(LeanTweenType.easeOutExpo);
		}
	}

	#endregion

	#region Welcome animation
	
	public void AnimateWelcomeText(System.Action cb)
	{
		// cb is always called once: 3 s after the text appears, or at once when there is no text
		// or park data. The delay is tied to this object, so the tween cancel in OnDestroy also
		// drops it.
		if(WelcomeText != null && SafariManager.CurrentData != null)
		{
			WelcomeText.gameObject.SetActive(true);
			WelcomeText.text = Localizer.Key("welcome_to_park", Localizer.Key(SafariManager.CurrentData.LocalizationKey));
			LeanTween.delayedCall(this.gameObject, 3.0f, () => { if(cb != null) cb(); });
			SoundManager.PlaySFX("chest_low_level_start_stg", 0.4f);

			// The welcome clip plays only if layer 0 has that state.
			if(PanelAnimator != null && PanelAnimator.HasState(0, Animator.StringToHash(_animWelcome))){
				PanelAnimator.Play(_animWelcome);
			}
		}
		else if(cb != null) cb();
	}

	public void AnimateWinStreakText(bool fast=false)
	{
		// No delay when the current node has no win-streak rewards. Otherwise the delay is 1 s, or
		// 0.5 s when fast.
		float delay = 0.0f;
		LevelNode node = TrackManager.GetLevelNode(PlayerState.CurrentLevel);
		if(node != null && node.HasWinStreakRewards()){
			delay = 1.0f;
			if(fast){ delay = 0.5f; }
		}
		LeanTween.delayedCall_NoObject(delay, () =>{
			if(StreakText != null && StreakTextOffset != null)
			{
				int winStreak = PlayerState.GetWinStreak();
				StreakText.text = winStreak.ToString();

				// node is captured from outside the lambda and checked with Unity's object test,
				// which also fails for a destroyed node.
				if(node){
					ParticleManager.instance.CreateEffect(ParticleManager.instance.WinStreakLevelNodeEffect, node.transform.position);
					SoundManager.PlaySFX("level_unlock");

					//Start offset to node position
					Camera cam = CameraManager.GetCamera();
					Camera uiCam = CameraManager.GetUICamera();
					if(cam != null && uiCam != null){
						// Projects the node to the screen, keeps the text's own depth and converts
						// back through the UI camera, so the text starts over the node. It then
						// tweens its local position to zero over 0.5 s (0.25 s when fast).
						Vector3 screenLevelPos = cam.WorldToScreenPoint(node.transform.position);
						Vector3 streakTextPos = uiCam.WorldToScreenPoint(StreakTextOffset.transform.position);
						screenLevelPos.z = streakTextPos.z;
						StreakTextOffset.transform.position = uiCam.ScreenToWorldPoint(screenLevelPos);
						float offsetDur = 0.5f;
						if(fast){ offsetDur = 0.25f; }
						LeanTween.moveLocal(StreakTextOffset.gameObject, Vector3.zero, offsetDur).setEase(LeanTweenType.easeOutQuad);
					}
				}

				SoundManager.PlaySFX("chest_low_level_start_stg", 0.4f);
				// The streak clip is checked on layer 5. Speed is set to 1 or 2 for the whole
				// Animator and stays at that value after the clip ends.
				if(PanelAnimator != null && PanelAnimator.HasState(5, Animator.StringToHash(_animWinStreak))){
					PanelAnimator.speed = 1f;
					if(fast){
						PanelAnimator.speed = 2f;
					}
					PanelAnimator.Play(_animWinStreak);
				}
				// Plays the number sound 0.4 s after the clip starts.
				Util.Invoke(this, ShowWinStreakNumber, 0.4f);
			}
		});
	}

	void ShowWinStreakNumber()
	{
		SoundManager.PlaySFX("create_butterfly");
	}

	#endregion

	void ClearBadgePress()
	{
		// Writes the field directly, because going through the setter with false would not
		// schedule anything, and true would schedule the clear again.
		_eventBadgePressed = false;
	}

	void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.HUD_STATE_CHANGED, Animate);
		WorldEventManager.UnRegisterForEvent(WorldEventType.CAMERA_PARKED, OnCameraParked);

		MenuManager.MenuPushedEvent.UnRegister(Animate);
		MenuManager.MenuPoppedEvent.UnRegister(Animate);

		// Cancels every Util.Invoke callback this class schedules, then the tweens on this object
		// and on the buttons it animates, so none of them run after destruction.
		CancelInvoke();
		Util.CancelInvoke(this, HardClear);
		Util.CancelInvoke(this, SoftClear);
		Util.CancelInvoke(this, RevealSafariParkNotification);
		Util.CancelInvoke(this, ShowWinStreakNumber);
		Util.CancelInvoke(this, ClearBadgePress);
		
		LeanTween.cancel(this.gameObject);
		if(SoftPanelPopup != null){
			LeanTween.cancel(SoftPanelPopup);
		}
		if(ToggleMapButton != null){
			LeanTween.cancel(ToggleMapButton);
		}
		
		if(SelectionSprite != null)
		{
			LeanTween.cancel(SelectionSprite);
		}
		if(SafariTitleLabel != null)
		{
			LeanTween.cancel(SafariTitleLabel.gameObject);
		}
		
		if(PlayButton != null){
			LeanTween.cancel(PlayButton);
		}
		if(GoToCurrentParkButton != null){
			LeanTween.cancel(GoToCurrentParkButton);
		}
		
		if(FavoriteAnimalButton != null){
			LeanTween.cancel(FavoriteAnimalButton.gameObject);
		}
	}
}
