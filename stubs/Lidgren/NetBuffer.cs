// Stands in for Lidgren.Network's NetBuffer: a growing byte buffer that writes and reads the plain types the game's messages use (little-endian, strings as a length and UTF-8 bytes, a bool as one byte).
using System;
using System.Buffers.Binary;
using System.Text;

namespace Lidgren.Network
{
    /// <summary>
    /// Values are read back in the order they were written; reading starts at the beginning of the
    /// buffer whatever was written since.
    /// </summary>
    public class NetBuffer
    {
        private byte[] data;
        private int lengthBytes;
        private int readPosition;

        public NetBuffer()
            : this(64)
        {
        }

        public NetBuffer(int initialCapacity)
        {
            data = new byte[Math.Max(initialCapacity, 8)];
        }

        /// <summary>
        /// The read position in bits, as Lidgren counts it; always a whole number of bytes here.
        /// </summary>
        public long Position
        {
            get { return (long)readPosition * 8; }
            set { readPosition = (int)(value / 8); }
        }

        #region Write

        public void Write(bool value)
        {
            Write(value ? (byte)1 : (byte)0);
        }

        public void Write(byte value)
        {
            Reserve(1)[0] = value;
        }

        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), value);
        }

        public void Write(long value)
        {
            BinaryPrimitives.WriteInt64LittleEndian(Reserve(8), value);
        }

        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), value);
        }

        /// <summary>
        /// A null string is written as an empty one, as Lidgren does.
        /// </summary>
        public void Write(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Write(bytes.Length);
            bytes.CopyTo(Reserve(bytes.Length));
        }

        #endregion

        #region Read

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            return Take(1)[0];
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        }

        public long ReadInt64()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        }

        public float ReadSingle()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        }

        public string ReadString()
        {
            int length = ReadInt32();
            return Encoding.UTF8.GetString(Take(length));
        }

        #endregion

        private Span<byte> Reserve(int count)
        {
            if (lengthBytes + count > data.Length)
            {
                Array.Resize(ref data, Math.Max(data.Length * 2, lengthBytes + count));
            }
            var span = new Span<byte>(data, lengthBytes, count);
            lengthBytes += count;
            return span;
        }

        private ReadOnlySpan<byte> Take(int count)
        {
            var span = new ReadOnlySpan<byte>(data, readPosition, count);
            readPosition += count;
            return span;
        }
    }
}
