/*
 * Runs one client's exchange with a PostgreSQL server. Open picks how to build a ServerStream,
 * sends a startup message and runs Authenticate, then retries with other stream setups when a
 * PgSqlException is raised, depending on the SslMode. SendCommand passes a command to the derived
 * SendQueryMessage, and ReadResponses feeds each incoming message code to ProcessMessage until it
 * returns false; it then hands buffered notices to the connection and throws any stored error.
 * Derived classes supply the version-specific wire format through the abstract methods. The base
 * holds the shared state: the current command, protocol state, pending error, backend keys used by
 * Cancel, and the byte and packet counters behind ReadBytes, SkipBytes and AdvancePacket.
 */
#region Imports

using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using System.Net;

using Devart.Common;
using Devart.Cryptography;

#endregion Imports

namespace Devart.Data.PostgreSql
{
  #region Classes

  internal abstract class ProtocolBase
  {
    #region Fields

    /// <summary>
    /// AddNotification locks on this list object itself while adding, so the list also serves as
    /// its own lock.
    /// </summary>
    protected ArrayList notifications = new ArrayList();

    private ServerStream stream;
    private Connection2 connection;
    private ProtocolState state;
    /// <summary>
    /// Set by an 'E' message in ProcessMessage but not thrown there; ReadResponses throws it only
    /// after its read loop ends, so the remaining messages are consumed first.
    /// </summary>
    private PgSqlException pendingError;
    /// <summary>
    /// Holds notices that ProcessMessage does not deliver at once; ReadResponses passes them to the
    /// connection and then empties the collection.
    /// </summary>
    private NoticeCollection notices = new NoticeCollection();
    private ActiveCommand command;

    /// <summary>
    /// Both values are filled from a 'K' message in ProcessMessage and sent by Cancel; before any
    /// 'K' arrives they are still zero.
    /// </summary>
    private int backendProcessId;
    private int backendSecretKey;
    /// <summary>
    /// Host, port and the settings objects are kept from Open so Cancel can build a second stream
    /// to the same server with the same security setup.
    /// </summary>
    private string host;
    private int port;    
    private SslSettings sslSettings;
    private CertificateSettings certificateSettings;
    private ConnectionSettings connectionSettings;
    private ValidationCallback validationCallback;
    private SelectionCallback selectionCallback;

    /// <summary>
    /// 131072 is 2 × 65536 and 196608 is 3 × 65536, so the major version sits in the upper 16 bits.
    /// </summary>
    protected const int ProtocolVersion2 = 131072;
    protected const int ProtocolVersion3 = 196608;

    /// <summary>
    /// Unread bytes in the current packet: AdvancePacket sets it from ReadPacketLength, and
    /// ReadBytes, SkipBytes and DiscardRemaining lower it.
    /// </summary>
    private int bytesRemaining;
    /// <summary>
    /// Packets still to be read; AdvancePacket counts it down and returns -2 once it reaches zero,
    /// so derived classes set it before packet reading starts.
    /// </summary>
    protected int packetCount;

    #endregion Fields

    #region Constructors

    public ProtocolBase(Connection2 connection)
    {
      this.connection = connection;
    }

    #endregion Constructors

    #region Properties

    public virtual ProtocolVersion Version
    {
      get
      {
        return ProtocolVersion.Undefined;
      }
    }

    public Connection2 Connection
    {
      get
      {
        return this.connection;
      }
    }

    public ActiveCommand Command
    {
      get
      {
        return this.command;
      }
      set
      {
        this.command = value;
      }
    }

    /// <summary>
    /// The active command's answer wins; with no command this is true only when Version is Ver20,
    /// and the base Version is Undefined, so only an override can make it true.
    /// </summary>
    public bool UsesProtocolV2
    {
      get
      {
        if (this.Command != null)
          return this.Command.s();
        return Version == ProtocolVersion.Ver20;
      }
    }

    public ProtocolState State
    {
      get
      {
        return this.state;
      }
      set
      {
        this.state = value;
      }
    }

    /// <summary>
    /// The value here is in seconds and the stream's is 1000 times larger: setting 30 passes 30000,
    /// and a stream value of 30500 reads back as 30 by integer division. Before Open creates the
    /// stream, reads give 0 and sets are ignored.
    /// </summary>
    public int CommandTimeout
    {
      get
      {
        if (this.ServerStream == null)
          return 0;
        return this.ServerStream.o() / 1000;
      }
      set
      {
        if (this.ServerStream != null)
          this.ServerStream.d(value * 1000);
      }
    }

    public ServerStream ServerStream
    {
      get
      {
        return this.stream;
      }
    }

    /// <summary>
    /// Before Open creates the stream, EncodingHelper.a() supplies the encoding.
    /// </summary>
    public Encoding Encoding
    {
      get
      {
        if (this.stream != null)
          return this.stream.m();
        return EncodingHelper.a();
      }
    }

    #endregion Properties

    #region Methods

    public abstract void BeginExecute(ActiveCommand command);
    public abstract void EndExecute(ActiveCommand command);
    public abstract void PrepareCommand(ActiveCommand command);
    public abstract void BindCommand(ActiveCommand command);
    public abstract bool Negotiate(bool value, bool option);
    protected abstract int ReadPacketLength();
    internal abstract int FetchRows(int rowCnt, byte[][] fetchedRows, int[] fetchedRowSizes, int[] columnOffsets, byte[] cols_buffer, int colCountAll);
    protected abstract void SendClearPassword(string pass);
    protected abstract void SendCryptPassword(string pass);
    protected abstract void SendMd5Password(string user, string pass);
    protected abstract void SendGssToken(byte[] token);
    protected abstract void SendStartupMessage(string database, string user);
    protected abstract void SendSaslMechanism(string mechanismList, string user, string pass);    
    protected abstract int ReadAuthRequest();    
    protected abstract void HandleNotificationResponse();
    protected abstract bool HandleDataRow(bool fetch);
    protected abstract void HandleRowDescription();    
    protected abstract void SendQueryMessage(ActiveCommand command);
    protected abstract ErrorNotice ReadErrorNotice(char code);

    public bool CheckFlag(bool value)
    {
      return Negotiate(value, false);
    }

    public virtual void OnConnectionOpened()
    {
    }
        
    /// <summary>
    /// Handles a 'C' message. For INSERT, UPDATE, DELETE and MOVE, the text after the last space
    /// goes to Command.b. For INSERT, the text between the first and last spaces also goes to
    /// Command.a as Int64: "INSERT 0 5" gives first space 6 and last space 8, so Substring(7, 2) is
    /// "0 ", which parses as 0, and 5 goes to b. A FormatException is rethrown as PgSqlException
    /// naming the status.
    /// </summary>
    private void UpdateStatus()
    {
      this.ReadAuthRequest();
      string status = this.ServerStream.g();
      try
      {
        if (status.StartsWith("INSERT") || status.StartsWith("UPDATE") || status.StartsWith("DELETE") || status.StartsWith("MOVE"))
        {
          Command.b(Int32.Parse(status.Substring(status.LastIndexOf(' ') + 1)));
        }
        if (status.StartsWith("INSERT"))
        {
          Command.a(Int64.Parse(status.Substring(status.IndexOf(' ') + 1, status.LastIndexOf(' ') - status.IndexOf(' '))));
        }
      }
      catch (FormatException ex)
      {
        throw new PgSqlException(String.Format(ErrorMessages.a("Invald_Update_Status"), status), (Exception)ex);
      }
    }    
    #endregion Methods

    #region Events

    public ValidationCallback ValidationCallback
    {
      get
      {
        return validationCallback;
      }
      set
      {
        validationCallback = value;
      }
    }

    public SelectionCallback SelectionCallback
    {
      get
      {
        return selectionCallback;
      }
      set
      {
        selectionCallback = value;
      }
    }
    #endregion Events

    #region Protocol

    /// <summary>
    /// The stream setup depends on the inputs: a certificate takes priority, SSL settings are
    /// passed only for Require or Prefer, and every other case gets a stream with neither.
    /// Authenticate runs right after SendStartupMessage, and both are repeated on each new stream.
    /// </summary>
    public void Open(string host, int port, int timeout, string database, string user, string password, bool integratedSecurity, SslSettings ssl, CertificateSettings certificate,
      ConnectionSettings settings, int streamOption, bool streamFlag)
    {
      this.host = host;
      this.port = port;
      this.certificateSettings = certificate;
      this.sslSettings = ssl;
      this.connectionSettings = settings;
      if (certificate != null)
        this.stream = new ServerStream(host, port, timeout, null, certificate, ValidationCallback, SelectionCallback, settings, streamOption, streamFlag);
      else if (ssl.a() == SslMode.Require || ssl.a() == SslMode.Prefer)
        this.stream = new ServerStream(host, port, timeout, ssl, null, null, null, settings, streamOption, streamFlag);
      else
        this.stream = new ServerStream(host, port, timeout, null, null, null, null, settings, streamOption, streamFlag);
      this.SendStartupMessage(database, user);
      try
      {
        this.Authenticate(user, password, integratedSecurity);
      }
      catch (Exception ex)        
      {
        // Any exception that is not a PgSqlException is rethrown unchanged. A PgSqlException
        // instead leads to one more attempt on a new stream of the same kind; for the plain case
        // that stream also takes EncodingHelper.a().
        try
        {
          if (ex is PgSqlException)
          {
            this.stream.a();
            if (certificate != null)
              this.stream = new ServerStream(host, port, timeout, null, certificate, ValidationCallback, SelectionCallback, settings, streamOption, streamFlag);
            else if (ssl.a() == SslMode.Require || ssl.a() == SslMode.Prefer)
              this.stream = new ServerStream(host, port, timeout, ssl, null, null, null, settings, streamOption, streamFlag);
            else
              this.stream = new ServerStream(host, port, EncodingHelper.a(), timeout, null, null, null, null, settings, streamOption, streamFlag);
            SendStartupMessage(database, user);
            Authenticate(user, password, integratedSecurity);
          }
          else
            throw;
        }
        catch (PgSqlException ex1)
        {
          // If the second attempt also fails and no certificate is used: Allow, whose first two
          // attempts had no SSL settings, tries once with them and wraps any failure as
          // AuthenticationFailedInSslMode. Prefer, whose first two attempts had them, tries once
          // without, and its failure propagates unwrapped. Other modes wrap the failure, while
          // Disable or a certificate rethrow it as is.
          if (certificate == null && ssl.a() != SslMode.Disable)
          {
            if (ssl.a() == SslMode.Allow)
            {
              stream.a();
              stream = new ServerStream(host, port, timeout, ssl, null, null, null, settings, streamOption, streamFlag);
              try
              {
                SendStartupMessage(database, user);
                Authenticate(user, password, integratedSecurity);
              }
              catch (PgSqlException ex2)
              {
                throw new PgSqlException(ErrorMessages.a("AuthenticationFailedInSslMode"), (Exception) ex2);
              }
            }
            else if (ssl.a() == SslMode.Prefer)
            {
              stream.a();
              stream = new ServerStream(host, port, timeout, null, null, null, null, settings, streamOption, streamFlag);
              SendStartupMessage(database, user);
              Authenticate(user, password, integratedSecurity);
            }
            else
              throw new PgSqlException(ErrorMessages.a("AuthenticationFailedInSslMode"), (Exception) ex1);
          }
          else
            throw;
        }
      }

      this.stream.b();

      // ProtocolState.d is set only when Authenticate sees AuthenticationOk. The first
      // ReadResponses reads until a 'K' message has been processed. The second starts with 'N' as
      // its last code, so it keeps reading while each message read is 'N' and stops after the
      // first other code. Either one also stops when ProcessMessage returns false.
      if (this.State != ProtocolState.d)
        return;
      stream.a(EncodingHelper.a());
      ReadResponses(false, false, 'K', false);
      this.ReadResponses(false, false, 'N', true);        
    }

    public void Terminate()
    {
      this.ServerStream.a('X');
      this.ServerStream.c(4);
      this.Flush();
    }

    /// <summary>
    /// Loops until an 'R' message carries type 0, which sets state d. An 'E' message throws its
    /// notice, and any other code throws Unexpected_Server_Response. The sspi client lives outside
    /// the loop so that type 8 can continue an exchange started by type 7 or 9.
    /// </summary>
    public void Authenticate(string user, string password, bool integratedSecurity)
    {
      Int32 authType = 0;

      this.SetState(ProtocolState.c, null);
      SspiClient sspi = null;
      do
      {
        char dc = ServerStream.e();
        if (dc == 'E')
          throw new PgSqlException(this.ReadErrorNotice(dc));
        if (dc == 'R')
        {
          int length = ReadAuthRequest();

          authType = ServerStream.c();
          switch (authType)
          {
            case 0: //AuthenticationOk
              this.SetState(ProtocolState.d, null);
              break;
            case 3: //AuthenticationCleartextPassword
              SendClearPassword(password);
              break;
            case 4: //AuthenticationKryptPassword
              SendCryptPassword(password);
              break;
            case 5: //AuthenticationMD5Password:
              SendMd5Password(user, password);
              break;
            case 7: //AuthenticationGSS
            case 9: //AuthenticationSSPI
              if (integratedSecurity)
              {
                string Server;

                // GSS uses the host name given to Open, while SSPI uses the address returned by
                // ServerStream.q().
                if (authType == 7)
                  Server = this.host;
                else
                  Server = ServerStream.q().Address.ToString();
                sspi = new SspiClient(Server, "POSTGRES", authType == 7);
                SendGssToken(sspi.a(null));
              }
              else
                throw new PgSqlException("To use SSPI authentication for connection, set IntegratedSecurity in connection string to True.");
              break;
            case 8: //AuthenticationGSSContinue
              // Type 8 without an earlier 7 or 9 throws InvalidOperationException.
              if (sspi != null)
              {
                // The token size is the ReadAuthRequest length less 8: a length of 40 gives n =
                // 32.
                int n = length - 8;
                byte[] token = ServerStream.b(n);
                byte[] response = sspi.a(token);
                // In a do-while loop, continue jumps to the condition; authType is 8, so the loop
                // reads the next message without sending a token.
                if (response.Length == 0)
                  continue;
                SendGssToken(response);
              }
              else
                throw new System.InvalidOperationException("AuthenticationGSSContinue");
              break;

            case 10: // AuthenticationSASL           
              string mechanismList = this.ServerStream.g();
              SendSaslMechanism(mechanismList, user, password);
              break;

            case 1: //AuthenticationKerberosV4
            case 2: //AuthenticationKerberosV5
            case 6: //AuthenticationSCMCredential
              throw new PgSqlException(ErrorMessages.a("Auth_Method_NotSupported"));
            default:
              throw new PgSqlException(ErrorMessages.a("Unexpected_Auth_Method"));
          }
        }
        else
          throw new PgSqlException(ErrorMessages.a("Unexpected_Server_Response"));
      }
      while (authType != 0);
    }

    public void SendCommand(ActiveCommand command, bool noFetch)
    {
      this.SendCommand(command, noFetch, false);
    }

    public void SendCommand(ActiveCommand command, bool noFetch, bool fetch)
    {
      this.SendCommand(command, noFetch, fetch, false);
    }

    /// <summary>
    /// The noFetch argument is not used. Unless skip_flush is set, ReadResponses runs right away
    /// with fetch as its noFetch argument; when skip_flush is set, the responses are left for a
    /// later ReadResponses call.
    /// </summary>
    public void SendCommand(ActiveCommand command, bool noFetch, bool fetch, bool skip_flush)
    {
      ServerStream.a(false);
      this.SendQueryMessage(command);
      if (!skip_flush)
        this.ReadResponses(fetch);
    }

    public void ReadResponses(bool noFetch)
    {
      this.ReadResponses(noFetch, false);
    }

    public void ReadResponses(bool noFetch, bool need_flush)
    {
      this.ReadResponses(noFetch, need_flush, '\x0000', false);
    }

    /// <summary>
    /// With need_flush false the stream is flushed before reading, and with need_flush true it is
    /// not.
    /// </summary>
    public void ReadResponses(bool noFetch, bool need_flush, char code, bool skip_check)
    {
      char dc = '\x0255';
      if (skip_check)
        dc = code;
      if (!need_flush)
        this.Flush();
      // If need_flush is true, the loop runs until ProcessMessage returns false. Otherwise, with
      // skip_check false, it runs while the last code is not the given code; the two-argument
      // overload passes '\0', so in practice it ends on a false return. With skip_check true, it
      // runs while the last code equals the given code.
      while (need_flush || (code == dc) == skip_check)
      {
        dc = ServerStream.e();
        if (!this.ProcessMessage(dc, noFetch, need_flush))
          break;
      }
      if (this.notices != null && this.notices.Count > 0)
      {
        // The collection is emptied in a finally block, so a throwing notice handler does not
        // leave stale notices for the next call.
        try
        {
          this.Connection.a(this.notices);
        }
        finally
        {
          this.notices.a();
        }
      }
      if (pendingError != null)
      {
        // The error is cleared in finally, so the next ReadResponses does not throw it again.
        try
        {
          throw pendingError;
        }
        finally
        {
          pendingError = null;
        }
      }
    }

    public virtual void SetStateIdle(ActiveCommand command)
    {
      this.SetState(ProtocolState.a, null);
    }

    /// <summary>
    /// Uses a separate stream and never touches the main one. The current CommandTimeout becomes
    /// its timeout, and the SSL settings are reused only when ServerStream.p() is true. The backend
    /// values written come from the 'K' message.
    /// </summary>
    public void Cancel()
    {
      ServerStream _stream;
      if (this.certificateSettings != null)
        _stream = new ServerStream(this.host, this.port, this.CommandTimeout, null, this.certificateSettings, ValidationCallback, SelectionCallback, this.connectionSettings, 0, false);
      else
        _stream = new ServerStream(this.host, this.port, this.CommandTimeout, this.ServerStream.p() ? this.sslSettings : null, null, null, null, this.connectionSettings, 0, false);
      try
      {
        _stream.c(16);
        _stream.c(80877102);
        _stream.c(this.backendProcessId);
        _stream.c(this.backendSecretKey);
        _stream.h();
      }
      finally
      {
        _stream.a();
        if (this.command != null)
          this.command.d(true);
      }
    }

    public void AddNotification(string notification)
    {
      ArrayList _messages = this.notifications;
      System.Threading.Monitor.Enter(_messages);
      try
      {
        this.notifications.Add((object) notification);
      }
      finally
      {
        System.Threading.Monitor.Exit(_messages);
      }
    }

    public void Flush()
    {
      this.ServerStream.h();
    }

    /// <summary>
    /// Never reads past the current packet. With bytesRemaining 10, a request for 4 returns 4 with
    /// 6 remaining, and a following request for 8 returns 6 with 0 remaining. When nothing is left
    /// or count is 0, it returns 0 and reports the unchanged remainder.
    /// </summary>
    public int ReadBytes(byte[] buffer, int offset, int count, out int remaining)
    {
      if (this.bytesRemaining == 0 || count == 0)
      {
        remaining = this.bytesRemaining;
        return 0;
      }
      int num = Math.Min(count, this.bytesRemaining);
      this.ServerStream.c(buffer, offset, num);
      this.bytesRemaining -= num;
      remaining = this.bytesRemaining;
      return num;
    }

    public int SkipBytes(int count)
    {
      if (this.bytesRemaining == 0 || count == 0)
        return 0;
      int num = Math.Min(this.bytesRemaining, count);
      this.ServerStream.b(num);
      this.bytesRemaining -= num;
      return num;
    }

    /// <summary>
    /// Unread bytes of the current packet are discarded first, so the next ReadPacketLength starts
    /// at a packet boundary. The return value is the new packet's length, or -2 when no packets are
    /// left.
    /// </summary>
    public int AdvancePacket()
    {
      if (this.bytesRemaining > 0)
        this.DiscardRemaining();
      if (this.packetCount == 0)
        return -2;
      this.bytesRemaining = this.ReadPacketLength();
      --this.packetCount;
      return this.bytesRemaining;
    }

    public int DiscardRemaining()
    {
      if (this.bytesRemaining > 0)
      {
        this.ServerStream.b(this.bytesRemaining);
        this.bytesRemaining = 0;
      }
      return this.bytesRemaining;
    }

    /// <summary>
    /// Calls AdvancePacket until it reports -2, which discards every remaining byte and packet.
    /// </summary>
    public void SkipToEnd()
    {
      do
        ;
      while (AdvancePacket() != -2);
    }

    protected virtual void OnMessageType(char code)
    {
    }

    protected virtual void OnMessageEnd()
    {
    }

    /// <summary>
    /// The first hash covers the password bytes followed by the user bytes, and each hash byte
    /// becomes two lowercase hex digits. The second hash covers that hex text followed by the salt,
    /// and its hex form is prefixed with "md5". The output buffer holds a 4-byte network-order
    /// total length, then the string, then one trailing byte left at zero by the allocation. With a
    /// 16-byte hash and an encoding using one byte per ASCII character, the string has 35
    /// characters and the buffer has 40 bytes.
    /// </summary>
    protected byte[] ComputeMd5Password(string user, string pass, byte[] salt)
    {
      HashAlgorithm _md5 = CryptoFactory.a();
      byte[] data = new byte[ServerStream.m().GetByteCount(user) + ServerStream.m().GetByteCount(pass)];
      ServerStream.m().GetBytes(pass, 0, pass.Length, data, 0);
      ServerStream.m().GetBytes(user, 0, user.Length, data, ServerStream.m().GetByteCount(pass));
      byte[] outBuf = _md5.ComputeHash(data);
      // convert the byte array to a hex string
      StringBuilder _dataString = new StringBuilder();
      int n;
      for (n = 0; n < outBuf.Length; ++n)
        _dataString.Append(outBuf[n].ToString("x2"));

      byte[] hashData2 = new byte[ServerStream.m().GetByteCount(_dataString.ToString()) + salt.Length];
      ServerStream.m().GetBytes(_dataString.ToString(), 0, _dataString.Length, hashData2, 0);
      global::System.Buffer.BlockCopy(salt, 0, hashData2, ServerStream.m().GetByteCount(_dataString.ToString()), salt.Length);
      outBuf = _md5.ComputeHash(hashData2);
      _dataString = new StringBuilder();
      for (n = 0; n < outBuf.Length; ++n)
        _dataString.Append(outBuf[n].ToString("x2"));
      string hashStr = "md5" + _dataString.ToString();
      byte[] outputData = new byte[ServerStream.m().GetByteCount(hashStr) + 4 + 1];
      global::System.Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(outputData.Length)), 0, outputData, 0, 4);
      ServerStream.m().GetBytes(hashStr, 0, hashStr.Length, outputData, 4);
      return outputData;
    }

    /// <summary>
    /// Returning true tells ReadResponses to keep reading; returning false ends its loop.
    /// </summary>
    protected virtual bool ProcessMessage(char code, bool noFetch, bool fetch)
    {
      switch (code)
      {
        case 'K':
          this.backendProcessId = this.ServerStream.c();
          this.backendSecretKey = this.ServerStream.c();
          return true;
        case 'A':
          HandleNotificationResponse();
          return true;
        case 'N':
          ErrorNotice notice = ReadErrorNotice(code);
          // The notice goes straight to the connection, wrapped in a one-item collection, unless
          // there is no connection or Connection.af().ar() is true; in that case it is buffered
          // until ReadResponses ends.
          if (this.Connection != null && !this.Connection.af().ar())
          {
            Connection2 owner = this.Connection;
            NoticeCollection list = new NoticeCollection();
            list.a(notice);
            owner.a(list);
          }
          else
            this.notices.a(notice);
          return true;
        case 'E':
          pendingError = new PgSqlException(this.ReadErrorNotice(code));
          // On the non-V2 path with a command present, an error other than code "42883" stops
          // reading when command.n() is false and any of these hold: t() is false, ai() is
          // non-zero, or e() is -1 or less. Every other case keeps reading unless
          // PgSqlUtils.IsFatalError says the error is fatal.
          if (!UsesProtocolV2 && pendingError.c() != "42883" && command != null && !command.n())
          {
            if (!command.t() || command.ai() != 0 || command.e() <= -1L)
              return false;
          }
          return !PgSqlUtils.IsFatalError(pendingError);
        case 'S':
          // Both strings are read and discarded, so this message changes no state.
          this.ServerStream.g();
          this.ServerStream.g();
          return true;
        case 'Z':
          SetState(ProtocolState.f, null);
          return false;
        case 'T':
          HandleRowDescription();
          return true;
        case 'D':
          return HandleDataRow(noFetch);
        case 'C':
          this.UpdateStatus();
          return true;
        case 'n':
          this.ServerStream.c();
          return true;
        case 'I':
          return false;
        case 's':
          this.ServerStream.c();
          SetState(ProtocolState.j, Command);
          Command.h(true);
          return false;
        case 'G':
          SetState(ProtocolState.m, null);
          return false;
        case 'V':
          SetState(ProtocolState.l, null);
          return false;
        case 'B':
          throw new PgSqlException(ErrorMessages.a("Bin_Fetch_Not_Supported"));
        default:
          throw new PgSqlException(ErrorMessages.a("Unexpected_Server_Response"));
      }
    }

    /// <summary>
    /// Only states g, i and f replace Command, and the other states keep it. For example, the 'Z'
    /// case passes null with f, which clears the command.
    /// </summary>
    protected void SetState(ProtocolState newState, ActiveCommand activeCommand)
    {
      this.state = newState;
      if (newState == ProtocolState.g || newState == ProtocolState.i || newState == ProtocolState.f)
        this.Command = activeCommand;
    }

    #endregion Protocol
  }

  /// <summary>
  /// Holds a notice's code, message and detail, which are set once in the constructor and are
  /// read-only afterwards.
  /// </summary>
  internal class ServerNoticeEventArgs : EventArgs
  {
    #region Fields

    private int code;
    private string message;
    private string detail;

    #endregion Fields

    #region Constructors

    internal ServerNoticeEventArgs(int code, string message, string detail)
    {
      this.code = code;
      this.message = message;
      this.detail = detail;
    }

    #endregion Constructors

    #region Properties

    public int Code
    {
      get
      {
        return this.code;
      }
    }

    public string Message
    {
      get
      {
        return this.message;
      }
    }

    public string Detail
    {
      get
      {
        return this.detail;
      }
    }
    #endregion Properties
  }

  internal class EmptyEventArgs : System.EventArgs
  {
    #region Constructors

    internal EmptyEventArgs()
    {
    }
    #endregion Constructors
  }

  #endregion Classes
}
