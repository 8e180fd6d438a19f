namespace gs.chat
{
	/// <summary>
	/// One chat message: its tag and body, who sent it (Source, Name) and when, plus the optional
	/// user tag and data, the player it is about (User), and a gift request and item.
	/// </summary>
	public class ChatMessage
	{
		public ChatMessageType Tag;
		public string Body;
		public string UserTag;
		public object UserData;
		public string Source;
		public string Name;
		public long Timestamp;
		public string User;
		public string Request;
		public object Item;
	}
}
