/// <summary>
/// A mutable value struct for one chat message; it is copied on assignment, and Data is untyped.
/// </summary>
public struct ChatMessageModel
{
	public ChatType Type;

	public string Id;

	public string SenderId;

	public string DisplayName;

	public long Timestamp;

	public string Body;

	public object Data;
}
