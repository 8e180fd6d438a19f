/*
 * Loads an animal prefab by name under this transform as a UI object, applying a chosen scale and
 * rotation and, optionally, an idle animation. Init must be called to start loading, and any
 * animal it loaded before is despawned first. Listeners on AnimalLoadedEvent learn when the spawn
 * callback has finished setting up the animal. HideAnimal only shrinks the animal to zero scale.
 * OnDestroy cancels its tweens and despawns it.
 */
using UnityEngine;
using UnityEngine.Events;

public class LoadAnimalInLocator : MonoBehaviour
{
    public LANVANIAEvent AnimalLoadedEvent = new LANVANIAEvent();

    /// <summary>
    /// Stays null until the spawn callback runs, and also when the prefab has no AnimalController.
    /// </summary>
    [HideInInspector] public AnimalController AnimalController;

    private GameObject _animalObj;
    private AnimalData _animalData;
    private Vector3 _rot;
    private float _scale;
    private bool _idle;

    public void Init(string animalName, Vector3 rot = default(Vector3), float scale = 1f, bool idle = false)
    {
        _scale = scale;
        _rot = rot;
        _idle = idle;

        _animalData = AnimalConfig.instance.GetAnimal(animalName);
        loadAnimal();
    }

    public void HideAnimal()
    {
        if (_animalObj != null)
        {
            // Shrinks the animal to zero scale but keeps it spawned, so it can still be despawned
            // later in OnDestroy or on the next load.
            LeanTween.scale(_animalObj, Vector3.zero, 0.1f).setEase(LeanTweenType.easeInBack);
        }
    }

    private void loadAnimal()
    {
        if (_animalObj != null)
        {
            AssetLoader.Despawn(gameObject, _animalObj);
        }

        if (_animalData != null)
        {
            AssetLoader.Spawn<AssetLoader>(gameObject, _animalData.PrefabName, (GameObject animObj) =>
            {
                if (animObj != null && this != null)
                {
                    _animalObj = animObj;
                    _animalObj.transform.SetParent(transform, true);
                    Util.SetLayerAll(_animalObj, LayerMask.NameToLayer("UI"));
                    Util.ResetTransformLocal(_animalObj);
                    // The scale and rotation are applied after ResetTransformLocal so that the
                    // reset does not overwrite them.
                    _animalObj.transform.localScale = Vector3.one * _scale;
                    _animalObj.transform.localRotation = Quaternion.Euler(_rot);

                    AnimalController = _animalObj.GetComponent<AnimalController>();

                    if (AnimalController != null)
                    {
                        AnimalController.SetOrthographicMaterials();
                        AnimalController.UpdateAppearance(_animalData.Name, null, false, false);

                        if (_idle)
                        {
                            AnimalController.PlayAnim(AnimalConfig.instance.SafariDialogIdle);
                        }
                    }

                    // Raised even when no AnimalController was found, so listeners have to check
                    // AnimalController themselves.
                    AnimalLoadedEvent.Invoke();
                }
            });
        }
    }

    void OnDestroy()
    {
        if (_animalObj != null)
        {
            LeanTween.cancel(_animalObj);
            AssetLoader.Despawn(gameObject, _animalObj);
        }
    }
}
