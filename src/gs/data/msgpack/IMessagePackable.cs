/*
 * Declares a type that writes itself to a Packer and reads itself back from an Unpacker.
 */
namespace gs.data.msgpack
{
	public interface IMessagePackable
	{
		void WriteTo (Packer p);

		void ReadFrom (Unpacker u);
	}
}
