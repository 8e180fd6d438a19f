/*
 * Each icon builds a code from animal, hat and prop, then either takes the texture
 * AnimalIconManager already holds or registers and waits. The manager calls TriggerLoad on one
 * waiting icon, which spawns the animal under a new icon camera, dresses it, renders one frame
 * into a new texture and then destroys the camera. Two flags keep the manager's bookkeeping
 * balanced: IsAnimalLoading pairs Register with Remove, and _hasTexture pairs Increment or Upload
 * with Decrement. Unload must run before an icon switches codes or goes away, and Init and
 * OnDestroy both call it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a player's animal, with its hat and prop, as a rendered picture. Icons with the same
/// DisplayCode share one RenderTexture through AnimalIconManager: the first one loads the animal
/// under an icon camera and renders one frame, the others wait for it.
/// </summary>
public class AnimalIcon : MonoBehaviour
{
    public RawImage AnimalImage;
    public GameObject LockedObject;
    public int TextureSize = 256;

    public string DisplayCode { get; private set; }
    public bool IsAnimalLoading { get; private set; }

    private string _animalName;
    private string _hatName;
    private bool _specialProp;
    private bool _hasTexture;
    private AnimalIconCamera _iconCamera;
    private RenderTexture _renderTexture;

    /// <summary>
    /// Takes the hat and prop from the player's own state for this animal.
    /// </summary>
    public void Init(string animalName, bool locked)
    {
        Init(animalName, PlayerState.GetFavoriteHat(animalName), PlayerState.IsSpecialProp(animalName), locked);
    }

    /// <summary>
    /// Null data leaves the icon blank but does not change the locked marker.
    /// </summary>
    public void Init(PlayerData data, bool locked)
    {
        if (data != null)
        {
            Init(data.CreatureData, data.HatData, data.SpecialProp, locked);
        }
        else
        {
            Unload();
        }
    }

    private void Init(string animalName, string hatName, bool specialProp, bool locked)
    {
        // Releases any earlier code first; otherwise the old registration or use count would stay
        // in the manager.
        Unload();
        if (LockedObject != null)
        {
            LockedObject.SetActive(locked);
        }

        // With an empty name the icon stays blank, and only the locked marker is set.
        if (!string.IsNullOrEmpty(animalName))
        {
            _animalName = animalName;
            _hatName = hatName;
            _specialProp = specialProp;
            // For example, "animalLion" with a null hat and no prop gives "animalLion||False".
            DisplayCode = animalName + "|" + hatName + "|" + specialProp;

            RenderTexture texture = AnimalIconManager.instance.FetchTexture(DisplayCode);
            if (texture != null)
            {
                ApplyAnimalRenderTexture(texture);
            }
            else
            {
                IsAnimalLoading = true;
                AnimalIconManager.instance.Register(this);
            }
        }
    }

    /// <summary>
    /// Called by AnimalIconManager on the first icon waiting for a code: loads the animal under a
    /// fresh icon camera.
    /// </summary>
    public void TriggerLoad()
    {
        AnimalData data = AnimalConfig.instance.GetAnimal(_animalName);
        _iconCamera = GameResourceManager.instance.CreateAnimalIconCamera();
        if (data != null && _iconCamera != null)
        {
            AssetLoader.Spawn<WorldAnimalLoader>(_iconCamera.gameObject, data.PrefabName, onAnimalLoaded);
        }
        else
        {
            // The icon is left marked as loading, and only the camera is released.
            Log.Warning(this, "Can't load icon for " + _animalName);
            freeCamera();
        }
    }

    private void onAnimalLoaded(GameObject animal)
    {
        // The Unity null check catches an icon destroyed while loading. The flag test catches one
        // that was unloaded meanwhile. In either case the spawned animal goes away with its
        // camera.
        if (this == null || _iconCamera == null || !IsAnimalLoading)
        {
            freeCamera();
            return;
        }

        if (animal != null)
        {
            AnimalController controller = animal.GetComponent<AnimalController>();
            if (controller != null)
            {
                controller.UpdateAppearance(_animalName, _hatName, true, _specialProp);
                controller.LoadHat(_hatName);
            }
        }

        _renderTexture = Util.NewRenderTexture(TextureSize, TextureSize, true);
        if (_iconCamera.Camera != null && _iconCamera.CameraSingleFrame != null)
        {
            _iconCamera.CameraSingleFrame.PostRenderEvent.Register(onRendered);
            _iconCamera.Camera.targetTexture = _renderTexture;
            _iconCamera.Camera.enabled = true;
        }
        else
        {
            // Without a camera to render, the texture is handed on as it stands.
            onRendered();
        }
    }

    private void onRendered()
    {
        freeCamera();
        RenderTexture texture = _renderTexture;
        // Clearing the field passes ownership on, so OnDestroy will not free this texture again.
        _renderTexture = null;
        if (this != null && IsAnimalLoading)
        {
            // Upload counts this icon's use and hands the texture to the icons waiting on the code.
            AnimalIconManager.instance.Upload(DisplayCode, texture);
            setTexture(texture);
        }
        else
        {
            // No icon wants the texture any more, so it is freed here rather than leaked.
            Util.FreeRenderTexture(ref texture);
        }
    }

    /// <summary>
    /// Shows a texture AnimalIconManager already holds, counting this icon as one of its users.
    /// </summary>
    public void ApplyAnimalRenderTexture(RenderTexture texture)
    {
        // The increment is matched by the Decrement in Unload once _hasTexture is set.
        AnimalIconManager.instance.Increment(DisplayCode);
        setTexture(texture);
    }

    private void setTexture(RenderTexture texture)
    {
        IsAnimalLoading = false;
        _hasTexture = true;
        if (AnimalImage != null)
        {
            AnimalImage.texture = texture;
        }
    }

    public void Unload()
    {
        // The flags make a second Unload do nothing, so the manager is never decremented twice.
        if (IsAnimalLoading)
        {
            IsAnimalLoading = false;
            AnimalIconManager.instance.Remove(this);
        }

        if (_hasTexture)
        {
            _hasTexture = false;
            AnimalIconManager.instance.Decrement(DisplayCode);
        }

        if (AnimalImage != null)
        {
            AnimalImage.texture = null;
        }
    }

    public void SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    private void freeCamera()
    {
        if (_iconCamera != null)
        {
            if (_iconCamera.CameraSingleFrame != null)
            {
                // Unregistering stops a later render from calling onRendered again before the
                // deferred Destroy takes effect.
                _iconCamera.CameraSingleFrame.PostRenderEvent.UnRegister(onRendered);
            }
            Destroy(_iconCamera.gameObject);
            _iconCamera = null;
        }
    }

    void OnDestroy()
    {
        Unload();
        freeCamera();
        // The field is still set only if the icon is destroyed between creating the texture and
        // its render.
        if (_renderTexture != null)
        {
            Util.FreeRenderTexture(ref _renderTexture);
        }
    }
}
