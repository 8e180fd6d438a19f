/*
 * Plays the fast upgrade of one animal's park scenery. It hides the HUD, switches to the safari
 * state, flies the camera in, starts the scenery's fast upgrade, and exits when the safari
 * upgrade-complete event fires. Before that, still-locked animals listed ahead of the target in
 * the park's unlock nodes are fast-upgraded with the true argument. OnExit returns to the world
 * state and shows the map node UI again.
 */
using UnityEngine;

public class ActionUpgradeParkFast : FSMBase
{
    SafariSceneryController _scenery;
    SafariNodeData _nodeData;
    string _animalName;

    /// <summary>
    /// Node data and scenery are resolved at construction; when no scenery is found, OnEnter does
    /// nothing.
    /// </summary>
    public ActionUpgradeParkFast(string animal) {
        _animalName = animal;
        _nodeData = SafariConfig.GetSafariNodeDataFromAnimal(_animalName);
        if(_nodeData != null) {
            _scenery = SafariConfig.GetSceneryFromNodeData(_nodeData);
        }
    }

    public override void OnEnter()
    {
        if(_scenery != null)
        {   
            GameManager.HUDState = HUDState.NONE;
            GameManager.State = GameState.SAFARI;

            // The scenery's own camera location is the default. A locator in the current park data
            // named after the animal plus "_unlock" replaces it.
            PRTransform safariCam = _scenery.GetCameraLocation();
            if(SafariManager.CurrentData != null) {
                StageCameraLocator locator = SafariManager.CurrentData.GetCameraLocator(_animalName + "_unlock");
                if(locator != null) {
                    safariCam = new PRTransform(locator.Position, Quaternion.Euler(locator.Rotation));
                }
            }
                        
            TrackManager.ShowMapNodeUI(false);
            CameraManager.GetAndSetStartPos(SafariManager.GetStartSplineT());

            float speed = GameConfig.instance.Cam.CameraLocatorSpeed;
            instantUpgradePreviousAnimals();
            CameraManager.MoveIn(safariCam.pos, safariCam.rot, speed,
            () =>
            {
                CameraManager.IsParked = true;

                _scenery.InitFastUpgrade(false);
                // The completion listener is registered only once the camera has arrived and the
                // upgrade has started.
                WorldEventManager.RegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);
            }, LeanTweenType.easeInOutQuad);                         
        }
    }

    void instantUpgradePreviousAnimals() {
        SafariData data = SafariManager.CurrentData;
        if(data != null)
        {
            // Nodes are walked in list order and the walk stops at the target animal, so only
            // nodes before it are touched. If the target is absent, every locked node is upgraded.
            foreach(SafariNodeData dat in data.UnlockNodes)
            {
                if(dat.AnimalName == _animalName)
                {
                    break;
                }

                if(PlayerState.IsAnimalUnlocked(dat.AnimalName) == false)
                {
                    SafariSceneryController scenery = SafariConfig.GetSceneryFromNodeData(dat);
                    if(scenery != null)
                    {
                        scenery.InitFastUpgrade(true);
                    }
                }
            }
        }
    }

    void parkUpgradeComplete(object param)
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);
        ExitState();
    }    

    public override void OnExit()
    {
        GameManager.State = GameState.WORLD;
        TrackManager.ShowMapNodeUI(true);

        // Unregistered here as well, in case the state exits before the completion event arrives.
        WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE, parkUpgradeComplete);

        base.OnExit();
    }
}
