/*
 * Attaches a single free-form text string to a Unity game object as a component.
 */
using UnityEngine;

public class Description : MonoBehaviour {
	/// <summary>
	/// Public fields are serialized by Unity, so this value can be set in the Inspector.
	/// </summary>
	public string Text;
}
