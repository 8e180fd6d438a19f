/*
 * Declares a byte sink with array-range writes, single typed writes, flush and close. It also has
 * paired calls that write one leading byte followed by a typed value.
 */
namespace gs.data.msgpack
{
    public interface Output
    {
        void write(byte[] b, int off, int len);
        /// <summary>
        /// There are two writeByte overloads, so both byte and sbyte values can be written without
        /// a cast.
        /// </summary>
        void writeByte(byte v);
        void writeByte(sbyte v);
        void writeShort(short v);
        void writeInt(int v);
        void writeLong(long v);
        void writeFloat(float v);
        void writeDouble(double v);
        /// <summary>
        /// Each writeByteAnd call takes an unsigned leading byte b and then the value, so both are
        /// emitted in one call.
        /// </summary>
        void writeByteAndByte(byte b, sbyte v);
        void writeByteAndShort(byte b, short v);
        void writeByteAndInt(byte b, int v);
        void writeByteAndLong(byte b, long v);
        void writeByteAndFloat(byte b, float v);
        void writeByteAndDouble(byte b, double v);
        void flush();
        void close();
    }
}
