/*
 * Drives one item in the animal streak strip. Init places the item at index * 35 along the content
 * and shows a lock if the animal is not unlocked. Each frame, Update measures how far this item is
 * from the content's centre and scales the icon and lock accordingly. It also loads the animal
 * image within a 95-unit window and unloads it outside that window. A static counter shared by all
 * instances limits how many images are loaded at once, and Pressed selects the item and slides the
 * content to centre it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AnimalStreakSelectButton : MonoBehaviour
{
	public GameObject SelectedImage;
    public AnimalIcon Animal;
    public GameObject Lock;

	private String _animalName;
	private RenderTexture _renderAnimalTexture;
	private AnimalStreakContentSubway _streakContent;
	private RectTransform _content;
	public float X;
	public int Index;

    public String AnimalName { get { return _animalName; } }
	private bool _isAnimalLoaded;

	private const int MaxLoadCount = 5;
	/// <summary>
	/// Loading is allowed while this shared count is at most 5, so up to six items can hold a
	/// loaded image at once. ResetCount sets it back to zero.
	/// </summary>
	private static int _currentLoadCount;

	public void Init(AnimalStreakContentSubway streakContent, string animalName, int index)
	{
		this.Index = index;
		// This is the same 35-unit step that AnimalStreakScroll uses to pick the nearest item.
		this.X = index* 35;
		this._streakContent = streakContent;
		this._content = streakContent.ContentTransform;
		this._animalName = animalName;
		bool isUnlocked = PlayerState.IsAnimalUnlocked(animalName);
        if (!isUnlocked)
		{
			Lock.SetActive(true);
		}
	}

	public static void ResetCount()
    {
		_currentLoadCount = 0;
    }

	private void loadAnimalRenderTexture()
	{
		if (Animal != null)
		{
			PlayerData playerData = new PlayerData("local", PlayerState.MaxLevelCompleted, _animalName, PlayerState.GetFavoriteHat(_animalName), string.Empty, PlayerState.IsSpecialProp(_animalName));
			Animal.Init(playerData, !PlayerState.IsAnimalUnlocked(_animalName));
		}
	}

	public void Update()
	{
		if (_content != null)
		{
			// The content sits at -X when this item is centred, so diffX is this item's distance
			// from the centre.
			float currentX = -_content.anchoredPosition.x;

			float diffX = Mathf.Abs(currentX - X);

			float diffPosToChangeSize = 70;
			float distanceCloserToSmaller = 0.5f;
			float sizeToAdd = 0.75f;

			float maxPosToLoad = 95;

			if (diffX >= diffPosToChangeSize)
            {
				setScale(distanceCloserToSmaller);
            }
			else
            {
				// Scale grows linearly from 0.5 at 70 units to 1.25 when centred. For example,
				// diffX 35 gives 0.5 + 0.5 * 0.75 = 0.875.
				float newScale = distanceCloserToSmaller + (1 - diffX / diffPosToChangeSize) * sizeToAdd;
				setScale(newScale);
            }

			if (diffX < maxPosToLoad)
            {
				LoadAnimalImage();
            }
			else
            {
				UnloadAnimalImage();
            }

			// Spins the image at 45 degrees per second while the icon reports it is loading.
			// LoadAnimalImage resets the rotation when a load starts.
			if(Animal != null && Animal.IsAnimalLoading) {
				Animal.AnimalImage.gameObject.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, Mathf.Repeat (Time.time * 45, 360)));
			}
		}
	}

	private void LoadAnimalImage()
	{
		// _isAnimalLoaded stops repeated frames from loading or counting twice. The counter is
		// decremented only in UnloadAnimalImage, so increments and decrements stay paired.
		if (!_isAnimalLoaded && _currentLoadCount <= MaxLoadCount)
        {
			_isAnimalLoaded = true;
			_currentLoadCount++;
			loadAnimalRenderTexture();
			Animal.AnimalImage.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		}
	}

	private void UnloadAnimalImage()
	{
		if (_isAnimalLoaded)
		{
			_isAnimalLoaded = false;
			_currentLoadCount--;
			Animal.Unload();
		}
	}

	private void setScale(float scale)
    {
		if (Animal != null)
		{
			Animal.SetScale(scale);
		}
		if (Lock != null)
		{
			Lock.transform.localScale = Vector3.one * scale;
		}
	}

	public void Pressed(bool skip = false)
	{
		if (_streakContent != null)
        {
			// Cancels any slide already running on the shared content, including one started by
			// another item, before starting a new one.
			LeanTween.cancel(_content.gameObject);
			_streakContent.LoadDetails(this, _animalName);
			float initX = _content.anchoredPosition.x;
			float currentY = _content.anchoredPosition.y;
			float animTime = 0.5f;
			
			if (skip)
			{
				animTime = 0;
            }
			if (skip)
			{
				_content.anchoredPosition = new Vector2(-X, currentY);
			}
            else
			{
				// Eases content x from where it is now to -X over 0.5 s, keeping y fixed. With
				// skip set, the content jumps there at once instead.
				LeanTween.value(_content.gameObject, initX, -X, animTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
				{
					_content.anchoredPosition = new Vector2(val, currentY);
				});
			}
		}
	}
}
