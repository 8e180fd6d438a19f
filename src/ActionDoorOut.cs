/*
 * Opens the gate found under the camera by the name WorldGate, such as the one ActionDoorIn
 * spawns, after snapping the camera to its start pose, and exits when the open finishes; on exit
 * it despawns that gate and raises CAMERA_PARKED.
 */
using UnityEngine;

public class ActionDoorOut : FSMBase
{
    private Transform worldDoorT = null;
    private bool _playSound = true;
    
    public ActionDoorOut(bool playSound = true)
    {
        _playSound = playSound;
    }

    public override void OnEnter()
    {
        GameObject cameraObject = CameraManager.GetCameraObject();
        worldDoorT = cameraObject.transform.Find("WorldGate");

        if (worldDoorT != null)
        {
            WorldGate wd = worldDoorT.GetComponent<WorldGate>();

            if (wd != null)
            {
                // GetAndSetStartPos supplies the pose, and the camera jumps there with no tween
                // before the gate opens.
                PRTransform pr = CameraManager.GetAndSetStartPos();
                cameraObject.transform.position = pr.pos;
                cameraObject.transform.rotation = pr.rot;
                
                if (_playSound)
                {
                    SoundManager.PlaySFX("unlock_gate");
                }

                wd.Open(() =>
                {
                    this.ExitState();
                });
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

    public override void OnExit()
    {
        // The field is kept from OnEnter so that exit can despawn the gate even when it had no
        // WorldGate component; CAMERA_PARKED is raised either way.
        if (worldDoorT != null)
        {
            TrackManager.DespawnGate(worldDoorT.gameObject);
        }
        WorldEventManager.TriggerEvent(WorldEventType.CAMERA_PARKED, true);
        
        base.OnExit();
    }
}
