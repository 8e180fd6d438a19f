/*
 * Declares a Packer over an in-memory buffer that reports its size, returns its bytes and can be
 * cleared.
 */
namespace gs.data.msgpack
{
    public interface BufferPacker : Packer
    {
        int getBufferSize();
        byte[] toByteArray();
        void clear();
    }
}
