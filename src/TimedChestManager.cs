using System;

/// <summary>
/// The free chest of the store: ready once its recharge time has passed since the last one was
/// collected.
/// </summary>
public class TimedChestManager
{
    /// <summary>
    /// Time until the chest is ready; zero or less when it is. Marks the chest ready when the time
    /// is up, so the store can hand it out.
    /// </summary>
    public TimeSpan TimeLeft()
    {
        long readyAt = PlayerState.GetTimedChestTimestamp() + GameConfig.instance.Gacha.TimedChest.RechargeTimeSeconds;
        long secondsLeft = readyAt - Util.GetUTCSeconds();
        if (secondsLeft <= 0 && !PlayerState.GetTimedChestReady())
        {
            PlayerState.SetTimedChestReady(true);
        }
        return TimeSpan.FromSeconds(secondsLeft);
    }
}
