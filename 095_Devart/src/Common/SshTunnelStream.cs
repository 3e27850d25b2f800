/*
 * Wraps an SSH tunnel session as a stream. Setters collect the SSH host, credentials, cipher list
 * and key locations. OpenConnection turns the cipher string and key URLs into typed values, packs
 * them into SshTunnelOptions, gets a SessionFactory from SessionFactoryResolver and opens a
 * session to the remote host and port, then waits for the session's b() to return true. Receive
 * and Send pass through to the session, and CloseConnection closes and drops it.
 */
using System;

namespace Devart.Common
{
  internal class SshTunnelStream : TunnelStreamBase
  {
    private string remoteHost;
    private int remotePort;
    private string sshHost;
    private int sshPort;
    private string publicKeyUrl;
    private string user;
    private string password;
    private string cipherList;
    private string privateKeyUrl;
    private string passphrase;
    private Devart.Security.Ssh.SshAuthMethod authMethod;
    private bool compressionEnabled;
    private TunnelSession session;
    private int timeout;
    private ProxyOptions proxyOptions;
    private ProxyCredentials proxyCredentials;
    private int maxRetries;
    internal const int BufferSize = 131072;

    /// <summary>
    /// Defaults to an SSH server at "localhost" on SessionFactory.dpu, with authentication method
    /// SshAuthMethod.b, until the setters change them.
    /// </summary>
    public SshTunnelStream(string remote_host, int remote_port)
    {
      this.remoteHost = remote_host;
      this.remotePort = remote_port;
      this.sshHost = "localhost";
      this.sshPort = SessionFactory.dpu;
      this.authMethod = Devart.Security.Ssh.SshAuthMethod.b;
    }

    public override int GetTimeout()
    {
      return this.timeout;
    }

    /// <summary>
    /// The value is forwarded to a live session only when it changes. OpenConnection pushes it
    /// again for a new session.
    /// </summary>
    public override void SetTimeout(int value)
    {
      if (this.timeout != value)
      {
        this.timeout = value;
        if (this.session != null)
          this.session.a(value);
      }
    }

    protected override void OpenConnection()
    {
      // A port set to 0 falls back to SessionFactory.dpu.
      this.sshPort = this.sshPort != 0 ? this.sshPort : SessionFactory.dpu;
      Devart.Security.Ssh.CipherAlgorithm[] names = this.ParseCipherList(this.cipherList);
      Devart.Security.StorageType t;
      string str1;
      this.ParseKeyUrl(this.privateKeyUrl, out t, out str1);
      Devart.Security.StorageType t_cert;
      string str2;
      this.ParseKeyUrl(this.publicKeyUrl, out t_cert, out str2);
      SshTunnelOptions parameters = new SshTunnelOptions(this.proxyOptions, this.proxyCredentials, this.sshHost, this.sshPort, this.user, this.password, names,
        str1, this.passphrase, this.authMethod, t, str2, this.compressionEnabled, t_cert, this.maxRetries);
      // dam holds the name of the step in progress and is cleared only after a successful open, so
      // a failure leaves the name of the step it stopped in.
      this.dam = "ConnectoToSSHServer";
      SessionFactory factory = SessionFactoryResolver.a(parameters);
      this.dam = "ConnectoToMySqlServer";
      this.session = factory.a(this.remoteHost, this.remotePort);
      this.session.a(this.timeout);
      // The budget is timeout + 1 ms, spent 50 ms per sleep. With 1000 it starts at 1001 and stays
      // positive for 20 sleeps, so the loop gives up after the 21st, about 1050 ms. With timeout 0
      // the budget is reset to 50 each pass, so the wait has no limit.
      int tick_count = this.timeout + 1;
      while (!this.session.b() && tick_count > 0)
      {
        System.Threading.Thread.Sleep(50);
        if (this.timeout == 0)
          tick_count = 50;
        else
          tick_count -= 50;
      }
      if (!this.session.b())
        throw new Exception("Connection timeout expired.");
      // The password is cleared after a successful open, so opening again requires SetPassword
      // first.
      this.password = null;
      this.dam = string.Empty;
    }

    protected override void CloseConnection()
    {
      if (this.session != null)
        this.session.a();
      this.session = null;
    }

    protected override int Receive(byte[] buffer, int offset, int count)
    {
      // With no session, 0 is returned instead of an error.
      if (this.session == null)
        return 0;
      try
      {
        return this.session.a(buffer, offset, count);
      }
      catch (Exception ex)
      {
        // IsTimeoutError returns true for every exception, so each read failure reaches the caller
        // as a TimeoutException wrapping the original.
        if (this.IsTimeoutError(ex))
          throw new TimeoutException(ErrorMessages.a("Timeout_Exception"), ex);
        throw ex;
      }
    }

    protected override bool IsTimeoutError(Exception e)
    {
      return true;
    }

    /// <summary>
    /// Tries up to three times 10 ms apart; if all fail the last error is thrown.
    /// </summary>
    protected override void Send(byte[] buffer, int offset, int count)
    {
      // With no session the call returns without sending and without an error.
      int num = 3;
      int millisecondsTimeout = 10;
      if (this.session != null)
      {
        for (int index = 0; index < num; ++index)
        {
          try
          {
            this.session.b(buffer, offset, count);
          }
          catch
          {
            if (index == num - 1)
              throw;
            System.Threading.Thread.Sleep(millisecondsTimeout);
            continue;
          }
          break;
        }
      }
    }

    /// <summary>
    /// Splits on ':' and applies the entries left to right. "ALL" adds every CipherAlgorithm value,
    /// "-name" removes the first matching entry, and any other name is added if not yet listed.
    /// "ALL:-Blowfish" yields every value except CipherAlgorithm.b, while "-AES:ALL" still keeps
    /// AES because the removal comes first.
    /// </summary>
    private Devart.Security.Ssh.CipherAlgorithm[] ParseCipherList(string names)
    {
      // When SqlStringHelper.g(names) is true, every CipherAlgorithm value is returned without
      // parsing.
      if (SqlStringHelper.g(names))
        return (Devart.Security.Ssh.CipherAlgorithm[]) Enum.GetValues(typeof (Devart.Security.Ssh.CipherAlgorithm));
      string[] strArray = names.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
      System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
      for (int index = 0; index < strArray.Length; ++index)
      {
        if (strArray[index] == "ALL")
          arrayList.AddRange(Enum.GetValues(typeof (Devart.Security.Ssh.CipherAlgorithm)));
        else if (strArray[index][0] == '-')
          arrayList.Remove(this.ParseCipher(strArray[index]));
        else if (!arrayList.Contains(this.ParseCipher(strArray[index])))
          arrayList.Add(this.ParseCipher(strArray[index]));
      }
      return (Devart.Security.Ssh.CipherAlgorithm[]) arrayList.ToArray(typeof (Devart.Security.Ssh.CipherAlgorithm));
    }

    private Devart.Security.Ssh.CipherAlgorithm ParseCipher(string name)
    {
      // A leading '+' or '-' is stripped, so "+AES" and "AES" map alike.
      if (name.StartsWith("+") || name.StartsWith("-"))
        name = name.Substring(1, name.Length - 1);
      // Several spellings share one value: "3DES" and "3DES(168)", "AES" and "AES(256)", "AES-CTR"
      // and "AES(256)-CTR". Names are matched case-sensitively, and any other name throws
      // UnsupportedCipherException.
      switch (name)
      {
        case "3DES":
        case "3DES(168)":
          return Devart.Security.Ssh.CipherAlgorithm.a;
        case "Blowfish":
          return Devart.Security.Ssh.CipherAlgorithm.b;
        case "AES(128)":
          return Devart.Security.Ssh.CipherAlgorithm.c;
        case "AES(128)-CTR":
          return Devart.Security.Ssh.CipherAlgorithm.d;
        case "AES(192)":
          return Devart.Security.Ssh.CipherAlgorithm.e;
        case "AES(192)-CTR":
          return Devart.Security.Ssh.CipherAlgorithm.f;
        case "AES":
        case "AES(256)":
          return Devart.Security.Ssh.CipherAlgorithm.g;
        case "AES-CTR":
        case "AES(256)-CTR":
          return Devart.Security.Ssh.CipherAlgorithm.h;
      }
      throw new Devart.Security.Ssh.UnsupportedCipherException(string.Format("'{0}' algorithm are not supported.", name));
    }

    private void ParseKeyUrl(string url, out Devart.Security.StorageType t, out string name)
    {
      if (url == null)
      {
        t = Devart.Security.StorageType.File;
        name = null;
      }
      else if (url.StartsWith("file://"))
      {
        t = Devart.Security.StorageType.File;
        name = url.Substring(7, url.Length - 7);
      }
      else if (url.StartsWith("resource://"))
      {
        t = Devart.Security.StorageType.Resource;
        name = url.Substring(11, url.Length - 11);
      }
      else if (url.StartsWith("storage://"))
      {
        t = Devart.Security.StorageType.WinStorage;
        name = url.Substring(10, url.Length - 10);
      }
      else if (url.StartsWith("binary://"))
      {
        t = Devart.Security.StorageType.Binary;
        name = url.Substring(9, url.Length - 9);
        // Binary key text is normalised from CRLF to LF line endings.
        name = name.Replace("\r\n", "\n");
      }
      else if (url.StartsWith("memory://"))
      {
        t = Devart.Security.StorageType.Memory;
        name = url.Substring(9, url.Length - 9);
      }
      else
      {
        if (url.IndexOf("://") > -1)
          throw new Exception("Unknown format of key URL string.");
        t = Devart.Security.StorageType.File;
        name = url;
      }
    }

    public string GetSshHost()
    {
      return this.sshHost;
    }

    public void SetSshHost(string value)
    {
      this.sshHost = value;
    }

    public int GetSshPort()
    {
      return this.sshPort;
    }

    public void SetSshPort(int value)
    {
      this.sshPort = value;
    }

    public string GetUser()
    {
      return this.user;
    }

    public void SetUser(string value)
    {
      this.user = value;
    }

    public void SetPassword(string value)
    {
      this.password = value;
    }

    public void SetCipherList(string value)
    {
      this.cipherList = value;
    }

    public string GetPrivateKeyUrl()
    {
      return this.privateKeyUrl;
    }

    public void SetPrivateKeyUrl(string value)
    {
      this.privateKeyUrl = value;
    }

    public void SetPassphrase(string value)
    {
      this.passphrase = value;
    }

    public Devart.Security.Ssh.SshAuthMethod GetAuthMethod()
    {
      return this.authMethod;
    }

    public void SetAuthMethod(Devart.Security.Ssh.SshAuthMethod value)
    {
      this.authMethod = value;
    }

    public ProxyOptions GetProxyOptions()
    {
      return this.proxyOptions;
    }

    public void SetProxyOptions(ProxyOptions value)
    {
      this.proxyOptions = value;
    }

    public ProxyCredentials GetProxyCredentials()
    {
      return this.proxyCredentials;
    }

    public void SetProxyCredentials(ProxyCredentials value)
    {
      this.proxyCredentials = value;
    }

    public string GetPublicKeyUrl()
    {
      return this.publicKeyUrl;
    }

    public void SetPublicKeyUrl(string value)
    {
      this.publicKeyUrl = value;
    }

    public bool IsCompressionEnabled()
    {
      return this.compressionEnabled;
    }

    public void SetCompressionEnabled(bool value)
    {
      this.compressionEnabled = value;
    }

    public int GetMaxRetries()
    {
      return this.maxRetries;
    }

    public void SetMaxRetries(int value)
    {
      this.maxRetries = value;
    }
  }
}
