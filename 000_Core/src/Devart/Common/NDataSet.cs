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
  }
}
