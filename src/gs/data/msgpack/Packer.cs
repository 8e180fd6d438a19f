/*
 * Declares a MessagePack writer. Each write returns a Packer, so calls can be chained. It covers
 * primitives, byte ranges, strings, arbitrary objects, nil, and arrays and maps framed by begin
 * and end calls.
 */
namespace gs.data.msgpack
{
    public interface Packer
    {
        Packer write(bool o);
        Packer write(sbyte o);
        Packer write(byte o);
        Packer write(short o);
        Packer write(ushort o);
        Packer write(int o);
        Packer write(uint o);
        Packer write(long o);
        Packer write(ulong o);
        Packer write(float o);
        Packer write(double o);
        Packer write(byte[] o);
        Packer write(byte[] o, int off, int len);
        Packer write(string o);

        /// <summary>
        /// The object overload accepts any value, unlike the typed overloads above it.
        /// </summary>
        Packer write(object o);

        Packer writeNil();

        /// <summary>
        /// Begin takes the element count up front. End comes in a form with a bool check and a form
        /// without.
        /// </summary>
        Packer writeArrayBegin(int size);
        Packer writeArrayEnd(bool check);
        Packer writeArrayEnd();

        /// <summary>
        /// For maps, size is the number of entries passed to begin.
        /// </summary>
        Packer writeMapBegin(int size);
        Packer writeMapEnd(bool check);
        Packer writeMapEnd();

        void flush();
        void close();
    }
}
