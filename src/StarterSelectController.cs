/*
 * Runs the starter selection menu. Start sets the game state to STARTER, points the canvas at the
 * camera, initialises paging and each StarterController, and spins the selection sprite forever.
 * When a scroll starts, the sprite hides. When a choice reports through AnimalChanged, its ID is
 * stored in SelectedAnimal and the sprite pops back. SelectPressed favorites SelectedAnimal, hides
 * the button and pops the menu. Device orientation changes move the canvas.
 */
using UnityEngine;

public class StarterSelectController : MonoBehaviour
{
	public Canvas MainCanvas;
	public ScrollPaging ScrollPage;
	public StarterController[] AnimalChoices;
	public GameObject SelectButton;
	public GameObject SelectionSprite;

	[HideInInspector] public string SelectedAnimal = string.Empty;

	private bool _testSelect = false;

	private void Start()
	{
		GameManager.State = GameState.STARTER;

		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetCamera();
		}

		if (ScrollPage != null)
		{
			ScrollPage.Init(1);
			ScrollPage.RegisterForScrollStartEvent(ScrollStarted);
		}

		if (SelectionSprite != null)
		{
			// A repeat of -1 loops the spin without end, so OnDestroy must cancel it.
			LeanTween.rotateAroundLocal(SelectionSprite, Vector3.back, 360f, 10f)
				.setRepeat(-1);
		}

        if (AnimalChoices != null)
        {
            for (int i = 0; i < AnimalChoices.Length; i++)
            {
                // Each Init runs a scroll-end check right away, so AnimalChanged can fire inside
                // this loop.
                AnimalChoices[i].Init(ScrollPage, this);
            }
        }

		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);
		}
	}

	void SetOrientation(bool portrait)
	{
		// Portrait puts the canvas at depth 750, and landscape at 600 and 10 units higher.
		float newPos = 750f;
		float yoff = 0.0f;
		if (!portrait)
		{
			newPos = 600f;
			yoff = 10f;	//put it closer to the middle of the screen!
		}
		MainCanvas.transform.localPosition = new Vector3(0f, yoff, newPos);
	}

	private void ScrollStarted()
	{
		if (SelectionSprite != null)
		{
			SelectionSprite.SetActive(false);
			// Zero scale lets AnimalChanged grow the sprite from nothing.
			SelectionSprite.transform.localScale = Vector3.zero;
		}
	}

	public void SelectPressed()
	{
		// If no choice has reported yet, SelectedAnimal is still empty here.
		PlayerState.FavoriteCreature(SelectedAnimal);

		if (SelectButton != null)
		{
			SelectButton.gameObject.SetActive(false);
		}

		if (_testSelect)
		{
			GameManager.State = GameState.WORLD;
		}

		MenuManager.PopMenu(gameObject, 0.1f, false);
	}

	public void AnimalChanged(string animName)
	{
		SelectedAnimal = animName;

		if (SelectionSprite != null)
		{
			SelectionSprite.SetActive(true);
			
			LeanTween.scale(SelectionSprite, Vector3.one, 0.5f)
				.setEase(LeanTweenType.easeOutBack);
		}
	}
    
    private void OnDestroy()
    {
        if (ScrollPage != null)
		{
			ScrollPage.UnregisterForScrollStartEvent(ScrollStarted);
		}

		if (SelectionSprite != null)
		{
			LeanTween.cancel(SelectionSprite);
		}

		if (DeviceManager.instance != null)
		{
			// This removes the orientation handler registered in Start.
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
		}
    }
}
