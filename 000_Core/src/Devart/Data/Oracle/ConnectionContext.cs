using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The direct-mode wire of an Oracle session (OracleSession.WireStream): a TCP connection to the
  /// listener (TcpConnection) that carries TNS packets. Written from its callers in 097: the packets
  /// (Packet and its kinds) share its input buffer dfj, output buffer dfk and received length dfo,
  /// send through a(buffer, length) and read through a(out type); OracleSession resets it, connects
  /// it over the addresses of a descriptor and asks IsOpen.
  /// </summary>
  internal class ConnectionContext
  {
    private const int HeaderLength = 8;

    internal byte[] dfj = new byte[ushort.MaxValue + 1];
    internal byte[] dfk = new byte[ushort.MaxValue + 1];
    internal int dfo;

    private TcpConnection tcp;
    private Stream stream;
    private bool isOpen;
    private int connectTimeout;
    private int sessionDataUnit;
    private Encoding encoding = Encoding.ASCII;
    private byte[] representation = { 0, 1, 1, 1 };
    private int protocolVersion;
    private byte sequence;
    private DataPacket data;
    private Marshaller marshaller;
    private ushort sessionCharset;
    private ushort serverCharset;
    private ushort nationalCharset;
    private ushort serverProtocolLevel;
    private byte serverFlags;
    private bool charsetConversion;
    private bool capabilityMismatch;
    private int maxStringSize;
    private int timeout;
    private int streamState;
    private readonly NetworkEncryption encryption = new NetworkEncryption();

    /// <summary>The wire's network encryption (the logon hands it the session key).</summary>
    public NetworkEncryption Encryption
    {
      get { return encryption; }
    }

    public bool IsOpen
    {
      get { return isOpen && tcp != null && tcp.IsConnected; }
    }

    /// <summary>The session data unit agreed with the listener (0 before it accepts).</summary>
    public int SessionDataUnit
    {
      get { return sessionDataUnit; }
    }

    /// <summary>Seconds to wait for the listener; 0 connects on the calling thread.</summary>
    public void SetConnectTimeout(int seconds)
    {
      connectTimeout = seconds;
    }

    public void Reset()
    {
      Close();
      dfo = 0;
      sessionDataUnit = 0;
      data = null;
      marshaller = null;
      sequence = 0;
    }

    public void Close()
    {
      isOpen = false;
      if (tcp != null)
        tcp.Close();
      tcp = null;
      stream = null;
    }

    /// <summary>
    /// Tries the addresses in order (Text1 host, Text2 port, Text3 server, Text4 SID, Text5 service
    /// name) until a listener accepts; the error of the last one is thrown.
    /// </summary>
    public void Connect(List<ConnectParams> description, bool alternateFlags)
    {
      OracleException error = null;
      foreach (ConnectParams address in description)
      {
        try
        {
          Connect(address.Text1, Convert.ToInt32(address.Text2), address.Text4, address.Text5, address.Text3, alternateFlags);
          return;
        }
        catch (OracleException ex)
        {
          Close();
          error = ex;
        }
      }
      throw error ?? new OracleException(12154, Devart.Common.ResourceLookup.a("ORA12154"));
    }

    private void Connect(string host, int port, string sid, string serviceName, string server, bool alternateFlags)
    {
      OpenSocket(host, port);
      ConnectPacket connect = new ConnectPacket(this, host, port, sid, serviceName, server, alternateFlags);
      connect.WriteHeader();
      while (true)
      {
        int type;
        a(out type);
        switch (type)
        {
          case NetProtocol.TnsPacketType2:
            AcceptPacket accept = new AcceptPacket(this);
            accept.ReadHeader();
            sessionDataUnit = accept.SessionDataUnit;
            isOpen = true;
            return;
          case NetProtocol.TnsPacketType4:
            new RefusePacket(this).ReadHeader();
            return;
          case NetProtocol.TnsPacketType5:
            RedirectPacket redirect = new RedirectPacket(this);
            redirect.ReadHeader();
            Close();
            Connect(redirect.Host, redirect.Port, sid, serviceName, server, alternateFlags);
            return;
          case NetProtocol.TnsPacketType11:
            connect.WriteHeader();
            break;
          default:
            NetProtocol.ThrowUnknownError(type);
            break;
        }
      }
    }

    /// <summary>A listener that can't be reached is ORA-12541, a host that can't be found ORA-12545.</summary>
    private void OpenSocket(string host, int port)
    {
      tcp = new TcpConnection();
      tcp.ReceiveTimeout = NetProtocol.DefaultReceiveTimeout * 30;
      tcp.SendTimeout = NetProtocol.DefaultSendTimeout * 30;
      try
      {
        tcp.Connect(connectTimeout * 1000, host, port);
      }
      catch (SocketException ex)
      {
        tcp = null;
        if (ex.SocketErrorCode == SocketError.HostNotFound || ex.SocketErrorCode == SocketError.NoData)
          throw new OracleException(12545, Devart.Common.ResourceLookup.a("ORA12545"));
        throw new OracleException(12541, Devart.Common.ResourceLookup.a("ORA12541"));
      }
      stream = tcp.GetStream();
    }

    /// <summary>Clears the packet checksum of the header being written.</summary>
    internal void f()
    {
      dfk[2] = 0;
      dfk[3] = 0;
    }

    /// <summary>Sends one written packet.</summary>
    internal void a(byte[] buffer, int length)
    {
      if (stream == null)
        throw new OracleException(3114, Devart.Common.ResourceLookup.a("ORA03114"));
      try
      {
        stream.Write(buffer, 0, length);
        stream.Flush();
      }
      catch (IOException)
      {
        Close();
        throw new OracleException(3113, Devart.Common.ResourceLookup.a("ORA03113"));
      }
    }

    /// <summary>Reads one packet into dfj; dfo is its whole length, type the kind in its header.</summary>
    internal void a(out int type)
    {
      if (stream == null)
        throw new OracleException(3114, Devart.Common.ResourceLookup.a("ORA03114"));
      ReadFully(0, HeaderLength);
      dfo = dfj[0] << 8 | dfj[1];
      if (dfo < HeaderLength)
        NetProtocol.ThrowNetworkError(0);
      ReadFully(HeaderLength, dfo - HeaderLength);
      type = dfj[4];
    }

    private void ReadFully(int offset, int count)
    {
      try
      {
        while (count > 0)
        {
          int read = stream.Read(dfj, offset, count);
          if (read <= 0)
            break;
          offset += read;
          count -= read;
        }
      }
      catch (IOException)
      {
        count = -1;
      }
      if (count != 0)
      {
        Close();
        throw new OracleException(3113, Devart.Common.ResourceLookup.a("ORA03113"));
      }
    }

    /// <summary>The session data unit the client asks for.</summary>
    internal int y()
    {
      return NetProtocol.BufferSizeSetting;
    }

    /// <summary>The largest transport unit the client takes.</summary>
    internal int z()
    {
      return NetProtocol.MaxPacketSize;
    }

    /// <summary>The database charset's encoding (a large object's text on some releases).</summary>
    internal Encoding n()
    {
      return EncodingOf(serverCharset);
    }

    /// <summary>
    /// The session's text encoding: the listener's texts (descriptors, refusals, redirects) before
    /// the handshake names the server's charset, then the session charset's (SessionId).
    /// </summary>
    internal Encoding p()
    {
      return serverCharset == 0 ? encoding : EncodingOf(sessionCharset);
    }
 
    /// <summary>
    /// How integers go on the wire, by size (1, 2, 4, 8 bytes): bit 1 compressed (a length byte and
    /// the significant bytes), bit 2 low byte first. OracleSession sets it before the handshake.
    /// </summary>
    internal byte[] d()
    {
      return representation;
    }

    public void SetNegotiationOptions(byte[] options)
    {
      Buffer.BlockCopy(options, 0, representation, 0, Math.Min(options.Length, representation.Length));
    }

    /// <summary>Short byte strings carry a length byte in this mode (the only one the wire speaks).</summary>
    internal int j()
    {
      return 2;
    }

    /// <summary>The TTC version agreed in the handshake (OracleSession.SetProtocolVersion).</summary>
    internal int t()
    {
      return protocolVersion;
    }

    public int TtcVersion()
    {
      return protocolVersion;
    }

    public void SetProtocolVersion(int version)
    {
      protocolVersion = version;
    }

    public Encoding GetEncoding()
    {
      return p();
    }

    /// <summary>The data packet that the session's requests write and their responses read.</summary>
    internal DataPacket Data()
    {
      if (data == null)
        data = new DataPacket(this);
      return data;
    }

    internal Marshaller Marshaller()
    {
      if (marshaller == null)
        marshaller = new Marshaller(this);
      return marshaller;
    }

    /// <summary>The sequence number of the next function call (1 to 255, then 1 again).</summary>
    internal byte NextSequence()
    {
      sequence = (byte)(sequence == 255 ? 1 : sequence + 1);
      return sequence;
    }

    // The session state that OracleSession sets in the handshake. Charsets are the server's
    // numbers: SessionId is the charset the client speaks, ClientProtocolLevel (under the
    // callers' other name) the server's database charset, and conversion is on while they differ.

    /// <summary>No default client charset: the handshake then takes the server's (a UTF8 one by its level).</summary>
    public static ushort GetDefaultSessionId()
    {
      return 0;
    }

    public ushort SessionId
    {
      get { return sessionCharset; }
    }

    public void SetSessionId(ushort charset)
    {
      sessionCharset = charset;
    }

    /// <summary>The server's database charset (the handshake's).</summary>
    public ushort ClientProtocolLevel
    {
      get { return serverCharset; }
    }

    public void SetServerCharset(int charset)
    {
      serverCharset = (ushort)charset;
    }

    public void SetNationalCharset(int charset)
    {
      nationalCharset = (ushort)charset;
    }

    /// <summary>The server's release as a number (7230 ... 18000).</summary>
    public ushort ServerProtocolLevel
    {
      get { return serverProtocolLevel; }
    }

    public void SetServerProtocolLevel(int level)
    {
      serverProtocolLevel = (ushort)level;
    }

    public void SetServerFlags(byte flags)
    {
      serverFlags = flags;
    }

    /// <summary>The server's logon kinds (its capabilities' byte 4 in the handshake, SetServerFlags).</summary>
    internal byte AuthCapabilities()
    {
      return serverFlags;
    }

    public int ProtocolVersion
    {
      get { return protocolVersion; }
    }

    public void SetCharsetConversion(bool on)
    {
      charsetConversion = on;
    }

    /// <summary>Whether the client speaks UTF-16 (charset 1000, as OracleSession sets it for a Unicode provider).</summary>
    internal bool q() { return sessionCharset == 1000; }

    /// <summary>Whether the charset conversion is on (the statement's name for it).</summary>
    public bool IsTerminator()
    {
      return charsetConversion;
    }

    public void SetMaxStringSize(int size)
    {
      maxStringSize = size;
    }

    public void SetCapabilityMismatch(bool mismatch)
    {
      capabilityMismatch = mismatch;
    }

    /// <summary>Seconds a call waits for the server; 0 waits without end.</summary>
    public void SetTimeout(int seconds)
    {
      timeout = seconds;
      if (tcp != null)
        tcp.ReceiveTimeout = seconds * 1000;
    }

    /// <summary>
    /// A statement's claim on the wire before its call (OracleStatement's describe, execute and batch), with
    /// its lock's taken flag. The claim is the statement's lock on this object, which its Monitor.Enter and
    /// Monitor.Exit around each call take and give back, so nothing more is done here.
    /// </summary>
    internal void OdarLock(bool lockTaken)
    {
    }

    /// <summary>Interrupts the call in progress: a break marker, which the server answers with its own.</summary>
    public void SendBreak(int seconds)
    {
      SetTimeout(seconds);
      byte[] marker = { 0, HeaderLength + 3, 0, 0, NetProtocol.TnsPacketType12, 0, 0, 0, 1, 0, 1 };
      a(marker, marker.Length);
    }

    // The statement's names for the same state.
    public ushort GetServerVersionNumeric() { return serverProtocolLevel; }
    public ushort ServerVersion() { return serverProtocolLevel; }

    /// <summary>
    /// Whether a TIMESTAMP WITH TIME ZONE goes out in its local time with its offset flagged (OracleBinaryConverter):
    /// no, it goes in UTC with its zone beside it, the form the server keeps and the readers read.
    /// </summary>
    public bool SupportsLocalTimeZone() { return false; }
    public int GetIOType() { return serverProtocolLevel / 1000; }
    public ushort GetServerOraCharSetID() { return serverCharset; }
    public ushort GetBindOraCharSetID() { return sessionCharset; }
    public ushort GetDACharSet() { return nationalCharset; }
    public Encoding GetOraEncoding() { return p(); }
    public Encoding GetNationalEncoding() { return l(); }
    public int GetBufSize() { return sessionDataUnit; }

    // The readers' and writers' names for the same state.
    internal DataPacket h() { return Data(); }
    internal ushort k() { return nationalCharset; }
    internal ushort o() { return serverCharset; }
    internal ushort m() { return sessionCharset; }
    internal ushort r() { return serverProtocolLevel; }
    internal int s() { return maxStringSize; }

    /// <summary>National text (charset form 2): UTF16 or UTF8 by the national charset.</summary>
    internal Encoding l()
    {
      return EncodingOf(nationalCharset == 0 ? (ushort)2000 : nationalCharset);
    }

    /// <summary>The state a large-object call saves, clears and restores.</summary>
    internal int x() { return streamState; }
    internal void d(int state) { streamState = state; }

    /// <summary>The framework's encoding of a server charset number.</summary>
    internal static Encoding EncodingOf(ushort charset)
    {
      switch (charset)
      {
        case 1: return Encoding.ASCII;
        case 31: return Encoding.GetEncoding(28591);
        case 170: return Encoding.GetEncoding(1250);
        case 171: return Encoding.GetEncoding(1251);
        case 178: return Encoding.GetEncoding(1252);
        case 1000:
        case 2000: return Encoding.BigEndianUnicode;
        default: return Encoding.UTF8;
      }
    }
  }
}
