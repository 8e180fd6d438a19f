using UnityEngine;

/// <summary>
/// Marks a camera that draws UI over the world; BoardCameraController adds the board's edge masks.
/// </summary>
public class UICameraController : MonoBehaviour
{
}
