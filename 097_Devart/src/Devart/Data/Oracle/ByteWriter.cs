/*
 * Big-endian binary helpers: ByteWriter appends bytes and 16- and 32-bit integers to a growable
 * in-memory stream, and ByteReader walks a fixed byte array with a cursor. The reader throws
 * EndOfStreamException when a read would pass the end of the array. Both classes expose their
 * position so a caller can seek back and forth.
 */
using System;
using System.IO;

namespace Devart.Data.Oracle
{
  internal class ByteWriter
  {
    private MemoryStream stream;
    /// <summary>
    /// Scratch space shared by the integer writes; each call copies out only its first two or four
    /// bytes.
    /// </summary>
    private byte[] buffer;

    public ByteWriter()
    {
      stream = new System.IO.MemoryStream();
      buffer = new byte[4];
    }

    public void WriteByte(byte value)
    {
      stream.WriteByte(value);
    }

    public void WriteInt16(short value)
    {
      // High byte first, so 0x1234 is written as 0x12 then 0x34.
      buffer[0] = (byte) (value >> 8); 
      buffer[1] = (byte) value; 
      stream.Write(buffer, 0, 2);
    }

    public void WriteInt32(int value)
    {
      buffer[0] = (byte) (value >> 24);
      buffer[1] = (byte) (value >> 16);
      buffer[2] = (byte) (value >> 8);
      buffer[3] = (byte) value;
      stream.Write(buffer, 0, 4);
    }

    public void WriteBytes(byte[] value)
    {
      stream.Write(value, 0, value.Length);
    }

    #region Properties

    public long GetPosition()
    {
      return stream.Position;
    }

    public void SetPosition(long pos)
    {
      // Writing after moving back overwrites earlier bytes, and ToByteArray still returns the
      // whole stream content, not just the bytes up to the position.
      stream.Position = pos;
    }

    public byte[] ToByteArray()
    {
      return stream.ToArray();
    }

    #endregion
  }

  internal class ByteReader
  {
    private byte[] data;
    /// <summary>
    /// Index of the next byte to read. It starts at 0 and SetPosition may move it anywhere; each
    /// read's bound check catches a position past the end.
    /// </summary>
    private long position;

    public ByteReader(byte[] buffer)
    {
      data = buffer;
    }

    public byte ReadByte()
    {
      if (position >= data.Length)
        throw new EndOfStreamException(); 

      return (data[position++]);
    }

    public byte PeekByte()
    {
      if (position >= data.Length)
        throw new EndOfStreamException(); 

      return (data[position]);
    }

    public short ReadInt16()
    {
      // Two bytes must remain: with 10 bytes and position 9 this throws. Bytes 0x01 and 0x02 give
      // 258.
      if (position + 1 >= data.Length)
        throw new EndOfStreamException(); 
      
      short shortValue = (short) ((data[position] << 8) + data[position + 1]);
      position += 2;
      return shortValue;
    }

    public int ReadInt32()
    {
      if (position + 3 >= data.Length)
        throw new EndOfStreamException();
      
      int intValue =  (data[position] << 24) + (data[position + 1] << 16) + (data[position + 2] << 8) + data[position + 3];
      position += 4;
      return intValue;
    }

    public byte[] ReadBytes(int length)
    {
      // Checks that the last byte of the range, at position + length - 1, lies inside the array.
      if (position + (length - 1) >= data.Length)
        throw new EndOfStreamException();

      byte[] value = new byte[length];
      Array.Copy(data, (int) position, value, 0, length);
      position += length;
      return value;
    }


    #region Properties

    public long GetPosition()
    {
      return position;
    }

    public void SetPosition(long pos)
    {
      position = pos;
    }

    #endregion
  }
}
