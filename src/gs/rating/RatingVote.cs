namespace gs.rating
{
	/// <summary>
	/// Only named in Rating's signature.
	/// </summary>
	public class RatingVote
	{
	}
}
