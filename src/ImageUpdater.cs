using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a profile picture on a UI Image once its loader has the texture, loading it if needed.
/// </summary>
public class ImageUpdater : MonoBehaviour
{
    public Image TargetImage;

    private ILoader<Texture2D> _loader;

    public void SetImageFromLoader(ILoader<Texture2D> loader)
    {
        unregister();
        _loader = loader;
        if (_loader != null)
        {
            if (_loader.LoadedObject != null)
            {
                apply(_loader.LoadedObject);
            }
            else
            {
                // Registered before LoadObject so a completion raised during that call is caught.
                _loader.LoadCompletedEvent.Register(onLoaded);
                _loader.LoadObject();
            }
        }
    }

    private void onLoaded(bool success, ILoader<Texture2D> loader)
    {
        unregister();
        if (success && loader != null && loader.LoadedObject != null)
        {
            apply(loader.LoadedObject);
        }
    }

    protected virtual void apply(Texture2D texture)
    {
        if (TargetImage != null)
        {
            TargetImage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2());
        }
    }

    private void unregister()
    {
        if (_loader != null)
        {
            _loader.LoadCompletedEvent.UnRegister(onLoaded);
        }
    }

    void OnDestroy()
    {
        unregister();
    }
}
