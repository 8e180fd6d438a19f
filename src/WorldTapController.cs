using UnityEngine;

/// <summary>
/// Turns a tap off the UI into a touch on the world: the ray through the touch (CameraManager.ScreenToRay) finds the
/// nearest collider; a map node under it is tapped (OnTap) and, when the finger lifts on it, selected
/// (GameManager.SelectNode); anything else gets OnTouchDown, or OnTouchDown_NonInteractive while the game is not
/// interactive (a menu, an action or a tutorial holds it).
/// </summary>
public class WorldTapController : MonoBehaviour
{
	public static WorldTapController instance = null;

	MapNode _touchedNode = null;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Log.Warning(this, "Multiple WorldTapController detected.");
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && !InputController.TouchingUI)
		{
			_touchedNode = null;
			RaycastHit hit;
			if (Physics.Raycast(CameraManager.ScreenToRay(Input.mousePosition), out hit))
			{
				MapNode node = hit.collider.GetComponentInParent<MapNode>();
				if (node != null)
				{
					_touchedNode = node;
					node.OnTap();
				}
				else
				{
					hit.collider.gameObject.SendMessage(GameManager.IsInteractive() ? "OnTouchDown" : "OnTouchDown_NonInteractive", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0) && _touchedNode != null)
		{
			// A tap lifted on the node it began on selects it; a drag off it selects nothing.
			RaycastHit hit;
			MapNode node = _touchedNode;
			_touchedNode = null;
			if (node != null && GameManager.IsInteractive() && node.CanSelect() &&
				Physics.Raycast(CameraManager.ScreenToRay(Input.mousePosition), out hit) && hit.collider.GetComponentInParent<MapNode>() == node)
			{
				GameManager.SelectNode(node);
			}
		}
	}
}
