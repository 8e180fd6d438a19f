/*
 * Declares a MessagePack reader. It has value kinds, generic reads driven by a target or a
 * template, skipping, array and map framing, primitive reads, a count of bytes read, and size
 * limits for raw, array and map values.
 */
using System;

namespace gs.data.msgpack
{
    /// <summary>
    /// NIL is the zero value. LONG and ULONG are separate kinds from INTEGER.
    /// </summary>
    public enum ValueType {
        NIL,
        BOOLEAN,
        INTEGER,
        FLOAT,
        ARRAY,
        MAP,
        RAW,
        LONG,
        ULONG
    }

    public interface Unpacker
    {
		/// <summary>
		/// The three generic reads take a target value, a Template&lt;T&gt;, or both.
		/// </summary>
		T read<T>(T to);

		T read<T>(Template<T> tmpl);

		T read<T>(T to, Template<T> tmpl);

        void skip();

        /// <summary>
        /// readArrayBegin and readMapBegin return an int.
        /// </summary>
        int readArrayBegin();

        void readArrayEnd(bool check);
        void readArrayEnd();

        int readMapBegin();

        void readMapEnd(bool check);
        void readMapEnd();

        void readNil();

        /// <summary>
        /// trySkipNil returns a bool, unlike readNil, so a caller can test for nil without first
        /// asking for the next type.
        /// </summary>
        bool trySkipNil();

        bool readBoolean();

        sbyte readByte();

        byte readUByte();

        short readShort();

        ushort readUShort();

        int readInt();

        uint readUInt();

        long readLong();

        ulong readULong();

        float readFloat();

        double readDouble();

        byte[] readByteArray();

        string readString();

        object readValue();

        /// <summary>
        /// getNextType returns a ValueType, so a caller can choose which typed read to use next.
        /// </summary>
        ValueType getNextType();
        int getReadByteCount();
        void resetReadByteCount();

        /// <summary>
        /// Raw, array and map values each take their own int limit.
        /// </summary>
        void setRawSizeLimit(int size);
        void setArraySizeLimit(int size);
        void setMapSizeLimit(int size);
    }
}
