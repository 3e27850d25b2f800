using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>The data set base that 083's DB2DataSet derives from: DbDataSet under the names DB2DataSet overrides and calls.</summary>
  internal abstract class DbDataSetBase : DbDataSet
  {
    protected DbDataSetBase()
    {
    }

    protected DbDataSetBase(SerializationInfo info, StreamingContext context, bool constructSchema)
      : base(info, context, constructSchema)
    {
    }

    /// <summary>A new table of the provider's kind.</summary>
    public abstract DbDataTableBase CreateDataTable();

    public override DbDataTable CreateTable() { return CreateDataTable(); }

    protected DbConnection GetDbConnection() { return BaseConnection; }

    protected void SetDbConnection(DbConnection value) { BaseConnection = value; }
  }
}
