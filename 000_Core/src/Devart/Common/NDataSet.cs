using System;
using System.Data;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>A provider's data set (PgSqlDataSet derives from it): its tables are the provider's data tables.</summary>
  internal abstract class NDataSet : DataSet
  {
    protected NDataSet()
    {
    }

    protected NDataSet(SerializationInfo info, StreamingContext context, bool constructSchema)
      : base(info, context, constructSchema)
    {
    }

    public abstract NDataTable CreateDataTable();

    [NonSerialized]
    private System.Data.Common.DbConnection connection;

    /// <summary>The connection the data set's tables are filled through.</summary>
    protected System.Data.Common.DbConnection GetDbConnection()
    {
      return connection;
    }

    protected void SetDbConnection(System.Data.Common.DbConnection value)
    {
      connection = value;
    }
  }
}
