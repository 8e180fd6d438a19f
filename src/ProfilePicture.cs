/*
 * Shows a friend's profile texture as a sprite on this object's SpriteRenderer or, failing that,
 * its UI Image. Init must run first. If the texture is already loaded, the sprite is built at
 * once. Otherwise a completion handler is registered and loading starts. That handler is removed
 * when loading completes or when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicture : MonoBehaviour
{
	private SpriteRenderer _renderer;

	private Image _image;

	private SocialFriend _friend;

	public void Init(SocialFriend friend)
	{
		_friend = friend;
		_renderer = GetComponent<SpriteRenderer>();
		_image = GetComponent<Image>();
		setProfilePicture();
	}

	private void setProfilePicture()
	{
		if (_friend != null && _friend.ImageLoader != null)
		{
			if (_friend.ImageLoader.LoadedObject != null)
			{
				Texture2D loadedObject = _friend.ImageLoader.LoadedObject;
				// The sprite covers the whole texture, so a 128x128 texture gives
				// Rect(0,0,128,128), and default(Vector2) puts the pivot at the bottom-left
				// corner.
				Sprite sprite = Sprite.Create(loadedObject, new Rect(0f, 0f, loadedObject.width, loadedObject.height), default(Vector2));
				// When both components exist, only the SpriteRenderer gets the sprite.
				if (_renderer != null)
				{
					_renderer.sprite = sprite;
				}
				else if (_image != null)
				{
					_image.sprite = sprite;
				}
			}
			else
			{
				_friend.ImageLoader.LoadCompletedEvent.Register(successLoadImage);
				_friend.ImageLoader.LoadObject();
			}
		}
	}

	private void successLoadImage(bool flag, ILoader<Texture2D> loader)
	{
		// Unregisters before doing any work so this handler runs once per load. The flag argument
		// is never read, and success is judged only by a non-null texture.
		_friend.ImageLoader.LoadCompletedEvent.UnRegister(successLoadImage);
		if (loader != null && loader.LoadedObject != null)
		{
			Texture2D loadedObject = _friend.ImageLoader.LoadedObject;
			Sprite sprite = Sprite.Create(loadedObject, new Rect(0f, 0f, loadedObject.width, loadedObject.height), default(Vector2));
			if (_renderer != null)
			{
				_renderer.sprite = sprite;
			}
			else if (_image != null)
			{
				_image.sprite = sprite;
			}
		}
	}

	private void OnDestroy()
	{
		if (_friend != null && _friend.ImageLoader != null)
		{
			// Stops a load that finishes after destruction from calling back into this destroyed
			// component.
			_friend.ImageLoader.LoadCompletedEvent.UnRegister(successLoadImage);
		}
	}
}
