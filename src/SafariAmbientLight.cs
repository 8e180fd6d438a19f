/*
 * Copies two inspector colors into global shader properties, so any material that reads those
 * globals picks them up. Start applies them when the object starts, and OnValidate reapplies them
 * on inspector edits, which with ExecuteInEditMode keeps the editor view current.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SafariAmbientLight : MonoBehaviour {

	public Color EnvironmentAmbientColor;
	public Color CharacterAmbientColor;

	/// <summary>
	/// These names must match the global properties the shaders read, or the colors have no visible
	/// effect.
	/// </summary>
	private const string CHARACTER_AMBIENT_COLOR_PROPERTY = "_CharacterAmbientColor";
	private const string ENVIRONMENT_AMBIENT_COLOR_PROPERTY = "_EnvironmentAmbientColor";

	public void Start()
	{
		Shader.SetGlobalColor(CHARACTER_AMBIENT_COLOR_PROPERTY, CharacterAmbientColor);
		Shader.SetGlobalColor(ENVIRONMENT_AMBIENT_COLOR_PROPERTY, EnvironmentAmbientColor);
	}

	public void OnValidate()
	{
		Shader.SetGlobalColor(CHARACTER_AMBIENT_COLOR_PROPERTY, CharacterAmbientColor);
		Shader.SetGlobalColor(ENVIRONMENT_AMBIENT_COLOR_PROPERTY, EnvironmentAmbientColor);
	}
}
