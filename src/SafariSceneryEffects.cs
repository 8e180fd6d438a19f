/*
 * Looks up scenery effects by name and plays or stops them for interaction, park upgrades and
 * ambient use. Awake turns three inspector lists into dictionaries keyed by each effect's
 * GameObject name, so clip names passed in must match those names exactly. Playing an upgrade or
 * ambient effect activates its object, fires any SafariSceneryCommonEffectSpawner on it, and then
 * plays the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class SafariSceneryEffects : MonoBehaviour
{

    public EffectController interactEffect;

    public List<EffectController> ParkUpgradeEffectsList = new List<EffectController>();
    public List<EffectController> ParkAmbientEffectList = new List<EffectController>();
    public List<SafariSceneryUpgradeEffect> MainUpgradeEffectList = new List<SafariSceneryUpgradeEffect>();

    public GameObject upgradeEffectLocator;

    private Dictionary<string, EffectController> _parkUpgradeEffects;
    private Dictionary<string, EffectController> _parkAmbientEffects;
    private Dictionary<string, SafariSceneryUpgradeEffect> _mainUpgradeEffects;

    /// <summary>
    /// The dictionaries must exist before any Play or Stop call, and until then those calls do
    /// nothing.
    /// </summary>
    void Awake()
    {
        buildEffectDict();
    }

    private void buildEffectDict()
    {
        if(ParkUpgradeEffectsList != null)
        {
            _parkUpgradeEffects = new Dictionary<string, EffectController>();

            foreach (var parkUpgradeEffect in ParkUpgradeEffectsList)
            {
                if(parkUpgradeEffect != null)
                {
                    // Names must be unique within a list, because Dictionary.Add throws on a
                    // duplicate key and ends the build there.
                    _parkUpgradeEffects.Add(parkUpgradeEffect.gameObject.name, parkUpgradeEffect);
                }
            }
        }

        // An empty ambient list leaves the dictionary null, and ambient calls then do nothing.
        if (ParkAmbientEffectList != null && ParkAmbientEffectList.Count > 0)
        {
            _parkAmbientEffects = new Dictionary<string, EffectController>();

            foreach (var parkAmbientEffect in ParkAmbientEffectList)
            {
                if (parkAmbientEffect != null)
                {
                    _parkAmbientEffects.Add(parkAmbientEffect.gameObject.name, parkAmbientEffect);
                }
            }
        }

        if (MainUpgradeEffectList != null)
        {
            _mainUpgradeEffects = new Dictionary<string, SafariSceneryUpgradeEffect>();
            foreach (var mainUpgradeEffect in MainUpgradeEffectList)
            {
                if (mainUpgradeEffect != null)
                {
                    _mainUpgradeEffects.Add(mainUpgradeEffect.gameObject.name, mainUpgradeEffect);
                }
            }
        }
    }
    
    public void PlayInteractEffect()
    {
        if(interactEffect != null)
        {
            interactEffect.PlayEffect();
            var spawner = interactEffect.GetComponent<SafariSceneryCommonEffectSpawner>();
            if (spawner != null)
            {
                // Spawned effects keep their own StartDelay here.
                spawner.SpawnSafariEffects();
            }
        }
    }

    public void StopInteractEffect()
    {
        if(interactEffect != null)
        {
            interactEffect.StopEffect();
            var spawner = interactEffect.GetComponent<SafariSceneryCommonEffectSpawner>();
            if (spawner != null)
            {
                // Cancelling the spawner's tweens drops any common effects still waiting for their
                // delay; effects already spawned are left alone.
                LeanTween.cancel(spawner.gameObject);
            }
        }
    }

    public void PlayUpgradeEffect(string clipName)
    {
        if(!string.IsNullOrEmpty(clipName))
        {
            if(_parkUpgradeEffects != null && _parkUpgradeEffects.ContainsKey(clipName))
            {
                EffectController controller = _parkUpgradeEffects[clipName];
                if(controller != null)
                {
                    // The object is activated first, so that both the spawner and the controller
                    // run on an active GameObject.
                    controller.gameObject.SetActive(true);

                    SafariSceneryCommonEffectSpawner spawner = controller.GetComponent<SafariSceneryCommonEffectSpawner>();
                    if(spawner != null)
                    {
                        spawner.SpawnSafariEffects();
                    }
                    controller.PlayEffect();
                }
            }
        }

    }

    public void PlayMainUpgradeEffect(string clipName)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            if (_mainUpgradeEffects != null && _mainUpgradeEffects.ContainsKey(clipName))
            {
                SafariSceneryUpgradeEffect controller = _mainUpgradeEffects[clipName];
                if (controller != null)
                {
                    controller.CreateEffects();
                }
            }
        }
    }

    public void EnableAmbientEffect(string clipName)
    {
        if (_parkAmbientEffects != null && _parkAmbientEffects.ContainsKey(clipName))
        {
            EffectController controller = _parkAmbientEffects[clipName];
            if (controller != null)
            {
                controller.gameObject.SetActive(true);

                SafariSceneryCommonEffectSpawner spawner = controller.GetComponent<SafariSceneryCommonEffectSpawner>();
                if (spawner != null)
                {
                    // Ambient effects ignore the configured start delays and spawn at once.
                    spawner.SpawnSafariEffects(true);
                }
                controller.PlayEffect();
            }
        }
    }

    public void StopAmbientEffect(string clipName)
    {
        if (_parkAmbientEffects != null && _parkAmbientEffects.ContainsKey(clipName))
        {
            EffectController controller = _parkAmbientEffects[clipName];
            if (controller != null)
            {
                // Only the controller is stopped; the object stays active, and spawns still
                // waiting on the spawner still fire.
                controller.StopEffect();
            }
        }
    }

    public void StopUpgradeEffect(string clipName)
    {

        if (_parkUpgradeEffects != null && _parkUpgradeEffects.ContainsKey(clipName))
        {
            EffectController controller = _parkUpgradeEffects[clipName];
            if (controller != null)
            {
                controller.StopEffect();
            }
        }

    }
}
