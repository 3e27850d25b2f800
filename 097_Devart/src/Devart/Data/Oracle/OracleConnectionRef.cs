/*
 * Opens a TCP connection to a host and port, with an optional time limit, and holds process-wide
 * network settings and helpers for an Oracle wire protocol. TcpConnection resolves the host,
 * builds a TcpClient from its own timeouts and NetProtocol.BufferSizeSetting, and connects either
 * on the calling thread or on a worker thread that a polling loop watches. The worker and the
 * caller share _tcpClient and _exception: the worker stores a failure instead of throwing it, and
 * the caller rethrows it. NetProtocol keeps mutable static settings, protocol constants and small
 * helpers for versions, strings and byte order.
 */
namespace Devart.Data.Oracle {
  using System;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;
  using Devart.Common;

  internal class TcpConnection {
    private string _host;
    private int _port;
    /// <summary>
    /// Set by the parameterless Connect, which may run on a worker thread; it stays null until
    /// then, so GetStream needs a prior Connect.
    /// </summary>
    private TcpClient _tcpClient = null;
    /// <summary>
    /// Failure captured by a connect attempt; it is cleared before each timed attempt and rethrown
    /// on the caller's thread.
    /// </summary>
    private Exception _exception = null;
    /// <summary>
    /// Kept in fields so clients created later by NewTcpClient get the same values.
    /// </summary>
    private int _receiveTimeout;
    private int _sendTimeout;

    /// <summary>
    /// Runs the connect on a worker thread and polls it every 100 ms. Example: a 250 ms limit
    /// sleeps 100, then 100, then the remaining 50. With Timeout.Infinite the counter is reset to
    /// 101 after each sleep, so the loop ends only when the worker finishes.
    /// </summary>
    private void Connect(int millisecondsTimeout) {
      bool infinite = (millisecondsTimeout == Timeout.Infinite);

      _exception = null;
      Thread thread = new Thread(new ThreadStart(Connect));
      thread.Start();
      const int sleepTimeout = 100;
      if (infinite)
        millisecondsTimeout = sleepTimeout + 1;
      while (millisecondsTimeout > sleepTimeout) {
        Thread.Sleep(sleepTimeout);
        millisecondsTimeout -= sleepTimeout;
        if (infinite)
          millisecondsTimeout = sleepTimeout + 1;
        if (!thread.IsAlive) {
          // The worker has finished, so the remainder is set to zero and the final sleep does no
          // waiting.
          millisecondsTimeout = 0;
          break;
        }
      }
      Thread.Sleep(millisecondsTimeout);

      // A finished worker with no stored exception means the connection succeeded.
      if (!thread.IsAlive) {
        if (_exception != null)
          throw _exception;
      }
      else {
        // Timed out: the worker is aborted, the client closed and the thread joined before the
        // timeout is reported as an OracleException with code 0.
        thread.Abort();
        Close();
        thread.Join();
        throw new OracleException(0, "Server did not respond within the specified timeout interval");
      }
    }

    public bool IsConnected {
      get {
        // True only when a client and its socket exist and the socket reports a connection.
        return (_tcpClient != null && _tcpClient.Client != null && _tcpClient.Client.Connected);
      }
    }

    /// <summary>
    /// Host and port go into fields first because the parameterless Connect reads them there; a
    /// limit of 0 connects on the calling thread with no time limit.
    /// </summary>
    public void Connect(int millisecondsTimeout, string host, int port) {
      _host = host;
      _port = port;
      if (millisecondsTimeout == 0) {
        Connect();
        if (_exception != null)
          throw _exception;
      }
      else
        Connect(millisecondsTimeout);
    }

    public void Close() {
      if (_tcpClient != null)
        _tcpClient.Close();
    }

    private static bool IsNumericAddress(string value) {
      bool isNumericAddress = false;
      if (value == null)
        return false;
      for (int i = 0; i < value.Length; i++) {
        char ch = value[i];
        if (ch < '0' || ch > '9') {
          if (ch == '.') {
            isNumericAddress = true;
            continue;
          }
          else
            return false;
        }
      }
      return isNumericAddress;
    }

    /// <summary>
    /// True for strings of ASCII letters, digits, '%' and '/' that contain at least one colon, such
    /// as fe80::1%4; any other character gives false, so ordinary host names go to DNS.
    /// </summary>
    private static bool IsIPv6(string value) {
      bool isIPv6 = false;
      if (value == null)
        return false;
      for (int i = 0; i < value.Length; i++) {
        char ch = value[i];
        if (ch >= '0' && ch <= '9')
          continue;
        if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z'))
          continue;
        switch (ch) {
          case '%': continue;
          case '/': continue;
          case ':': isIPv6 = true; continue;
          default: return false;
        }
      }
      return isIPv6;
    }

    /// <summary>
    /// AddressFamily.Unknown selects the parameterless constructor, used when connecting by host
    /// name; every client gets the current timeouts and the shared buffer size.
    /// </summary>
    private TcpClient NewTcpClient(AddressFamily type) {
      TcpClient client;
      if (type == AddressFamily.Unknown)
        client = new TcpClient();
      else
        client = new TcpClient(type);

      client.ReceiveTimeout = _receiveTimeout;
      client.SendTimeout = _sendTimeout;
      client.ReceiveBufferSize = NetProtocol.BufferSizeSetting;
      client.SendBufferSize = NetProtocol.BufferSizeSetting;
      return client;
    }

    private void Connect() {
      try {
        // Literal addresses are parsed and connected to directly, without a DNS lookup.
        if (IsNumericAddress(_host) || IsIPv6(_host)) {
          IPAddress address = IPAddress.Parse(_host);
          _tcpClient = NewTcpClient(address.AddressFamily);
          _tcpClient.Connect(address, _port);
        }
        else {
          IPAddress ipAddress = null;
          IPHostEntry hostAddresses = Dns.GetHostEntry(_host);
          // The first IPv4 address wins; an IPv6 address is kept only if no other IPv6 address
          // came before it, and a later IPv4 address replaces it.
          for (int i = 0; i < hostAddresses.AddressList.Length; i++) {
            if (hostAddresses.AddressList[i].AddressFamily == AddressFamily.InterNetwork) {
              ipAddress = hostAddresses.AddressList[i];
              break;
            }
            else
              if (ipAddress == null && hostAddresses.AddressList[i].AddressFamily == AddressFamily.InterNetworkV6)
              ipAddress = hostAddresses.AddressList[i];
          }
          if (ipAddress != null) {
            _tcpClient = NewTcpClient(ipAddress.AddressFamily);
            _tcpClient.Connect(ipAddress, _port);
          }
          else {
            // With no IPv4 or IPv6 entry, the client connects by the host name itself.
            _tcpClient = NewTcpClient(AddressFamily.Unknown);
            _tcpClient.Connect(_host, _port);
          }
        }
      }
      catch (Exception e) {
        // Errors are stored because this may run on a worker thread, where a throw would not reach
        // the caller.
        _exception = e;
      }
    }

    public int ReceiveTimeout {
      get {
        return _receiveTimeout;
      }
      set {
        // The new value applies at once to the current client and to any client created later.
        _receiveTimeout = value;
        if (_tcpClient != null) {
          _tcpClient.ReceiveTimeout = _receiveTimeout;
        }
      }
    }

    public int SendTimeout {
      get {
        return _sendTimeout;
      }
      set {
        _sendTimeout = value;
        if (_tcpClient != null) {
          _tcpClient.SendTimeout = _sendTimeout;
        }
      }
    }

    public NetworkStream GetStream() {
      // Needs the client created by Connect.
      return _tcpClient.GetStream();
    }
  }

  internal static class NetProtocol {
    internal const int DefaultReceiveTimeout = 1000;
    internal const int DefaultSendTimeout = 1000;

    internal const int TnsPacketType1 = 1;
    internal const int TnsPacketType2 = 2;
    internal const int TnsPacketType3 = 3;
    internal const int TnsPacketType4 = 4;
    internal const int TnsPacketType5 = 5;
    internal const int TnsPacketType6 = 6;
    internal const int TnsPacketType7 = 7;
    internal const int TnsPacketType9 = 9;
    internal const int TnsPacketType11 = 11;
    internal const int TnsPacketType12 = 12;
    internal const int TnsPacketType13 = 13;
    internal const int TnsPacketType14 = 14;
    internal const int TnsPacketType19 = 19;

    internal const int TnsFunctionCode1 = 1;
    internal const int TnsFunctionCode2 = 2;
    internal const int TnsFunctionCode3 = 3;
    internal const int TnsFunctionCode4 = 4;
    internal const int TnsFunctionCode6 = 6;
    internal const int TnsFunctionCode7 = 7;
    internal const int TnsFunctionCode8 = 8;
    internal const int TnsFunctionCode9 = 9;
    internal const int TnsFunctionCode11 = 11;
    internal const int TnsFunctionCode12 = 12;
    internal const int TnsFunctionCode13 = 13;
    internal const int TnsFunctionCode14 = 14;
    internal const int TnsFunctionCode15 = 15;
    internal const int TnsFunctionCode16 = 16;
    internal const int TnsFunctionCode17 = 17;
    internal const int TnsFunctionCode19 = 19;
    internal const int TnsFunctionCode23 = 23;
    internal const int TnsFunctionCode27 = 27;

    internal const int TnsDataFlag1 = 1;
    internal const int TnsMarkerByte222 = 222;

    internal const int TnsOpCode2 = 2;
    internal const int TnsOpCode4 = 4;
    internal const int TnsOpCode5 = 5;
    internal const int TnsOpCode8 = 8;
    internal const int TnsOpCode9 = 9;
    internal const int TnsOpCode12 = 12;
    internal const int TnsOpCode13 = 13;
    internal const int TnsOpCode14 = 14;
    internal const int TnsOpCode15 = 15;
    internal const int TnsOpCode20 = 20;
    internal const int TnsOpCode43 = 43;
    internal const int TnsOpCode58 = 58;
    internal const int TnsOpCode59 = 59;
    internal const int TnsOpCode67 = 67;
    internal const int TnsOpCode71 = 71;
    internal const int TnsOpCode74 = 74;
    internal const int TnsOpCode78 = 78;
    internal const int TnsOpCode81 = 81;
    internal const int TnsOpCode82 = 82;
    internal const int TnsOpCode92 = 92;
    internal const int TnsOpCode94 = 94;
    internal const int TnsOpCode96 = 96;
    internal const int TnsOpCode98 = 98;
    internal const int TnsOpCode103 = 103;
    internal const int TnsOpCode104 = 104;
    internal const int TnsOpCode105 = 105;
    internal const int TnsOpCode107 = 107;
    internal const int TnsOpCode115 = 115;
    internal const int TnsOpCode118 = 118;
    internal const int TnsOpCode119 = 119;
    internal const int TnsOpCode120 = 120;
    internal const int TnsOpCode125 = 125;
    internal const int TnsOpCode135 = 135;
    internal const int TnsOpCode147 = 147;

    internal const int OptionFlag1 = 1;
    internal const int OptionFlag8 = 8;
    internal const int OptionFlag16 = 16;
    internal const int OptionFlag32 = 32;
    internal const int OptionFlag64 = 64;
    internal const int OptionFlag128 = 128;
    internal const int OptionFlag256 = 256;
    internal const int OptionFlag512 = 512;
    internal const int OptionFlag1024 = 1024;
    internal const int OptionFlag32768 = 32768;

    internal const int ByteFlag1 = 1;
    internal const int ByteFlag2 = 2;
    internal const int ByteFlag4 = 4;
    internal const int ByteFlag8 = 8;

    internal const int SessionFlag1 = 1;
    internal const int SessionMask31 = 31;

    internal const int ErrorCode171 = 171;
    internal const int ErrorCode196 = 196;

    internal const int MessageCode870 = 870;
    internal const int MessageCode871 = 871;
    internal const int MessageCode872 = 872;
    internal const int MessageCode873 = 873;

    internal const int LargeCode1000 = 1000;
    internal const int LargeCode2000 = 2000;

    internal const int ConnectionCode4 = 4;
    internal const int ConnectionCode5 = 5;
    internal const int ConnectionCode6 = 6;

    internal const byte ByteCode1 = 1;
    internal const byte ByteCode2 = 2;
    internal const byte ByteCode3 = 3;
    internal const byte ByteCode4 = 4;
    internal const byte ByteCode5 = 5;
    internal const byte ByteCode6 = 6;
    internal const byte ByteCode7 = 7;
    internal const byte ByteCode8 = 8;
    internal const byte ByteCode9 = 9;
    internal const byte ByteCode10 = 10;
    internal const byte ByteCode11 = 11;
    internal const byte ByteCode11Alt = 11;

    internal const int SeekCode7 = 7;
    internal const int SeekCode8 = 8;
    internal const int SeekCode9 = 9;
    internal const int BufferReserve10 = 10;
    internal const int SeekCode11 = 11;
    internal const int SeekCode12 = 12;
    internal const int SeekCode13 = 13;
    internal const int SeekCode14 = 14;
    internal const int SeekCode15 = 15;
    internal const int SeekCode16 = 16;
    internal const int SeekCode17 = 17;
    internal const int ExtraCode7 = 7;

    /// <summary>
    /// Mutable process-wide settings; NewTcpClient reads BufferSizeSetting when it creates a
    /// client, so a change affects only clients created afterwards.
    /// </summary>
    internal static int BufferSizeSetting = 8192;
    internal static bool IsEnabledFlag = true;
    internal static ConnectionMode PrimaryModeSetting = ConnectionMode.Standard;
    internal static ConnectionMode SecondaryModeSetting = ConnectionMode.Standard;
    internal static int ReadChunkSize = 4096;
    internal static int MaxPacketSize = 32767;
    private static bool traceEnabled = false;

    public static bool IsEnabled {
      get {
        return IsEnabledFlag;
      }
      set {
        IsEnabledFlag = value;
      }
    }

    public static ConnectionMode PrimaryMode {
      get {
        return PrimaryModeSetting;
      }
      set {
        PrimaryModeSetting = value;
      }
    }

    public static ConnectionMode SecondaryMode {
      get {
        return SecondaryModeSetting;
      }
      set {
        SecondaryModeSetting = value;
      }
    }

    public static int BufferSize {
      get {
        return BufferSizeSetting;
      }
      set {
        // Accepts 800 to 32768 inclusive and derives ReadChunkSize: above 2058 it is fixed at
        // 2048, otherwise it is the size minus BufferReserve10. Example: 2000 gives 1990, 4096
        // gives 2048. Until this setter runs, ReadChunkSize keeps its initial 4096.
        if ((value < 800) || (value > OptionFlag32768))
          throw new ArgumentOutOfRangeException();
        BufferSizeSetting = value;
        if (BufferSizeSetting > 2058)
          ReadChunkSize = 2048;
        else
          ReadChunkSize = value - BufferReserve10;
      }
    }

    public static bool TraceEnabled {
      get {
        return traceEnabled;
      }
      set {
        traceEnabled = value;
      }
    }

    internal static void ThrowUnknownError(int errNum) {
      throw new Exception(Devart.Common.ResourceLookup.GetString("NETUnknownError") + ' ' + errNum.ToString());
    }

    internal static void ThrowNetworkError(int errNum) {
      // Code 0 becomes an OracleException numbered 12571 with its own message; any other code
      // becomes the exception number and is also appended to the message.
      if (errNum == 0)
        throw new OracleException(12571, Devart.Common.ResourceLookup.GetString("ORA12571"));
      else
        throw new OracleException(errNum, Devart.Common.ResourceLookup.GetString("NETNetworkError") + ' ' + errNum.ToString());
    }

    /// <summary>
    /// True only for the four MessageCode constants, 870 to 873.
    /// </summary>
    internal static bool IsTransientCode(int oraType) {
      switch (oraType) {
        case MessageCode870:
        case MessageCode871:
        case MessageCode872:
        case MessageCode873:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Example: 9200 gives 873, 8100 gives 871, 7300 gives 870.
    /// </summary>
    internal static ushort SelectPacketLimit(ushort version) {
      if (version >= 9000)
        return (ushort)MessageCode873;
      if (version >= 8000)
        return (ushort)MessageCode871;
      return (ushort)MessageCode870;
    }

    /// <summary>
    /// Maps a version value to a byte count through fixed cases; any other value gives 1 below 800
    /// and 2 otherwise. Example: 830 gives 3, 500 gives 1, 900 gives 2.
    /// </summary>
    internal static int GetCharByteCount(ushort version) {
      switch (version) {
        case 830:
        case 831:
          return 3;
        case 854:
        case 860:
        case 861:
        case 863:
        case 1860:
        case 1863:
          return 4;
        case LargeCode1000:
        case LargeCode2000:
          return 2;
        case MessageCode870:
        case MessageCode871:
          return 3;
        case MessageCode872:
        case MessageCode873:
          return 4;
        default:
          if (version < 800)
            return 1;
          return 2;
      }
    }

    /// <summary>
    /// Example: 870 gives 1, 1860 gives 4, 1000 gives 2.
    /// </summary>
    internal static int GetDefaultByteCount(ushort version) {
      if (version < LargeCode1000)
        return 1;
      if (version == 1860 || version == 1863)
        return 4;
      return 2;
    }

    /// <summary>
    /// Example: 1000 gives 2 from both methods, so true; 870 gives 3 against 1, so false.
    /// </summary>
    internal static bool IsFixedWidthCharset(ushort version) {
      return GetCharByteCount(version) == GetDefaultByteCount(version);
    }

    /// <summary>
    /// A single-byte encoding gives 1; any other gives the encoding's worst-case byte count for one
    /// character.
    /// </summary>
    internal static int GetMaxCharBytes(System.Text.Encoding enc) {
      if (enc.IsSingleByte)
        return 1;
      return enc.GetMaxByteCount(1);
    }

    internal static void ThrowDefaultError() {
      ThrowUnknownError(1);
    }

    /// <summary>
    /// Finds the first occurrence of param and, when '=' follows at once, copies characters up to
    /// ')', a NUL or the end. Example: (HOST=db)(PORT=1521) with PORT gives 1521. No match, a match
    /// at index 0 or no '=' gives an empty string.
    /// </summary>
    internal static string ExtractParameterValue(string desc, string param) {
      string parameter = "";
      int i = desc.IndexOf(param);

      if (i <= 0)
        return "";
      i += param.Length;

      if (i < desc.Length && desc[i] == '=') {
        i++;
        for ( ; i < desc.Length && desc[i] != ')' && desc[i] != 0; i++)
          parameter += desc[i];
      }
      return parameter;
    }

    /// <summary>
    /// Swaps the low two bytes: 0x1234 gives 0x3412, and bits above the low 16 are dropped.
    /// </summary>
    internal static ushort SwapUInt16Bytes(int date) {
      int high = date & 0xFF;
      date >>= 8;
      return (ushort)((high << 8) | (date & 0xFF));
    }

    /// <summary>
    /// Reverses all four bytes: 0x11223344 gives 0x44332211.
    /// </summary>
    internal static uint SwapUInt32Bytes(uint date) {
      uint ret = 0;
      for (int i = 0; i <= 3; i++) {
        ret <<= 8;
        ret |= (date & 0xFF);
        date >>= 8;
      }
      return ret;
    }

    public enum ConnectionMode : int {
      Standard = 0,
      Extended = 1,
      Compact = 2,
      Legacy = 3,
    }
  }
}
