using System.Collections.Generic;

/// <summary>
/// The hops of a booster animal across the board, in order.
/// </summary>
public class JumpPath
{
    public List<BoardModel.BoosterRainbowJumpData> JumpDataList;

    public JumpPath()
    {
        JumpDataList = new List<BoardModel.BoosterRainbowJumpData>();
    }
}
