using System;
using System.Collections.Generic;
using Devart.SytaTor.Provider;

namespace Devart.SytaTor
{
  /// <summary>
  /// Compares two connection models: whether they name the same server, and whether their parameters are the same.
  /// </summary>
  public interface IConnectionModelComparer
  {
    bool CompareServer(IDataConnectionModel model1, IDataConnectionModel model2, IServerIdentityExtension identityExtension = null);

    string GetServerIdentity(IDataConnectionModel model, IServerIdentityExtension identityExtension = null);

    bool Compare(IDataConnectionModel model1, IDataConnectionModel model2, IEnumerable<string> ignoreParameters = null, bool ignoreSecuredParameters = true);
  }
}
