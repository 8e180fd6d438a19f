/*
 * Locks the camera, moves it to a spot in front of the first chest, holds there for two seconds,
 * moves it back over one second, then exits the state a second later. With no camera or no chest
 * it exits at once, and OnExit unlocks the camera in every case.
 */
using System;
using UnityEngine;

public class ActionShowNextProgressionChest : FSMBase
{
    public override void OnEnter()
    {
        CameraManager.Lock(true); // 锁定摄像机
        
        Camera cam = CameraManager.GetCamera();
        if (cam != null)
        {
            Transform camTransform = cam.transform;
            // Saved before moving, so the return move restores the exact starting view.
            Vector3 originalPos = camTransform.position;
            Quaternion originalRot = camTransform.rotation;
            
            // 查找宝箱
            GameObject chest = TrackManager.GetFirstChest();
            if (chest != null)
            {
                // 移动摄像机到宝箱前方
                Vector3 targetPos = chest.transform.position 
                                  + camTransform.forward * -18f 
                                  + camTransform.up * 3f;
                
                // The camera sits 18 units back along its own forward and 3 units up, aimed at a
                // point one unit above the chest's origin.
                Quaternion targetRot = Quaternion.LookRotation(
                    chest.transform.position + new Vector3(0, 1, 0) - targetPos);
                
                CameraManager.MoveTo(targetPos, targetRot, 1f);
                
                // 2秒后返回
                LeanTween.delayedCall(chest.gameObject, 2f, 
                    new System.Action(() => 
                    {
                        CameraManager.MoveTo(originalPos, originalRot, 1f);
                        LeanTween.delayedCall(chest.gameObject, 1f,
                            new System.Action(() => ExitState()));
                    }));
            }
            else
            {
                // 没宝箱直接跳过
                ExitState();
            }
        }
        else
        {
            ExitState();
        }
    }
    
    public override void OnExit()
    {
        CameraManager.Lock(false); // 解锁摄像机
        base.OnExit();
    }
}
