/*
 * Sets up a loaded park object: Init puts it on the World layer and adds a flat box collider, or
 * disables it when data is null; touches on the park deselect the status menu's animal.
 */
using UnityEngine;

public class SafariParkController : MonoBehaviour 
{
	public SafariParkController()
	{

	}

    public void Init(SafariData data)
    {
        if(data != null)
        {
            Util.SetLayerAll(gameObject, LayerMask.NameToLayer("World"));

            // add a collider to prevent the user from rotating the camera when zoomed in.
            BoxCollider box = gameObject.AddComponent<BoxCollider>();
            if (box != null)
            {
                // The box spans 100 by 100 units and is 1 unit thick, centred 5 units below the
                // park origin.
                box.center = new Vector3(0, -5f, 0);
                box.size = new Vector3(100f, 1f, 100f);
            }
        }
        else
        {
            Log.Error(this, "Safari Park has null data.");
            gameObject.SetActive(false);
        }

    }

    void OnTouchDown()
    {
        if (StatusMenu.instance != null && InputController.TouchingUI == false && 
            TutorialManager.IsPlayingSafariOutro(false) == false)
        {
            StatusMenu.instance.AnimalDeselected();
        }
    }

    void OnTouchDown_NonInteractive()
    {
        OnTouchDown();
    }
}
