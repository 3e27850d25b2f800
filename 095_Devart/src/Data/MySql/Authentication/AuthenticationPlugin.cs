/*
 * Builds and sends the client's authentication response, then returns the first byte of the
 * server's reply. Subclasses supply the plugin name and credentials. Initialize must run first,
 * because Authenticate writes through the stored packet and options.
 */
using System.Text;

using Devart.Common;

namespace Devart.Data.MySql.Authentication
{
  /// <summary>
  /// Represents the abstract implementatation of the MySqlAuthenticationPlugin.
  /// </summary>
  internal abstract class AuthenticationPlugin
  {
    #region Fields

    protected PacketStream packet;
    protected AuthenticationData connectionOptions;
    #endregion // Fields

    #region Properties

    /// <summary>
    /// Gets the name of the plugin.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public abstract string GetPluginName();

    #endregion Properties

    #region Methods

    public abstract int ProcessChallenge();
    public abstract void SendCredentials();

    /// <summary>
    /// Performs data send and recieve.
    /// </summary>
    public int Authenticate()
    {
      // An empty or null user name is sent as a single zero byte.
      if (!string.IsNullOrEmpty(connectionOptions.UserName))
        packet.WriteString(connectionOptions.UserName, true);
      else
        packet.WriteByte(0);

      this.SendCredentials();

      // The field order is user, credentials, database, then plugin name. The database and plugin
      // name go only when their flag bit is set and the value is non-empty.
      if ((connectionOptions.ClientFlags & 8ul) != 0 && !string.IsNullOrEmpty(connectionOptions.Database))
        packet.WriteString(connectionOptions.Database);

      if ((connectionOptions.ClientFlags & 524288ul) != 0 && !string.IsNullOrEmpty(connectionOptions.PluginName))
        packet.WriteString(connectionOptions.PluginName);
     
      return ReadServerReply();
    }

    /// <summary>
    /// Initializes values.
    /// </summary>
    public void Initialize(PacketStream stream, AuthenticationData options)
    {
      packet = stream;
      connectionOptions = options;
    }

    /// <summary>
    /// Sends the packet built so far, then reads one reply packet.
    /// </summary>
    protected int ReadServerReply()
    {
      packet.SendPacket();
      packet.ReadPacket();
      
      return packet.ReadUInt8();
    }
    #endregion // Methods

    /// <summary>
    /// The optional prefix byte counts the password bytes plus the trailing zero.
    /// </summary>
    protected void SendPassword(bool withLength)
    {
      byte[] password = connectionOptions.Encoding.GetBytes(connectionOptions.Password);

      if (withLength)
        packet.WriteByte((byte)(password.Length + 1));

      packet.WriteBytes(password);
      packet.WriteByte(0);
    }
  }
}
