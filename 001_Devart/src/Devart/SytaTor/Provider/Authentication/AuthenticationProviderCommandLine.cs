using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Provider.Authentication
{
  /// <summary>
  /// Represents a connection credantials provider that uses the specific credentials, that were set from command line
  /// </summary>
  public class AuthenticationProviderCommandLine : IAuthenticationProvider
  {
    /// <summary>
    /// Always yields an empty sequence, so no credential is ever supplied from this source.
    /// </summary>
    IEnumerable<IConnectionCredential> IAuthenticationProvider.GetCredentials(IDataConnectionSupport connectionSupport)
    {
      yield break;
    }
  }
}
