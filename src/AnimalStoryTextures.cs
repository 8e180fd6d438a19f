/*
 * Holds per-animal story textures and voice clips, matched to story pages by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalStoryTextures : MonoBehaviour
{
    public List<Texture> Textures;
    public List<AudioClip> AudioClips;
}
