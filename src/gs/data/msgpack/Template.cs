/*
 * Declares a serializer with untyped object reads and writes, and a generic typed form that
 * extends it.
 */
namespace gs.data.msgpack
{
	public interface Template
	{
		void writeObject(Packer pk, object v, bool required = false);

		/// <summary>
		/// readObject takes a target object to, and required defaults to false.
		/// </summary>
		object readObject(Unpacker u, object to, bool required = false);
    }

	public interface Template<T> : Template
	{
		void write(Packer p, T v, bool required = false);

		T read(Unpacker u, T to, bool required = false);
	}
}
