namespace Devart.Common
{
  /// <summary>The SSH tunnel settings of a connection (its "SSH ..." connection string keys).</summary>
  internal class SshOptions : ConnectionOptionSet
  {
    public SshOptions()
    {
    }

    public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey, string passphrase, SshAuthenticationType authenticationType, string hostKey, bool strictHostKeyChecking)
    {
      Init("SSH Host", host);
      Init("SSH Port", port);
      Init("SSH User", user);
      Init("SSH Password", password);
      Init("SSH Cipher List", cipherList);
      Init("SSH Private Key", privateKey);
      Init("SSH Passphrase", passphrase);
      Init("SSH Authentication Type", authenticationType);
      Init("SSH Host Key", hostKey);
      Init("SSH Strict Host Key Checking", strictHostKeyChecking);
    }

    public SshOptions(string host, int port, string user, string password, SshAuthenticationType authenticationType, string privateKey, string hostKey, string passphrase, string cipherList, string hmacList)
      : this(host, port, user, password, cipherList, privateKey, passphrase, authenticationType, hostKey, false)
    {
      Init("SSH Hmac List", hmacList);
    }

    public string GetHost() { return Get("SSH Host", string.Empty); }
    public string a() { return GetHost(); }
    public int GetPort() { return Get("SSH Port", 22); }
    public string GetUser() { return Get("SSH User", string.Empty); }
    public string GetPassword() { return Get("SSH Password", string.Empty); }
    public string GetCipherList() { return Get("SSH Cipher List", string.Empty); }
    public string GetPrivateKey() { return Get("SSH Private Key", string.Empty); }
    public string GetPassphrase() { return Get("SSH Passphrase", string.Empty); }
    public SshAuthenticationType GetAuthenticationType() { return Get("SSH Authentication Type", SshAuthenticationType.Password); }
    public string GetHostKey() { return Get("SSH Host Key", string.Empty); }
    public bool GetStrictHostKeyChecking() { return Get("SSH Strict Host Key Checking", false); }
    public bool GetCompression() { return Get("SSH Compression", false); }

    public void AddChangedHandler(SshOptionCallback handler) { AddHandler(handler); }
    public void RemoveChangedHandler(SshOptionCallback handler) { RemoveHandler(handler); }
  }
}
