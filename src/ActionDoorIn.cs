/*
 * Carries the camera into a world gate when moving to another park, after hiding the HUD and
 * raising WORLD_TRANSITION_START. A move to the next park index flies the camera into the gate
 * already on the track and exits after any remaining lock animation; any other move spawns the
 * target park's gate under the camera, places it and closes it, exiting when the close finishes.
 */
using UnityEngine;

public class ActionDoorIn : FSMBase
{
    private int _nextIndex;
    private int _currentIndex;
    private bool _naturalTransition = false;

    public ActionDoorIn(int parkIndex)
    {
        _currentIndex = SafariManager.GetCurrentWorldIndex();
        _nextIndex = parkIndex;
        // Only the next index counts as natural: from world 2, index 3 reuses the track gate,
        // while 1 or 5 spawns a new one.
        _naturalTransition = _nextIndex == (_currentIndex + 1);
    }

    public override void OnEnter()
    {
        GameManager.HUDState = HUDState.NONE;
        WorldEventManager.TriggerEvent(WorldEventType.WORLD_TRANSITION_START);

        if (_naturalTransition)
        {
            GameObject worldDoor = TrackManager.GetWorldGate();
            if (worldDoor != null)
            {
                WorldGate wd = worldDoor.GetComponent<WorldGate>();

                if (wd != null && wd.Opening != null && wd.Exit != null)
                {
                    wd.DestroyLock();
                    wd.SetLightingToGate2();

                    GameObject cameraObject = CameraManager.GetCameraObject();


                    Vector3 gatePosition = wd.Opening.position;
                    Quaternion gateRotation = wd.Opening.rotation;
                    // Tall screens shift the camera's target 3 units along negative world z.
                    if (DeviceManager.IsTallScreenRatio())
                    {
                        gatePosition += new Vector3(0, 0, -3);

                    }

                    float flyInTime = 2f;


                    float unlockAnim = GameConfig.instance.Environment.GateLockAnimationExitTime;
                    // The exit waits out the part of the lock animation that runs past the fly-in:
                    // an exit time of 3.5 gives 1.5 seconds after the 2 second flight, while a
                    // gate with no lock waits 0.
                    float lockDelay = unlockAnim - flyInTime;
                    if (!wd.HasLock())
                    {
                        lockDelay = 0;
                    }

                    if (cameraObject != null)
                    {
                        SoundManager.PlaySFX("gate_fly_in");
                        // Rotation and position tween over the same time and ease, so both finish
                        // together.
                        LeanTween.rotate(cameraObject, Util.MayaToUnity180(gateRotation).eulerAngles, flyInTime).setEase(LeanTweenType.easeOutQuart);
                        LeanTween.move(cameraObject, gatePosition, flyInTime).setEase(LeanTweenType.easeOutQuart).setOnComplete(() =>
                        {
                                worldDoor.transform.parent = cameraObject.transform;
                                LeanTween.delayedCall_NoObject(lockDelay, ExitState);

                        });
                    }
                }
                else
                {
                    this.ExitState();
                }
            }
            else
            {
                this.ExitState();
            }
        }
        else
        {
            // Create a new door prefab
            GameObject cameraObject = CameraManager.GetCameraObject();
            string gateName = SafariConfig.instance.WorldList[_nextIndex].GatePrefabName + ".prefab";

            // The spawn completes in a callback, so OnEnter returns before the gate exists and the
            // state exits from inside that callback.
            AssetLoader.Spawn<AssetLoader>(TrackManager.LoaderWorldGate, gateName, delegate (GameObject gateObj)
            {
                if (gateObj != null)
                {
                    Util.SetLayerAll(gateObj, LayerMask.NameToLayer("Gate2"));
                    // ActionDoorOut looks for a camera child with this name to open the gate and
                    // later despawn it.
                    gateObj.name = "WorldGate";
                    gateObj.transform.parent = cameraObject.transform;

                    WorldGate wg = gateObj.GetComponent<WorldGate>();

                    if (wg != null)
                    {
                        SafariData data = SafariConfig.GetSafariDataByIndex(_nextIndex);
                        if (data != null)
                        {
                            wg.Init("Gate2", data);

                            float zPos = 0f;
                            float yPos = 0f;
                            if (wg.Opening != null)
                            {
                                Vector3 openingPos = wg.Opening.localPosition;
                                yPos = openingPos.y;
                                zPos = wg.Opening.localPosition.z;
                            }
                            if (DeviceManager.IsTallScreenRatio())
                            {
                                zPos += -3;
                            }
                            gateObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                            // The gate is offset by its opening's local y and z: an opening at y
                            // 2, z 5 puts it at (0, -2, 5), or (0, -2, 2) on tall screens.
                            gateObj.transform.localPosition = new Vector3(0f, -yPos, zPos);

                            wg.Close(new System.Action(ExitState));
                        }
                    }
                    else
                    {
                        this.ExitState();
                    }
                }
                else
                {
                    this.ExitState();
                }
            });
        }
    }
}
