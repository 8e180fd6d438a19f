/*
 * Authoring tool for tutorial step layouts. Start loads the Jungle2 scene additively and grabs the
 * world camera. OnSaveWFTUE reads a tutorial name and step index from the input fields, looks up
 * the tutorial through FTUEConfig and copies the current dialogue box, highlight box and arrow
 * placement into that step's portrait or landscape fields, as chosen by the landscape toggle.
 * OnLoadWFTUE reads the same fields back onto the scene objects. The remaining handlers save the
 * camera position, reload the config, or pass redraw and quit requests to TutorialManager.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WFTUEEditor : MonoBehaviour
{
    private static WFTUEEditor _instance;

    public string WFTUEName;

    public int Step;

    private bool _isLandscape;

    public Toggle LandscapeToggle;
   
    public RectTransform DialogueBox;
    public RectTransform HighlightBox;
    public Transform  Arrow;

    public InputField TutorialName;
    public InputField StepNumber;

    private UnityEngine.Camera _worldCam;

    private DeviceOrientation MyDeviceOrientation;
    
    /// <summary>
    /// Logs an error and returns null when no instance is stored.
    /// </summary>
    public static WFTUEEditor instance {
        get {
            if (_instance == null) {
                Log.Error(typeof(WFTUEEditor), "Please add WFTUEEditor into the scene");
            }

            return _instance;
        }
    }

    void Start()
    {
        SceneManager.LoadScene("Jungle2", LoadSceneMode.Additive);

        // The layout mode is read from the toggle here and again in OnOrientationChange; save and
        // load both use this cached flag.
        _isLandscape = LandscapeToggle.isOn;
        MyDeviceOrientation = Input.deviceOrientation;

        _worldCam = CameraManager.GetCamera();
    }

    // Update is called once per frame
    void Update() {
        // The comparison is against the orientation captured in Start, and that field is not
        // updated here. Once the device orientation differs, the toggle is re-read every frame.
        if (MyDeviceOrientation != Input.deviceOrientation) {
            OnOrientationChange();
        }
    }

    public void OnOrientationChange()
    {
        if (LandscapeToggle != null) {
            _isLandscape = LandscapeToggle.isOn;
        }
    }

    public void OnSaveWFTUE()
    {
        if (TutorialName != null) {
            WFTUEName = TutorialName.text;
        }

        // Empty step text keeps the previous Step. int.Parse throws a FormatException on text such
        // as "2a", which ends the save at this point.
        if (StepNumber != null) {
            string stepText = StepNumber.text;
            if (!String.IsNullOrEmpty(stepText)) {
                Step = int.Parse(stepText);
            }
        }

        FTUEData data = FTUEConfig.instance.GetType(WFTUEName);
        // An unknown tutorial name stops the save before anything is written.
        if (data == null) {
            Log.Error(this, "The tutorial you enter does not exist");
            return;
        }

        // The valid indices are 0 to Count minus 1. For a three-step sequence, 0 to 2 pass and 3
        // is rejected. An empty sequence rejects every index.
        if (Step < 0 || Step >= data.Sequence.Count) {
            Log.Error(this, "Invalide Step count entered. Make sure the specified tutorial does not have empty sequence");
            return;
        }

        WFTUEStep curStep = data.Sequence[Step];

        if (curStep != null) {
            // Only step 0 records where the camera enters. With a map node name, the offset is the
            // camera position minus that node's position; if no object with that name is found,
            // the stored offset is left unchanged. Without a name, the absolute camera position is
            // stored.
            if (Step == 0) {
                _worldCam = CameraManager.GetCamera();
                if (_worldCam != null) {
                    GameObject startObject;
                    if (!String.IsNullOrEmpty(data.MapNodeName)) {
                        startObject = GameObject.Find(data.MapNodeName);
                        if (startObject != null) {
                            data.CameraEntryOffset = _worldCam.transform.position - startObject.transform.position;
                        }
                    }
                    else {
                        data.CameraEntryOffset = _worldCam.transform.position;
                    }
                }
            }

            if (DialogueBox != null) {
                // The rect is stored as RectTransform offsets: offsetMin.x is the left edge,
                // offsetMax.x the right, offsetMax.y the top and offsetMin.y the bottom. sizeDelta
                // is stored as well, so a load can restore the whole rect.
                if (!_isLandscape) {
                    curStep.MenuPortLeft = DialogueBox.offsetMin.x;
                    curStep.MenuPortRight = DialogueBox.offsetMax.x;
                    curStep.MenuPortTop = DialogueBox.offsetMax.y;
                    curStep.MenuPortBottom = DialogueBox.offsetMin.y;
                    curStep.MenuPortWidth = DialogueBox.sizeDelta.x;
                    curStep.MenuPortHeight = DialogueBox.sizeDelta.y;
                }
                else {
                    curStep.MenuLandLeft = DialogueBox.offsetMin.x;
                    curStep.MenuLandRight = DialogueBox.offsetMax.x;
                    curStep.MenuLandTop = DialogueBox.offsetMax.y;
                    curStep.MenuLandBottom = DialogueBox.offsetMin.y;
                    curStep.MenuLandWidth = DialogueBox.sizeDelta.x;
                    curStep.MenuLandHeight = DialogueBox.sizeDelta.y;
                }
            }

            if (HighlightBox != null) {
                if (!_isLandscape) {
                    curStep.HlPortLeft = HighlightBox.offsetMin.x;
                    curStep.HlPortRight = HighlightBox.offsetMax.x;
                    curStep.HlPortTop = HighlightBox.offsetMax.y;
                    curStep.HlPortBottom = HighlightBox.offsetMin.y;

                    curStep.HlPortHeight = HighlightBox.sizeDelta.y;
                    curStep.HlPortWidth = HighlightBox.sizeDelta.x;
                }
                else {
                    curStep.HlLandLeft = HighlightBox.offsetMin.x;
                    curStep.HlLandRight = HighlightBox.offsetMax.x;
                    curStep.HlLandTop = HighlightBox.offsetMax.y;
                    curStep.HlLandBottom = HighlightBox.offsetMin.y;

                    curStep.HlLandHeight = HighlightBox.sizeDelta.y;
                    curStep.HlLandWidth = HighlightBox.sizeDelta.x;
                }

                // Saving only ever sets the highlight and arrow flags to true; nothing here clears
                // them.
                curStep.HasHighlight = true;
            }

            if (Arrow != null) {
                if (!_isLandscape) {
                    curStep.ArrowPortX = Arrow.localPosition.x;
                    curStep.ArrowPortY = Arrow.localPosition.y;

                    // The raw quaternion components x, y, z and w are saved, not Euler angles, so
                    // the four values belong together as one rotation.
                    curStep.ArrowRotX = Arrow.localRotation.x;
                    curStep.ArrowRotY = Arrow.localRotation.y;
                    curStep.ArrowRotZ = Arrow.localRotation.z;
                    curStep.ArrowRotW = Arrow.localRotation.w;
                }
                else {
                    curStep.ArrowLandX = Arrow.localPosition.x;
                    curStep.ArrowLandY = Arrow.localPosition.y;

                    curStep.ArrowLandRotX = Arrow.localRotation.x;
                    curStep.ArrowLandRotY = Arrow.localRotation.y;
                    curStep.ArrowLandRotZ = Arrow.localRotation.z;
                    curStep.ArrowLandRotW = Arrow.localRotation.w;
                }
                curStep.HasArrow = true;
            }

            // modeStr is used only in the debug log.
            string modeStr = string.Empty;
            
            if (_isLandscape) {
                modeStr = "Landscape";
            }
            else {
                modeStr = "Portrait";
            }

            Log.Debug(this, "WFTUE saved for " + WFTUEName + " Step " + Step.ToString() + " in " + modeStr);
        }

        // Reload runs after every save that passes the checks above, including when the step entry
        // is null.
        FTUEConfig.instance.Reload();
    }

    /// <summary>
    /// Mirror of OnSaveWFTUE. It uses the same name and step parsing and the same checks, then
    /// writes the stored portrait or landscape values back onto the scene objects.
    /// </summary>
    public void OnLoadWFTUE() {

        if (TutorialName != null) {
            WFTUEName = TutorialName.text;
        }

        if (StepNumber != null) {
            string stepText = StepNumber.text;
            if (!String.IsNullOrEmpty(stepText)) {
                Step = int.Parse(stepText);
            }
        }

        FTUEData data = FTUEConfig.instance.GetType(WFTUEName);
        if (data == null) {
            Log.Error(this, "The tutorial you enter does not exist");
            return;
        }

        if (Step < 0 || Step >= data.Sequence.Count) {
            Log.Error(this, "Invalide Step count entered. Make sure the specified tutorial does not have empty sequence");
            return;
        }

        WFTUEStep curStep = data.Sequence[Step];

        if (DialogueBox != null) {
            if (!_isLandscape) {
                DialogueBox.offsetMax = new Vector2(curStep.MenuPortRight, curStep.MenuPortTop);
                DialogueBox.offsetMin = new Vector2(curStep.MenuPortLeft, curStep.MenuPortBottom);
                // sizeDelta is set after the offsets and resizes the rect about its pivot. Because
                // all three were saved together, the final rect matches the saved one as long as
                // the anchors are unchanged.
                DialogueBox.sizeDelta = new Vector2(curStep.MenuPortWidth, curStep.MenuPortHeight);
            }
            else {
                DialogueBox.offsetMax = new Vector2(curStep.MenuLandRight, curStep.MenuLandTop);
                DialogueBox.offsetMin = new Vector2(curStep.MenuLandLeft, curStep.MenuLandBottom);
                DialogueBox.sizeDelta = new Vector2(curStep.MenuLandWidth, curStep.MenuLandHeight);
            }
        }

        if (HighlightBox != null) {
            if (!_isLandscape) {
                HighlightBox.offsetMax = new Vector2(curStep.HlPortRight, curStep.HlPortTop);
                HighlightBox.offsetMin = new Vector2(curStep.HlPortLeft, curStep.HlPortBottom);
                HighlightBox.sizeDelta = new Vector2(curStep.HlPortWidth, curStep.HlPortHeight);
            }
            else {
                HighlightBox.offsetMax = new Vector2(curStep.HlLandRight, curStep.HlLandTop);
                HighlightBox.offsetMin = new Vector2(curStep.HlLandLeft, curStep.HlLandBottom);
                HighlightBox.sizeDelta = new Vector2(curStep.HlLandWidth, curStep.HlLandHeight);
            }
        }

        // The flags are not checked on load. The arrow keeps its current local z, and only x, y
        // and the rotation come from the step.
        if (Arrow != null) {
            if (!_isLandscape) {
                Arrow.localPosition = new Vector3(curStep.ArrowPortX, curStep.ArrowPortY, Arrow.localPosition.z);
                Arrow.localRotation = new Quaternion(curStep.ArrowRotX, curStep.ArrowRotY, curStep.ArrowRotZ, curStep.ArrowRotW);
            }
            else {
                Arrow.localPosition = new Vector3(curStep.ArrowLandX, curStep.ArrowLandY, Arrow.localPosition.z);
                Arrow.localRotation = new Quaternion(curStep.ArrowLandRotX, curStep.ArrowLandRotY, curStep.ArrowLandRotZ, curStep.ArrowLandRotW);
            }
        }
    }

    /// <summary>
    /// Unlike the step 0 path in OnSaveWFTUE, this stores the absolute camera position and ignores
    /// any map node. It uses the camera taken in Start or at the last step 0 save, and it uses the
    /// name from the last save or load rather than the current input field.
    /// </summary>
    public void OnSaveCamera()
    {
        FTUEData data = FTUEConfig.instance.GetType(WFTUEName);
        if (data != null) {
            if (_worldCam != null) {
                data.CameraEntryOffset = _worldCam.transform.position;
            }
        }
    }

    public void ToggleSelf() {
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
        }
    }

    public void ReloadFTUEConfig() {
        FTUEConfig.instance.Reload();
        Log.Debug(this, "FTUEConfig Reload Complete!");
    }

    /// <summary>
    /// Redraw and KillWFTUE do nothing when no TutorialManager instance exists.
    /// </summary>
    public void Redraw(bool auto) {
        if (TutorialManager.instance != null) {
            TutorialManager.instance.OnRedrawWFTUE(auto);
        }
    }

    public void KillWFTUE() {
        if (TutorialManager.instance != null) {
            TutorialManager.instance.ForceQuitWFTUE();
        }
    }
}
