using UnityEngine;

/// <summary>
/// The view of a zoom cloud ("zoomcloud"), which holds its model for the piece table and follows it to the
/// tile it zooms to.
/// </summary>
public class ZoomCloudView : Match3.ObstacleCarrierView
{
	public ZoomCloudModel MyZoomCloud;

	public override BlockModel Model
	{
		get { return MyZoomCloud; }
		set { MyZoomCloud = value as ZoomCloudModel; }
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get { return MyZoomCloud; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MyZoomCloud = bm as ZoomCloudModel;
		base.InitFromBlockModel(bm);
	}

	public override void RegisterForEvents()
	{
		base.RegisterForEvents();
		if (MyZoomCloud != null)
		{
			MyZoomCloud.ZoomEvent.Register(zoom);
		}
	}

	public override void UnregisterForEvents()
	{
		if (MyZoomCloud != null)
		{
			MyZoomCloud.ZoomEvent.UnRegister(zoom);
		}
		base.UnregisterForEvents();
	}

	/// <summary>
	/// The cloud leaves its tile's slot at once and takes the landing tile's once it has slid there, as the
	/// board moves an obstacle carrier.
	/// </summary>
	private void zoom(TileModel dest)
	{
		TileView to = BoardUtil.BoardView != null ? BoardUtil.BoardView.GetTile(dest.X, dest.Y) : null;
		if (to != null)
		{
			removeSelfFromTileView();
			LeanTween.move(gameObject, to.transform.position, 0.5f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() =>
			{
				transform.SetParent(to.transform);
				to.SetBlockAtLayer(MyZoomCloud.TileLayer, this);
			});
		}
	}
}
