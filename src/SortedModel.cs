using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the renderers of this object and its children so they can share a sorting layer.
/// </summary>
public class SortedModel : MonoBehaviour {

	#region Fields
	
	private Renderer[] _renderers;

	#endregion // Fields

	#region MonoBehaviour Delegates

	/// <summary>
	/// Renderers are gathered once here, so SetSortingLayer does not reach renderers added later.
	/// </summary>
	protected virtual void Awake()
	{
		List<Renderer> _renderList = new List<Renderer>();

		Util.ForObjectAndChildren(gameObject, delegate(GameObject obj)
		{
			Renderer r = obj.GetComponent<Renderer>();
			if (r != null)
			{
				_renderList.Add(r);
			}				
		});

		_renderers = _renderList.ToArray();
	}

	#endregion // MonoBehaviour Delegates

	#region Public API
	
	/// <summary>
	/// Sets the sorting layer and visually moves the model defined by the offset.
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="order">Order.</param>
	/// <param name="offset">Offset.</param>
	public void SetSortingLayer(string layer, int order, int offset = 0)
	{
		if (_renderers != null)
		{
			for (int i=0; i < _renderers.Length; i++)
			{
				if (_renderers[i] != null)
				{
					_renderers[i].sortingLayerName = layer;
					_renderers[i].sortingOrder = order;
				}
			}
		}
		Vector3 oldLoc = gameObject.transform.localPosition;
		// Depth follows the sorting order: each order step moves z by -0.4. Order 2 with offset 0
		// sits 0.8 below the layer's base offset.
		float z = BoardUtil.GetSpriteLayerOffset(layer) + order * -0.4f + offset;

		gameObject.transform.localPosition = new Vector3(oldLoc.x, oldLoc.y, z);
	}

	#endregion // Public API
}
