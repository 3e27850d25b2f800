using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's reader of encrypted objects' source (registered only where the server encrypts object text): the
  /// source control's repository hands it a database's objects and the connection to read their text through.
  /// </summary>
  public interface ISourceObjectDecryptor
  {
    void DecryptObjects(string databaseName, IList<IDbObject> dbObjects, IDataConnectionSupport connectionSupport);
  }
}
