namespace gs.data.msgpack
{
	/// <summary>
	/// Only named in TemplateBuilder's signature.
	/// </summary>
	public class MemberList
	{
	}
}
