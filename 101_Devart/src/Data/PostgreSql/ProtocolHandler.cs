/*
 * Drives the client side of a PostgreSQL connection: subclasses supply the version-specific
 * message writers and readers, while this base class opens the stream, authenticates and runs the
 * message loop. Open builds a PacketStream, sends the startup packet, runs Authenticate (retrying
 * under the SSL mode rules) and then reads the backend key data. A command goes through
 * FinishCommand, which calls SendQuery and then ReceiveUntilReady; that loop hands each message
 * type character to HandleMessage, which updates State and CurrentCommand through ChangeState.
 * Errors and notices gathered during a loop are delivered only after it ends. pendingSize and
 * pendingBuffers track how much of the server's packet data is still unread.
 */
namespace Devart.Data.PostgreSql {

using System;
using System.Net;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using Devart.Common.Devart.Data.PostgreSql94180;
using Devart.Common;


#region ProtocolHandler

internal abstract class ProtocolHandler {

  private PacketStream stream;
  private PostgreSqlConnection connection;
  private ProtocolState state;
  private PgSqlException pendingException;
  private PgSqlResultReader currentCommand;
  /// <summary>
  /// Filled from the 'K' message in HandleMessage and sent back on a separate connection by
  /// SendCancelRequest, together with backendSecretKey.
  /// </summary>
  private int backendProcessId;
  private int backendSecretKey;
  private string host;
  private int port;
  private ClientInfo clientInfo;
  private ClientCertificateOptions certificateOptions;
  private ProtocolLog log;
  private ConnectionParameters certificateValidator;
  private CertificateSet clientCertificateSelector;

  protected const int Version2Code = 131072;
  protected const int Version3Code = 196608;
  /// <summary>
  /// Bytes of the current packet not yet consumed; FillBuffer sets it, and the read, skip and
  /// discard methods lower it.
  /// </summary>
  private int pendingSize;

  /// <summary>
  /// Packets still expected; FillBuffer decrements it and returns -2 once it reaches zero.
  /// </summary>
  protected int pendingBuffers;

  public abstract void StartCommand(PgSqlResultReader command);

  public abstract void EndCommand(PgSqlResultReader command);

  public abstract void OnCommandError(PgSqlResultReader command);

  public abstract void OnCommandCancel(PgSqlResultReader command);

  public abstract bool ReadMessages(bool readData, bool continuous);

  protected abstract int ReadPacketSize();

  internal abstract int ReadRows(int totalCount, byte[][] outBuffer, int[] offsets, int[] limits, byte[] helpBuffer, int helpLen);

  protected abstract void SendCleartextPassword(string password);

  protected abstract void SendCryptPassword(string password);

  protected abstract void SendMd5Password(string userName, string password);

  protected abstract void SendAuthData(byte[] data);

  protected abstract void SendStartupPacket(string database, string userName);

  protected abstract void SendSaslInitial(string mechanisms, string userName, string password);

  protected abstract int ReadMessageLength();

  protected abstract void ReadNotification();

  protected abstract bool FetchRow(bool readData);

  protected abstract void ReadRowDescription();

  protected abstract void SendQuery(PgSqlResultReader command);

  protected abstract PgError ParseMessage(char messageType);

  /// <summary>
  /// Notices collected when the connection joins statement notices; ReceiveUntilReady hands them
  /// over and clears them once its loop ends.
  /// </summary>
  private Notice notices = new Notice();
  protected ArrayList notifications = new ArrayList();

  public ProtocolHandler(PostgreSqlConnection connection)
  {
    this.connection = connection;
  }

  public virtual ProtocolVersion Version
  {
    get { return ProtocolVersion.Undefined; }
  }

  public PostgreSqlConnection Connection
  {
    get { return connection; }
  }

  public PgSqlResultReader CurrentCommand
  {
    get { return currentCommand; }
    set { currentCommand = value; }
  }

  public bool IsVersion20
  {
    get
    {
      // While a command is current, the answer comes from that command rather than from Version.
      if (CurrentCommand != null)
        return CurrentCommand.UsesExtendedQuery();
      return Version == ProtocolVersion.Ver20;
    }
  }

  public ProtocolState State
  {
    get { return state; }
    set { state = value; }
  }

  public int CommandTimeout
  {
    get
    {
      if (Stream == null)
        return 0;
      // The stream keeps milliseconds and this property uses seconds, so a stream timeout of 30000
      // reads as 30 and setting 30 stores 30000.
      return Stream.GetTimeout() / 1000;
    }
    set
    {
      if (Stream != null)
        Stream.SetTimeout(value * 1000);
    }
  }

  public PacketStream Stream
  {
    get { return stream; }
  }

  public Encoding ClientEncoding
  {
    get
    {
      if (stream != null)
        return stream.GetEncoding();
      return EncodingHelper.DefaultEncoding;
    }
  }

  public bool ProcessMessages(bool readData)
  {
    return ReadMessages(readData, false);
  }

  public virtual void OnReset() {}

  public void Open(string host, int port, int timeout, string database, string userName, string password, bool integratedSecurity, ClientInfo clientInfo, ClientCertificateOptions certificateOptions, ProtocolLog log, int sendTimeout, bool receiveSocketBufferSize)
  {
    this.host = host;
    this.port = port;
    this.certificateOptions = certificateOptions;
    this.clientInfo = clientInfo;
    this.log = log;
    // Certificate options take priority; otherwise SSL settings are passed only for Require or
    // Prefer, and any other mode opens a plain stream.
    if (certificateOptions != null)
      stream = new PacketStream(host, port, timeout, null, certificateOptions, CertificateValidator, ClientCertificateSelector, log, sendTimeout, receiveSocketBufferSize);
    else if (clientInfo.GetSslMode() == SslMode.Require || clientInfo.GetSslMode() == SslMode.Prefer)
      stream = new PacketStream(host, port, timeout, clientInfo, null, null, null, log, sendTimeout, receiveSocketBufferSize);
    else
      stream = new PacketStream(host, port, timeout, null, null, null, null, log, sendTimeout, receiveSocketBufferSize);

    SendStartupPacket(database, userName);
    try
    {
      Authenticate(userName, password, integratedSecurity);
    }
    catch (Exception ex)
    {
      try
      {
        // Only a PgSqlException leads to one reconnect with the same settings; any other exception
        // is rethrown by the throw below and bypasses the SSL fallback catch.
        if (ex is PgSqlException)
        {
          stream.Reset();
          if (certificateOptions != null)
            stream = new PacketStream(host, port, timeout, null, certificateOptions, CertificateValidator, ClientCertificateSelector, log, sendTimeout, receiveSocketBufferSize);
          else if (clientInfo.GetSslMode() == SslMode.Require || clientInfo.GetSslMode() == SslMode.Prefer)
            stream = new PacketStream(host, port, timeout, clientInfo, null, null, null, log, sendTimeout, receiveSocketBufferSize);
          else
            stream = new PacketStream(host, port, EncodingHelper.DefaultEncoding, timeout, null, null, null, null, log, sendTimeout, receiveSocketBufferSize);
          SendStartupPacket(database, userName);
          Authenticate(userName, password, integratedSecurity);
        }
        else
          throw;
      }
      catch (PgSqlException e)
      {
        // Reached when the first attempt or its retry failed with a PgSqlException. Allow then
        // tries SSL, Prefer tries a plain stream, and any other non-Disable mode wraps the error;
        // with certificate options or Disable the error is rethrown unchanged.
        if (certificateOptions == null && clientInfo.GetSslMode() != SslMode.Disable) {
          if (clientInfo.GetSslMode() == SslMode.Allow) {
            // If the server supports SSL, retry the connection
            stream.Reset();
            stream = new PacketStream(host, port, timeout, clientInfo, null, null, null, log, sendTimeout, receiveSocketBufferSize);
            try {
              SendStartupPacket(database, userName);
              Authenticate(userName, password, integratedSecurity);
            }
            catch (PgSqlException sslException) {
              throw new PgSqlException(ExceptionMessages.GetString("AuthenticationFailedInSslMode"), sslException);
            }
          }
          else if (clientInfo.GetSslMode() == SslMode.Prefer) {
            // If not, retry the connection without SSL
            stream.Reset();
            stream = new PacketStream(host, port, timeout, null, null, null, null, log, sendTimeout, receiveSocketBufferSize);
            SendStartupPacket(database, userName);
            Authenticate(userName, password, integratedSecurity);
          }
          else
            throw new PgSqlException(ExceptionMessages.GetString("AuthenticationFailedInSslMode"), e);
        }
        else
          throw;
      }
    }
    // Authenticate only returns after setting Connected, so this check guards against any other
    // state before the session messages are read.
    stream.FlushTransport();
    if (State != ProtocolState.Connected)
      return;
    stream.SetEncoding(EncodingHelper.DefaultEncoding);
    // Reads messages until the 'K' backend key data has been handled (or a handler stops the
    // loop); the next call then keeps reading for as long as the messages are 'N' notices and
    // stops after the first message of another type.
    ReceiveUntilReady(false, false, 'K', false);
    ReceiveUntilReady(false, false, 'N', true);
  }

  public void Terminate()
  {
    // The terminate message is the 'X' type byte followed by a length of 4, which counts only the
    // length field itself because there is no body.
    stream.WriteChar('X');
    stream.WriteInt32(4);

    Flush();
  }

  public void Authenticate(string userName, string password, bool integratedSecurity)
  {
    int authCode = 0;

    ChangeState(ProtocolState.Authenticating, null);
    SspiAuthenticator sspi = null;

    // Each pass reads one server message; only an authentication code of 0 ends the loop, while
    // 'E' and any type other than 'R' throw.
    do
    {
      char messageType = Stream.ReadChar();

      if (messageType == 'E')
        throw new PgSqlException(ParseMessage(messageType));

      if (messageType == 'R')
      {
        // The length is kept because the GSS continuation payload size is derived from it.
        int size = ReadMessageLength();
        authCode = Stream.ReadInt32();

        switch (authCode)
        {
          case 0: // AuthenticationOk
            ChangeState(ProtocolState.Connected, null);
            break;

          case 3: // AuthenticationCleartextPassword
            SendCleartextPassword(password);
            break;

          case 4: // AuthenticationCryptPassword
            SendCryptPassword(password);
            break;

          case 5: // AuthenticationMD5Password
            SendMd5Password(userName, password);
            break;

          case 7: // AuthenticationGSS
          case 9: // AuthenticationSSPI
            if (integratedSecurity) {
              string serverName;
              // GSS targets the host name given to Open, while SSPI targets the remote address of
              // the connected socket.
              if (authCode == 7)
                serverName = host;
              else
                serverName = stream.GetRemoteEndPoint().Address.ToString();
              sspi = new SspiAuthenticator(serverName, "POSTGRES", authCode == 7);
              SendAuthData(sspi.GetNextBytes(null));
            }
            else
              throw new PgSqlException("To use SSPI authentication for connection, set IntegratedSecurity in connection string to True.");
            break;

          case 8: // AuthenticationGSSContinue
            if (sspi != null) {
              // The message length covers the 4-byte length field and the 4-byte authentication
              // code, so a length of 40 leaves 32 payload bytes.
              int responseLength = size - 8;
              byte[] buffer = stream.ReadByteArray(responseLength);
              byte[] responseGss = sspi.GetNextBytes(buffer);
              // An empty token means the security context needs nothing more, so nothing is sent
              // and the loop waits for the next server message.
              if (responseGss.Length == 0)
                break;
              SendAuthData(responseGss);
            }
            else
              throw new InvalidOperationException("AuthenticationGSSContinue");
            break;

          case 10: // AuthenticationSASL
            string mechanisms = Stream.ReadNullTerminatedString();
            SendSaslInitial(mechanisms, userName, password);
            break;

          case 1:
          case 2:
          case 6:
            throw new PgSqlException(ExceptionMessages.GetString("Auth_Method_NotSupported"));
          default:
            throw new PgSqlException(ExceptionMessages.GetString("Unexpected_Auth_Method"));
        }

        // In a do-while, continue jumps to the authCode test, so only code 0 leaves the loop.
        continue;
      }

      throw new PgSqlException(ExceptionMessages.GetString("Unexpected_Server_Response"));
    }
    while (authCode != 0);
  }

  public void FinishCommand(PgSqlResultReader command, bool prepared)
  {
    FinishCommand(command, prepared, false);
  }

  public void FinishCommand(PgSqlResultReader command, bool prepared, bool readData)
  {
    FinishCommand(command, prepared, readData, false);
  }

  public void FinishCommand(PgSqlResultReader command, bool prepared, bool readData, bool noWait)
  {
    Stream.SetBinaryMode(false);
    SendQuery(command);
    // With noWait the query is sent but its responses stay unread, so the caller must run
    // ReceiveUntilReady before issuing anything else.
    if (!noWait)
      ReceiveUntilReady(readData);
  }

  public void ReceiveUntilReady(bool readData)
  {
    ReceiveUntilReady(readData, false);
  }

  public void ReceiveUntilReady(bool readData, bool continuous)
  {
    ReceiveUntilReady(readData, continuous, '\0', false);
  }

  public void ReceiveUntilReady(bool readData, bool continuous, char expected, bool whileExpected)
  {
    // The start value differs from '\0', so a default call loops until a handler returns false;
    // when whileExpected is set, the start value equals expected so at least one message is read.
    char messageType = '\u0255';
    if (whileExpected)
      messageType = expected;

    // Buffered client output must reach the server before its replies are awaited; a continuous
    // read skips this flush.
    if (!continuous)
      Flush();

    // With whileExpected false the loop runs until the expected type has been read; with it true
    // the loop runs while each message read is of that type. Either way a false result from
    // HandleMessage stops it.
    while (continuous || (expected == messageType) == whileExpected)
    {
      messageType = Stream.ReadChar();
      if (!HandleMessage(messageType, readData, continuous))
        break;
    }

    if (notices != null && notices.Count > 0) {
      try {
        // Collected notices are delivered in a single batch, and the finally clears them even if
        // the connection's handler throws.
        Connection.SetNoticeHandler(notices);
      }
      finally {
        notices.Clear();
      }
    }
    if (pendingException != null) {
      try {
        // An error stored by HandleMessage is raised only now, after the loop has finished, and
        // the finally clears it so a later call does not throw it again.
        throw pendingException;
      }
      finally {
        pendingException = null;
      }
    }
  }

  public virtual void ResetCommand(PgSqlResultReader command)
  {
    ChangeState(ProtocolState.Idle, null);
  }

  public void SendCancelRequest()
  {
    // The cancel request goes over its own short-lived connection and uses SSL only when the main
    // stream does.
    PacketStream cancelStream;
    if (certificateOptions != null)
      cancelStream = new PacketStream(host, port, CommandTimeout, null, certificateOptions, CertificateValidator, ClientCertificateSelector, log, 0, false);
    else
      cancelStream = new PacketStream(host, port, CommandTimeout, Stream.IsSslEnabled() ? clientInfo : null, null, null, null, log, 0, false);
    try {
      // Layout: a length of 16 covering the whole message, a fixed request code, then the process
      // id and secret key taken from the 'K' message.
      cancelStream.WriteInt32(16);
      cancelStream.WriteInt32(80877102);
      cancelStream.WriteInt32(backendProcessId);
      cancelStream.WriteInt32(backendSecretKey);
      cancelStream.FlushOutputBuffer();
    }
    finally {
      cancelStream.Reset();
      // Marks the running command so that it ignores the cancellation it has just requested.
      if (currentCommand != null)
        currentCommand.SetIgnoreCancel(true);
    }
  }

  public void AddNotification(string notification)
  {
    // The lock serializes additions with any other code that locks the same list.
    lock (notifications) {
      notifications.Add(notification);
    }
  }

  public void Flush()
  {
    Stream.FlushOutputBuffer();
  }

  public int ReadBuffered(byte[] result, int offset, int count, out int restLength)
  {
    // Example: with pendingSize 10 and count 4, four bytes are copied, pendingSize drops to 6 and
    // restLength reports 6. With nothing pending or a zero count, nothing is read.
    if (pendingSize == 0 || count == 0) {
      restLength = pendingSize;
      return 0;
    }

    int len = Math.Min(count, pendingSize);
    Stream.ReadBytes(result, offset, len);
    pendingSize -= len;

    restLength = pendingSize;
    return len;
  }

  public int SkipBuffered(int count)
  {
    if (pendingSize == 0 || count == 0)
      return 0;

    int len = Math.Min(pendingSize, count);
    Stream.ReadByteArray(len);
    pendingSize -= len;

    return len;
  }

  public int FillBuffer()
  {
    // Unread bytes of the previous packet are discarded first, so every new packet starts on a
    // packet boundary.
    if (pendingSize > 0)
      DiscardBuffer();

    if (pendingBuffers == 0)
      return -2;

    pendingSize = ReadPacketSize();
    pendingBuffers--;

    return pendingSize;
  }

  public int DiscardBuffer()
  {
    if (pendingSize > 0) {
      Stream.ReadByteArray(pendingSize);
      pendingSize = 0;
    }

    return pendingSize;
  }

  public void DrainBuffers()
  {
    // Each FillBuffer call discards the unread rest of the previous packet, so looping until -2
    // consumes every remaining packet.
    do{ }
    while (FillBuffer() != -2);
  }

  protected virtual void OnMessageType(char messageType) {}

  protected virtual void OnFlush() {}

  protected byte[] ComputeMd5Hash(string userName, string password, byte[] salt)
  {
    HashAlgorithm md5 = MD5.Create();
    // Stage one hashes the password bytes followed by the user name bytes, both in the stream's
    // current encoding.
    byte[] credentials = new byte[Stream.GetEncoding().GetByteCount(userName) + Stream.GetEncoding().GetByteCount(password)];
    Stream.GetEncoding().GetBytes(password, 0, password.Length, credentials, 0);
    Stream.GetEncoding().GetBytes(userName, 0, userName.Length, credentials, Stream.GetEncoding().GetByteCount(password));

    byte[] hash = md5.ComputeHash(credentials);
    StringBuilder hex = new StringBuilder();
    for (int i = 0; i < hash.Length; i++)
      hex.Append(hash[i].ToString("x2"));

    // Stage two hashes the 32-character lowercase hex digest followed by the server-supplied salt
    // bytes.
    byte[] salted = new byte[Stream.GetEncoding().GetByteCount(hex.ToString()) + salt.Length];
    Stream.GetEncoding().GetBytes(hex.ToString(), 0, hex.Length, salted, 0);
    Buffer.BlockCopy(salt, 0, salted, Stream.GetEncoding().GetByteCount(hex.ToString()), salt.Length);

    hash = md5.ComputeHash(salted);
    hex = new StringBuilder();
    for (int i = 0; i < hash.Length; i++)
      hex.Append(hash[i].ToString("x2"));

    string s = "md5" + hex.ToString();
    // "md5" plus 32 hex digits encodes to 35 bytes, giving a 40-byte buffer: a 4-byte big-endian
    // length (40, which counts itself), the text and a zero terminator left by array
    // initialization.
    byte[] buff = new byte[Stream.GetEncoding().GetByteCount(s) + 4 + 1]; //byte count + size + '\0'

    Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(buff.Length)), 0, buff, 0, 4);
    Stream.GetEncoding().GetBytes(s, 0, s.Length, buff, 4);

    return buff;
  }

  protected virtual bool HandleMessage(char messageType, bool readData, bool continuous)
  {
    switch (messageType) {
      // The process id and secret key are kept for SendCancelRequest.
      case 'K':
        backendProcessId = Stream.ReadInt32();
        backendSecretKey = Stream.ReadInt32();
        return true;

      case 'A':
        ReadNotification();
        return true;

      case 'N':
        PgError error = ParseMessage(messageType);
        // Unless notices are joined, each notice goes to the connection at once; joined notices
        // wait for the end of ReceiveUntilReady.
        if (Connection != null && !Connection.Options.JoinStatementNotices()) {
          PostgreSqlConnection owner = Connection;
          Notice notice = new Notice();
          notice.Add(error);
          owner.SetNoticeHandler(notice);
        }
        else
          notices.Add(error);
        return true;

      case 'E':
        // The error is stored rather than thrown so that the loop can keep reading;
        // ReceiveUntilReady raises it afterwards.
        pendingException = new PgSqlException(ParseMessage(messageType));
        // For a non-buffering current command an early stop is possible, except when IsVersion20
        // is true or the error code is 42883. The second test stops the loop unless the command
        // has no rows, no result sets and a row index above -1; otherwise the loop continues for
        // errors that are not fatal.
        if (!IsVersion20 && pendingException.ErrorCode != "42883" && currentCommand != null && !currentCommand.BufferResults())
          if (!currentCommand.HasNoRows() || currentCommand.ResultSetCount() != 0 || currentCommand.RowIndex() <= -1)
            return false;
        return !PgSqlUtils.IsFatalError(pendingException);

      case 'S':
        Stream.ReadNullTerminatedString();
        Stream.ReadNullTerminatedString();
        return true;

      case 'Z':
        // ChangeState stores the command passed for ReadyForQuery, so passing null clears
        // CurrentCommand.
        ChangeState(ProtocolState.ReadyForQuery, null);
        return false;

      case 'T':
        ReadRowDescription();
        return true;

      case 'D':
        return FetchRow(readData);

      case 'C':
        ReadCommandComplete();
        return true;

      case 'n':
        Stream.ReadInt32();
        return true;

      case 'I':
        return false;

      case 's':
        Stream.ReadInt32();
        // A current command is required here; it remains current and is flagged so that its
        // remaining rows can be fetched later.
        ChangeState(ProtocolState.PortalSuspended, CurrentCommand);
        CurrentCommand.SetHasPendingRows(true);
        return false;

      case 'G':
        ChangeState(ProtocolState.CopyIn, null);
        return false;

      case 'V':
        ChangeState(ProtocolState.FunctionCall, null);
        return false;

      case 'B':
        throw new PgSqlException(ExceptionMessages.GetString("Bin_Fetch_Not_Supported"));

      default:
        throw new PgSqlException(ExceptionMessages.GetString("Unexpected_Server_Response"));
    }
  }

  protected void ChangeState(ProtocolState newState, PgSqlResultReader command)
  {
    state = newState;

    // Only these three states replace CurrentCommand; all other states leave it unchanged.
    switch (newState) {
      case ProtocolState.Executing:
      case ProtocolState.Fetching:
      case ProtocolState.ReadyForQuery:
        CurrentCommand = command;
        break;
    }
  }

  private void ReadCommandComplete()
  {
    ReadMessageLength();
    string command = Stream.ReadNullTerminatedString();

    try
    {
      // The affected count is the text after the last space: "UPDATE 3" gives a row index of 3.
      // Tags that do not start with one of these four words are read but not parsed.
      if (command.StartsWith("INSERT") || command.StartsWith("UPDATE") ||
        command.StartsWith("DELETE") || command.StartsWith("MOVE"))
        CurrentCommand.SetRowIndex(int.Parse(command.Substring(1 + command.LastIndexOf(' '))));
      // For "INSERT 0 5", IndexOf(' ') is 6 and LastIndexOf(' ') is 8, so Substring(7, 2) yields
      // "0 ", which long.Parse reads as 0 because trailing whitespace is allowed.
      if (command.StartsWith("INSERT"))
        CurrentCommand.SetOffset(long.Parse(command.Substring(1 + command.IndexOf(' '), command.LastIndexOf(' ') - command.IndexOf(' '))));
    }
    catch (FormatException x)
    {
      // A tag whose numbers cannot be parsed surfaces as a PgSqlException that carries the whole
      // tag text.
      throw new PgSqlException(string.Format(ExceptionMessages.GetString("Invald_Update_Status"), command), x);
    }
  }

  public ConnectionParameters CertificateValidator
  {
    get { return certificateValidator; }
    set { certificateValidator = value; }
  }

  public CertificateSet ClientCertificateSelector
  {
    get { return clientCertificateSelector; }
    set { clientCertificateSelector = value; }
  }
}
#endregion

#region NotificationEventArgs

/// <summary>
/// Holds the process id, channel and payload of one notification; all three are set in the
/// constructor and only readable afterwards.
/// </summary>
internal class NotificationEventArgs : EventArgs
{
  private int processId;
  private string channel;
  private string payload;

  internal NotificationEventArgs(int processId, string channel, string payload)
  {
    this.processId = processId;
    this.channel = channel;
    this.payload = payload;
  }

  public int ProcessId
  {
    get { return processId; }
  }

  public string Channel
  {
    get { return channel; }
  }

  public string Payload
  {
    get { return payload; }
  }
}
#endregion NotificationEventArgs
}
