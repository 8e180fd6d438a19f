/*
 * Shows the out-of-moves dialog's 3D scene: InitScene records the level type, sets SceneCam to
 * render only the "UIRenderToTexture" layer onto a transparent background, then displayScene picks
 * one animal by level type. Each load method moves the camera to that animal's own position before
 * spawning it, so it overrides the CamPos set first. The spawn callback stores the animals in
 * _animals, sets their sad or frozen look and raises SceneLoaded. MovesPurchased later reuses
 * _animals to play a recovery animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutOfMovesDialogSceneController : BaseDialogSceneController
{
    protected string _levelType;
    public string AnimName;
    public Vector3 TortoiseCamPos;
    public Vector3 HareCamPos;
    public Vector3 PandaCamPos;
    public Vector3 ParakeetCamPos;
    public Vector3 PenguinCamPos;
    public Vector3 FrogCamPos;
    private List<GameObject> _animals;
    private const string _hareAnim = "Frozen02";
    private const string _continueAnim = "SoClose03_Happy";

    /// <summary>
    /// The empty override keeps the base OnEnable from running, so the scene is built only when
    /// InitScene is called.
    /// </summary>
    public override void OnEnable()
    {
    }

    public void InitScene(string levelType)
    {
        // Must be stored before displayScene runs, because it chooses the animal from this value.
        _levelType = levelType;
        _rawImage = GetComponent<UnityEngine.UI.RawImage>();
        if (SceneCam != null && _rawImage != null)
        {
            SceneCam.clearFlags = CameraClearFlags.Color;
            // Zero alpha leaves everything but the animal transparent in the render texture.
            SceneCam.backgroundColor = new Color(1, 1, 1, 0);
            SceneCam.eventMask = 0; // For speed to turn off for the scene cam because it doesn't need events. Automatically will turn off things like raycasting for the cam.
            SceneCam.allowHDR = false;
            SceneCam.allowMSAA = false;
            SceneCam.useOcclusionCulling = false;
            // Only this layer is drawn, which is why each spawned animal is moved onto it in
            // loadOutOfMovesAnimal.
            SceneCam.cullingMask = 1 << LayerMask.NameToLayer("UIRenderToTexture");

            initRenderTexture();

            scaleCamSize();

            SceneCam.transform.localPosition = CamPos;

            displayScene();
        }
    }

    private void loadOutOfMovesAnimal(string animalName, float scale)
    {
        // Every animal spawns at x = -200, turned 180 degrees around Y, with one uniform scale;
        // for example the hare gets (120, 120, 120).
        PRSTransform loa = new PRSTransform(new Vector3(-200, 0, 0), Quaternion.Euler(new Vector3(0, 180, 0)), new Vector3(scale, scale, scale));
        loadBoardAnimalsFromList(new string[] { animalName }, loa, delegate (List<GameObject> animals)
        {
            // Stored so MovesPurchased can replay animations; it stays null until this callback
            // runs.
            _animals = animals;
            for (int i=0; i < animals.Count; ++i)
            {
                // Without this the animal would be culled by SceneCam's mask and never reach the
                // render texture.
                Util.SetLayerAll(_animals[i], LayerMask.NameToLayer("UIRenderToTexture"));

                HippoFrogCreature hippoFrog = animals[i].GetComponent<HippoFrogCreature>();
                if (hippoFrog != null)
                {
                    hippoFrog.SetSadMat();
                }

                playAnim(animals[i], AnimName);
                RivalMeshMaterials rivalMat = animals[i].GetComponent<RivalMeshMaterials>();
                if (rivalMat != null)
                    rivalMat.AssignFrozenMaterial();
            }

            // Raised only after every animal has its layer, material and animation set.
            SceneLoaded.Invoke();
        });
    }

    void loadTortoise()
    {
        // Replaces the CamPos set in InitScene with the framing for this animal.
        SceneCam.transform.localPosition = TortoiseCamPos;
        loadOutOfMovesAnimal("tortoise", 140);
    }

    void loadHare()
    {
        SceneCam.transform.localPosition = HareCamPos;
        loadOutOfMovesAnimal("hare", 120);
    }

    void loadPanda()
    {
        SceneCam.transform.localPosition = PandaCamPos;
        loadOutOfMovesAnimal("panda", 90);
        // The panda is the only animal that also plays a sound.
        SoundManager.PlaySFX("panda_no_moves", 0.2f);
    }

    void loadPenguin()
    {
        SceneCam.transform.localPosition = PenguinCamPos;
        loadOutOfMovesAnimal("baby_penguin", 200);
    }

    void loadParakeet()
    {
        SceneCam.transform.localPosition = ParakeetCamPos;
        loadOutOfMovesAnimal("parakeet", 200);
    }

    void loadFrog()
    {
        SceneCam.transform.localPosition = FrogCamPos;
        loadOutOfMovesAnimal("frog", 400);
    }

    protected override void displayScene()
    {
        switch (_levelType)
        {
            case "path":
                loadTortoise();
                break;
            case "race":
                loadHare();
                break;
            case "waffle":
                loadPanda();
                break;
            case "gold":
                loadPenguin();
                break;
            case "hippo":
                loadFrog();
                break;
            case "pop":
                loadParakeet();
                break;
            // Any unlisted or null level type falls back to the panda.
            default:
                loadPanda();
                break;
        }
    }

    /// <summary>
    /// Does nothing if the spawn callback has not yet filled _animals. On "race" levels the hare
    /// plays _hareAnim; on every other level each hippo frog gets its normal material back and each
    /// animal plays _continueAnim.
    /// </summary>
    public void MovesPurchased()
    {
        if (_animals != null)
        {
            if (_levelType == "race")
            {
                for (int i = 0; i < _animals.Count; i++)
                {
                    playAnim(_animals[i], _hareAnim);
                }
            }
            else
            {
                for (int i = 0; i < _animals.Count; i++)
                {
                    HippoFrogCreature hippoFrog = _animals[i].GetComponent<HippoFrogCreature>();
                    if (hippoFrog != null)
                    {
                        hippoFrog.SetNormalMat();
                    }
                    playAnim(_animals[i], _continueAnim);
                }
            }
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
