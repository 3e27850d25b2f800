using System;

namespace Devart.SytaTor.Provider
{
  /// <summary>
  /// Adds a provider's part to the identity of the server a connection model names.
  /// </summary>
  public interface IServerIdentityExtension
  {
    string GetIdentityExtension(IDataConnectionModel model);
  }
}
