using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery provider's public command, which its connection, provider factory and parameter collection create
  /// and no file holds: 080's CommandBase with the BigQuery parameters, read through SchemaReader (the provider's
  /// data reader), its errors given as BigQueryException; written on the other cloud providers' commands.
  /// </summary>
  internal class BigQueryCommand : CommandBase
  {
    private BigQueryParameterCollection parameters;

    public BigQueryCommand()
    {
    }

    public new BigQueryParameterCollection Parameters
    {
      get
      {
        if (parameters == null)
          parameters = new BigQueryParameterCollection(this);
        return parameters;
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return Parameters; }
    }

    protected override DbParameter CreateDbParameter()
    {
      return new BigQueryParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    public override CommandType CommandType
    {
      get { return base.CommandType; }
      set
      {
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in BigQuery.");
        base.CommandType = value;
      }
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new SchemaReader(this, records, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      BigQueryException bigQueryException = exception as BigQueryException;
      return bigQueryException ?? new BigQueryException(exception.Message, exception);
    }
  }
}
