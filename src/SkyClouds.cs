/*
 * Keeps this sky object centred over the camera each frame at the fixed height CloudsHeight and
 * spins up to three cloud layers about their Y axis. Each layer turns by its environment-config
 * speed in degrees per second times frame time. Nothing moves until the camera, the config and its
 * Environment all exist.
 */
using UnityEngine;

public class SkyClouds : MonoBehaviour
{
    public Transform Clouds1;
    public Transform Clouds2;
    public Transform Clouds3;
    public Camera CurrentCamera;
    public float CloudsHeight;

    public void SetCloudsScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void Update()
    {
        if(CurrentCamera != null && GameConfig.instance != null && GameConfig.instance.Environment != null){
            Vector3 pos = CurrentCamera.transform.position;
            transform.position = new Vector3(pos.x,CloudsHeight, pos.z);

            if(Clouds1 != null){
                Clouds1.Rotate(new Vector3(0,Time.deltaTime * GameConfig.instance.Environment.Cloud1RotateSpeed,0));
            }
            if(Clouds2 != null){
                Clouds2.Rotate(new Vector3(0,Time.deltaTime * GameConfig.instance.Environment.Cloud2RotateSpeed,0));
            }
            if(Clouds3 != null){
                Clouds3.Rotate(new Vector3(0,Time.deltaTime * GameConfig.instance.Environment.Cloud3RotateSpeed,0));
            }
        }
    }
}
