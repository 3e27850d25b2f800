// The SQL Server data provider's data set (Devart.Data.SqlServer.SqlDataSet), which no part of the tree holds: a
// DataSet of the provider's tables.
using System.Data;

namespace Devart.Data.SqlServer
{
  public class SqlDataSet : DataSet
  {
  }
}
