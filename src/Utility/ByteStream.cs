/*
 * Writes ints, floats, strings and raw bytes into a byte array that grows as needed, and reads
 * them back in the same order. Writes append at the write cursor. Reads advance the read cursor
 * through take, which refuses to go past the write cursor, so only written bytes can be read.
 * Numbers go through BitConverter and so use the machine's byte order.
 */
using System;
using System.Text;

namespace Utility
{
    /// <summary>
    /// A growable byte buffer with a write cursor and a read cursor.
    /// A string is written as its UTF-8 byte count (int32) followed by the bytes.
    /// </summary>
    public class ByteStream
    {
        private byte[] m_buffer;
        private int m_wCursor;
        private int m_rCursor;

        public ByteStream(int capacity)
        {
            m_buffer = new byte[capacity];
        }

        /// <summary>
        /// Copies the first size bytes of data and takes the cursors as given; passing wCursor
        /// equal to size and rCursor 0 makes the whole copy readable.
        /// </summary>
        public ByteStream(byte[] data, int size, int wCursor, int rCursor)
        {
            m_buffer = new byte[size];
            Array.Copy(data, m_buffer, size);
            m_wCursor = wCursor;
            m_rCursor = rCursor;
        }

        public int wCursor => m_wCursor;

        public int readLeft => m_wCursor - m_rCursor;

        public ByteStream StreamIn(string _value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(_value);
            // The int32 length comes before the bytes: "héllo" writes 6 and then its 6 UTF-8
            // bytes, 10 bytes in all.
            return StreamIn(bytes.Length).StreamIn(bytes);
        }

        public ByteStream StreamIn(byte[] _data)
        {
            if (m_wCursor + _data.Length > m_buffer.Length)
            {
                // The buffer grows to double its size or to just what is needed, whichever is
                // larger: an 8-byte buffer holding 6 grows to 16 for 5 more bytes and to 26 for 20
                // more.
                Array.Resize(ref m_buffer, Math.Max(m_buffer.Length * 2, m_wCursor + _data.Length));
            }
            Array.Copy(_data, 0, m_buffer, m_wCursor, _data.Length);
            m_wCursor += _data.Length;
            return this;
        }

        public ByteStream StreamIn(int _value)
        {
            return StreamIn(BitConverter.GetBytes(_value));
        }

        public ByteStream StreamIn(float _value)
        {
            return StreamIn(BitConverter.GetBytes(_value));
        }

        public ByteStream StreamOut(ref int _value)
        {
            _value = BitConverter.ToInt32(m_buffer, take(sizeof(int)));
            return this;
        }

        public ByteStream StreamOut(ref float _value)
        {
            _value = BitConverter.ToSingle(m_buffer, take(sizeof(float)));
            return this;
        }

        public int ReadInt32()
        {
            int value = 0;
            StreamOut(ref value);
            return value;
        }

        public string ReadString()
        {
            int count = ReadInt32();
            // take runs before GetString decodes, so a negative or too large count throws
            // InvalidOperationException without decoding anything.
            return Encoding.UTF8.GetString(m_buffer, take(count), count);
        }

        /// <summary>
        /// Returns the next count bytes.
        /// </summary>
        public byte[] StreamOut(int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(m_buffer, take(count), bytes, 0, count);
            return bytes;
        }

        private int take(int count)
        {
            if (count < 0 || count > readLeft)
            {
                throw new InvalidOperationException($"ByteStream: {count} bytes asked, {readLeft} left");
            }
            int start = m_rCursor;
            m_rCursor += count;
            return start;
        }
    }
}
