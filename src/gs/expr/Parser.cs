/*
 * Declares parsing of an expression string into a byte array.
 */
namespace gs.expr
{
	public interface Parser
	{
		byte[] parse(string expression);
	}
}
