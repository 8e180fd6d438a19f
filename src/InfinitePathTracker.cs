/// <summary>
/// Progress on an infinite path level: steps the companion walked and boards cleared.
/// </summary>
public class InfinitePathTracker
{
    public int StepsTaken;
    public int BoardsCleared;
    public LANVANIAEvent<int> StepTakenEvent = new LANVANIAEvent<int>();

    public InfinitePathTracker()
    {
    }

    public void IncrementSteps()
    {
        StepsTaken++;
        StepTakenEvent.Invoke(StepsTaken);
    }
}
