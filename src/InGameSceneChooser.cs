/*
 * Picks and instantiates a scene prefab for a level according to the level definition's type
 * string, and remembers the result as the active scene. InitScene dispatches to one private
 * builder per type; each builder instantiates its prefab at the world origin with the prefab's own
 * rotation. Only the popsicle builder goes on to initialise a scene view from the level's board
 * model.
 */
using UnityEngine;

public class InGameSceneChooser : MonoBehaviour
{
    public GameObject PopsicleModeScenePrefab;
    public GameObject PandaScenePrefab;
    public GameObject GoldScenePrefab;
    public GameObject HippoScenePrefab;

    private GameObject _activeScene;

    /// <summary>
    /// The returned object is also kept in ActiveScene. Nothing here destroys a scene created by an
    /// earlier call.
    /// </summary>
    public GameObject InitScene(LevelDefinition levelDef) {
        switch (levelDef.GetLevelType()) {
        case "pop":
            _activeScene = initPopsicleModeScene(levelDef);
            break;
        case "waffle":
            _activeScene = initPandaModeScene(levelDef);
            break;
        case "gold":
            _activeScene = initPenguinModeScene(levelDef);
            break;
        case "hippo":
            _activeScene = initHippoModeScene(levelDef);
            break;
        // _activeScene is not reassigned for an unknown type, so the scene from the previous call
        // is returned, or null if there was none.
        default:
            Log.Debug(this, "Level doesn't have an associated scene: " + levelDef.LevelNumber + ": " + levelDef.GetLevelType());
            break;
        }

        return _activeScene;
    }

    public GameObject ActiveScene { get { return _activeScene; } }

    //-----------------------------------------------------
    // All of the hard-coded loading and positioning
    //-----------------------------------------------------
    private GameObject initPopsicleModeScene(LevelDefinition levelDef) {
        // Stays null when the prefab field is unassigned, and that null then replaces ActiveScene.
        GameObject sceneObj = null;
        if (PopsicleModeScenePrefab != null) {
            sceneObj = (GameObject)GameObject.Instantiate (
                PopsicleModeScenePrefab,
                Vector3.zero,
                PopsicleModeScenePrefab.transform.rotation 
            );

            // If the instantiated prefab has no ParakeetSceneView, the scene is returned without
            // being filled from the board's popsicles.
            ParakeetSceneView sceneView = sceneObj.GetComponent<ParakeetSceneView>();
            if (sceneView != null) {
                sceneView.InitFromParakeetModeModel(levelDef.BoardModel.GetAllPopsicles());
            }
        }

        return sceneObj;
    }

    private GameObject initPandaModeScene(LevelDefinition levelDef) {
        GameObject sceneObj = null;
        if (PandaScenePrefab != null) {
            sceneObj = (GameObject)GameObject.Instantiate (
                PandaScenePrefab,
                Vector3.zero,
                PandaScenePrefab.transform.rotation 
            );

        }
        return sceneObj;
    }

    /// <summary>
    /// Reached for the "gold" level type and uses GoldScenePrefab.
    /// </summary>
    private GameObject initPenguinModeScene(LevelDefinition levelDef) {
        GameObject sceneObj = null;
        if (GoldScenePrefab != null) {
            sceneObj = (GameObject)GameObject.Instantiate (
                GoldScenePrefab,
                Vector3.zero,
                GoldScenePrefab.transform.rotation 
            );
        }
        return sceneObj;
    }

    /// <summary>
    /// Like the panda and gold builders, this does no setup beyond instantiation.
    /// </summary>
    private GameObject initHippoModeScene(LevelDefinition levelDef) {
        GameObject sceneObj = null;
        if (HippoScenePrefab != null) {
            sceneObj = (GameObject)GameObject.Instantiate (
                HippoScenePrefab,
                Vector3.zero,
                HippoScenePrefab.transform.rotation 
            );

        }
        return sceneObj;
    }

}
