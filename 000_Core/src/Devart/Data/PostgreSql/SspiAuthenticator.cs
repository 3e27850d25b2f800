using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Stand-in for the Windows sign-in (SSPI, Kerberos or NTLM tokens for integrated security): it is a Windows
  /// service this machine does not have, so a server that asks for it is refused with the reason.
  /// </summary>
  internal sealed class SspiAuthenticator
  {
    public SspiAuthenticator(string serverName, string serviceName, bool kerberos)
    {
      throw new NotSupportedException(string.Format("Integrated security (SSPI) to {0} is not available on this platform; sign in with a user name and password.", serverName));
    }

    public byte[] GetNextBytes(byte[] serverToken)
    {
      throw new NotSupportedException("Integrated security (SSPI) is not available on this platform.");
    }
  }
}
