/*
 * Keeps a first-in, first-out byte stream in a queue of equal-size chunks. Write fills the newest
 * chunk and enqueues a fresh one as soon as it is full. Read drains the oldest chunk and dequeues
 * it once it is used up.
 */
using System;
using System.Collections;

#pragma warning disable


namespace Devart.Common
{
	internal class ChunkedByteBuffer

    {
        /// <summary>
        /// Chunks are held oldest first; buff is the head chunk being read and _buffer the tail
        /// chunk being written, the same array while only one is queued.
        /// </summary>
        private Queue m_Queue;
        private byte[] buff;
        private byte[] _buffer;
        private int _readPos;
        private int _writePos;
        private int m_nBuffSize;

        public ChunkedByteBuffer(int buffSize, int bufferCapacity)
        {
            // buffSize only sets the queue's starting capacity, while bufferCapacity fixes the
            // size of every chunk.
            m_Queue = new Queue(buffSize);
            _buffer = new byte[bufferCapacity];
            buff = _buffer;
            m_Queue.Enqueue(_buffer);
            m_nBuffSize = bufferCapacity;
        }

        public void Read(byte[] buffer, int index, int count)
        {
            while (count > 0)
            {
                int r;
                // With a single chunk the readable bytes end at the write position; otherwise the
                // head chunk is full up to the chunk size.
                if (m_Queue.Count == 1)
                    r = Math.Min(_writePos - _readPos, count);
                else
                    r = Math.Min(m_nBuffSize - _readPos, count);
                if (r <= 0)
                    throw new ArgumentException("There is not enough data to read.");

                Buffer.BlockCopy(buff, _readPos, buffer, index, r);
                _readPos += r;
                index += r;
                count -= r;
                if (_readPos >= m_nBuffSize)
                {
                    m_Queue.Dequeue();
                    _readPos = 0;
                    buff = (byte[])m_Queue.Peek();
                    if (buff == null)
                        throw new ArgumentException("There is not enough data to read.");
                }
            }
        }

        public void Write(byte[] buffer, int index, int count)
        {
            while (count > 0)
            {
                int w = Math.Min(m_nBuffSize - _writePos, count);
                Buffer.BlockCopy(buffer, index, _buffer, _writePos, w);
                _writePos += w;
                if (_writePos >= m_nBuffSize)
                {
                    _buffer = new byte[m_nBuffSize];
                    m_Queue.Enqueue(_buffer);
                    _writePos = 0;
                }
                index += w;
                count -= w;
            }
        }

        public int GetAvailable()
        {
            if (m_Queue.Count != 0)
                return (m_Queue.Count - 1) * m_nBuffSize + _writePos - _readPos;
            else
                return 0;
        }

        public byte PeekByte(int nIndex)
        {
            // nIndex counts from the read position and reaches at most into the second queued
            // chunk; with 4-byte chunks, _readPos 3 and nIndex 2 read index 1 of that chunk.
            if (_readPos + nIndex < m_nBuffSize)
                return buff[_readPos + nIndex];
            else
                return ((byte[])(m_Queue.ToArray().GetValue(1)))[nIndex - (m_nBuffSize - _readPos)];
        }

    }
}
