/*
 * Holds a spawner reference and one effect data entry, with no behaviour.
 */
using UnityEngine;

public class SafariSpawnerLinker:MonoBehaviour
{
    public SafariSceneryCommonEffectSpawner spawner;
    public SafariCommonEffectData effectData;
}
