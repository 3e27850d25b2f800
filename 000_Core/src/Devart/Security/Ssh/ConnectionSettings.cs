using System;
using Devart.Common;

namespace Devart.Security.Ssh
{
  /// <summary>What an SSH session is opened with: the server, the user and the ways to sign in and to check the server's key.</summary>
  internal sealed class ConnectionSettings
  {
    public ConnectionSettings(ConnectionParameters credentialStore, CertificateSet certificateStore, string host, int port, string username, string password, CipherAlgorithm[] ciphers, string privateKey, string passPhrase, HostKeyVerification hostKeyVerification, StorageType privateKeyStorage, string hostKey, bool strictHostKeyChecking, StorageType hostKeyStorage, int options)
    {
      Host = host;
      Port = port;
      Username = username;
      Password = password;
      Ciphers = ciphers;
      PrivateKey = privateKey;
      PassPhrase = passPhrase;
      HostKeyVerification = hostKeyVerification;
      HostKey = hostKey;
      StrictHostKeyChecking = strictHostKeyChecking;
    }

    public string Host { get; private set; }
    public int Port { get; private set; }
    public string Username { get; private set; }
    public string Password { get; private set; }
    public CipherAlgorithm[] Ciphers { get; private set; }
    public string PrivateKey { get; private set; }
    public string PassPhrase { get; private set; }
    public HostKeyVerification HostKeyVerification { get; private set; }
    public string HostKey { get; private set; }
    public bool StrictHostKeyChecking { get; private set; }
  }
}
