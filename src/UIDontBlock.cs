using UnityEngine;

/// <summary>
/// Marks a UI object that input passes through: touching it does not count as touching the UI.
/// </summary>
public class UIDontBlock : MonoBehaviour
{
}
