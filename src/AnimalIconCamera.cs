/*
 * Exposes a Camera and a CameraSingleFrame reference to set in the Inspector; it has no behavior.
 */
using UnityEngine;

public class AnimalIconCamera : MonoBehaviour
{
	public Camera Camera;

	public CameraSingleFrame CameraSingleFrame;
}
