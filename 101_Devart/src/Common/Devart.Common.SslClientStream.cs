/*
 * Wraps an existing ConnectionBase in a TLS client stream. Certificate, protocol and cipher
 * settings are gathered first. OpenConnection then opens the inner connection and creates an
 * SslSession over this object, and reads and writes go through the session's SocketStream.
 * Certificates and keys are named by URL-like strings that ParseLocation splits into a storage
 * type and a location. Two SslOptions objects are kept, sslOptions for the secured state and
 * plainOptions for the other, and SetOptionsApplied pushes one of them to the session's stream, so
 * it must come after OpenConnection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Net.Sockets;
using Devart.Common.Devart.Data.PostgreSql94180;
using Devart.Security;
using Devart.Security.SSL;
using Devart.Cryptography;

namespace Devart.Common
{
  internal class SslClientStream : BufferedConnection
  {
    /// <summary>
    /// Null until OpenConnection runs and again after OnClose; ReadBytes returns 0 while it is
    /// null.
    /// </summary>
    private SslSession session = (SslSession) null;
    private SslOptions sslOptions;
    private SslOptions plainOptions;
    /// <summary>
    /// Records which option set was last pushed to the stream; ApplyOptions returns without pushing
    /// when the requested state already matches.
    /// </summary>
    private bool optionsApplied = false;
    private Certificate[] caCertificates = (Certificate[]) null;
    private Certificate clientCertificate = (Certificate) null;
    private ConnectionBase connection;
    private const int BufferSize = 131072;

    public SslClientStream(ConnectionBase connection)
    {
      this.connection = connection;
      // When the inner connection is itself buffered, its buffering is switched off and its retry
      // count is moved to this stream, leaving the inner count at zero.
      BufferedConnection bufferedConnection = connection as BufferedConnection;
      if (bufferedConnection != null)
      {
        bufferedConnection.IsBuffered(false);
        this.ConnectRetries(bufferedConnection.ConnectRetries());
        bufferedConnection.ConnectRetries(0);
      }
      // optionsApplied is already false, so this returns before ApplyOptions and touches no
      // session, which does not exist yet.
      this.SetOptionsApplied(false);
      // sslOptions starts with ConnectionEnd.c, verification b and suite set m; plainOptions uses
      // ConnectionEnd.a with the constructor's remaining defaults.
      this.sslOptions = new SslOptions(ConnectionEnd.c);
      this.sslOptions.SetVerification(CertificateVerification.b);
      this.sslOptions.SetCipherSuites(CipherSuites.m);
      this.plainOptions = new SslOptions(ConnectionEnd.a);
      this.plainOptions.SetVerification(CertificateVerification.b);
    }

    /// <summary>
    /// Replaces caCertificates from a location string. The file and binary forms return an array,
    /// the other forms a one-element array, and an empty path clears the list. Any failure,
    /// including an unsupported type, is rethrown as SslException with InternalError and the
    /// original as inner exception.
    /// </summary>
    public void LoadCaCertificates(string path)
    {
      StorageType storageType;
      string location;
      SslClientStream.ParseLocation(path, out storageType, out location);
      try
      {
        switch (storageType)
        {
          case StorageType.File:
            this.caCertificates = Certificate.b(location);
            break;
          case StorageType.WinStorage:
            this.caCertificates = new Certificate[1]
            {
              this.LoadFromWindowsStore(location)
            };
            break;
          case StorageType.Resource:
            this.caCertificates = new Certificate[1]
            {
              Certificate.cke(location)
            };
            break;
          case StorageType.Binary:
            // The binary form carries the certificate text itself; its characters become ASCII
            // bytes after ParseLocation has reduced CRLF to LF.
            this.caCertificates = Certificate.c(Encoding.ASCII.GetBytes(location));
            break;
          case StorageType.Memory:
            this.caCertificates = new Certificate[1]
            {
              MemoryStorage.c(location)
            };
            break;
          case StorageType.None:
            // With no CA certificates, ApplyOptions sets ClientCertRequest.d and installs no
            // VerifyRemoteCertificate callback.
            this.caCertificates = (Certificate[]) null;
            break;
          default:
            throw new ArgumentException(string.Format("Storage type {0} is not supported.", (object) storageType));
        }
      }
      catch (Exception error)
      {
        throw new SslException(error, AlertDescription.InternalError, "Cannot load CA certificate.");
      }
    }

    /// <summary>
    /// Loads the client certificate, then loads its private key into that same Certificate object.
    /// An empty certificatePath clears clientCertificate and returns before keyPath is parsed, so
    /// the key path is then ignored.
    /// </summary>
    public void LoadClientCertificate(string certificatePath, string keyPath)
    {
      StorageType storageType;
      string location;
      SslClientStream.ParseLocation(certificatePath, out storageType, out location);
      try
      {
        switch (storageType)
        {
          case StorageType.File:
            this.clientCertificate = Certificate.c(location);
            break;
          case StorageType.WinStorage:
            this.clientCertificate = this.LoadFromWindowsStore(location);
            break;
          case StorageType.Resource:
            this.clientCertificate = Certificate.cke(location);
            break;
          case StorageType.Binary:
            this.clientCertificate = Certificate.d(Encoding.ASCII.GetBytes(location));
            break;
          case StorageType.Memory:
            this.clientCertificate = MemoryStorage.b(location);
            break;
          case StorageType.None:
            this.clientCertificate = (Certificate) null;
            return;
          default:
            throw new ArgumentException(string.Format("Storage type {0} is not supported.", (object) storageType));
        }
      }
      catch (Exception error)
      {
        throw new SslException(error, AlertDescription.InternalError, "Cannot load client certificate.");
      }
      SslClientStream.ParseLocation(keyPath, out storageType, out location);
      try
      {
        switch (storageType)
        {
          case StorageType.File:
            this.clientCertificate.h(location);
            break;
          case StorageType.Resource:
            this.clientCertificate.i(location);
            break;
          case StorageType.Binary:
            this.clientCertificate.f(Encoding.ASCII.GetBytes(location));
            break;
          case StorageType.Memory:
            this.clientCertificate.f(MemoryStorage.a(location));
            break;
          case StorageType.None:
            throw new ArgumentException("Client key not found.");
          default:
            throw new ArgumentException(string.Format("Key storage type {0} is not supported.", (object) storageType));
        }
      }
      catch (Exception error)
      {
        throw new SslException(error, AlertDescription.InternalError, "Cannot load client private key.");
      }
    }

    /// <summary>
    /// Maps a trimmed version string to TlsVersion. Null or empty and "1.1" both give b, "1.0"
    /// gives a and "1.2" gives c. Any other text throws SslException with the ProtocolVersion
    /// alert, including whitespace-only input, which trims to an empty string.
    /// </summary>
    public void SetProtocolVersion(string version)
    {
      if (string.IsNullOrEmpty(version))
      {
        this.sslOptions.SetTlsVersion(TlsVersion.b);
      }
      else
      {
        string str = version.Trim();
        if (str == "1.0")
        {
          this.sslOptions.SetTlsVersion(TlsVersion.a);
        }
        else
        {
          if (!(str == "1.1"))
          {
            if (str == "1.2")
            {
              this.sslOptions.SetTlsVersion(TlsVersion.c);
              return;
            }
            throw new SslException(AlertDescription.ProtocolVersion, string.Format("The specified TLS protocol version '{0}' is not valid.", (object) str));
          }
          this.sslOptions.SetTlsVersion(TlsVersion.b);
        }
      }
    }

    /// <summary>
    /// Opens the inner connection if needed before creating the SslSession, which builds its
    /// SocketWrapper from this object; no options are applied here.
    /// </summary>
    protected override void OpenConnection()
    {
      if (!this.connection.IsOpen())
        this.connection.Open();
      this.session = new SslSession((SslClientStream) this);
    }

    private static bool IsNumericHost(string host)
    {
      if (host == null || host.Length == 0)
        return false;
      for (int index = 0; index < host.Length; ++index)
      {
        if (!char.IsDigit(host, index) && host[index] != '.')
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns at once when no session exists, so a second close does nothing.
    /// </summary>
    protected override void OnClose()
    {
      if (this.session == null)
        return;
      this.session.Shutdown();
      this.session = (SslSession) null;
    }

    /// <summary>
    /// Returns 0 instead of throwing when there is no session or no stream, for example after
    /// Shutdown, when SslSession.GetStream yields null.
    /// </summary>
    protected override int ReadBytes(byte[] buffer, int offset, int count)
    {
      SslSession session = this.session;
      if (session == null)
        return 0;
      SocketStream stream = session.GetStream();
      if (stream == null)
        return 0;
      try
      {
        return stream.Read(buffer, offset, count);
      }
      catch (Exception ex)
      {
        // A TimeoutException is rethrown as a new TimeoutException carrying the localized
        // Timeout_Exception message and the original as inner; other exceptions are rethrown as
        // they are.
        if (this.ShouldRetry(ex))
          throw new TimeoutException(ExceptionMessages.cdt("Timeout_Exception"), ex);
        throw ex;
      }
    }

    protected override bool ShouldRetry(Exception error)
    {
      return error is TimeoutException;
    }

    protected override void OnWrite(byte[] buffer, int offset, int count)
    {
      // Unlike ReadBytes, this dereferences session directly and so needs an open session.
      SocketStream stream = this.session.GetStream();
      ConnectionStringHelper.a((object) stream, "stream");
      stream.Write(buffer, offset, count);
    }

    private static void ParseLocation(string url, out StorageType storageType, out string location)
    {
      if (string.IsNullOrEmpty(url))
      {
        storageType = StorageType.None;
        location = "";
      }
      else if (url.StartsWith("file://"))
      {
        storageType = StorageType.File;
        location = url.Substring(7, url.Length - 7);
      }
      else if (url.StartsWith("resource://"))
      {
        storageType = StorageType.Resource;
        location = url.Substring(11, url.Length - 11);
      }
      else if (url.StartsWith("storage://"))
      {
        storageType = StorageType.WinStorage;
        location = url.Substring(10, url.Length - 10);
      }
      else if (url.StartsWith("binary://"))
      {
        storageType = StorageType.Binary;
        location = url.Substring(9, url.Length - 9);
        // CRLF is reduced to LF, so the same text gives the same bytes whichever line endings it
        // arrived with.
        location = location.Replace("\r\n", "\n");
      }
      else if (url.StartsWith("memory://"))
      {
        storageType = StorageType.Memory;
        location = url.Substring(9, url.Length - 9);
      }
      else
      {
        if (url.IndexOf("://") > -1)
          throw new Exception(string.Format("Unknown format of certificate URL string: '{0}'", (object) url.Substring(0, url.IndexOf("://") + 3)));
        storageType = StorageType.File;
        location = url;
      }
    }

    /// <summary>
    /// Splits location at the first dot into store name and certificate name: "My.abc.def" gives
    /// store "My" and name "abc.def". A missing dot or an empty part throws ArgumentException, and
    /// a certificate the store cannot find throws.
    /// </summary>
    private Certificate LoadFromWindowsStore(string location)
    {
      int length = location.IndexOf(".");
      if (length == -1)
        throw new ArgumentException("Invalid certificate string.");
      // The post-increment moves length past the dot, so certificateName starts one character
      // after it.
      string storeName = location.Substring(0, length++);
      string certificateName = location.Substring(length, location.Length - length);
      if (storeName == "" || certificateName == "")
        throw new ArgumentException("Invalid certificate string.");
      Certificate certificate = new CertificateStore(storeName).d(certificateName);
      if (certificate == null)
        throw new Exception("Certificate is not found.");
      return certificate;
    }

    /// <summary>
    /// Pushes sslOptions when enabled, otherwise plainOptions, to the session's stream, so an open
    /// session is required. optionsApplied changes only after SetOptions returns, so an exception
    /// leaves the previous state recorded.
    /// </summary>
    private void ApplyOptions(bool enabled)
    {
      if (this.optionsApplied == enabled)
        return;
      SslOptions options = (SslOptions) null;
      if (enabled)
      {
        this.sslOptions.SetHandshakeMode(HandshakeMode.a);
        // The RemoteValidator slot gets SelectClientCertificate and the ClientCertSelector slot
        // gets VerifyRemoteCertificate, each only when its certificate data is present. Once set,
        // neither is cleared on later calls.
        if (this.clientCertificate != null)
          this.sslOptions.SetRemoteValidator(new RemoteValidator(this.SelectClientCertificate));
        if (this.caCertificates != null && this.caCertificates.Length != 0)
        {
          this.sslOptions.SetClientCertRequest(ClientCertRequest.a);
          this.sslOptions.SetClientCertSelector(new ClientCertSelector(this.VerifyRemoteCertificate));
        }
        else
          this.sslOptions.SetClientCertRequest(ClientCertRequest.d);
        options = this.sslOptions;
      }
      else
        options = this.plainOptions;
      this.session.GetStream().SetOptions(options);
      this.optionsApplied = enabled;
    }

    public void InitializeCrypto()
    {
      CryptoInitializer.f();
    }

    /// <summary>
    /// Passes every CA certificate to certificate.aa().b, then asks
    /// CertGetIssuerCertificateFromStore for the issuer with flags 3. Verification passes only when
    /// an issuer handle comes back and flags return as 0; otherwise SslException with
    /// CertificateUnknown is thrown.
    /// </summary>
    private void VerifyRemoteCertificate(SocketWrapper socket, Certificate certificate, CertificateChain chain, ChainPolicy policy)
    {
      // caCertificates must be non-null here; ApplyOptions installs this callback only when the
      // array is non-empty.
      foreach (Certificate caCertificate in this.caCertificates)
        certificate.aa().b(caCertificate);
      int flags = 3;
      if (NativeCertificateApi.CertGetIssuerCertificateFromStore(certificate.aa().c(), certificate.z(), IntPtr.Zero, ref flags) != IntPtr.Zero)
      {
        if (flags == 0)
          return;
      }
      throw new SslException(AlertDescription.CertificateUnknown, "Verification check of remote certificate failed.");
    }

    private void SelectClientCertificate(SocketWrapper socket, CertificateContext context, CertificateCallback callback)
    {
      callback.a(this.clientCertificate);
    }

    /// <summary>
    /// Builds a suite mask from a colon-separated list. Each entry is ORed in, "ALL" ORs in m, and
    /// an entry starting with '-' ANDs the result with m ^ that cipher, so order matters. For
    /// example, "AES:RC4" gives l | a | j | c | d. An empty entry, as in "AES::RC4", throws
    /// IndexOutOfRangeException at cipher[0].
    /// </summary>
    private CipherSuites ParseCiphers(string ciphers)
    {
      if (ConnectionStringHelper.g(ciphers))
        return CipherSuites.m;
      CipherSuites result = CipherSuites.a;
      foreach (string part in ciphers.Split(':'))
      {
        string cipher = part.Trim();
        if (!(cipher == "ALL"))
        {
          if (cipher[0] == '-')
            result &= CipherSuites.m ^ this.ParseCipher(cipher);
          else
            result |= this.ParseCipher(cipher);
        }
        else
          result |= CipherSuites.m;
      }
      return CipherSuites.l | result;
    }

    private CipherSuites ParseCipher(string cipher)
    {
      // One leading '+' or '-' is stripped before lookup. Names match exactly and
      // case-sensitively, and RC4 or RC4(128) yields two flags, c | d.
      if (cipher.StartsWith("+") || cipher.StartsWith("-"))
        cipher = cipher.Substring(1, cipher.Length - 1);
      cipher = cipher.Trim();
      switch (cipher)
      {
        case "DES(40)":
          return CipherSuites.h;
        case "DES":
        case "DES(56)":
          return CipherSuites.f;
        case "3DES":
        case "3DES(168)":
          return CipherSuites.g;
        case "AES(128)":
          return CipherSuites.i;
        case "AES":
        case "AES(256)":
          return CipherSuites.j;
        case "RC4(40)":
          return CipherSuites.b;
        case "RC4":
        case "RC4(128)":
          return CipherSuites.c | CipherSuites.d;
        case "RC2":
        case "RC2(40)":
          return CipherSuites.e;
        default:
          throw new ArgumentException(string.Format("'{0}' ciphering algorithm  is not supported.", (object) cipher));
      }
    }

    public void SetCiphers(string ciphers)
    {
      this.sslOptions.SetCipherSuites(CipherSuites.l | this.ParseCiphers(ciphers));
    }

    public bool IsOptionsApplied()
    {
      return this.optionsApplied;
    }

    public void SetOptionsApplied(bool value)
    {
      if (this.optionsApplied == value)
        return;
      this.ApplyOptions(value);
    }

    /// <summary>
    /// Reports open only when both this layer and the inner connection report open.
    /// </summary>
    public override bool IsOpen()
    {
      if (base.IsOpen())
        return this.connection.IsOpen();
      return false;
    }

    public ConnectionBase GetConnection()
    {
      return this.connection;
    }
  }
}
