using System;
using System.IO; 
using System.Collections; 
using Devart.Security;
using Devart.Security.Ssh;

namespace Devart.Common
{
  internal class ConnectionPool
  {
    private ConnectionPool() {}
	
    static Hashtable links = new Hashtable();
    public static SshSession Acquire(ConnectionSettings connectionParameters)
    {
      // Sessions are keyed as "user:port@host", so connections with the same user, port and host
      // share one session even if other settings differ.
      string key = connectionParameters.Username + ":" + connectionParameters.Port.ToString() + "@" + connectionParameters.Host; 
      SshSession link = (SshSession)links[key];
      // Unlocked check first, then re-checked under the lock; a session whose count has dropped to
      // zero is replaced rather than reused.
      if (link == null || link.RefCount == 0)
      {
        lock (links)
        {
          link = (SshSession)links[key];
          // The new session is not stored in the table here, so the next lookup of this key finds
          // nothing and opens another session.
          if (link == null || link.RefCount == 0)
            link = new SshSession(connectionParameters);      
        }
      }
      return link.AddRef();   
    }

    /// <summary>
    /// Drops one reference; when the count reaches zero the entry is removed using the same key
    /// format that Acquire uses.
    /// </summary>
    public static void Release(SshSession link)
    {
      link.Release();
      if (link.RefCount == 0)
      {
        lock (links)
        {
          links.Remove(link.Username + ":" + link.Port.ToString() + "@" + link.Host);
        }
      }
    }
  }


  internal class SshTunnel : BufferedConnection
  {
    /// <summary>
    /// 128 KiB, the same figure as BufferedConnection.MaxReadSize.
    /// </summary>
    internal const int MaxChunkSize = 131072;

    private string remoteHost;
    private int remotePort;
    private string host;
    private int port;
    private string publicKeyUrl;
    private string username;
    private string password;
    private string cipherString;
    private string privateKeyUrl;
    private string passPhrase;
    private HostKeyVerification hostKeyVerification;
    private bool strictMode;
    private SshChannelStream stream;
    private SshSession session;
    private int connectRetries;
    private ConnectionParameters credentialStore;
    private CertificateSet certificateStore;
    private int options;

    public SshTunnel(string remoteHost, int remotePort)
    {
      this.remoteHost = remoteHost;
      this.remotePort = remotePort;
      this.host = "localhost";
      this.port = SshSession.DefaultPort;
      this.hostKeyVerification = HostKeyVerification.FallBackHMAC;
    }

    /// <summary>
    /// The same value is the connect time limit in milliseconds and the stream's read timeout.
    /// </summary>
    public override int ConnectRetries
    {
      get { return this.connectRetries; }
      set
      {
        if (this.connectRetries != value)
        {
          this.connectRetries = value;
          if (this.stream != null)
            this.stream.ReadTimeout = value;
        }
      }
    }

    protected override void OpenConnection()
    {
      // A port of zero falls back to the SSH default.
      this.port = this.port != 0 ? this.port : SshSession.DefaultPort;
      CipherAlgorithm[] ciphers = ParseCipherList(this.cipherString);        
      StorageType keyResult; 
      string keyData;
      GetPrivateKey(this.privateKeyUrl, out keyResult, out keyData);
      StorageType hostKeyResult;
      string hostKeyData; 
      // The host key URL is parsed by the same routine as the private key. Both URLs must be
      // non-null, or StartsWith throws.
      GetPrivateKey(this.publicKeyUrl, out hostKeyResult, out hostKeyData);

      ConnectionSettings settings = new ConnectionSettings(this.credentialStore, 
        this.certificateStore,
        this.host, 
        this.port, 
        this.username, 
        this.password,
        ciphers,
        keyData, 
        this.passPhrase,
        this.hostKeyVerification,
        keyResult, 
        hostKeyData,
        this.strictMode,
        hostKeyResult,
        this.options
        );
      CurrentStep = "ConnectoToSSHServer";
      // CurrentStep is set before each phase so that a timeout can report which phase stalled.
      SshSession link = ConnectionPool.Acquire(settings);
      this.session = link;
      CurrentStep = "ConnectoToMySqlServer";
      this.stream = link.Connect(this.remoteHost, this.remotePort);
      this.stream.ReadTimeout = this.connectRetries;
      // Polls the channel every 50 ms until about ConnectRetries ms have passed, e.g. 1000 gives
      // about 20 polls. With a value of zero the counter is reset to 50 on every pass, so the loop
      // runs until the channel opens.
      int commandTimeout = this.connectRetries + 1;
      while (!this.stream.IsOpen && commandTimeout > 0)
      {
        System.Threading.Thread.Sleep(50);
        if (this.connectRetries == 0)
          commandTimeout = 50;
        else
          commandTimeout -= 50;
      }

      if (!this.stream.IsOpen)
        throw new Exception("Connection timeout expired.");
      // The password is cleared after a successful connect, so reopening needs it set again.
      this.password = null;
      CurrentStep = string.Empty;
    }

    protected override void OnClose()
    {
      if (this.stream != null)
        this.stream.Close();
      this.stream = null;
      if (this.session != null)
      {
        ConnectionPool.Release(this.session);
        this.session = null;
      }
    }

    protected override int ReadBytes(byte[] buffer, int pos, int count)
    {
      if (this.stream == null)
        return 0;
      try
      {
        return this.stream.Read(buffer, pos, count);
      }
      catch (Exception ex)
      {
        // ShouldRetry always returns true here, so every read failure becomes a TimeoutException
        // that wraps the original.
        if (ShouldRetry(ex))
          throw new TimeoutException(Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Timeout_Exception"), ex);
        else
          throw ex;
      }
    }

    protected override bool ShouldRetry(Exception e)
    {
      return true;
    }

    /// <summary>
    /// Up to three attempts with 10 ms pauses. After the third failure the error is thrown to the
    /// caller, and a null stream writes nothing.
    /// </summary>
    protected override void OnWrite(byte[] buffer, int offset, int count)
    {
      int attemptCount = 3; 
      int waitTime = 10; 
      if (this.stream != null)
      {
        for (int i = 0; i < attemptCount; i++)
        {
          try
          {
            this.stream.Write(buffer, offset, count);
          }
          catch
          {
            if (i == attemptCount - 1)
              throw;
            System.Threading.Thread.Sleep(waitTime);
            continue;
          }
          break;
        }
      }
    }
    
    /// <summary>
    /// A null or empty list gives every cipher. Otherwise tokens are split on ':' and applied left
    /// to right: "ALL" adds every cipher, a "-x" token removes x from what has been added so far,
    /// and others are added once. For example "ALL:-Blowfish" gives every cipher but Blowfish. An
    /// empty token, as in "AES::3DES", throws IndexOutOfRangeException.
    /// </summary>
    private CipherAlgorithm[] ParseCipherList(string cipherString)
    {
      if (string.IsNullOrEmpty(cipherString))
        return (CipherAlgorithm[])Enum.GetValues(typeof(CipherAlgorithm)); 
      string[] algorithms = cipherString.Split(new char[]{':'}); 
      System.Collections.ArrayList cipherList = new System.Collections.ArrayList();
      for (int i = 0; i < algorithms.Length; i++)
        if (algorithms[i] == "ALL")
          cipherList.AddRange(Enum.GetValues(typeof(CipherAlgorithm)));
        else if (algorithms[i][0] == '-')
          cipherList.Remove(GetAlgorithm(algorithms[i]));
        else if (!cipherList.Contains(GetAlgorithm(algorithms[i])))
          cipherList.Add(GetAlgorithm(algorithms[i]));
      return (CipherAlgorithm[])cipherList.ToArray(typeof(CipherAlgorithm)); 
    }

    private CipherAlgorithm GetAlgorithm(string algorithm)
    {
      // A leading '+' or '-' is dropped before the name is matched; names are case-sensitive.
      if (algorithm.StartsWith("+") || algorithm.StartsWith("-"))
        algorithm = algorithm.Substring(1, algorithm.Length - 1);

      switch (algorithm)
      {
        case "AES":
        case "AES(256)":
          return CipherAlgorithm.AES256CBC;
        case "Blowfish":
          return CipherAlgorithm.Blowfish;
        case "3DES":
        case "3DES(168)":
          return CipherAlgorithm.TDES;
        case "AES(128)":
          return CipherAlgorithm.AES128CBC;
        case "AES(128)-CTR":
          return CipherAlgorithm.AES128CTR;
        case "AES(192)":
          return CipherAlgorithm.AES192CBC;
        case "AES(192)-CTR":
          return CipherAlgorithm.AES192CTR;
        case "AES-CTR":
        case "AES(256)-CTR":
          return CipherAlgorithm.AES256CTR;
        default: 
          throw new SshException(string.Format("'{0}' algorithm are not supported.", algorithm));
      }
    }

    void GetPrivateKey(string privateKeys, out StorageType key, out string keyData)
    {
      if (privateKeys.StartsWith("file://"))
      {
        key = StorageType.File; 
        keyData = privateKeys.Substring(7, privateKeys.Length - 7); 
      }
      else if (privateKeys.StartsWith("resource://"))
      {
        key = StorageType.Resource; 
        keyData = privateKeys.Substring(11, privateKeys.Length - 11); 
      }
      else if (privateKeys.StartsWith("storage://"))
      {
        key = StorageType.WinStorage; 
        keyData = privateKeys.Substring(10, privateKeys.Length - 10); 
      }
      else if (privateKeys.StartsWith("binary://"))
      {
        key = StorageType.Binary; 
        keyData = privateKeys.Substring(9, privateKeys.Length - 9);
        // Binary key text has CRLF line endings turned into LF.
        keyData = keyData.Replace("\r\n", "\n");
      }
      else if (privateKeys.StartsWith("memory://"))
      {
        key = StorageType.Memory;
        keyData = privateKeys.Substring(9, privateKeys.Length - 9); 
      }
      else if (privateKeys.IndexOf("://") > -1)
        throw new Exception("Unknown format of key URL string.");
      else
      {
        key = StorageType.File; 
        keyData = privateKeys; 
      }
    }

    public string HostName
    {    
      get { return host; }
      set { host = value; } 
    }

    /// <summary>
    /// Despite the name, this reads and writes the SSH port.
    /// </summary>
    public int ConnectionMode
    {
      get { return port; }
      set { port = value; } 
    }

    public string UserName
    {
      get { return username; }
      set { username = value; } 
    }

    public string Password
    {
      set { password = value; } 
    }

    public string CipherList
    {
      set { cipherString = value; } 
    }

    public string PrivateKeyUrl
    {
      get { return privateKeyUrl; }
      set { privateKeyUrl = value; } 
    }

    public string KeyPassphrase
    {
      set { passPhrase = value; } 
    }

    public HostKeyVerification KeyPolicy
    {
      get { return hostKeyVerification; }
      set { hostKeyVerification = value; } 
    }

    public ConnectionParameters CredentialStore
    {
      get { return credentialStore; }
      set { credentialStore = value; } 
    }

    public CertificateSet CertificateStore
    {
      get { return certificateStore; }
      set { certificateStore = value; } 
    }

    public string PublicKeyUrl
    {
      get { return publicKeyUrl; }
      set { publicKeyUrl = value; } 
    }

    public bool StrictMode
    {
      get { return strictMode; }
      set { strictMode = value; } 
    }

    public int Options
    {
      get { return options; }
      set { options = value; } 
    }
  }

  internal abstract class BufferedConnection : ConnectionBase
  {
    /// <summary>
    /// Reads straight into the caller's buffer are capped at 128 KiB per call.
    /// </summary>
    private const int MaxReadSize = 131072;
    /// <summary>
    /// Only requests under 2 KiB are filled through the 16 KiB internal buffer; larger ones read
    /// directly.
    /// </summary>
    private const int SmallReadLimit = 2048;
    private const int BufferSize = 16384;

    private int connectRetries;
    private byte[] readBuffer;
    private int bufferPosition;
    private int bufferLength;
    private Exception connectException;
    private bool isBuffered = true;
    protected string CurrentStep;

    protected abstract void OpenConnection();
    protected abstract int ReadBytes(byte[] buffer, int offset, int count);

    /// <summary>
    /// A positive ConnectRetries is the connect time limit in ms. Zero, or a negative value other
    /// than -1, opens synchronously with no limit; -1 is not positive and so also opens
    /// synchronously. The read buffer is allocated only after the open succeeds.
    /// </summary>
    protected sealed override void OnOpen()
    {
      if (ConnectRetries > 0)
        OpenWithTimeout(ConnectRetries);
      else
        OpenConnection();
      this.readBuffer = new byte[BufferSize];
    }

    /// <summary>
    /// Either returns exactly count bytes or throws ShortReadException. Buffered data is used
    /// first, then one buffered refill for small remainders, then direct reads.
    /// </summary>
    protected sealed override int OnRead(byte[] buffer, int offset, int count)
    {
      if (!IsBuffered)
        return ReadBytes(buffer, offset, count);
      int requested = count;
      int total = 0;
      int read;
      if (this.bufferPosition < this.bufferLength)
      {
        read = Math.Min(this.bufferLength - this.bufferPosition, count);
        Buffer.BlockCopy(this.readBuffer, this.bufferPosition, buffer, offset, read);
        this.bufferPosition += read;
        count -= read;
        offset += read;
        if (this.bufferPosition == this.bufferLength)
          this.bufferLength = this.bufferPosition = 0;
        total += read;
      }
      if (count > 0 && count < SmallReadLimit)
      {
        read = ReadBytes(this.readBuffer, 0, BufferSize);
        if (read > 0)
        {
          this.bufferLength = read;
          read = Math.Min(this.bufferLength, count);
          Buffer.BlockCopy(this.readBuffer, 0, buffer, offset, read);
          this.bufferPosition = read;
          count -= read;
          offset += read;
          if (this.bufferPosition == this.bufferLength)
            this.bufferLength = this.bufferPosition = 0;
          total += read;
        }
      }
      int attempts = 10;
      int waitTime = 10;
      // Gives up after ten reads that return zero, with 10 ms between them, so about 100 ms with
      // no data; reads that return data do not use up attempts.
      while (count > 0 && attempts > 0)
      {
        read = ReadBytes(buffer, offset, Math.Min(MaxReadSize, count));
        total += read;
        offset += read;
        count -= read;
        if (read == 0)
          attempts--;
        if (attempts > 0 && count > 0 && read == 0)
          System.Threading.Thread.Sleep(waitTime);
      }
      if (total != requested)
        throw new ShortReadException();
      return total;
    }

    private void RunOpen()
    {
      try
      {
        OpenConnection();
      }
      catch (Exception ex)
      {
        this.connectException = ex;
      }
    }

    /// <summary>
    /// Runs the open on a worker thread and polls with a step that grows from 5 ms up to 100 ms,
    /// stopping early when the thread ends. Any time still left then waits in one sleep. A timeout
    /// of -1 keeps the counter high, so only the elapsed-time check limits the loop, and with -1
    /// that check fails at once.
    /// </summary>
    private void OpenWithTimeout(int timeout)
    {
      int originalTimeout = timeout;
      bool infinite = timeout == -1;
      this.connectException = null;
      CurrentStep = string.Empty;
      System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(RunOpen));
      thread.Name = "Devart_Vio";
      thread.Start();
      int step = 5;
      if (infinite)
        timeout = step + 1;
      int start = Environment.TickCount;
      while (timeout > step && step > 0 && originalTimeout - (Environment.TickCount - start) > step)
      {
        System.Threading.Thread.Sleep(step);
        timeout -= step;
        if (infinite)
          timeout = step + 1;
        else if (step < 100)
          step += 5;
        if (!thread.IsAlive)
        {
          timeout = 0;
          break;
        }
      }
      int remaining = originalTimeout - (Environment.TickCount - start);
      int wait = Math.Min(timeout, remaining);
      if (wait > 0)
        System.Threading.Thread.Sleep(wait);
      if (!thread.IsAlive)
      {
        // The worker thread finished, so its exception, if any, is rethrown on the calling thread.
        if (this.connectException == null)
          return;
        throw this.connectException;
      }
      // The worker is still running past the limit, so it is aborted and the connection closed
      // before the timeout is reported with the last recorded step.
      thread.Abort();
      Close();
      throw new ServerTimeoutException("Server did not respond within the specified timeout interval", CurrentStep);
    }

    public override int ConnectRetries
    {
      get { return this.connectRetries; }
      set { this.connectRetries = value; }
    }

    public bool IsBuffered
    {
      get { return this.isBuffered; }
      set { this.isBuffered = value; }
    }
  }

  internal abstract class ConnectionBase
  {
    private ErrorReporter errorReporter;
    private bool isOpen;
    private string label2;

    protected abstract void OnOpen();
    protected abstract void OnClose();
    protected abstract int OnRead(byte[] buffer, int offset, int count);
    protected abstract void OnWrite(byte[] buffer, int offset, int count);

    public abstract int ConnectRetries { get; set; }

    ~ConnectionBase()
    {
      try
      {
        if (IsOpen)
          Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// isOpen is set only when OnOpen succeeds. Errors go to the ErrorReporter and are not thrown
    /// from here, unless the reporter throws them.
    /// </summary>
    public void Open()
    {
      try
      {
        OnOpen();
        this.isOpen = true;
      }
      catch (Exception ex)
      {
        ErrorReporter.ThrowForError(ex);
      }
    }

    public void Close()
    {
      try
      {
        OnClose();
        this.isOpen = false;
      }
      catch (Exception ex)
      {
        ErrorReporter.ThrowForFailure(ex);
      }
    }

    /// <summary>
    /// Returns 0 when the ErrorReporter handles an error without throwing, so callers cannot tell a
    /// failure apart from a read of zero bytes.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count)
    {
      int result;
      try
      {
        if (!IsOpen)
          throw new NotConnectedException();
        result = OnRead(buffer, offset, count);
      }
      catch (Exception ex)
      {
        ErrorReporter.ThrowForCancel(ex);
        return 0;
      }
      return result;
    }

    public void Write(byte[] buffer, int offset, int count)
    {
      try
      {
        if (!IsOpen)
          throw new NotConnectedException();
        OnWrite(buffer, offset, count);
      }
      catch (Exception ex)
      {
        ErrorReporter.ThrowForAbort(ex);
      }
    }

    public Stream GetStream()
    {
      return new ConnectionStream(this);
    }

    protected virtual bool ShouldRetry(Exception e)
    {
      return false;
    }

    /// <summary>
    /// Falls back to ErrorReporter.Default the first time it is read, when none has been set.
    /// </summary>
    public virtual ErrorReporter ErrorReporter
    {
      get
      {
        if (this.errorReporter == null)
          this.errorReporter = ErrorReporter.Instance;
        return this.errorReporter;
      }
      set { this.errorReporter = value; }
    }

    public virtual bool IsOpen
    {
      get { return this.isOpen; }
    }

    internal string Label2
    {
      get { return this.label2; }
      set { this.label2 = value; }
    }
  }

  internal class ShortReadException : ProtocolException
  {
    public ShortReadException() : this((Exception)null)
    {
    }

    public ShortReadException(Exception innerException)
      : base("Read less bytes than expected. Probably the connection was forcefully closed by the remote server.", innerException)
    {
    }
  }

#if !WITH_095
  internal class ServerTimeoutException : TimeoutException
  {
    private string lastStep = string.Empty;

    public ServerTimeoutException()
    {
    }

    public ServerTimeoutException(string message) : base(message)
    {
    }

    public ServerTimeoutException(string message, string lastStep) : base(message)
    {
      // A null step is stored as an empty string, so LastStep is never null.
      this.lastStep = lastStep == null ? string.Empty : lastStep;
    }

    public ServerTimeoutException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public string LastStep
    {
      get { return this.lastStep; }
    }
  }
#endif

  internal class ConnectionEventArgs : System.EventArgs
  {
    private readonly string host;
    private readonly string user;
    private readonly int port;
    private readonly string algorithm;
    private readonly string source;
    private readonly string target; 
    private ConnectionContext context; 
    internal ConnectionEventArgs(string host, string user, int port, string algorithm, string source, string target, ConnectionContext context)
    {
      this.host = host;
      this.user = user;
      this.port = port;
      this.algorithm = algorithm;
      this.source = source;
      this.target = target; 
      this.context = context; 
    }

    public string Host { get { return host; } } 
    public string User { get { return user; } } 
    public int Port { get { return port; } } 
    public string Algorithm { get { return algorithm; } } 
    public string Source { get { return source; } } 
    public string Target { get { return target; } } 

    public ConnectionContext Context { get { return context; } set { context = value; } } 
  }
}
