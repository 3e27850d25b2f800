/*
 * Base for readers that run one parsed statement. The constructor collects the statement's
 * parameters, then asks the subclass for the target table, the result columns and a context, in
 * that order. Execute either returns an empty schema row, or binds the caller's values into the
 * collected parameters and hands them to RunWith. ExecuteAll runs a batch through a buffer that
 * rebinds each parameter set in turn.
 */
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class StatementHandler<TCommand, TContext, TStatement> : ProviderReaderBase<TCommand>
    where TCommand : IDataCommand
    where TStatement : SqlNode
  {
    private IParameterCollection boundParameters;
    protected TStatement statement;
    private ISchemaProvider targetTable;
    private ColumnInfoCollection columns;
    private TContext context2;

    protected abstract ISchemaProvider ResolveTable(TStatement native);

    protected abstract ColumnInfoCollection ResolveColumns(ISchemaProvider table, TStatement native);

    protected abstract TContext CreateContext(TStatement native, IParameterCollection parameters);

    protected abstract IDataRecordReader RunWith(IParameterCollection parameters);

    public StatementHandler(TCommand command, TStatement native)
      : base(command, null)
    {
      statement = native;
      boundParameters = ParameterCollector.Collect(native) ?? new ParameterCollection();
      // These abstract resolvers run during base construction, before any derived constructor
      // body, so they can rely only on the statement and the earlier results.
      TargetTable = ResolveTable(native);
      Columns = ResolveColumns(TargetTable, native);
      Context2 = CreateContext(native, boundParameters);
    }

    public ISchemaProvider TargetTable
    {
      get { return targetTable; }
      private set { targetTable = value; }
    }

    public ColumnInfoCollection Columns
    {
      get { return columns; }
      private set { columns = value; }
    }

    public TContext Context2
    {
      get { return context2; }
      private set { context2 = value; }
    }

    public sealed override IDataRecordReader Execute(IParameterCollection parameters, FetchMode behavior)
    {
      // SchemaOnly returns no rows, just the resolved Columns, without running the statement.
      if (behavior == FetchMode.SchemaOnly)
        return new KeyedRow(0, Columns);
      if (parameters != null)
        boundParameters.BindValues(parameters);
      return RunWith(boundParameters);
    }

    public sealed override IDataRecordReader ExecuteAll(IParameterBatch batch)
    {
      // The buffer starts with its own entries made from the bound parameters' names, types and
      // values.
      return ChainParameters(new ParameterBuffer(batch, boundParameters));
    }

    protected override void Dispose2(bool disposing)
    {
      if (disposing)
      {
        boundParameters = null;
        TargetTable = null;
        Context2 = default(TContext);
      }
      base.Dispose2(disposing);
    }

    protected virtual IDataRecordReader ChainParameters(IParameterBatch batch)
    {
      return base.ExecuteAll(batch);
    }

    private sealed class ParameterBuffer : ParameterCollection, IParameterBatch, IParameterCollection
    {
      private IParameterBatch source;

      public ParameterBuffer(IParameterBatch source, IParameterCollection parameters)
      {
        this.source = source;
        foreach (Parameter2 parameter in parameters)
          AddParameter(parameter.Name, parameter.DbType, parameter.Value);
      }

      public bool Advance()
      {
        // Returns false once the source batch is exhausted; otherwise the next set's values are
        // bound over the buffer's entries.
        if (source.Advance())
        {
          BindValues(source);
          return true;
        }
        return false;
      }
    }
  }
}
