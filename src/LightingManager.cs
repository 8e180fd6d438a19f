/*
 * Sends three ambient colors to global shader properties so that any shader reading those property
 * names uses them; Awake and OnValidate resend all three, while each setter changes one field and
 * its global.
 */
using UnityEngine;

public class LightingManager : MonoBehaviour
{
    private const string CHARACTER_AMBIENT_COLOR_PROPERTY = "_CharacterAmbientColor";
    private const string ENVIRONMENT_AMBIENT_COLOR_PROPERTY = "_EnvironmentAmbientColor";
    private const string UI_AMBIENT_COLOR_PROPERTY = "_UIAmbientColor";

    public Color EnvironmentAmbientColor = Color.white;
    public Color CharacterAmbientColor = Color.white;
    public Color UIAmbientColor = Color.white;

    /// <summary>
    /// Set in Awake to whichever instance awoke last, and null before any has.
    /// </summary>
    public static LightingManager instance { get; private set; }

    private void Awake()
    {
        instance = this;
        UpdateColors();
    }

    /// <summary>
    /// Unity calls this when inspector values change, so edits reach the shaders without entering
    /// play mode.
    /// </summary>
    public void OnValidate()
    {
        UpdateColors();
    }

    private void UpdateColors()
    {
        Shader.SetGlobalColor(CHARACTER_AMBIENT_COLOR_PROPERTY, CharacterAmbientColor);
        Shader.SetGlobalColor(ENVIRONMENT_AMBIENT_COLOR_PROPERTY, EnvironmentAmbientColor);
        Shader.SetGlobalColor(UI_AMBIENT_COLOR_PROPERTY, UIAmbientColor);
    }

    /// <summary>
    /// Writing the field as well as the global keeps them in step, so a later UpdateColors resends
    /// the same value.
    /// </summary>
    public void SetEnvironmentAmbientColor(Color color)
    {
        EnvironmentAmbientColor = color;
        Shader.SetGlobalColor(ENVIRONMENT_AMBIENT_COLOR_PROPERTY, EnvironmentAmbientColor);
    }

    public void SetCharacterAmbientColor(Color color)
    {
        CharacterAmbientColor = color;
        Shader.SetGlobalColor(CHARACTER_AMBIENT_COLOR_PROPERTY, CharacterAmbientColor);
    }

    public void SetUIAmbientColor(Color color)
    {
        UIAmbientColor = color;
        Shader.SetGlobalColor(UI_AMBIENT_COLOR_PROPERTY, UIAmbientColor);
    }
}
