/*
 * Declares an Unpacker over a buffer that reports its size and can be cleared.
 */
namespace gs.data.msgpack
{
    public interface BufferUnpacker : Unpacker
    {
        int getBufferSize();
        void clear();
    }
}
