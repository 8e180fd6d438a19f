using UnityEngine;
using UnityEngine.UI;

public class LoadImageFromBytes : MonoBehaviour
{
    public RawImage MainImage;
    public string ResourceLocation = string.Empty;

    private Texture2D _tex;

    private void Start()
    {
        if (MainImage != null && !string.IsNullOrEmpty(ResourceLocation))
        {
            // load text file bytes
            TextAsset img = Resources.Load(ResourceLocation) as TextAsset;
            if (img != null)
            {
                // create the blank texture
                _tex = new Texture2D(0, 0, TextureFormat.RGB24, false);

                // convert the resource to a texture
                ImageConversion.LoadImage(_tex, img.bytes);
                if (_tex != null)
                {
                    MainImage.texture = _tex;
                }

                // close out the resource
                Resources.UnloadAsset(img);
            }
        }
    }

    private void OnDestroy()
    {
        // destroy the texture on the way out
        if (_tex != null)
        {
            // Textures created at runtime are not freed with the component and must be destroyed
            // explicitly.
            Destroy(_tex);
        }
        if (MainImage != null)
        {
            MainImage.texture = null;
        }
    }


}
