/*
 * Declares a single call that receives a byte array together with a start index and a count.
 */
namespace gs.data.msgpack
{
	public interface BufferReferer
	{
		void refer(byte[] bytes, int index, int count);
	}
}
