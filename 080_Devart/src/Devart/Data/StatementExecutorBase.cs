/*
 * Base for executors of one statement node. The constructor collects the node's parameters and
 * then calls the abstract hooks in a fixed order. It resolves the target table, builds the result
 * mapping from that table, and creates the request object from the node and parameters. These
 * hooks run inside the base constructor, before any subclass constructor body. Read either returns
 * a streaming placeholder or merges caller parameters into the collected ones and calls
 * ReadResult.
 */
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class StatementExecutorBase<T0, T1, T2> : ProviderCommandBase<T0>
    where T0 : IDataCommand
    where T2 : SqlNode
  {
    private IParameterCollection parameters;
    protected T2 statement;
    private ISchemaProvider targetTable;
    private ColumnInfoCollection resultMapping;
    private T1 result;

    protected abstract ISchemaProvider ResolveTable(T2 node);

    protected abstract ColumnInfoCollection BuildReturning(ISchemaProvider table, T2 node);

    protected abstract T1 CreateResult(T2 node, IParameterCollection parameters);

    protected abstract IDataRecordReader ReadResult(IParameterCollection parameters);

    public StatementExecutorBase(T0 command, T2 node)
      : base(command, null)
    {
      statement = node;
      parameters = ParameterCollector.CollectParameters(node) ?? new ParameterCollection();
      TargetTable = ResolveTable(node);
      ResultMapping = BuildReturning(TargetTable, node);
      Result = CreateResult(node, parameters);
    }

    public ISchemaProvider TargetTable
    {
      get { return targetTable; }
      private set { targetTable = value; }
    }

    public ColumnInfoCollection ResultMapping
    {
      get { return resultMapping; }
      private set { resultMapping = value; }
    }

    public T1 Result
    {
      get { return result; }
      private set { result = value; }
    }

    public sealed override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
    {
      // Streaming mode returns ReaderRow(0, ResultMapping) without calling ReadResult.
      if (mode == FetchMode.Streaming)
        return new ReaderRow(0, ResultMapping);
      // Caller parameters are added to the collected set, which is kept across calls.
      if (parameters != null)
        this.parameters.AddRange(parameters);
      return ReadResult(this.parameters);
    }

    public sealed override IDataRecordReader ReadRow(IReadOnlyParameterCollection source)
    {
      return ExecuteReaderCore(new ParameterCollectionReader(source, parameters));
    }

    protected override void ReleaseResources(bool disposing)
    {
      if (disposing)
      {
        parameters = null;
        TargetTable = null;
        Result = default(T1);
      }
      base.ReleaseResources(disposing);
    }

    protected virtual IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection source)
    {
      return base.ReadRow(source);
    }

    /// <summary>
    /// Copies the collected parameters. Each IsReadOnly call that finds the source read-only also
    /// appends the source's parameters.
    /// </summary>
    private sealed class ParameterCollectionReader : ParameterCollection, IReadOnlyParameterCollection
    {
      private IReadOnlyParameterCollection source;

      public ParameterCollectionReader(IReadOnlyParameterCollection source, IParameterCollection parameters)
      {
        this.source = source;
        foreach (IParameter parameter in parameters)
          Add(parameter.Name, parameter.DbType, parameter.Value);
      }

      public bool IsReadOnly()
      {
        if (source.IsReadOnly())
        {
          AddRange(source);
          return true;
        }
        return false;
      }
    }
  }
}
