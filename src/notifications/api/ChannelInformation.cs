namespace notifications.api
{
	/// <summary>
	/// An Android notification channel (or channel group).
	/// </summary>
	public class ChannelInformation
	{
		public string Id;
		public string Name;
		public string Description;
	}
}
