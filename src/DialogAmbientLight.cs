/*
 * Stores an environment and a character ambient color as inspector fields; the class itself
 * applies neither.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DialogAmbientLight : MonoBehaviour {

	public Color EnvironmentAmbientColor;
	public Color CharacterAmbientColor;
}
