/// <summary>
/// Block view that stores its model as a WayPointModel, through either Model or initialisation,
/// with null for any other model type.
/// </summary>
public class WaypointView : BlockView
{
    public WayPointModel MyWaypoint;

    public override BlockModel Model
    {
        get
        {
            return (BlockModel) this.MyWaypoint;
        }
        set
        {
            this.MyWaypoint = value as WayPointModel;
        }
    }

    public override void InitFromBlockModel(BlockModel model)
    {
        this.MyWaypoint = model as WayPointModel;
        base.InitFromBlockModel(model);
    }
}
