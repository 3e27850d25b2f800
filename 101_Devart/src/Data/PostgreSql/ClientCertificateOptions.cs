using System;
using System.ComponentModel;
using System.Security;
using Devart.Security.Ssh;

namespace Devart.Data.PostgreSql
{
  #region SshOptions
  /// <summary>
  /// Options that are necessary to establish a connection through ssh.
  /// </summary>
  [TypeConverter(typeof(SshConnectionConverter))]
  internal sealed class ClientCertificateOptions
  {
    /// <summary>
    /// Initializes a new instance of the <B>ClientCertificateOptions</B> class.
    /// </summary>
    public ClientCertificateOptions()
    {
      // Every instance starts on the default port with password authentication. This is the state
      // IsDefault compares against.
      sshPort = DefaultPort;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshUserName">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    public ClientCertificateOptions(string sshUserName, string sshPassword)
    {
      // This constructor and the others up to the seven-argument one always set password
      // authentication. Strict host key checking stays false unless the ten-argument constructor
      // is used.
      sshPort = DefaultPort;
      sshUser = sshUserName;
      sshNonSecurityPassword = sshPassword;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <B>ClientCertificateOptions</B> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    public ClientCertificateOptions(string sshHost, string sshUser, string sshPassword)
    {
      // The port is not taken as an argument here, so it falls back to DefaultPort.
      this.sshHost = sshHost;
      sshPort = DefaultPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword)
    {
      this.sshHost = sshHost;
      // The port is stored as given with no range check, so zero or negative values are kept.
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    /// <param name="sshPrivateKey">The SSH private key</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList, string sshPrivateKey)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      this.sshPrivateKey = sshPrivateKey;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    /// <param name="sshPrivateKey">The SSH private key</param>
    /// <param name="sshPassphrase">The SSH passphrase</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList, string sshPrivateKey, string sshPassphrase)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      this.sshPrivateKey = sshPrivateKey;
      this.sshPassphrase = sshPassphrase;
      sshAuthenticationType = SshAuthenticationType.Password;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    /// <param name="sshPrivateKey">The SSH private key</param>
    /// <param name="sshPassphrase">The SSH passphrase</param>
    /// <param name="sshAuthenticationType">The SSH authentication type</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList, string sshPrivateKey, string sshPassphrase, SshAuthenticationType sshAuthenticationType)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      this.sshPrivateKey = sshPrivateKey;
      this.sshPassphrase = sshPassphrase;
      this.sshAuthenticationType = sshAuthenticationType;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    /// <param name="sshPrivateKey">The SSH private key</param>
    /// <param name="sshPassphrase">The SSH passphrase</param>
    /// <param name="sshAuthenticationType">The SSH authentication type</param>
    /// <param name="sshHostKey">The fingerprint of public key of the host</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList, string sshPrivateKey, string sshPassphrase, SshAuthenticationType sshAuthenticationType, string sshHostKey)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      this.sshPrivateKey = sshPrivateKey;
      this.sshPassphrase = sshPassphrase;
      this.sshAuthenticationType = sshAuthenticationType;
      this.sshHostKey = sshHostKey;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientCertificateOptions"/> class by using the specified ssh-options arguments.
    /// </summary>
    /// <param name="sshHost">The SSH host of the server</param>
    /// <param name="sshPort">The SSH port of the server</param>
    /// <param name="sshUser">The name of the user</param>
    /// <param name="sshPassword">The password of the user</param>
    /// <param name="sshCipherList">The cipher list</param>
    /// <param name="sshPrivateKey">The SSH private key</param>
    /// <param name="sshPassphrase">The SSH passphrase</param>
    /// <param name="sshAuthenticationType">The SSH authentication type</param>
    /// <param name="sshHostKey">The fingerprint of public key of the host</param>
    /// <param name="sshStrictHostKeyChecking">Enable strict host key checking or not</param>
    public ClientCertificateOptions(string sshHost, int sshPort, string sshUser, string sshPassword, string sshCipherList, string sshPrivateKey, string sshPassphrase, SshAuthenticationType sshAuthenticationType, string sshHostKey, bool sshStrictHostKeyChecking)
    {
      this.sshHost = sshHost;
      this.sshPort = sshPort;
      this.sshUser = sshUser;
      sshNonSecurityPassword = sshPassword;
      this.sshCipherList = sshCipherList;
      this.sshPrivateKey = sshPrivateKey;
      this.sshPassphrase = sshPassphrase;
      this.sshAuthenticationType = sshAuthenticationType;
      this.sshStrictHostKeyChecking = sshStrictHostKeyChecking;
      this.sshHostKey = sshHostKey;
    }

    /// <summary>
    /// The SSH host of the server.
    /// </summary>
    public string GetSshHost()
    {
      if (sshHost == null) return string.Empty;
      return sshHost;
    }

    /// <summary>
    /// As with the other string options, the getter maps null to empty. Setting "" over null does
    /// nothing, while setting null over text stores null and notifies listeners.
    /// </summary>
    public void SetSshHost(string value)
    {
      if (GetSshHost() != value)
      {
        sshHost = value;
        ChangeProperty("SSH Host", value);
      }
    }

    /// <summary>
    /// The SSH port of the server.
    /// </summary>
    public int GetSshPort()
    {
      return sshPort;
    }

    /// <summary>
    /// Any int is accepted. Listeners receive the new port boxed as an object.
    /// </summary>
    public void SetSshPort(int value)
    {
      if (GetSshPort() != value)
      {
        sshPort = value;
        ChangeProperty("SSH Port", value);
      }
    }

    /// <summary>
    /// The user for SSH connections.
    /// </summary>
    public string GetSshUser()
    {
      if (sshUser == null) return string.Empty;
      return sshUser;
    }

    public void SetSshUser(string value)
    {
      if (GetSshUser() != value)
      {
        sshUser = value;
        ChangeProperty("SSH User", value);
      }
    }

    /// <summary>
    /// The password for SSH connections.
    /// </summary>
    public string GetSshPassword()
    {
      if (sshNonSecurityPassword == null) return string.Empty;
      return sshNonSecurityPassword;
    }

    /// <summary>
    /// Listeners receive the new password text itself as the event value.
    /// </summary>
    public void SetSshPassword(string value)
    {
      if (GetSshPassword() != value)
      {
        sshNonSecurityPassword = value;
        ChangeProperty("SSH Password", value);
      }
    }

    /// <summary>
    /// The cipher list that contains a list of names of SSH supported encryption methods.
    /// </summary>
    public string GetSshCipherList()
    {
      if (sshCipherList == null) return string.Empty;
      return sshCipherList;
    }

    public void SetSshCipherList(string value)
    {
      if (GetSshCipherList() != value)
      {
        sshCipherList = value;
        ChangeProperty("SSH Cipher List", value);
      }
    }

    /// <summary>
    /// The private key that used for establishing SSH connection.
    /// </summary>
    public string GetSshPrivateKey()
    {
      if (sshPrivateKey == null) return string.Empty;
      return sshPrivateKey;
    }

    public void SetSshPrivateKey(string value)
    {
      if (GetSshPrivateKey() != value)
      {
        sshPrivateKey = value;
        ChangeProperty("SSH Private Key", value);
      }
    }

    /// <summary>
    /// The passphrase that specifies the passphrase for decrypting the private key.
    /// </summary>
    public string GetSshPassphrase()
    {
      if (sshPassphrase == null) return string.Empty;
      return sshPassphrase;
    }

    public void SetSshPassphrase(string value)
    {
      if (GetSshPassphrase() != value)
      {
        sshPassphrase = value;
        ChangeProperty("SSH Passphrase", value);
      }
    }

    /// <summary>
    /// The authentication type of SSH tunnel.
    /// </summary>
    public SshAuthenticationType GetSshAuthenticationType()
    {
      return sshAuthenticationType;
    }

    /// <summary>
    /// The authentication type decides what GetAuthMethod returns. Listeners get the enum value
    /// boxed.
    /// </summary>
    public void SetSshAuthenticationType(SshAuthenticationType value)
    {
      if (GetSshAuthenticationType() != value)
      {
        sshAuthenticationType = value;
        ChangeProperty("SSH Authentication Type", value);
      }
    }

    /// <summary>
    /// The host key.
    /// </summary>
    public string GetSshHostKey()
    {
      if (sshHostKey == null) return string.Empty;
      return sshHostKey;
    }

    public void SetSshHostKey(string value)
    {
      if (GetSshHostKey() != value)
      {
        sshHostKey = value;
        ChangeProperty("SSH Host Key", value);
      }
    }

    /// <summary>
    /// Indicates whether a strict host key checking enabled.
    /// </summary>
    public bool GetStrictHostKeyChecking()
    {
      return sshStrictHostKeyChecking;
    }

    /// <summary>
    /// Stored only, and never read elsewhere in this class.
    /// </summary>
    public void SetStrictHostKeyChecking(bool value)
    {
      if (GetStrictHostKeyChecking() != value)
      {
        sshStrictHostKeyChecking = value;
        ChangeProperty("SSH Strict Host Key Checking", value);
      }
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="ClientCertificateOptions"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="ClientCertificateOptions"/>.</returns>
    public override string ToString()
    {
      return "SshOptions";
    }

    /// <summary>
    /// Returns true when at least one option differs from its default and false only when all are
    /// default. For example, a new instance gives false, and after SetSshPort(2222) it gives true.
    /// </summary>
    internal bool IsDefault()
    {
      return
        !(GetSshHost() == string.Empty &&
          GetSshUser() == string.Empty &&
          GetSshPort() == DefaultPort &&
          GetSshPassword() == string.Empty &&
          GetSshCipherList() == string.Empty &&
          GetSshPrivateKey() == string.Empty &&
          GetSshPassphrase() == string.Empty &&
          GetSshAuthenticationType() == SshAuthenticationType.Password &&
          GetSshHostKey() == string.Empty &&
          GetStrictHostKeyChecking() == false);
    }

    /// <summary>
    /// Only KeyboardInteractive and PublicKey have their own mapping. Password and any other value
    /// fall through to Password.
    /// </summary>
    internal Devart.Security.Ssh.HostKeyVerification GetAuthMethod()
    {
      if (GetSshAuthenticationType() == SshAuthenticationType.KeyboardInteractive)
        return Devart.Security.Ssh.HostKeyVerification.KeyboardInteractive;
      else if (GetSshAuthenticationType() == SshAuthenticationType.PublicKey)
        return Devart.Security.Ssh.HostKeyVerification.PublicKey;
      return Devart.Security.Ssh.HostKeyVerification.Password;
    }

    /// <summary>
    /// The standard SSH port. It is used by the constructors and IsDefault, and the field
    /// initializer repeats the same literal, so change both together.
    /// </summary>
    internal const int DefaultPort = 22;

    private void ChangeProperty(string name, object value)
    {
      if (propertyChangedEvent != null)
        propertyChangedEvent(name, value);
    }

    internal void AddChangedHandler(SshOptionsChangedHandler value)
    {
      propertyChangedEvent += value;
    }

    internal void RemoveChangedHandler(SshOptionsChangedHandler value)
    {
      propertyChangedEvent -= value;
    }

    private string sshHost = null;
    /// <summary>
    /// The constructors overwrite this value with DefaultPort or the given port.
    /// </summary>
    private int sshPort = 22;
    private string sshUser = null;
    private string sshNonSecurityPassword = null;
    private string sshCipherList = null;
    private string sshPrivateKey = null;
    private string sshPassphrase = null;
    /// <summary>
    /// Has no initializer, but every constructor assigns it explicitly.
    /// </summary>
    private SshAuthenticationType sshAuthenticationType;
    private string sshHostKey = null;
    private bool sshStrictHostKeyChecking = false;

    /// <summary>
    /// Invoked only through ChangeProperty, and only after the new value has been stored.
    /// </summary>
    SshOptionsChangedHandler propertyChangedEvent;
  }
  #endregion
}
