namespace Devart.Data.Oracle
{
  /// <summary>
  /// The network encryption of a session's wire (ConnectionContext.Encryption), which no file held;
  /// written from OracleSession's logon, which hands it the session key of the second round while it
  /// is active. The connect (ConnectionContext.Connect) offers the listener no encryption services, so
  /// it is never turned on and the wire's packets go as they are; the key is kept.
  /// </summary>
  internal class NetworkEncryption
  {
    private byte[] sessionKey;

    public bool IsActive
    {
      get { return false; }
    }

    public byte[] SessionKey
    {
      get { return sessionKey; }
    }

    public void SetSessionKey(byte[] key)
    {
      sessionKey = key;
    }
  }
}
