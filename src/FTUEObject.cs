using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An FTUE element is used to display text, characters, and important UI features to the player
/// It can support an FTUEPointer object for delivering important information (highlights around pieces, powerups, etc)
/// It can support an FTUEScrim object for breaking up the screen for the player
/// Simples.
///
/// Implementation Notes
///
/// Do not deactivate this object from ProcessFtue(..) because on destroy will
/// never be called and FTUEManager wont know the sequence has completed.  Instead
/// unsubscribe to events that the the object is interested in, and FTUEManager
/// will destroy itself after hooking the next FTUEObject (if it exists).
/// </summary>
public class FTUEObject : MonoBehaviour
{
    private const float ORIENTATION_OFFSET = 40f;

    public GameObject NextTutorial;
    public Canvas MyCanvas;
    public ForegroundManipulator ForegroundManipulator;
    public Hint HintContext;
    [HideInInspector]
    public bool KeepAnimal = false;

    public float FadeInSeconds;

    public LANVANIAEvent<string, bool> ContinueEvent { get; private set; }
    public LANVANIAEvent<List<Vector2Int>> AllowBoardInputEvent { get; private set; }
    public LANVANIAEvent<BoosterType> AllowBoosterInputEvent { get; private set; }
    public LANVANIAEvent<Hint, float> HintChangedEvent { get; private set; }
    public LANVANIAEvent HintDisabledEvent { get; private set; }
    public LANVANIAEvent<bool> OrientationChangedEvent { get; private set; }
    public LANVANIAEvent<float> TutorialEndedEvent { get; private set; }
    public LANVANIAEvent<ForegroundManipulator.MoveableTutorialItem> MoveItemToForegroundEvent { get; private set; }

    public bool ForSafari;
    public float ShowContinueDelay;

    private GameObject _piecePanel;
    private GameObject _infoPanel;
    private Button _continueBtn;
    public bool Skippable;

    public bool FadeIn = true;

    public string VoiceOverName;

    [SerializeField] private int _analyticsTutorialStep;
    [SerializeField] private string _analyticstutorialName;

    private FTUEAnimationController _animationController;
    
    private void Awake()
    {
        ContinueEvent = new LANVANIAEvent<string, bool>();
        AllowBoardInputEvent = new LANVANIAEvent<List<Vector2Int>>();
        AllowBoosterInputEvent = new LANVANIAEvent<BoosterType>();
        HintChangedEvent = new LANVANIAEvent<Hint, float>();
        HintDisabledEvent = new LANVANIAEvent();
        OrientationChangedEvent = new LANVANIAEvent<bool>();
        TutorialEndedEvent = new LANVANIAEvent<float>();
        MoveItemToForegroundEvent = new LANVANIAEvent<ForegroundManipulator.MoveableTutorialItem>();
    }

    void Start()
    {
        if (MyCanvas != null)
        {
            MyCanvas.planeDistance = 4;  // Ensure FTUE is below Fusebox (Fuseboxscroll is planedistance 3, rest is plane distance 5)

            _piecePanel = Util.FindChildRecursive(MyCanvas.gameObject, "PiecePanel");
            _infoPanel = Util.FindChildRecursive(MyCanvas.gameObject, "BottomPanel");

            if(!Skippable)
            {
                GameObject btn = Util.FindChildRecursive(MyCanvas.gameObject, "ContinueButton");
                if(btn != null){
                    _continueBtn = btn.GetComponent<Button>();
                    DisableNextBtn();
                }
			}

            if(!FadeIn)
            {
                // With FadeIn off, alpha is forced to 1 once FadeInSeconds pass. OnNext cancels
                // this if the dialog closes first.
                Invoke("FadeFix", FadeInSeconds);
            }

            SoundManager.PlaySFX("popup_open");
            
            if(MyCanvas != null)
            {
                // Safari dialogs get only the UI camera and keep their own sorting layer and plane
                // distance.
                if(ForSafari == false)
                {
                    MyCanvas.worldCamera = CameraManager.GetUICamera();
                    MyCanvas.sortingLayerName = "FTUE";
                    if (name == "MeterFilledTutorial")
                    {
                        // This one dialog is pushed back to plane distance 10, behind the default
                        // 4 set above.
                        MyCanvas.planeDistance = 10;
                    }
                }
                else
                {
                    MyCanvas.worldCamera = CameraManager.GetUICamera();
                }
            }

            //If set via ShowContinueDelay, always use this timer
            if (ShowContinueDelay > 0) 
            {
                // The delayed call is tied to this GameObject, so OnDestroy's LeanTween.cancel
                // drops it if the dialog goes away first.
                LeanTween.delayedCall(gameObject, ShowContinueDelay, EnableNextBtn);
            }
            //Default to animation waiting if a FTUE animation is used
            else
            {
                _animationController = GetComponentInChildren<FTUEAnimationController>();
                if (_animationController != null && _animationController.AnimationComplete != null)
                {
                    _animationController.AnimationComplete.Register(EnableNextBtn);
                }
            }

            if (!string.IsNullOrEmpty(VoiceOverName))
            {
                SoundManager.PlaySFX(VoiceOverName);
                SoundManager.PlaySting("sting_ftue");
            }
        }
        else
        {
            Log.Warning(this, "MyCanvas is not set for FTUEObject " + this.gameObject.name);
            // Without a canvas the dialog is skipped at once: ContinueEvent still fires and the
            // step is still posted to analytics.
            OnNext();
        }
    }

    void FadeFix()
    {
        if(this.GetComponent<CanvasGroup>() != null)
        {
            this.GetComponent<CanvasGroup>().alpha = 1f;
        }
    }

    public void DisableNextBtn()
    {
        if(_continueBtn != null) 
        {
            _continueBtn.interactable = false;
            changeNextBtnFontShadow(new Color(0.21f, 0.21f, 0.21f, 1f));
			// The button is hidden as well as disabled; EnableNextBtn reverses all three changes.
			_continueBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reached from either the ShowContinueDelay timer or AnimationComplete. Unregistering first
    /// means a later completion cannot run this again.
    /// </summary>
    public void EnableNextBtn()
    {
        if(_animationController != null && _animationController.AnimationComplete != null)
        {
            _animationController.AnimationComplete.UnRegister(EnableNextBtn);
        }

        if (_continueBtn != null)
        {
			_continueBtn.gameObject.SetActive(true);
            _continueBtn.interactable = true;
            changeNextBtnFontShadow(new Color(0f, 0.31f, 0.11f, 1f));
        }
    }

    private void changeNextBtnFontShadow(Color c)
    {
        if(_continueBtn != null)
        {
            var shadows = _continueBtn.GetComponentsInChildren<Shadow>();
            for (int i = 0; i < shadows.Length; i++)
            {
                if (shadows[i] != null)
                {
                    shadows[i].effectColor = c;
                }
            }
        }
    }

    public void OnNext()
    {
        string nextFTUEId = null;
        // The sequence-ended event fires mid-sequence only for GameIntro-18.
        if (NextTutorial != null)
        {
            nextFTUEId = NextTutorial.name;
            
            if(transform.name.Contains("GameIntro-18"))
            {
                WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED);
            }
        }
        else if(!transform.name.Contains("GenericSafariDialog") && !transform.name.Contains("GameIntro-NameEnter"))
        {
                        WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED);
        }

        SoundManager.PlaySFX("popup_close");
        
        if (!string.IsNullOrEmpty(VoiceOverName))
        {
            SoundManager.StopSFX(VoiceOverName);
        }
        
        // Stops a pending FadeFix, so a dialog closed before FadeInSeconds elapse does not snap
        // its CanvasGroup to full alpha afterwards.
        CancelInvoke("FadeFix");

        // nextFTUEId stays null when this is the last dialog. Listeners also receive the Skippable
        // flag.
        this.ContinueEvent.Invoke(nextFTUEId, Skippable);

        PostAnalytics();
    }

    public void Display(GameObject gui)
    {
        gameObject.transform.SetParent(gui.transform);
        // Places the object at the screen centre in pixel coordinates.
        gameObject.transform.position = new Vector3(Screen.width/2f, Screen.height/2f);
    }

    /// <summary>
    /// The offset is added to the panels' current position, so each call moves them again. Portrait
    /// shifts up 40 and landscape down 40, and two portrait calls in a row give 80.
    /// </summary>
    public void OrientationChanged(bool portrait)
    {
        float offset = 0;
        if (portrait)
        {
            offset = ORIENTATION_OFFSET;
        }
        else
        {
            offset = -ORIENTATION_OFFSET;
        }

        if (_piecePanel != null)
        {
            RectTransform rt = _piecePanel.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + offset);
        }

        if (_infoPanel != null)
        {
            RectTransform rt = _infoPanel.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + offset);
        }
        
        OrientationChangedEvent.Invoke(portrait);
    }

    public void TutorialEnded(float fadeTime)
    {
        TutorialEndedEvent.Invoke(fadeTime);
    }

    public void PostAnalytics()
    {
        // A step of 0 only logs an error; the step is still sent to analytics.
        if (this._analyticsTutorialStep == 0)
        {
            Log.Error(this, string.Format(
                "No analytics step has been specified for the tutorial {0}.  All tutorials must have a unique id for " +
                "analytics tracking.", name));
        }
        ServiceManager.Analytics.TutorialStep(_analyticsTutorialStep, gameObject.name, _analyticstutorialName);
    }
    
    /// <summary>
    /// Sets the board interactivity.
    /// </summary>
    /// <param name="exceptions"> a list of coordinates to enable input on</param>
    public void AllowBoardInput(List<Vector2Int> exceptions = null)
    {
        AllowBoardInputEvent.Invoke(exceptions);
    }

    public void MoveItemToForeground(ForegroundManipulator.MoveableTutorialItem item)
    {
        MoveItemToForegroundEvent.Invoke(item);
    }

    /// <summary>
    /// Enables and disables the boosters
    /// </summary>
    /// <param name="booster">the Boostertype that should have interactive mode.  all will be off if this is not found</param>
    public void AllowBoosterInput(BoosterType booster)
    {
        AllowBoosterInputEvent.Invoke(booster);
    }

    /// <summary>
    /// let the ftue manager know to change its hint context.  This can be done
    /// in the start function, instead.
    /// </summary>
    public void ChangeHint(Hint hint, float showDelay)
    {
        // Listeners run before HintContext is updated, so a handler that reads HintContext sees
        // the previous hint.
        HintChangedEvent.Invoke(hint, showDelay);
        HintContext = hint;
    }

    public void DisableHint()
    {
        HintDisabledEvent.Invoke();
    }

    /// <summary>
    /// Context specific method that can be called from the next button of a ftue object
    /// </summary>
    public void ShowNextPackTab()
    {
        if (FindClanController.instance != null)
        {
            FindClanController.instance.NextTab();
        }
    }

    public void ClearChatBlank()
    {
        if (StatusMenu.instance != null && StatusMenu.instance.ClanChat != null)
        {
            StatusMenu.instance.ClanChat.ClearBlankMessage();
        }
    }

    public void EndChatTutorial()
    {
        PlayerState.TutorialCompleted("ChatTutorial-1", true);

        if (StatusMenu.instance != null && StatusMenu.instance.ClanChat != null)
        {
            StatusMenu.instance.ClanChat.ChatTutorialEnded();
        }
    }

    public void SetTutorialName(string tutName)
    {
        _analyticstutorialName = tutName;
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
