public struct PostGameInfo
{
	/// <summary>
	/// A struct, so copies are independent except for the shared scoreTiers array.
	/// </summary>
	public int level;
	public bool wonGame;
	public int score;
	public int stars;
	public int newStars;               // Only set after user sees the post-game screen
	public int oldHighScore;
	/// <summary>
	/// An array field, so a default struct leaves it null.
	/// </summary>
	public int[] scoreTiers;
	public bool showPost;
	public bool updateStars;
	public bool newHighScore;
	public bool wentToSafari;
	public int priorStreak;
	public bool firstTimeLevelCompleted;
	public MovesModel.FinishType finishType;
	public bool infinitePath;      //True if the board has an infinite path and thus always shows showPathNodes().
}
