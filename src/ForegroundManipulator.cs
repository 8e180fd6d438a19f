/*
 * Lifts chosen UI elements above the tutorial overlay and puts them back afterwards.
 * MoveToForegroundCanvas looks up the element for a MoveableTutorialItem, wraps it in a new
 * sorting-override canvas created under its old parent, and records the pair in _movedItems. A
 * single shared arrow can be attached to the lifted element. RestoreAllItemsToOriginalHierarchy
 * reverses every recorded move and destroys the wrapper canvases; it must run before the same item
 * can be moved again. Between those calls, DeviceManager orientation events show or hide the
 * recorded objects for the current orientation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForegroundManipulator : MonoBehaviour
{
	/// <summary>
	/// Pairs each moved object with the wrapper canvas that now parents it, one pair per
	/// orientation. Either pair may be null.
	/// </summary>
	public class ForegroundValueLinker
	{
		public Canvas PortraitCanvas { get; private set; }
		public RectTransform PortraitMovedObject { get; private set; }
		public Canvas LandscapeCanvas { get; private set; }
		public RectTransform LandscapeMovedObject { get; private set; }

		public ForegroundValueLinker
		(
			Canvas portraitCanvas, RectTransform portraitObject,
			Canvas landscapeCanvas, RectTransform landscapeObject
		)
		{
			PortraitCanvas = portraitCanvas;
			PortraitMovedObject = portraitObject;
			LandscapeCanvas = landscapeCanvas;
			LandscapeMovedObject = landscapeObject;
		}
	}

	public enum MoveableTutorialItem
	{
		Invalid = 0,

		// Booster Stuff
		RocketBooster,
		LineBooster,
		RainbowBooster,

		// The onscreen event button
		EventButton,

		// Join (join a pack component)
		JoinAClanButton,
		JoinBrowseButton,
		JoinSearchButton,
		JoinCreateButton,
		
		///Chat Pack
		ChatRequestButton,
		ChatGiftingPanel,
		PowerupRequestButton,

		//Safari
		SafariButton,
		SafariCurrency,
		SafariSign,
		SafariSignPurchase,
		SafariExitButton,
		SafariMapButton,

		BoosterMeter,
		BoosterMeterNoArrow,

		JournalButton,
		MultiTaskAnimalButton,
		AnimalSelectButton,
		MultiTaskCloseButton,

		MapPlayButton
	}

	[Header("Prefabs")]
	public GameObject ArrowPrefab;

	[Header("Boosters")]
	public RectTransform PortraitRocketBooster;
	public RectTransform PortraitLineBooster;
	public RectTransform PortraitRainbowBooster;
	public RectTransform LandscapeRocketBooster;
	public RectTransform LandscapeLineBooster;
	public RectTransform LandscapeRainbowBooster;
	public RectTransform AnimalBoosterMeter;

	[Header("Pack Tutorial")]
	public RectTransform PackButton;
	public RectTransform JoinAPackButton;
	public RectTransform BrowsePackButton;
	public RectTransform SearchPackButton;
	public RectTransform CreatePackButton;

	[Header("Chat Tutorial")]
	public RectTransform RequestButton;
	public RectTransform PowerupRequest;
	public RectTransform GiftingPanel;

	[Header("Safari Tutorial")]
	public RectTransform PortraitSafariButton;
	public RectTransform LandscapeSafariButton;

	public RectTransform SafariCurrencyPanel;
	public RectTransform SafariSignPanel;
	public RectTransform SafariPurchaseButton;
	public RectTransform SafariCloseButton;
	public RectTransform SafariMapButton;
	public RectTransform SafariFavoriteButton;

	public RectTransform JournalButton;
	public RectTransform MultiTaskAnimalButton;
	public RectTransform AnimalSelectButton;
	public RectTransform MultiTaskCloseButton;

	public RectTransform MapPlayButton;

	/// <summary>
	/// Holds one entry per item currently in the foreground. The key check stops an item from being
	/// wrapped twice, and restore clears the dictionary.
	/// </summary>
	private Dictionary<MoveableTutorialItem, ForegroundValueLinker> _movedItems = new Dictionary<MoveableTutorialItem, ForegroundValueLinker>();

	private GameObject _arrow;
	/// <summary>
	/// Sibling index recorded by the latest moveToForeground call. Restore applies this one value
	/// to every portrait object it puts back.
	/// </summary>
	private int _prevChildIndex;

	void Start()
	{
		if (DeviceManager.instance != null)
		{
			// Registered here and unregistered in OnDestroy, so SetOrientation stops receiving
			// events once this component is gone.
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);
		}
	}

	void OnDestroy()
	{
		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
		}
	}

	/// <summary>
	/// Moves an item to the foreground canvas with the default arguments
	/// </summary>
	/// <param name="item">The item you want to move</param>
	public void MoveToForegroundCanvas(MoveableTutorialItem item)
	{
		// Only the three boosters and BoosterMeter get an arrow by default. BoosterMeterNoArrow
		// maps to the same meter without one.
		bool showArrow = false;
		if (item == MoveableTutorialItem.RocketBooster ||
			item == MoveableTutorialItem.LineBooster ||
			item == MoveableTutorialItem.RainbowBooster ||
			item == MoveableTutorialItem.BoosterMeter)
		{
			showArrow = true;
		}

		MoveToForegroundCanvas(item, showArrow);
	}

	private Vector3 getArrowOffset(MoveableTutorialItem item)
	{
		Vector3 offset = Vector3.zero;
		if (item == MoveableTutorialItem.BoosterMeter)
		{
			// Lifts the arrow 100 units above the meter in anchored position; every other item
			// gets a zero offset.
			offset = new Vector3(0.0f, 100.0f, 0.0f);
		}

		return offset;
	}

	/// <summary>
	/// Moves an item to the foreground canvas with optional arguments
	/// </summary>
	/// <param name="item">The item you want to move</param>
	public void MoveToForegroundCanvas(MoveableTutorialItem item, bool hasArrow)
	{
		bool alreadyMoved = _movedItems.ContainsKey(item);
		Assert.That(!alreadyMoved, "The canvas manipulator is trying to move an already moved object!");

		// After a duplicate move trips the assert, link stays null. No second wrapper is made and
		// no arrow is shown.
		ForegroundValueLinker link = null;
		if (!alreadyMoved)
		{
			// Always looks up the portrait object, whatever the device orientation, so only the
			// portrait fields of the link are filled.
			RectTransform objectToMove = GetGameObject(item, false);

			if (objectToMove != null)
			{
				Transform prevParent = objectToMove.parent;
				// An object with no parent is skipped and never recorded. IsOnForegroundLayer then
				// stays false for it, and no arrow appears.
				if (prevParent != null)
				{
					Canvas foregroundCanvas = createWrapperCanvas(prevParent.GetComponent<RectTransform>());
					moveToForeground(foregroundCanvas, objectToMove);
					link = new ForegroundValueLinker(foregroundCanvas, objectToMove, null, null);
					_movedItems.Add(item, link);
				}
			}
		}

		if (hasArrow)
		{
			showArrow(link, getArrowOffset(item));
		}
	}

	/// <summary>
	/// Gets the transform of the item that we're trying to use
	/// </summary>
	/// <param name="item">The item you want to get</param>
	/// <returns>The transform of that item</returns>
	public Transform GetTransform(MoveableTutorialItem item)
	{
		// Falls back to portrait when no DeviceManager exists. Unlike the move path, this lookup
		// honors the current orientation.
		bool isLandscape = false;
		if (DeviceManager.instance != null)
		{
			isLandscape = !DeviceManager.instance.IsOnPortrait();
		}

		return GetGameObject(item, isLandscape);
	}

	private void moveToForeground(Canvas foregroundCanvas, RectTransform itemToMove)
	{
		// The activeInHierarchy value is captured before reparenting and written back as the
		// object's own active flag. An object hidden only by an inactive ancestor therefore ends
		// up deactivated itself.
		bool objectActive = itemToMove.gameObject.activeInHierarchy;

		RectTransform foregroundCanvasTransform = foregroundCanvas.GetComponent<RectTransform>();
		if (foregroundCanvasTransform != null)
		{
			_prevChildIndex = itemToMove.GetSiblingIndex();
			// Passing false for worldPositionStays keeps the anchored layout values. Because the
			// wrapper fills the old parent exactly, the object lands where it was.
			itemToMove.SetParent(foregroundCanvasTransform, false);
			itemToMove.gameObject.SetActive(objectActive);
		}	
	}

	/// <summary>
	/// Makes the wrapper a child of the old parent, stretched to cover it with zero offsets. Its
	/// GraphicRaycaster lets the lifted object still take clicks. The overriding sort order 20 on
	/// the AboveFTUE sorting layer draws it above the overlay.
	/// </summary>
	private Canvas createWrapperCanvas(RectTransform originalTransform)
	{
		GameObject newFsCanvas = new GameObject("ForegroundCanvas");
		Canvas fsCanv = newFsCanvas.AddComponent<Canvas>();
		newFsCanvas.AddComponent<GraphicRaycaster>();

		newFsCanvas.transform.SetParent(originalTransform, false);
		newFsCanvas.layer = LayerMask.NameToLayer("UI");
		newFsCanvas.SetActive(true);

		RectTransform rt = newFsCanvas.GetComponent<RectTransform>();
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.pivot = new Vector2(0.5f, 0.5f);
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;

		fsCanv.overrideSorting = true;
		fsCanv.sortingOrder = 20;
		fsCanv.sortingLayerName = "AboveFTUE";

		return fsCanv;
	}

	public bool IsOnForegroundLayer(MoveableTutorialItem item)
	{
		return _movedItems.ContainsKey(item);
	}

	/// <summary>
	/// Restores everything to its original hierarchy - this is pretty imporant to do
	/// every time you're done with this
	/// </summary>
	public void RestoreAllItemsToOriginalHierarchy()
	{
		// Once the dictionary is cleared, a second call in a row does nothing.
		if (_movedItems.Count > 0)
		{
			List<GameObject> oldCanvases = new List<GameObject>();
			foreach (ForegroundValueLinker link in _movedItems.Values)
			{
				if (link != null)
				{
					// portraits
					if (link.PortraitCanvas != null)
					{
						Transform canvasTransform = link.PortraitCanvas.transform;
						// Reparenting to the wrapper's parent takes the object out of the wrapper
						// before that wrapper is destroyed. The object is then forced active,
						// whatever its state before the move.
						link.PortraitMovedObject.SetParent(canvasTransform.parent);
						link.PortraitMovedObject.SetSiblingIndex(_prevChildIndex);
						link.PortraitMovedObject.gameObject.SetActive(true);
						// When the shared arrow sits on this object, detaching it parks it under
						// the manipulator for the next showArrow call.
						if (_arrow != null && _arrow.transform.parent == link.PortraitMovedObject.transform)
						{
							hideArrow();
						}

						if (!oldCanvases.Contains(link.PortraitCanvas.gameObject))
						{
							oldCanvases.Add(link.PortraitCanvas.gameObject);
						}
					}

					// landscapes
					if (link.LandscapeCanvas != null)
					{
						Transform canvasTransform = link.LandscapeCanvas.transform;
						link.LandscapeMovedObject.SetParent(canvasTransform.parent);
						// Landscape objects take the wrapper's own sibling index, which puts them
						// where the wrapper sat in the old parent.
						link.LandscapeMovedObject.SetSiblingIndex(canvasTransform.GetSiblingIndex());
						link.LandscapeMovedObject.gameObject.SetActive(true);

						if (!oldCanvases.Contains(link.LandscapeCanvas.gameObject))
						{
							oldCanvases.Add(link.LandscapeCanvas.gameObject);
						}
					}
				}
			}

			// Wrappers are destroyed only after every object has been moved out of them. The list
			// of unique canvases keeps any wrapper from being destroyed twice.
			foreach (GameObject oldCanvas in oldCanvases)
			{
				Destroy(oldCanvas);
			}
			
			oldCanvases.Clear();
			_movedItems.Clear();
		}
	}

	/// <summary>
	/// Maps an item to its inspector reference for the given orientation. It returns null and logs
	/// an error for unmapped items: Invalid in both orientations, and both booster-meter items in
	/// landscape. As a side effect of the lookup, EventButton switches the pack button's idle
	/// animation on and JoinAClanButton switches it off.
	/// </summary>
	private RectTransform GetGameObject(MoveableTutorialItem item, bool isLandscape)
	{
		RectTransform retVal = null;
		if (isLandscape)
		{
			switch (item)
			{
				case MoveableTutorialItem.RocketBooster:
					retVal = LandscapeRocketBooster;
					break;
				case MoveableTutorialItem.LineBooster:
					retVal = LandscapeLineBooster;
					break;
				case MoveableTutorialItem.RainbowBooster:
					retVal = LandscapeRainbowBooster;
					break;
				case MoveableTutorialItem.EventButton:
					retVal = PackButton;
					if (PackButton != null && PackButton.GetComponent<ButtonAnimation>() != null)
					{
						PackButton.GetComponent<ButtonAnimation>().UpdateHasIdle(true);
					}
					break;
				case MoveableTutorialItem.JoinAClanButton:
					retVal = JoinAPackButton;
					if (PackButton != null && PackButton.GetComponent<ButtonAnimation>() != null)
					{
						PackButton.GetComponent<ButtonAnimation>().UpdateHasIdle(false);
					}
					break;
				case MoveableTutorialItem.JoinBrowseButton:
					retVal = BrowsePackButton;
					break;
				case MoveableTutorialItem.JoinSearchButton:
					retVal = SearchPackButton;
					break;
				case MoveableTutorialItem.JoinCreateButton:
					retVal = CreatePackButton;
					break;
				case MoveableTutorialItem.ChatRequestButton:
					retVal = RequestButton;
					break;
				case MoveableTutorialItem.PowerupRequestButton:
					retVal = PowerupRequest;
					break;
				case MoveableTutorialItem.ChatGiftingPanel:
					retVal = GiftingPanel;
					break;
				case MoveableTutorialItem.SafariButton:
					retVal = PortraitSafariButton;
					break;
				case MoveableTutorialItem.SafariCurrency:
					retVal = SafariCurrencyPanel;
					break;
				case MoveableTutorialItem.SafariSign:
					retVal = SafariSignPanel;
					break;
				case MoveableTutorialItem.SafariSignPurchase:
					retVal = SafariPurchaseButton;
					break;
				case MoveableTutorialItem.SafariExitButton:
					retVal = SafariCloseButton;
					break;
				case MoveableTutorialItem.SafariMapButton:
					retVal = SafariMapButton;
					break;
				case MoveableTutorialItem.JournalButton:
					retVal = JournalButton;
					break;
				case MoveableTutorialItem.MultiTaskAnimalButton:
					retVal = MultiTaskAnimalButton;
					break;
				case MoveableTutorialItem.AnimalSelectButton:
					retVal = AnimalSelectButton;
					break;
				case MoveableTutorialItem.MultiTaskCloseButton:
					retVal = MultiTaskCloseButton;
					break;
				case MoveableTutorialItem.MapPlayButton:
					retVal = MapPlayButton;
					break;
				default:
					Log.Error(this, "Invalid moveableobject: " + item);
					break;
			}
		}
		else
		{
			switch (item)
			{
				case MoveableTutorialItem.BoosterMeter:
				case MoveableTutorialItem.BoosterMeterNoArrow:
					retVal = AnimalBoosterMeter;
					break;
				case MoveableTutorialItem.RocketBooster:
					retVal = PortraitRocketBooster;
					break;
				case MoveableTutorialItem.LineBooster:
					retVal = PortraitLineBooster;
					break;
				case MoveableTutorialItem.RainbowBooster:
					retVal = PortraitRainbowBooster;
					break;
				case MoveableTutorialItem.EventButton:
					retVal = PackButton;
					if (PackButton != null && PackButton.GetComponent<ButtonAnimation>() != null)
					{
						PackButton.GetComponent<ButtonAnimation>().UpdateHasIdle(true);
					}
					break;
				case MoveableTutorialItem.JoinAClanButton:
					retVal = JoinAPackButton;
					if (PackButton != null && PackButton.GetComponent<ButtonAnimation>() != null)
					{
						PackButton.GetComponent<ButtonAnimation>().UpdateHasIdle(false);
					}
					break;
				case MoveableTutorialItem.JoinBrowseButton:
					retVal = BrowsePackButton;
					break;
				case MoveableTutorialItem.JoinSearchButton:
					retVal = SearchPackButton;
					break;
				case MoveableTutorialItem.JoinCreateButton:
					retVal = CreatePackButton;
					break;
				case MoveableTutorialItem.ChatRequestButton:
					retVal = RequestButton;
					break;
				case MoveableTutorialItem.PowerupRequestButton:
					retVal = PowerupRequest;
					break;
				case MoveableTutorialItem.ChatGiftingPanel:
					retVal = GiftingPanel;
					break;
				case MoveableTutorialItem.SafariButton:
					retVal = PortraitSafariButton;
					break;
				case MoveableTutorialItem.SafariCurrency:
					retVal = SafariCurrencyPanel;
					break;
				case MoveableTutorialItem.SafariSign:
					retVal = SafariSignPanel;
					break;
				case MoveableTutorialItem.SafariSignPurchase:
					retVal = SafariPurchaseButton;
					break;
				case MoveableTutorialItem.SafariExitButton:
					retVal = SafariCloseButton;
					break;
				case MoveableTutorialItem.SafariMapButton:
					retVal = SafariMapButton;
					break;
				case MoveableTutorialItem.JournalButton:
					retVal = JournalButton;
					break;
				case MoveableTutorialItem.MultiTaskAnimalButton:
					retVal = MultiTaskAnimalButton;
					break;
				case MoveableTutorialItem.AnimalSelectButton:
					retVal = AnimalSelectButton;
					break;
				case MoveableTutorialItem.MultiTaskCloseButton:
					retVal = MultiTaskCloseButton;
					break;
				case MoveableTutorialItem.MapPlayButton:
					retVal = MapPlayButton;
					break;
				default:
					Log.Error(this, "Invalid moveableobject: " + item);
					break;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Shows only the objects for the new orientation: landscape objects are active when
	/// isLandscape is true, portrait objects otherwise.
	/// </summary>
	private void SetOrientation(bool isLandscape)
	{
		if (_movedItems != null && _movedItems.Count > 0)
		{
			foreach (ForegroundValueLinker val in _movedItems.Values)
			{
				if (val.LandscapeMovedObject != null)
				{
					val.LandscapeMovedObject.gameObject.SetActive(isLandscape);
				}

				if (val.PortraitMovedObject != null)
				{
					val.PortraitMovedObject.gameObject.SetActive(!isLandscape);
				}
			}
		}
	}

	/// <summary>
	/// Creates the arrow from ArrowPrefab on first use and reuses that one instance afterwards. It
	/// parents the arrow to the link's portrait object at the given offset. A null link, as after a
	/// duplicate or failed move, shows nothing.
	/// </summary>
	private void showArrow(ForegroundValueLinker link, Vector3 offset)
	{
		if (link != null)
		{
			if (_arrow == null && ArrowPrefab != null)
			{
				_arrow = Instantiate(ArrowPrefab);
			}

			if (_arrow != null)
			{
				_arrow.SetActive(true);
				_arrow.transform.SetParent(link.PortraitMovedObject, false);
				_arrow.GetComponent<RectTransform>().anchoredPosition3D = offset;
			}
		}
	}

	/// <summary>
	/// Parks the arrow under this component and deactivates it instead of destroying it, so
	/// showArrow can reuse it.
	/// </summary>
	private void hideArrow()
	{
		if (_arrow != null)
		{
			_arrow.transform.SetParent(transform, false);
			_arrow.SetActive(false);
		}
	}
}
