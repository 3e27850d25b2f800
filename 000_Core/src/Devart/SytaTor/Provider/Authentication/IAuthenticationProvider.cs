using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Provider.Authentication
{
  /// <summary>
  /// Gives the credentials (passwords) that opening a connection needs.
  /// </summary>
  public interface IAuthenticationProvider
  {
    IEnumerable<IConnectionCredential> GetCredentials(IDataConnectionSupport connectionSupport);
  }
}
