using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery provider's public command, which its connection, provider factory and parameter collection create
  /// and no file holds: 080's CommandBase with the BigQuery parameters, read through SchemaReader (the provider's
  /// data reader), its errors given as BigQueryException; written on the other cloud providers' commands. As the
  /// other version of its base (081 CommandBase, left out) does, only text naming an information schema object is
  /// parsed and answered here; any other text goes to the warehouse as written, one query request
  /// (BigQueryQueryBuilder) read by BigQueryDataReader.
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

    private static readonly string[] InformationSchemaNames = { "SYS_TABLES", "SYS_COLUMNS", "SYS_TABLE_CONSTRAINTS", "SYS_REFERENTIAL_CONSTRAINTS", "SYS_KEY_COLUMN_USAGE" };

    protected override IDisposable PrepareStatement(bool prepare, int startRecord, int maxRecords)
    {
      string text = GetCommandText();
      foreach (string name in InformationSchemaNames)
        if (!string.IsNullOrEmpty(text) && text.IndexOf(name, StringComparison.OrdinalIgnoreCase) != -1)
          return base.PrepareStatement(prepare, startRecord, maxRecords);
      return null;
    }

    protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable state, int startRecord, int maxRecords)
    {
      if (state != null)
        return base.ExecuteReaderCore(behavior, state, startRecord, maxRecords);
      string text = GetCommandText();
      // Schema-only reads wrap the query so the server returns columns but no rows.
      if ((behavior & CommandBehavior.SchemaOnly) != 0)
        text = string.Format("SELECT * FROM ({0}) AS result LIMIT 0", text);
      try
      {
        CommandExecutor executor = (CommandExecutor)((DataConnection)Connection).OpenConnection().GetInnerConnection();
        executor.CommandTimeout = CommandTimeout;
        BigQueryRequest request = BigQueryQueryBuilder.BuildQueryRequest(text, executor.Options, CommandTimeout, Parameters, true);
        return CreateDataReader(new BigQueryDataReader(executor, request), behavior);
      }
      catch (Exception exception)
      {
        throw ConvertException(exception);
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
