/*
 * Adds references to four mask GameObjects, one per side, to UICameraController.
 */
using UnityEngine;

public class BoardCameraController : UICameraController
{
	public GameObject LeftMask;

	public GameObject RightMask;

	public GameObject UpMask;

	public GameObject DownMask;
}
