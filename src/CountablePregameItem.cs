/// <summary>
/// A number of one pregame item, as win streaks hand them out.
/// </summary>
[System.Serializable]
public class CountablePregameItem
{
    public PregameItemType Item;
    public int Count;
}
