using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class StatementHandler<TCommand, TContext, TStatement> : ProviderReaderBase<TCommand>
    where TCommand : BaseCommand
    where TStatement : SqlNode
  {
    private ParameterSet boundParameters;
    protected TStatement statement;
    private QueryContext targetTable;
    private ColumnBindingList columns;
    private TContext context2;

    protected abstract QueryContext ResolveTable(TStatement native);

    protected abstract ColumnBindingList ResolveColumns(QueryContext table, TStatement native);

    protected abstract TContext CreateContext(TStatement native, ParameterSet parameters);

    protected abstract BaseRecord RunWith(ParameterSet parameters);

    /// <summary>
    /// The steps depend on each other in this order: the table is resolved first, then columns for
    /// that table, then a context built from the collected parameters. Overrides run before the
    /// derived constructor body.
    /// </summary>
    public StatementHandler(TCommand command, TStatement native)
      : base(command, null)
    {
      statement = native;
      boundParameters = ParameterCollector.Collect(native) ?? new ParameterCollection();
      TargetTable = ResolveTable(native);
      Columns = ResolveColumns(TargetTable, native);
      Context2 = CreateContext(native, boundParameters);
    }

    public QueryContext TargetTable
    {
      get { return targetTable; }
      private set { targetTable = value; }
    }

    public ColumnBindingList Columns
    {
      get { return columns; }
      private set { columns = value; }
    }

    public TContext Context2
    {
      get { return context2; }
      private set { context2 = value; }
    }

    public sealed override BaseRecord Execute(ParameterSet parameters, CommandBehavior2 behavior)
    {
      // SchemaOnly returns just the column layout, with no call to the service.
      if (behavior == CommandBehavior2.SchemaOnly)
        return new KeyedRow(0, Columns);
      // Caller values are bound into the collected set, so parameters not supplied keep their
      // previous values.
      if (parameters != null)
        boundParameters.BindValues(parameters);
      return RunWith(boundParameters);
    }

    public sealed override BaseRecord ExecuteAll(IParameterBatch batch)
    {
      // Each batch row is bound into a copy of the statement parameters before execution.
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
    }

    protected virtual BaseRecord ChainParameters(IParameterBatch batch)
    {
      return base.ExecuteAll(batch);
    }

    private sealed class ParameterBuffer : ParameterCollection, IParameterBatch, ParameterSet
    {
      private IParameterBatch source;

      /// <summary>
      /// Parameters are copied up front, and each Advance rebinds the values of the current batch
      /// row.
      /// </summary>
      public ParameterBuffer(IParameterBatch source, ParameterSet parameters)
      {
        this.source = source;
        foreach (Parameter2 parameter in parameters)
          AddParameter(parameter.Name, parameter.DbType, parameter.Value);
      }

      public bool Advance()
      {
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
