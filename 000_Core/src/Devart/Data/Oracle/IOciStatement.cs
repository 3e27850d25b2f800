using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The statement base of the Oracle provider, which no file holds. OracleStatement derives from it
  /// (base(ConnectionContext2), base.Prepare) and its callers use its names (Prepare, BindParameters,
  /// Execute, ExecuteBatch, GetErrorText); it stands on 097's OracleCommandBase, whose abstract members
  /// are the same slots under other names (matched by signature and order; nothing calls those), and
  /// hands each of those on to the one here. Its fields under the statement's names: a warning got
  /// (isResultGot) and its text (resultMsg) are the base's isPending and cursorName (set together),
  /// the end of the rows (isAtEnd) its isDone; the query buffer size a call is sent with
  /// (queryBufSize) nothing sets, so a procedure call goes with its host message.
  /// </summary>
  internal abstract class IOciStatement : OracleCommandBase
  {
    protected IOciStatement(ConnectionContext2 context)
      : base(context)
    {
    }

    protected int queryBufSize;

    protected bool isResultGot
    {
      get { return isPending; }
      set { isPending = value; }
    }

    protected string resultMsg
    {
      get { return cursorName; }
      set { cursorName = value; }
    }

    protected bool isAtEnd
    {
      get { return isDone; }
      set { isDone = value; }
    }

    public abstract void ReleaseState();

    public abstract void Detach();

    public virtual void Prepare(string sql)
    {
      SetText(sql);
    }

    public abstract void BindParameters(ColumnInfo2[] descriptors, byte[] data, Hashtable values);

    public abstract void SetFetchData(ColumnInfo2[] descriptors, byte[] data, Hashtable values);

    public abstract ColumnInfo2[] DescribeColumns();

    public abstract bool Execute(int fetches, BindTarget behavior);

    public abstract bool ExecuteBatch(int partCount);

    public abstract void AdjustErrorOffset(OracleException exception);

    public abstract bool IsHandleEmpty();

    public new abstract int GetRowCount();

    public abstract void SetPrefetchSize(int size);

    public abstract LexemKind GetStatementKind();

    public abstract StatementType GetFunctionCode();

    public abstract int GetIterationCount();

    public abstract string GetErrorText();

    public override void Release()
    {
      ReleaseState();
    }

    public override void Reset()
    {
      Detach();
    }

    public override void BindValues(ColumnInfo2[] parameters, byte[] data, Hashtable values)
    {
      BindParameters(parameters, data, values);
    }

    public override void UnbindValues(ColumnInfo2[] parameters, byte[] data, Hashtable values)
    {
      SetFetchData(parameters, data, values);
    }

    public override ColumnInfo2[] FetchColumns()
    {
      return DescribeColumns();
    }

    public override bool TryReadRow(int row, BindTarget target)
    {
      return Execute(row, target);
    }

    public override bool IsRowAvailable(int row)
    {
      return ExecuteBatch(row);
    }

    public override void AddParameter(OracleException error)
    {
      AdjustErrorOffset(error);
    }

    public override bool HasMoreRows()
    {
      return IsHandleEmpty();
    }

    public override int GetAvailableRows()
    {
      return GetRowCount();
    }

    public override int GetFieldCount()
    {
      return GetIterationCount();
    }

    public override void SetTimeout(int value)
    {
      SetPrefetchSize(value);
    }

    public override LexemKind GetSqlInfo()
    {
      return GetStatementKind();
    }

    public override StatementType GetNumberFormat()
    {
      return GetFunctionCode();
    }

    public override string GetSqlText()
    {
      return GetText();
    }
  }
}
