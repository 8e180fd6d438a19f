/*
 * Runs a three-tab popup (tasks, worlds, animals) that shows one content panel at a time, starts
 * first-time tutorials and plays a leaf-spending animation before closing. InitWithContent parses
 * the requested tab, hides every panel, initializes and shows the chosen one, and syncs the tab
 * graphics; for the tasks tab it schedules TutorialCheck shortly after. PurchasedClose, when the
 * park controller reports a fresh purchase, schedules particle, scale and counter tweens from
 * shared timing settings and pops the menu once they finish; otherwise it pops at once. OnDestroy
 * clears the static instance and cancels the pending tweens and delayed calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiTaskMenu : MonoBehaviour {

    public enum ContentType {
        TASKS,
        WORLDS,
        ANIMALS
    }

    /// <summary>
    /// Points at the most recently awakened menu; set in Awake, cleared in OnDestroy, and read by
    /// IsAnimating.
    /// </summary>
    public static MultiTaskMenu instance;

    public Canvas MainCanvas;
    public CanvasGroup MainCanvasGroup;
    public Animator MainAnim;

    public Button TaskButton;
    public Button WorldButton;
    public Button AnimalButton;

    public RectTransform Content;

    public GameObject CloseButton;

    public Text CurrencyLabel;
    public Image CurrencyIcon;
    public Transform CurrencySpawnLocator;

    public Text LeafAnimLabel;
    public GameObject LeafAnimPanel;

    public Text Title;

    public GameObject TaskListContent;
    public GameObject ChooseWorldContent;
    public GameObject AnimalStreaksContent;

    public Text WinStreaksTabText1;
    public Text WinStreaksTabText2;

    [Header("Tabs")]
    public GameObject TaskSelected;
    public GameObject TaskUnselected;
    public GameObject ParksSelected;
    public GameObject ParksUnselected;
    public GameObject AnimalsSelected;
    public GameObject AnimalsUnselected;

    /// <summary>
    /// Tab chosen by the last InitWithContent call; UpdateTabs reads it to pick which
    /// selected/unselected graphics to show.
    /// </summary>
    private ContentType _contentType;
    /// <summary>
    /// Set only when the win-streak part 2 tutorial is started, so that OnDestroy fires
    /// WIN_STREAK_PART_2_ENDED when the menu goes away.
    /// </summary>
    private bool _closeAfterFtue;

    private const string _animPurchase = "PurchaseTaskAnim";
    
    /// <summary>
    /// Kept as a field so the delayed callbacks in PurchasedClose and the tween cleanup in
    /// OnDestroy can reach the task's upgrade icon after the call returns.
    /// </summary>
    private AnimalTask _currentAnimalTask;

    /// <summary>
    /// Shows the current leaf balance straight away; PurchasedClose later animates this same label.
    /// </summary>
    void Awake() {
        instance = this;

        if(MainCanvas != null) {
		    MainCanvas.worldCamera = CameraManager.GetUICamera();
        }
        
        if(CurrencyLabel != null) {
            CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
        }

        if(LeafAnimPanel != null) {
            LeafAnimPanel.gameObject.SetActive(false);
        }

        SoundManager.PlaySFX("popup_open");
	}

    /// <summary>
    /// Reports true while the Animator on the main canvas is in any layer-0 state not named "Idle";
    /// with no instance, canvas or Animator it reports false.
    /// </summary>
    public static bool IsAnimating() {
        bool retVal = false;
        if(instance != null && instance.MainCanvas != null) {
            Animator animator = instance.MainCanvas.GetComponent<Animator>();
            if(animator != null) {
                AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if(!animStateInfo.IsName("Idle")) {
                   retVal = true;
                }
            }
        }

        return retVal;
    }

    public void InitWithContent(string contentType) {
        // TASKS is passed as the default; analytics receives the raw string, not the parsed value.
        _contentType = Util.ParseEnum<ContentType>(contentType, ContentType.TASKS, true);
        ServiceManager.Analytics.AppPopupShowed(contentType, "MultiTaskMenu");

        // if we're switching screen, end current tutorial automatically
        if(TutorialManager.IsPlayingTutorial()) {
            TutorialManager.instance.EndCurrentTutorial();
        }

        // anything coming back to this menu, check for FTUE triggers
        if(_contentType == ContentType.TASKS) {
            // The tutorial check runs 0.3 seconds later instead of immediately.
            Util.Invoke(this, TutorialCheck, .3f);
        }

        // Both tab labels get the same key, chosen by the WinStreaks test flag; loadAnimalContent
        // picks the panel title by the same rule.
        if(GameConfig.instance.AbTests.WinStreaks) {
            if(WinStreaksTabText1 != null) {
                WinStreaksTabText1.text = Localizer.Key("multiMenu_animals");
            }

            if(WinStreaksTabText2 != null) {
                WinStreaksTabText2.text = Localizer.Key("multiMenu_animals");
            }   
        } else {
            if(WinStreaksTabText1 != null) {
                WinStreaksTabText1.text = Localizer.Key("animals_title");
            }

            if(WinStreaksTabText2 != null) {
                WinStreaksTabText2.text = Localizer.Key("animals_title");
            }
        }
        
        // If any of the three tab buttons is unassigned, nothing below runs: no panel is loaded
        // and the tab graphics are not updated.
        if(TaskButton != null && WorldButton != null && AnimalButton != null) {

            // All tabs are re-enabled first, then the branch below disables only the current one
            // so it can't be reselected.
            TaskButton.interactable = true;
            WorldButton.interactable = true;
            AnimalButton.interactable = true;

            // destroy any existing content
            destroyContent();

            // re-load the proper content menu
            if(_contentType == ContentType.TASKS) {

                TaskButton.interactable = false;
                loadTaskContent();

            } else if(_contentType == ContentType.WORLDS) {

                WorldButton.interactable = false;
                loadWorldContent();

            } else if(_contentType == ContentType.ANIMALS) {

                AnimalButton.interactable = false;
                loadAnimalContent();


                // check for FTUE lead-in

                if(PlayerState.IsTutorialCompleted("WinStreakTutorial-2") && !PlayerState.IsTutorialCompleted("WinStreakTutorial-3")) {
                    // Runs only when part 2 is done and part 3 is not, and part 3 is marked
                    // completed before it plays, so reopening the animals tab won't start it
                    // again; the list then scrolls to the rhino and navigation is locked.
                    PlayerState.TutorialCompleted("WinStreakTutorial-3", true);
                    TutorialManager.instance.PlayTutorial("WinStreakTutorial-3", false, true);
                    ShowWinStreak("animalRhino");
                    
                    DisableNav();
                }
            }

            UpdateTabs();

        }



	}

    /// <summary>
    /// Locks all three tabs; used by ShowWinStreak and the part 3 tutorial branch.
    /// </summary>
    public void DisableNav() {
        TaskButton.interactable = false;
        WorldButton.interactable = false;
        AnimalButton.interactable = false;
    }

    /// <summary>
    /// Locks navigation before scrolling the animal panel to the named animal; without the panel or
    /// its component only the lock happens.
    /// </summary>
    public void ShowWinStreak(string animalName) {
        DisableNav();
        if(AnimalStreaksContent != null) {
            var anim = AnimalStreaksContent.GetComponent<AnimalStreakContentSubway>();
            if(anim != null) {
                anim.GoToAnimal(animalName);
            }
        }
    }

    /// <summary>
    /// Plays the reversed safari dialog only when there is current safari data and it is not on a
    /// gate task. The dialog menu is fetched after PlayTutorial, then its text is replaced with the
    /// door reminder naming the next park and its speaker is forced to the lion.
    /// </summary>
    public void PlayDoorDialog() {
        var curSafariData = SafariManager.CurrentData;

        if(TutorialManager.instance != null && curSafariData != null && !curSafariData.IsOnGateTask()) {
            TutorialManager.instance.PlayTutorial("GenericSafariDialogReversed", false, true);

            var nextParkNameKey = string.Empty;
            if(SafariConfig.instance != null) {
                nextParkNameKey = SafariConfig.GetNextParkNameKey(curSafariData.Name);
            }

            var obj = MenuManager.GetMenu("GenericSafariDialogReversed");
            if(obj != null) {
                var ftueTalk = obj.GetComponent<FTUETalkingPanel>();
                if(ftueTalk != null) {
                    if(ftueTalk.TypingText != null && ftueTalk.TypingText.TextLabel != null) {
                        ftueTalk.TypingText.TextLabel.text = Localizer.Key("park_dialogue_door_reminder", Localizer.Key(nextParkNameKey));
                    }
                    ftueTalk.TutorialAnimalOverride = "animalLion";
                }
            }
        }
    }


    /// <summary>
    /// Closes the menu after a task purchase; buyAmount is the number of leaves spent and
    /// flyToPosition is the local Y near which the "-N" label appears.
    /// </summary>
    public void PurchasedClose(AnimalTask animalTask, int buyAmount, float flyToPosition) {
        _currentAnimalTask = animalTask;

        // Without a fresh purchase the whole animation is skipped and the menu closes at once
        // through LateMenuPop.
        if(ParkController.instance != null && ParkController.instance.JustPurchasedTask) {

            float left1FlyTime = GameConfig.instance.UI.TaskLeafFlyTime;
            float animLeafDeduct = GameConfig.instance.UI.TaskLeafDeductTime;
            float delayBetweenLeaves = GameConfig.instance.UI.TaskLeafSpawnDelay;

            if(MainCanvasGroup != null) {
                // Input is blocked for the length of the sequence; the menu is popped at the end
                // rather than re-enabled.
                MainCanvasGroup.interactable = false;
            }

            // The spawn point and the destination both get this same z shift, so the leaves travel
            // at one depth.
            float leafTravelZOffset = 3.0f;
            
            Vector3 leafSpawnPosition = CurrencyLabel.transform.position;
            leafSpawnPosition.z -= leafTravelZOffset;
            EffectController newEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkUpgradeCurrencyEffect, leafSpawnPosition, default(Quaternion));
            if(newEffect != null) {
                
                ParticleSystem ps = newEffect.GetComponent<ParticleSystem>();
                // One particle is emitted per leaf spent, spaced by the spawn delay; with
                // buyAmount 3 and a delay of 0.2 they leave at 0, 0.2 and 0.4 seconds.
                for (int i = 0; i < buyAmount; i++) {
                    float timing = i * delayBetweenLeaves;
                    
                    LeanTween.delayedCall(gameObject, timing, ()=> {
                        if(ps != null) {
                            ps.Emit(1);
                        }
                            
                        if(CurrencySpawnLocator != null) {
                            ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkUpgradeCurrencyIconEffect, CurrencySpawnLocator.position, default(Quaternion));
                        }
                    });
                
                    if(CurrencyIcon != null) {
                        // Each pulse doubles the currency icon over half a delay and ping-pongs
                        // back, so one pulse fits within one spawn slot.
                        LeanTween.scale(CurrencyIcon.gameObject, Vector3.one * 2, delayBetweenLeaves * .5f)
                            .setDelay(timing)
                            .setLoopPingPong()
                            .setRepeat(2);
                    }

                }

                // The particles are steered to the task's upgrade icon, shifted by the same z
                // offset as the spawn point.
                ParticleGravitateToPoint2D gravParticles = newEffect.GetComponent<ParticleGravitateToPoint2D>();
                if(gravParticles != null && _currentAnimalTask != null && _currentAnimalTask.UpgradeButtonIcon != null) {
                    Vector3 tempIconPos = _currentAnimalTask.UpgradeButtonIcon.position;
                    tempIconPos.z -= leafTravelZOffset;
                    gravParticles.DestPoint = tempIconPos;
                }
            }

            // Mirrors the spawn loop shifted by the fly time, so each leaf's arrival pulses the
            // upgrade icon, plays a sound and spawns a burst; this part runs even when the
            // particle effect was not created.
            for (int i = 0; i < buyAmount; i++) {
                float timing = i * delayBetweenLeaves;
                if(_currentAnimalTask != null && _currentAnimalTask.UpgradeButtonIcon != null) {
                    LeanTween.scale(_currentAnimalTask.UpgradeButtonIcon.gameObject, Vector3.one * 2, delayBetweenLeaves * .5f)
                        .setDelay(left1FlyTime + timing)
                        .setLoopPingPong()
                        .setRepeat(2);
                }


                LeanTween.delayedCall(gameObject, left1FlyTime + timing, ()=> {
                    if(_currentAnimalTask != null && _currentAnimalTask.UpgradeButtonIcon != null) {
                        SoundManager.PlaySFX("leaf_to_task_upgrade");
                        ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkUpgradeCurrencyIconEffect, 
                            _currentAnimalTask.UpgradeButtonIcon.transform.position, default(Quaternion));
                    }
                });

            }

            if(CurrencyLabel != null) {
                // Counts down from balance+buyAmount to balance+1 and shows ceil(value)-1. With
                // balance 10 and buyAmount 3 the tween runs 13 to 11 over two delays and shows 12,
                // 11, then 10, and onComplete writes the real balance. With buyAmount 1 the
                // duration is zero.
                int curlvl = PlayerState.GetLeavesBalance() + buyAmount;
                // we need to do currency from max to current+1 to force the text to pop
                LeanTween.value(CurrencyLabel.gameObject, curlvl, PlayerState.GetLeavesBalance() + 1, delayBetweenLeaves * (buyAmount - 1))
                    .setOnUpdate((float value) => {
                        if(CurrencyLabel != null) {
                            CurrencyLabel.text = (Mathf.Ceil(value) - 1).ToString();
                        }
                    })
                    .setOnComplete(()=>{
                        if(CurrencyLabel != null) {
                            CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
                        }
                    });
            }

            // Refreshes the task progress bar one spawn delay after the first leaf reaches the
            // upgrade icon.
            Util.Invoke(this, AnimateProgressBar, left1FlyTime + delayBetweenLeaves);

            if(LeafAnimLabel != null && LeafAnimPanel != null) {
                // The "-N" label starts 60 units below flyToPosition and later rises to 40 below
                // it.
                LeafAnimLabel.text = "-" + buyAmount;
                LeafAnimPanel.transform.localPosition = new Vector2(LeafAnimPanel.transform.localPosition.x, flyToPosition-60);

                // Appears 0.1 seconds after the last leaf's slot ends (flyTime + delay*buyAmount +
                // 0.1) and hides the task's upgrade button at the same moment.
                LeanTween.delayedCall(gameObject, left1FlyTime + (delayBetweenLeaves * buyAmount) + 0.1f, ()=> {
                    
                    if(LeafAnimPanel != null) {
                        LeafAnimPanel.SetActive(true);

                        if(_currentAnimalTask != null && _currentAnimalTask.UpgradeButton != null) {
                            _currentAnimalTask.UpgradeButton.gameObject.SetActive(false);
                        }

                        LeanTween.moveLocalY(LeafAnimPanel, flyToPosition-40.0f, animLeafDeduct)
                            .setEase(LeanTweenType.linear);

                        // Alpha follows 1-|2v-1|: it rises from 0 to 1 at the midpoint and falls
                        // back to 0. It is applied to the label, its Shadow and Outline, and the
                        // first Image found in the panel or its children.
                        LeanTween.value(gameObject, 0, 1, animLeafDeduct)
                            .setOnUpdate((float value)=> {
                                if(LeafAnimPanel != null) {
                                    var val = 1 - Mathf.Abs((value * 2) - 1);
                                if(LeafAnimLabel != null) {
                                    Color tempColor = LeafAnimLabel.color;
                                    tempColor.a = val;
                                    LeafAnimLabel.color = tempColor;
                                }

                                var shadow = LeafAnimPanel.GetComponentInChildren<Shadow>();
                                if(shadow != null) {
                                    Color tempColor = shadow.effectColor;
                                    tempColor.a = val;
                                    shadow.effectColor = tempColor;
                                }

                                var outline = LeafAnimPanel.GetComponentInChildren<Outline>();
                                if(outline != null) {
                                    Color tempColor = outline.effectColor;
                                    tempColor.a = val;
                                    outline.effectColor = tempColor;
                                }

                                var leaf = LeafAnimPanel.GetComponentInChildren<Image>();
                                if(leaf != null) {
                                    Color tempColor = leaf.color;
                                    tempColor.a = val;
                                    leaf.color = tempColor;
                                }
                            }
                        });
                    }
                });
            }

            // Pops at flyTime + deductTime + delay*buyAmount; with 1, 0.5, 0.2 and 3 leaves that
            // is 2.1 seconds.
            Util.Invoke(this, LateMenuPop, left1FlyTime + animLeafDeduct + (delayBetweenLeaves * buyAmount));
            
        } else {
            LateMenuPop();
        }
    }

    /// <summary>
    /// Asks the task list to update its progress with the animated flag set.
    /// </summary>
    private void AnimateProgressBar() {
        if(TaskListContent != null) {
            var taskListContent = TaskListContent.GetComponent<TaskListContent>();
            if(taskListContent != null) {
                taskListContent.UpdateProgress(true);
            }
        }
    }

    /// <summary>
    /// Hides the task animal before popping, the same as Close, but leaves the purchase flag and
    /// tutorials alone.
    /// </summary>
    void LateMenuPop() {
        HideTaskAnimal();
        MenuManager.PopMenu(gameObject, 0.25f, false);
    }

    /// <summary>
    /// Clears the just-purchased flag, so a later PurchasedClose skips its animation.
    /// </summary>
    public void Close() {
        if(ParkController.instance != null) {
            ParkController.instance.ClearJustPurchased();
        }
        
        HideTaskAnimal();

        // special case if you're purposely closing out of the menu during FTUE, we'll complete the FTUE
        if(isPlayingCloseWinStreakTut()) {
            TutorialManager.instance.EndCurrentTutorial();    
        }

        MenuManager.PopMenu(gameObject, 0.25f, false);
    }

    /// <summary>
    /// True only while the tutorial named "WinStreakTutorial-CloseMenu" is the one playing.
    /// </summary>
    bool isPlayingCloseWinStreakTut() {
        return TutorialManager.instance != null && TutorialManager.instance.CurrentlyPlaying != null && TutorialManager.instance.CurrentlyPlaying.name == "WinStreakTutorial-CloseMenu";
    }

    /// <summary>
    /// Only the first matching branch runs, so the order sets tutorial priority. The first branch
    /// checks and marks GameIntro-6 while playing GameIntro-9; the next two also depend on the
    /// highest completed level.
    /// </summary>
    void TutorialCheck() {
        // trigger FTUE tutorial for worlds mode (should be very first time opening up menu ever)
        if(!PlayerState.IsTutorialCompleted("GameIntro-6")) {
            if(TutorialManager.instance != null) {
                TutorialManager.instance.PlayTutorial("GameIntro-9", false, true);
                PlayerState.TutorialCompleted("GameIntro-6", true);
            }
            LockButtons();
        }

        // trigger update in worlds tutorial
        else if(!PlayerState.IsTutorialCompleted("GameIntro-12") && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToShowSafariTutorial) {
            if(TutorialManager.instance != null) {
                TutorialManager.instance.PlayTutorial("GameIntro-12", false, true);
            }
            LockButtons();
        }

        // trigger update in worlds tutorial #2 (new site visit)
        else if(!PlayerState.IsTutorialCompleted("GameIntro-12-2") && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToShowSafariTwoTutorial) {
            if(TutorialManager.instance != null) {
                TutorialManager.instance.PlayTutorial("GameIntro-12-2", false, true);
            }
            LockButtons();
        }

        // trigger FTUE tutorial for winstreak (part 2)
        else if(canPlayPart2WinstreakFtue()) {
            if(TutorialManager.instance != null) {
                // Marked completed before playing so it can't retrigger. Listening for dismissals
                // lets the close button come back when part 3 ends, and _closeAfterFtue makes
                // OnDestroy announce the end of part 2.
                PlayerState.TutorialCompleted("WinStreakTutorial-2", true);
                TutorialManager.instance.PlayTutorial("WinStreakTutorial-2", false, true);

                WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
                _closeAfterFtue = true;
            }
            // Here the animal tab stays usable so the player can follow the tutorial into it.
            LockButtons(true);
        }
    }

    /// <summary>
    /// Requires part 1 done, part 2 not done, and the rhino unlocked.
    /// </summary>
    bool canPlayPart2WinstreakFtue() {
        var val = PlayerState.IsTutorialCompleted("WinStreakTutorial-1") 
                && !PlayerState.IsTutorialCompleted("WinStreakTutorial-2") 
                && PlayerState.IsAnimalUnlocked("animalRhino"); 
        return val;
    }

    // disable this for FTUE folks
    void LockButtons(bool useAnimalTab = false) {
        if(WorldButton != null && AnimalButton != null) {
            WorldButton.interactable = false;
            if(!useAnimalTab) {
                AnimalButton.interactable = false;    
            }
        }

        if(CloseButton != null) {
            CloseButton.SetActive(false);
        }
    }

    /// <summary>
    /// Reacts only to the dismissal of WinStreakTutorial-3, restoring the close button and
    /// unregistering so it runs once; the cast throws if the event passes a non-string object.
    /// </summary>
    void OnTutorialDone(object param) {
        string tutKey = (string)param;
        
        if(!string.IsNullOrEmpty(tutKey) && tutKey == "WinStreakTutorial-3") {
            if(CloseButton != null) {
                CloseButton.SetActive(true);
            }
            WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
        }
    }

    /// <summary>
    /// Unlike the other two loaders, the title and click sound here depend on the panel being
    /// assigned.
    /// </summary>
    void loadTaskContent() {
        if(TaskListContent != null) {
            setTitle(Localizer.Key("multiMenu_tasks"));
            var taskList = TaskListContent.GetComponent<TaskListContent>();
            if(taskList != null) {
                taskList.Init(this);
            }
            TaskListContent.SetActive(true);

            SoundManager.PlaySFX("button_press");
        }
    }

    void loadWorldContent() {
        setTitle(Localizer.Key("multiMenu_parks"));        

        if(ChooseWorldContent != null) {
            var chooseWorld = ChooseWorldContent.GetComponent<ChooseWorldContent>();
            if(chooseWorld != null) {
                chooseWorld.Init(this);
            }
            ChooseWorldContent.SetActive(true);
        }

        SoundManager.PlaySFX("button_press");
    }

    /// <summary>
    /// The title follows the same WinStreaks test rule as the tab labels in InitWithContent.
    /// </summary>
    void loadAnimalContent() {

        if(GameConfig.instance.AbTests.WinStreaks) {
            setTitle(Localizer.Key("multiMenu_animals"));       
        } else {
            setTitle(Localizer.Key("animals_title"));       
        }

        if(AnimalStreaksContent != null) {
            var animalContent = AnimalStreaksContent.GetComponent<AnimalStreakContentSubway>();
            if(animalContent != null) {
                animalContent.Init(this);
            }
            AnimalStreaksContent.SetActive(true);
        }

        SoundManager.PlaySFX("button_press");
    }

    /// <summary>
    /// Acts only when the task panel is active in the hierarchy, so it does nothing on the other
    /// tabs.
    /// </summary>
    void HideTaskAnimal() {
        if(TaskListContent != null && TaskListContent.activeInHierarchy) {
            var taskListContent = TaskListContent.GetComponent<TaskListContent>();
            if(taskListContent != null) {
                taskListContent.HideAnimal();
            }
        }
    }

    /// <summary>
    /// Each tab has a selected and an unselected object; only the current tab shows its selected
    /// one. Nothing changes unless all six are assigned.
    /// </summary>
    void UpdateTabs() {
        if(TaskSelected != null && TaskUnselected != null && ParksSelected != null && ParksUnselected != null && AnimalsSelected != null && AnimalsUnselected != null) {
            TaskSelected.SetActive(_contentType == ContentType.TASKS);
            TaskUnselected.SetActive(_contentType != ContentType.TASKS);
            ParksSelected.SetActive(_contentType == ContentType.WORLDS);
            ParksUnselected.SetActive(_contentType != ContentType.WORLDS);
            AnimalsSelected.SetActive(_contentType == ContentType.ANIMALS);
            AnimalsUnselected.SetActive(_contentType != ContentType.ANIMALS);
        }
    }

    /// <summary>
    /// Deactivates every panel rather than destroying it, so the loaders can re-init and reactivate
    /// the same objects.
    /// </summary>
    void destroyContent() {

        if(TaskListContent != null) {
            TaskListContent.SetActive(false);
        }
        
        if(ChooseWorldContent != null) {
            ChooseWorldContent.SetActive(false);
        }

        if(AnimalStreaksContent != null) {
            AnimalStreaksContent.SetActive(false);
        }
    }

    void setTitle(string title) {
        if(Title != null) {
            Title.text = title;
        }
    }

    /// <summary>
    /// Cancels the pending invokes and every tween tied to this object, the leaf panel, the
    /// currency label and the task icon, so no delayed callback runs after destruction.
    /// Unregistering is done even if the handler was never registered.
    /// </summary>
    void OnDestroy() {
        Util.CancelInvoke(this, LateMenuPop);
        Util.CancelInvoke(this, AnimateProgressBar);

        instance = null;

        LeanTween.cancel(gameObject);
        if(LeafAnimPanel != null) {
            LeanTween.cancel(LeafAnimPanel);
        }
        if(CurrencyLabel != null) {
            LeanTween.cancel(CurrencyLabel.gameObject);
        }

        if(_currentAnimalTask != null && _currentAnimalTask.UpgradeButtonIcon != null) {
            LeanTween.cancel(_currentAnimalTask.UpgradeButtonIcon.gameObject);
        }

        WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
        
        if(_closeAfterFtue) {
            WorldEventManager.TriggerEvent(WorldEventType.WIN_STREAK_PART_2_ENDED, null);
        }
    }
}
