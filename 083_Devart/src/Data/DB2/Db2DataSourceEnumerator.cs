/*
 * Lists DB2 data sources through the ADO.NET enumerator base class by forwarding each call to the
 * IBM provider's shared enumerator, which builds and returns the result table.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;

using IBM.Data.DB2;

namespace Devart.Data.DB2
{
  /// <summary>
  /// This class implements a System.Data.Common.DataSourceEnumerator for DB2
  /// </summary>
  internal class Db2DataSourceEnumerator : System.Data.Common.DbDataSourceEnumerator
  {
    public override DataTable GetDataSources()
    {
      return IBM.Data.DB2.DB2DataSourceEnumerator.Instance.GetDataSources();
    }

    public DataTable GetDataSourcesByFilter(string serverName, string tableOwner, string tableName)
    {
      return IBM.Data.DB2.DB2DataSourceEnumerator.Instance.GetDataSources(serverName, tableOwner, null, tableName);
    }

    /// <summary>
    /// One shared instance is created when the type is initialized, for callers to use.
    /// </summary>
    public static readonly Db2DataSourceEnumerator Instance = new Db2DataSourceEnumerator();
  }
}
