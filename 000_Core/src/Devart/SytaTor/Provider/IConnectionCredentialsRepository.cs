using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Provider
{
  /// <summary>
  /// Keeps the credentials of the open connections, by connection.
  /// </summary>
  public interface IConnectionCredentialsRepository : IDisposable
  {
    IEnumerable<IConnectionCredential> GetCredentials(IDataConnectionSupport connection);

    void AddCredential(IDataConnectionSupport connection, string name, string value);

    void AddCredential(IDataConnectionSupport connection, IConnectionCredential credential);

    void RemoveCredentials(IDataConnectionSupport connection);
  }
}
