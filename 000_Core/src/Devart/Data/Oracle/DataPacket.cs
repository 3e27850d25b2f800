using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A TNS data packet (type 6) of the session's wire, which no file held (097's DataWriter and
  /// ControlPacket named it bn): the 8-byte header, two bytes of data flags (dhk), then the payload.
  /// Writes fill the connection's output buffer and send a packet when it reaches the session data
  /// unit; what is left goes out before the next read. Reads take the payload of the received data
  /// packets in turn; the server's break marker is answered with a reset marker, and markers are
  /// skipped, so that the error message after them is read as data.
  /// </summary>
  internal class DataPacket : Packet
  {
    private const int PayloadStart = 10;
    private const byte BreakMarker = 1;
    private const byte ResetMarker = 2;

    protected internal int dhk;
    private int readPosition;
    private int readEnd;

    public DataPacket(ConnectionContext context) : base(context)
    {
      packetType = NetProtocol.TnsPacketType6;
    }

    private int Limit
    {
      get
      {
        int unit = connection.SessionDataUnit;
        return unit > PayloadStart && unit <= outputBuffer.Length ? unit : outputBuffer.Length;
      }
    }

    /// <summary>Writes one byte.</summary>
    public void a(byte value)
    {
      Room();
      outputBuffer[length++] = value;
    }

    /// <summary>Writes count bytes of data from offset.</summary>
    public void a(byte[] data, int offset, int count)
    {
      while (count > 0)
      {
        Room();
        int part = Math.Min(count, Limit - length);
        Buffer.BlockCopy(data, offset, outputBuffer, length, part);
        length += part;
        offset += part;
        count -= part;
      }
    }

    /// <summary>Writes value count times.</summary>
    public void a(byte value, int count)
    {
      for (int i = 0; i < count; i++)
        a(value);
    }

    /// <summary>Starts writing after the header; a full packet is sent first. Unread input is dropped.</summary>
    private void Room()
    {
      readPosition = readEnd;
      if (length < PayloadStart)
        length = PayloadStart;
      if (length >= Limit)
      {
        dhk = 0;
        WriteHeader();
        length = PayloadStart;
      }
    }

    /// <summary>Sends what is written and not yet sent.</summary>
    public void Flush()
    {
      if (length > PayloadStart)
      {
        dhk = 0;
        WriteHeader();
      }
    }

    public override void WriteHeader()
    {
      if (length < PayloadStart)
        length = PayloadStart;
      outputBuffer[8] = (byte)(dhk >> 8);
      outputBuffer[9] = (byte)dhk;
      base.WriteHeader();
    }

    public override void Reset()
    {
      base.Reset();
      readPosition = readEnd = 0;
    }

    /// <summary>The next byte of the payload.</summary>
    public byte ReadByte()
    {
      Fill();
      return input[readPosition++];
    }

    /// <summary>The next byte of the payload, left unread.</summary>
    public byte PeekByte()
    {
      Fill();
      return input[readPosition];
    }

    /// <summary>Whether the received packet holds more payload.</summary>
    public bool HasData()
    {
      return readPosition < readEnd;
    }

    private void Fill()
    {
      Flush();
      while (readPosition >= readEnd)
      {
        int type;
        connection.a(out type);
        if (type == NetProtocol.TnsPacketType6)
        {
          readPosition = PayloadStart;
          readEnd = connection.dfo;
        }
        else if (type == NetProtocol.TnsPacketType12)
        {
          if (connection.dfo > PayloadStart && input[PayloadStart] == BreakMarker)
            SendMarker(ResetMarker);
        }
        else
          NetProtocol.ThrowUnknownError(type);
      }
    }

    private void SendMarker(byte kind)
    {
      connection.f();
      outputBuffer[0] = 0;
      outputBuffer[1] = PayloadStart + 1;
      outputBuffer[4] = NetProtocol.TnsPacketType12;
      outputBuffer[5] = outputBuffer[6] = outputBuffer[7] = 0;
      outputBuffer[8] = 1;
      outputBuffer[9] = 0;
      outputBuffer[PayloadStart] = kind;
      connection.a(outputBuffer, PayloadStart + 1);
      length = 0;
    }
  }
}
