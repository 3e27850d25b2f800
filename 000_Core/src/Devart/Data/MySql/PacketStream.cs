using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The packets of the MySQL client/server protocol over a session's transport: each packet is a
  /// 3-byte length, a sequence number and its payload (a payload of 0xFFFFFF bytes or more goes in
  /// several packets). One packet is read whole into the input buffer, which the readers then
  /// take apart (integers are little-endian, "length-coded" integers and strings as the protocol
  /// writes them); rows may instead be read in pieces straight from the transport
  /// (ReadPacketLength, Read, Skip). A packet being written is gathered in the output buffer and
  /// sent by SendPacket. An error packet (0xFF) read whole is thrown as MySqlError.
  /// The protocol session names these members by letter, the readers and the authentication
  /// plugins by name; both forms are here.
  /// </summary>
  internal class PacketStream
  {
    private const int HeaderLength = 4;
    private const int MaxPacketLength = 0xFFFFFF;

    private TcpClient client;
    private Stream stream;
    private Encoding encoding = Encoding.UTF8;
    private int timeout;
    private int connectTimeout = 15;
    private bool compression;
    private bool protocol41 = true;
    private byte sequence;

    private byte[] input = new byte[1024];
    private int inputLength;
    private int inputPosition;

    private byte[] output = new byte[1024];
    private int outputLength = HeaderLength;
    private bool writing;

    #region Transport

    /// <summary>
    /// Opens the transport to the server: TCP/IP to host:port within timeout seconds. The
    /// server's handshake is read next (f()); aa() turns the stream into TLS after the client's
    /// SSL request.
    /// </summary>
    public void a(string host, int port, int timeout, SslSettings ssl, SshOptions ssh, LoginInfo proxy, global::Devart.Common.ConnectionOptions options, HttpTunnelOptions httpTunnel, string pipeName, string socketPath, int flags)
    {
      if (ssh != null || httpTunnel != null || pipeName != null || socketPath != null || (proxy != null && !string.IsNullOrEmpty(proxy.GetHost())))
        throw new NotSupportedException("Only TCP/IP connections are supported.");
      if (timeout > 0)
        connectTimeout = timeout;
      client = new TcpClient();
      client.NoDelay = true;
      IAsyncResult connecting = client.BeginConnect(host, port, null, null);
      if (!connecting.AsyncWaitHandle.WaitOne(connectTimeout > 0 ? connectTimeout * 1000 : -1))
      {
        client.Close();
        client = null;
        throw new SocketException(10060);
      }
      client.EndConnect(connecting);
      stream = client.GetStream();
      sslSettings = ssl;
      serverHost = host;
      c(this.timeout);
      sequence = 0;
    }

    private SslSettings sslSettings;
    private string serverHost;

    /// <summary>Turns the open connection into TLS (after the client's SSL request packet).</summary>
    public void aa()
    {
      SslStream ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => true);
      ssl.AuthenticateAsClient(serverHost ?? string.Empty, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
      stream = ssl;
    }

    /// <summary>Closes the transport.</summary>
    public void a()
    {
      if (stream != null)
      {
        try { stream.Close(); }
        catch { }
      }
      if (client != null)
        client.Close();
      stream = null;
      client = null;
    }

    /// <summary>The read and write timeout in seconds (0: none).</summary>
    public void c(int seconds)
    {
      timeout = seconds;
      if (client != null)
      {
        int ms = seconds > 0 ? seconds * 1000 : 0;
        client.ReceiveTimeout = ms;
        client.SendTimeout = ms;
      }
    }

    /// <summary>The connect timeout in seconds.</summary>
    public void a(int seconds)
    {
      connectTimeout = seconds;
    }

    public void a(Encoding value)
    {
      b(value);
    }

    public void b(Encoding value)
    {
      encoding = value ?? Encoding.UTF8;
    }

    public Encoding z()
    {
      return encoding;
    }

    /// <summary>Whether packets are compressed (not supported: turning it on fails at the next packet).</summary>
    public void b(bool value)
    {
      compression = value;
    }

    public bool j()
    {
      return compression;
    }

    /// <summary>Whether the server speaks protocol 4.1 (error packets carry a SQL state).</summary>
    public void d(bool value)
    {
      protocol41 = value;
    }

    public bool UsesSqlState()
    {
      return protocol41;
    }

    /// <summary>Forgets what is left of the packet read last (after the sign-in).</summary>
    public void b()
    {
      inputLength = inputPosition = 0;
    }

    private void CheckOpen()
    {
      if (stream == null)
        throw new MySqlError(2013);
      if (compression)
        throw new NotSupportedException("Compressed connections are not supported.");
    }

    private void ReadExactly(byte[] buffer, int offset, int count)
    {
      CheckOpen();
      while (count > 0)
      {
        int read;
        try
        {
          read = stream.Read(buffer, offset, count);
        }
        catch (IOException ex)
        {
          throw new MySqlError(2013, ErrorClassifier.a(2013), ex);
        }
        if (read <= 0)
          throw new MySqlError(2013);
        offset += read;
        count -= read;
      }
    }

    #endregion

    #region Reading packets

    /// <summary>Reads the next packet's header and answers its payload length (rows read in pieces).</summary>
    public int ReadPacketLength()
    {
      byte[] header = new byte[HeaderLength];
      ReadExactly(header, 0, HeaderLength);
      sequence = (byte)(header[3] + 1);
      return header[0] | header[1] << 8 | header[2] << 16;
    }

    /// <summary>Reads count bytes of the packet being read in pieces.</summary>
    public void Read(byte[] buffer, int offset, int count)
    {
      ReadExactly(buffer, offset, count);
    }

    /// <summary>Skips count bytes of the packet being read in pieces.</summary>
    public void Skip(int count)
    {
      byte[] scratch = new byte[Math.Min(count, 8192)];
      while (count > 0)
      {
        int n = Math.Min(count, scratch.Length);
        ReadExactly(scratch, 0, n);
        count -= n;
      }
    }

    /// <summary>
    /// Reads a whole packet (the pieces of a long one joined) into the input buffer and answers a
    /// copy of its payload; an error packet is thrown as MySqlError.
    /// </summary>
    public byte[] ReadPacket()
    {
      LoadPacket();
      byte[] result = new byte[inputLength];
      Array.Copy(input, result, inputLength);
      return result;
    }

    /// <summary>Reads a whole packet into the input buffer (see ReadPacket).</summary>
    public void LoadPacket()
    {
      writing = false;
      inputLength = 0;
      inputPosition = 0;
      int length;
      do
      {
        length = ReadPacketLength();
        if (input.Length < inputLength + length)
          Array.Resize(ref input, Math.Max(input.Length * 2, inputLength + length));
        ReadExactly(input, inputLength, length);
        inputLength += length;
      }
      while (length == MaxPacketLength);
      if (inputLength > 0 && input[0] == 0xFF)
        ThrowError();
    }

    private void ThrowError()
    {
      int code = input[1] | input[2] << 8;
      int position = 3;
      string state = null;
      if (protocol41 && inputLength > 9 && input[3] == '#')
      {
        state = Encoding.ASCII.GetString(input, 4, 5);
        position = 9;
      }
      string message = encoding.GetString(input, position, inputLength - position);
      inputPosition = inputLength;
      if (state != null)
        throw new MySqlError(code, message, state);
      throw new MySqlError(code, message);
    }

    public void f()
    {
      LoadPacket();
    }

    /// <summary>Reads a packet and answers its payload (a copy).</summary>
    public byte[] a(bool unused)
    {
      byte[] result = ReadPacket();
      inputPosition = inputLength;
      return result;
    }

    /// <summary>Reads a packet into buffer (grown no further: the packet must fit) and answers its length.</summary>
    public int b(byte[] buffer)
    {
      LoadPacket();
      int n = Math.Min(buffer.Length, inputLength);
      Array.Copy(input, buffer, n);
      inputPosition = inputLength;
      return inputLength;
    }

    public byte[] GetPacketBuffer()
    {
      return input;
    }

    public int GetPacketLength()
    {
      return inputLength;
    }

    public int i()
    {
      return inputLength;
    }

    public int GetLength()
    {
      return writing ? outputLength - HeaderLength : inputLength;
    }

    public int k()
    {
      return inputPosition;
    }

    /// <summary>Where the packet being written (an index of GetBuffer) or read stands.</summary>
    public int GetPosition()
    {
      return writing ? outputLength : inputPosition;
    }

    public void b(int position)
    {
      inputPosition = position;
    }

    private void Need(int count)
    {
      if (inputPosition + count > inputLength)
        throw new MySqlError(2027);
    }

    public int o()
    {
      return ReadUInt8();
    }

    public int ReadUInt8()
    {
      Need(1);
      return input[inputPosition++];
    }

    public int ReadUInt16()
    {
      Need(2);
      int v = input[inputPosition] | input[inputPosition + 1] << 8;
      inputPosition += 2;
      return v;
    }

    public int p()
    {
      return ReadUInt16();
    }

    public int q()
    {
      return ReadUInt16();
    }

    public short ReadInt16()
    {
      return (short)ReadUInt16();
    }

    public int ReadInt32()
    {
      Need(4);
      int v = input[inputPosition] | input[inputPosition + 1] << 8 | input[inputPosition + 2] << 16 | input[inputPosition + 3] << 24;
      inputPosition += 4;
      return v;
    }

    public int s()
    {
      return ReadInt32();
    }

    /// <summary>
    /// A length-coded integer: one byte below 251, 0xFC + 2 bytes, 0xFD + 3 bytes, 0xFE + 8 bytes;
    /// 0xFB (NULL, or a LOCAL INFILE request in a result header) is -1.
    /// </summary>
    public long w()
    {
      int first = ReadUInt8();
      switch (first)
      {
        case 0xFB:
          return -1;
        case 0xFC:
          return ReadUInt16();
        case 0xFD:
          Need(3);
          long v3 = input[inputPosition] | input[inputPosition + 1] << 8 | input[inputPosition + 2] << 16;
          inputPosition += 3;
          return v3;
        case 0xFE:
          long low = (uint)ReadInt32();
          long high = (uint)ReadInt32();
          return low | high << 32;
      }
      return first;
    }

    /// <summary>Reads count bytes into buffer at offset.</summary>
    public void e(byte[] buffer, int offset, int count)
    {
      Need(count);
      Array.Copy(input, inputPosition, buffer, offset, count);
      inputPosition += count;
    }

    /// <summary>A string up to its NUL (read past it), or to the packet's end.</summary>
    public string u()
    {
      int end = Array.IndexOf(input, (byte)0, inputPosition, inputLength - inputPosition);
      string result;
      if (end < 0)
      {
        result = encoding.GetString(input, inputPosition, inputLength - inputPosition);
        inputPosition = inputLength;
      }
      else
      {
        result = encoding.GetString(input, inputPosition, end - inputPosition);
        inputPosition = end + 1;
      }
      return result;
    }

    /// <summary>The next count bytes as a string.</summary>
    public string h(int count)
    {
      count = Math.Min(count, inputLength - inputPosition);
      string result = encoding.GetString(input, inputPosition, count);
      inputPosition += count;
      return result;
    }

    #endregion

    #region Writing packets

    /// <summary>Starts a packet of a new command (its sequence number starts again at 0).</summary>
    public void n()
    {
      sequence = 0;
      m();
    }

    /// <summary>Starts a packet that answers the one read last.</summary>
    public void m()
    {
      outputLength = HeaderLength;
      writing = true;
    }

    private void Reserve(int count)
    {
      if (output.Length < outputLength + count)
        Array.Resize(ref output, Math.Max(output.Length * 2, outputLength + count));
      writing = true;
    }

    public void WriteByte(byte value)
    {
      Reserve(1);
      output[outputLength++] = value;
    }

    public void a(byte value)
    {
      WriteByte(value);
    }

    public void WriteBoolean(bool value)
    {
      WriteByte(value ? (byte)1 : (byte)0);
    }

    public void WriteRepeated(byte value, int count)
    {
      Reserve(count);
      for (int i = 0; i < count; i++)
        output[outputLength++] = value;
    }

    public void WriteBytes(byte[] value)
    {
      WriteBytes(value, 0, value.Length);
    }

    public void WriteBytes(byte[] value, int offset, int count)
    {
      Reserve(count);
      Array.Copy(value, offset, output, outputLength, count);
      outputLength += count;
    }

    public void a(byte[] value)
    {
      WriteBytes(value);
    }

    public void d(byte[] value, int offset, int count)
    {
      WriteBytes(value, offset, count);
    }

    public void WriteInt16(int value)
    {
      WriteByte((byte)value);
      WriteByte((byte)(value >> 8));
    }

    public void d(int value)
    {
      WriteInt16(value);
    }

    /// <summary>A 3-byte integer.</summary>
    public void e(int value)
    {
      WriteInt16(value);
      WriteByte((byte)(value >> 16));
    }

    public void WriteInt32(int value)
    {
      WriteInt16(value);
      WriteInt16(value >> 16);
    }

    public void f(int value)
    {
      WriteInt32(value);
    }

    /// <summary>A length-coded integer (see w()).</summary>
    public void WriteLength(long value)
    {
      if (value < 251)
        WriteByte((byte)value);
      else if (value < 0x10000)
      {
        WriteByte(0xFC);
        WriteInt16((int)value);
      }
      else if (value < 0x1000000)
      {
        WriteByte(0xFD);
        e((int)value);
      }
      else
      {
        WriteByte(0xFE);
        WriteInt32((int)value);
        WriteInt32((int)(value >> 32));
      }
    }

    /// <summary>A string in the connection's encoding, ended by a NUL.</summary>
    public void WriteString(string value)
    {
      WriteString(value, true);
    }

    public void WriteString(string value, bool terminate)
    {
      WriteBytes(encoding.GetBytes(value));
      if (terminate)
        WriteByte(0);
    }

    /// <summary>The buffer of the packet being written (GetPosition indexes it).</summary>
    public byte[] GetBuffer()
    {
      return output;
    }

    /// <summary>Sends the packet gathered since m() or n().</summary>
    public void SendPacket()
    {
      CheckOpen();
      int payload = outputLength - HeaderLength;
      int offset = HeaderLength;
      try
      {
        while (true)
        {
          int chunk = Math.Min(payload, MaxPacketLength);
          byte[] header = { (byte)chunk, (byte)(chunk >> 8), (byte)(chunk >> 16), sequence++ };
          stream.Write(header, 0, HeaderLength);
          stream.Write(output, offset, chunk);
          offset += chunk;
          payload -= chunk;
          if (chunk < MaxPacketLength)
            break;
        }
        stream.Flush();
      }
      catch (IOException ex)
      {
        throw new MySqlError(2013, ErrorClassifier.a(2013), ex);
      }
      outputLength = HeaderLength;
      writing = false;
    }

    public void c()
    {
      SendPacket();
    }

    public void d()
    {
      SendPacket();
    }

    /// <summary>
    /// Sends count bytes of a LOAD DATA LOCAL stream as one packet; the data stands in buffer from
    /// offset 11 (room the protocol's longest header takes). A count of 0 ends the stream.
    /// </summary>
    public void b(byte[] buffer, int count)
    {
      m();
      WriteBytes(buffer, 11, count);
      SendPacket();
    }

    #endregion
  }
}
