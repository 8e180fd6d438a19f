/*
 * Runs a step-by-step tutorial overlay, with _currentStep as an index into Data.Sequence. For each
 * step it places a WFTUEMenuController's dialogue, highlight lightbox and arrow, using portrait or
 * landscape coordinates chosen from the current screen size. SpawnMenu pushes the menu prefab
 * through MenuManager, points its canvas at the UI camera and draws the current step.
 * OnTutorialAdvance moves forward and redraws; past the last step it pops the menu, resets the
 * index and unlocks the camera. Update shows the menu according to MenuState, and also polls for
 * orientation changes that need a deferred redraw.
 */
using UnityEngine;
using System;

[Serializable]
public class FTUENode : MonoBehaviour
{
    /// <summary>
    /// CAN_SHOW lets Update activate the menu, which then moves the state to SHOWING. Update
    /// deactivates the menu only while the state is HIDDEN and the game is not ready or the camera
    /// is tweening.
    /// </summary>
    public enum WFTUEMenuState
    {
        CAN_SHOW,
        SHOWING,
        HIDDEN
    }

    /// <summary>
    /// Orientation and screen size are cached in Awake and compared in Update and SetOrientation to
    /// detect a layout change.
    /// </summary>
    private DeviceOrientation MyDeviceOrientation;
    private float screenWidth;
    private float screenHeight;
    protected FTUEData Data;

    /// <summary>
    /// Starts at 0 and returns to 0 after the last step, so a later run begins again from the first
    /// step.
    /// </summary>
    private int _currentStep = 0;

    public WFTUEMenuState MenuState
    {
        get { return _menuState; }
        set { _menuState = value; }
    }

    public WFTUEMenuController WFTUEMenu
    {
        get { return _wftueMenu; }
    }

    private WFTUEMenuController _wftueMenu = null;
    private WFTUEMenuState _menuState = WFTUEMenuState.CAN_SHOW;
    private GameObject _menu;

    protected void Awake()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        MyDeviceOrientation = Input.deviceOrientation;
    }

    public void Update()
    {
        if (MyDeviceOrientation != Input.deviceOrientation)
        {
            SetOrientation();
        }

        if (GameManager.Initialized && !CameraManager.IsTweening())
        {
            // The state changes to SHOWING here, so this activation happens once per CAN_SHOW.
            // Later redraws that leave the menu inactive are not undone by this branch.
            if (_wftueMenu != null && _wftueMenu.gameObject.activeSelf == false && MenuState == WFTUEMenuState.CAN_SHOW)
            {
                _wftueMenu.gameObject.SetActive(true);
                MenuState = WFTUEMenuState.SHOWING;
            }
        }
        else if (_wftueMenu != null && _wftueMenu.gameObject.activeSelf && MenuState == WFTUEMenuState.HIDDEN)
        {
            _wftueMenu.gameObject.SetActive(false);
        }
    }

    public bool OnGainFocus()
    {
        return false;
    }

    public void OnLoseFocus()
    {
    }

    public void OnTutorialAdvance()
    {
        _currentStep++;

        // Example: with 3 steps, advancing from step 2 makes _currentStep 3, which ends the
        // tutorial.
        if (_currentStep >= Data.Sequence.Count)
        {
            MenuManager.PopMenu(_menu, GameConfig.instance.Cam.MoveOutTime, false);
            _menu = null;
            _currentStep = 0;

            if (TutorialManager.instance != null)
            {
                TutorialManager.instance.DeactivateWFTUENodeOld();
            }
            CameraManager.Lock(false);
        }
        else if (_currentStep < Data.Sequence.Count && _wftueMenu != null)
        {
            // Text and button are set before drawing. DrawWFTUE leaves the menu inactive, so it is
            // switched back on only when SHOWING.
            _wftueMenu.SetText(Data.Sequence[_currentStep].Info);
            _wftueMenu.SetButtonActive(Data.Sequence[_currentStep].ContinueButton);
            DrawWFTUE();
            if (MenuState == WFTUEMenuState.SHOWING)
            {
                _wftueMenu.gameObject.SetActive(true);
            }
            // The camera stays locked while a step is on screen; it is unlocked only when the
            // sequence ends.
            CameraManager.Lock(true);
        }
    }

    public void DrawWFTUE()
    {
        // Does nothing when there is no menu or the index is out of range. Data must be non-null,
        // because Sequence is read here.
        if (_wftueMenu != null && _currentStep >= 0 && _currentStep < Data.Sequence.Count)
        {
            if (!_wftueMenu.gameObject.activeSelf)
            {
                _wftueMenu.gameObject.SetActive(true);
            }
            WFTUEStep step = Data.Sequence[_currentStep];
            if (step != null)
            {
                // A square screen (width equal to height) uses the portrait layout.
                if (Screen.width < Screen.height || Screen.width == Screen.height)
                {
                    //Portrait mode
                    _wftueMenu.DrawDialogue(step.MenuPortLeft, step.MenuPortRight, step.MenuPortTop, step.MenuPortBottom);

                    if (step.HasHighlight)
                    {
                        _wftueMenu.DrawLightbox(step.HlPortLeft, step.HlPortRight, step.HlPortTop, step.HlPortBottom);
                    }
                    else
                    {
                        _wftueMenu.DisableLightbox();
                    }

                    if (step.HasArrow)
                    {
                        _wftueMenu.ShowArrow(step.ArrowPortX, step.ArrowPortY, step.ArrowRotX, step.ArrowRotY, step.ArrowRotZ, step.ArrowRotW);
                    }
                    else
                    {
                        _wftueMenu.HideArrow();
                    }
                }
                else if (Screen.width > Screen.height)
                {
                    //Landscape mode
                    _wftueMenu.DrawDialogue(step.MenuLandLeft, step.MenuLandRight, step.MenuLandTop, step.MenuLandBottom);

                    if (step.HasHighlight)
                    {
                        _wftueMenu.DrawLightbox(step.HlLandLeft, step.HlLandRight, step.HlLandTop, step.HlLandBottom);
                    }
                    else
                    {
                        _wftueMenu.DisableLightbox();
                    }

                    if (step.HasArrow)
                    {
                        _wftueMenu.ShowArrow(step.ArrowLandX, step.ArrowLandY, step.ArrowLandRotX, step.ArrowLandRotY,
                                             step.ArrowLandRotZ, step.ArrowLandRotW);
                    }
                    else
                    {
                        _wftueMenu.HideArrow();
                    }
                }
                // A drawn step always leaves the menu inactive. Update (when CAN_SHOW),
                // OnTutorialAdvance (when SHOWING) or the SetOrientation callback activates it again.
                _wftueMenu.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loads the prefab under "FTUE_Menu/WorldFTUE/" plus name. With a null or empty name nothing
    /// is pushed, and the current _menu, possibly null, is returned.
    /// </summary>
    private GameObject SpawnMenu(string name, Vector3 offset, bool useFixed, bool showContinue)
    {
        if (!string.IsNullOrEmpty(name))
        {
            _menu = MenuManager.PushMenu("FTUE_Menu/WorldFTUE/" + name, true);
            if (_menu != null)
            {
                Canvas canvas = _menu.GetComponentInChildren<Canvas>();
                if (canvas != null)
                {
                    // The canvas renders through the UI camera instead of its prefab setting.
                    canvas.worldCamera = CameraManager.GetUICamera();
                }
                _wftueMenu = _menu.GetComponent<WFTUEMenuController>();
                if (_wftueMenu != null && Data.Sequence.Count > _currentStep)
                {
                    _wftueMenu.SetText(Data.Sequence[_currentStep].Info);
                    DrawWFTUE();
                    // showContinue can only force the button on; when false, the button keeps
                    // whatever state the controller gives it.
                    if (showContinue)
                    {
                        _wftueMenu.SetButtonActive(true);
                    }
                }
            }
        }
        return _menu;
    }

    protected void OnWorldStateChanged(object param)
    {
    }

    /// <summary>
    /// The orientation is always recorded, but a redraw follows only if the pixel size changed. An
    /// orientation change without a resize does nothing more.
    /// </summary>
    private void SetOrientation()
    {
        MyDeviceOrientation = Input.deviceOrientation;

        if (screenWidth != Screen.width || screenHeight != Screen.height)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            // LeanTween runs the redraw with zero delay instead of inside this Update. Afterwards
            // the menu is reactivated whatever the MenuState.
            LeanTween.delayedCall(gameObject, 0.0f, () =>
            {
                DrawWFTUE();
                if (_wftueMenu != null)
                {
                    _wftueMenu.gameObject.SetActive(true);
                }
            });
        }
    }
}
