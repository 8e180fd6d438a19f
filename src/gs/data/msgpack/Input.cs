/*
 * Declares a byte input with bulk reads, single-byte and fixed-size typed reads, a count of bytes
 * read, and optional seeking. It also declares a struct that reinterprets numeric bits.
 */
using System.Runtime.InteropServices;

namespace gs.data.msgpack
{
    public interface Input
    {
        int read(byte[] b, int off, int len);
        /// <summary>
        /// tryRefer passes a length and a BufferReferer and returns a bool.
        /// </summary>
        bool tryRefer(BufferReferer bref, int len);

        sbyte readByte();
        void advance();
        sbyte getByte();
        short getShort();
        int getInt();
        long getLong();
        float getFloat();
        double getDouble();
        int getReadByteCount();
        void resetReadByteCount();
        bool canSeek();
        long getPosition();
        void setPosition(long position);

        void close();
    }

    /// <summary>
    /// Every field sits at offset 0, so all of them share the same bytes. Writing LongValue and
    /// then reading DoubleValue reinterprets those bits with no numeric conversion. The struct is
    /// eight bytes, the size of its widest fields.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct Reinterpreter
    {
        [FieldOffset(0)]
        public short ShortValue;

        [FieldOffset(0)]
        public int IntValue;

        [FieldOffset(0)]
        public long LongValue;

        [FieldOffset(0)]
        public float FloatValue;

        [FieldOffset(0)]
        public double DoubleValue;
    }
}
