using System.Collections.Generic;

/// <summary>
/// The pieces of one closed conveyor loop, in the order they pass blocks on. BlockedOff stops the
/// whole loop for a shift.
/// </summary>
public class ConveyorCycleModel
{
    public List<ConveyorModel> ConveyorPieces;
    public bool BlockedOff;

    public ConveyorCycleModel()
    {
        ConveyorPieces = new List<ConveyorModel>();
    }

    public void AddConveyor(ConveyorModel conveyor)
    {
        ConveyorPieces.Add(conveyor);
    }
}
