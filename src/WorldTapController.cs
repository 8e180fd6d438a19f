using UnityEngine;

/// <summary>
/// Turns a tap off the UI into a touch on the world: the ray through the touch (CameraManager.ScreenToRay, or the park
/// screen's camera while it shows a park) finds the nearest collider. While the game is not interactive (a menu, an action, the board) what it meets gets
/// OnTouchDown_NonInteractive; otherwise a map node hit by its own collider is tapped (OnTap) and, when the finger lifts
/// on it, selected (GameManager.SelectNode), and anything else (a chest standing on a node too) gets OnTouchDown.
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
			if (Physics.Raycast(ScreenToRay(Input.mousePosition), out hit))
			{
				MapNode node = hit.collider.GetComponent<MapNode>();
				if (!GameManager.IsInteractive())
				{
					hit.collider.gameObject.SendMessage("OnTouchDown_NonInteractive", SendMessageOptions.DontRequireReceiver);
				}
				else if (node != null)
				{
					_touchedNode = node;
					node.OnTap();
				}
				else
				{
					hit.collider.gameObject.SendMessage("OnTouchDown", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0) && _touchedNode != null)
		{
			// A tap lifted on the node it began on selects it; a drag off it selects nothing.
			RaycastHit hit;
			MapNode node = _touchedNode;
			_touchedNode = null;
			if (GameManager.IsInteractive() && node.CanSelect() &&
				Physics.Raycast(ScreenToRay(Input.mousePosition), out hit) && hit.collider.GetComponent<MapNode>() == node)
			{
				GameManager.SelectNode(node);
			}
		}
	}

	static Ray ScreenToRay(Vector2 pos)
	{
		// The park screen draws its park through its own camera (the map's stops rendering meanwhile).
		if (GameManager.State == GameState.SAFARI && SafariPanelController.instance != null && SafariPanelController.instance.RenderCam != null)
		{
			return SafariPanelController.instance.RenderCam.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
		}
		return CameraManager.ScreenToRay(pos);
	}
}
