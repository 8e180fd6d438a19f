/// <summary>
/// Represents the results of requests related to Level 
/// scores.
/// </summary>
public class LevelScoresResult
{
	/// <summary>
	/// Initializes a new instance of the <see cref="LevelScoresResult"/>
	/// class.
	/// </summary>
	/// <param name='response'>
	/// Contains information indicating whether the player was
	/// successfully able to set his highscore.  This property
	/// will be null in the event that the call was to get player
	/// highscores instead of set a highscore.
	/// </param>
	/// <param name='levelScores'>
	/// The player's level scores.
	/// </param>
	public LevelScoresResult(ResponseCode response, PlayerLevelInfo[] levelScores)
	{
		// The array is stored as given, not copied, so later changes by the caller show through.
		this.LevelScores = levelScores;
		this.Response = response;
	}

	/// <summary>
	/// Gets the response returned by the server in
	/// the event that the LevelSoresResult represents
	/// the result of setting a new highscore.
	/// </summary>
	public ResponseCode Response { get; private set; }
	
	/// <summary>
	/// Gets the count.
	/// </summary>
	public int Count
	{
		get
		{
			// Count is 0 when LevelScores is null, so callers can test it without a null check.
			// LevelScores itself may still be null.
			int count = 0;

			if (this.LevelScores != null)
			{
				count = this.LevelScores.Length;
			}

			return count;
		}
	}

	/// <summary>
	/// Gets the level scores.
	/// </summary>
	public PlayerLevelInfo[] LevelScores { get; private set; }
}
