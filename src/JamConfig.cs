using UnityEngine;

/// <summary>
/// Base configuration for all jams
/// </summary>
[System.Serializable]
public class JamConfig : ScriptableObject
{
    // Put different jam configurations here
}
