/*
 * Declares four member options, numbered 0 to 3 in order from IGNORE to DEFAULT.
 */
namespace gs.data.msgpack
{
	public enum MemberOption
	{
		IGNORE,
		OPTIONAL,
		NOTNULLABLE,
		DEFAULT
	}
}
