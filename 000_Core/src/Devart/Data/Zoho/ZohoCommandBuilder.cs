using System.Data;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The parameters of a request that the connection builds itself (GetDeletedIds: the page
  /// number), under the names its callers use: Add, IndexOf and the indexer by name.
  /// </summary>
  internal sealed class ZohoCommandBuilder : ParameterCollection
  {
    internal void AddCommandParameter(string name, DbType dbType, object value)
    {
      Add(name, dbType, value);
    }

    internal int GetTokenParameter(string name)
    {
      return IndexOf(name);
    }

    internal IParameter GetCommandParameter(string name)
    {
      return this[name];
    }
  }
}
