using UnityEngine;

/// <summary>
/// The pictures of the story intro's three pages, shipped in their own prefab.
/// </summary>
public class SafariStory : MonoBehaviour
{
    public Texture2D Image1;
    public Texture2D Image2;
    public Texture2D Image3;
}
