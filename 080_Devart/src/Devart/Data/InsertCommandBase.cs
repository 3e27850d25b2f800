/*
 * Prepares and runs provider INSERT commands. The constructor checks that the table accepts
 * inserts and validates RETURNING and the values. It then rewrites the statement so every value is
 * a parameter, appending any columns the subclass asks for. The rewritten statement goes to the
 * executor the subclass creates, and a RETURNING clause gets its own select executor. Read runs
 * the insert and, when RETURNING was given, wraps the result in a BatchReader with that executor.
 * The nested InsertStatementBase is the base for the executors and turns a new key into a result
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class InsertCommandBase<T0, T1> : DmlStatementBuilder<T0, SqlInsert>
    where T0 : IDataCommand
  {
    /// <summary>
    /// Runs the rewritten insert; created once in Initialize and disposed with the command.
    /// </summary>
    private IDataReaderCore insertExecutor;
    private IDataReaderCore returningExecutor;
    /// <summary>
    /// Columns of the RETURNING select, set by BuildReturningSelect during the rewrite.
    /// </summary>
    private ColumnInfoCollection returningColumns;
    /// <summary>
    /// Parameters generated for literal values and added columns. Stays null when every value is
    /// already a parameter and no columns were added.
    /// </summary>
    private IParameterCollection extraParameters;

    internal InsertCommandBase(T0 command, SqlInsert insert)
      : base(command, insert)
    {
      Initialize(insert);
    }

    protected override void ReleaseResources(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (insertExecutor != null)
          {
            insertExecutor.Dispose();
            insertExecutor = null;
          }
          if (returningExecutor != null)
          {
            returningExecutor.Dispose();
            returningExecutor = null;
          }
          extraParameters = null;
        }
      }
      finally
      {
        base.ReleaseResources(disposing);
      }
    }

    public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
    {
      // Caller parameters are merged into the generated set so the executor sees both. Without a
      // generated set, the caller's collection is passed unchanged.
      if (extraParameters != null && parameters != null)
        extraParameters.AddRange(parameters);
      IDataRecordReader reader = insertExecutor.Read(extraParameters ?? parameters, mode);
      if (returningExecutor != null)
        return new BatchReader(GetConnection(), Table, returningColumns, returningExecutor, new ReaderParameters(reader), reader.FieldCount2);
      return reader;
    }

    private void Initialize(SqlInsert insert)
    {
      // Only tables whose flags include Compressed accept inserts; the others fail here before any
      // rewriting.
      if ((Table.Flags & ConnectionFlags.Compressed) != ConnectionFlags.Compressed)
        throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT statement.", Table.Name));
      List<ColumnMetadata> additionalColumns = GetAdditionalColumns(Table, insert);
      if (insert.HasReturning)
        ValidateReturning(Table, insert.Returning);
      ValidateDmlValues(Table, insert.Columns, insert.Values, true);
      SqlSelect returningSelect = null;
      // The rewrite must come before both executors are made, since it produces the statement and
      // the RETURNING select they are built from.
      SqlInsert rewritten = RewriteInsert(insert, additionalColumns, ref returningSelect);
      insertExecutor = CreateSelectForStatement(rewritten);
      if (returningSelect != null)
        returningExecutor = GetConnection().Execute(returningSelect, true);
    }

    private SqlInsert RewriteInsert(SqlInsert insert, List<ColumnMetadata> additionalColumns, ref SqlSelect returningSelect)
    {
      SqlInsert result = new SqlInsert();
      result.Table = (SqlTable)insert.Table.Clone();
      if (insert.Returning != null)
      {
        result.Returning = (SqlSelect)insert.Returning.Clone();
        returningSelect = BuildReturningSelect(result, out returningColumns);
      }

      foreach (SqlColumn column in insert.Columns)
      {
        result.AddColumn((SqlColumn)column.Clone());
        // Columns the statement already names are removed from the additional list, which changes
        // the list GetAdditionalColumns returned. Only the missing columns are appended below.
        if (additionalColumns != null && additionalColumns.Contains(Table.GetTable(column.Name)))
          additionalColumns.Remove(Table.GetTable(column.Name));
      }

      if (additionalColumns != null)
      {
        foreach (ColumnMetadata additional in additionalColumns)
        {
          SqlColumn column = new SqlColumn();
          column.Name = additional.Name;
          column.TableName = additional.Parent.Name;
          // Added columns carry an unknown SQL type; their parameters take the type from the
          // column metadata further down.
          column.ColumnType = SqlDataType.Unknown;
          result.AddColumn(column);
        }
      }

      string prefix = null;
      for (int i = 0; i < insert.Values.Count; i++)
      {
        SqlNode value = insert.Values[i];
        // A parameter value is cloned with its type set from the column's DbType, and the original
        // parameter's type is updated to match.
        if (value.Type == SqlNodeType.Parameter)
        {
          SqlDataType dataType = TypeMapper.ToSqlDataType(Table.GetTable(insert.Columns[i].Name).DbType);
          SqlParameter parameter = (SqlParameter)value.Clone();
          parameter.DataType = dataType;
          ((SqlParameter)value).DataType = dataType;
          result.AddValue(parameter);
        }
        else
        {
          // The first literal creates the generated set, seeded with the statement's own
          // parameters. It also creates a prefix of an underscore plus a GUID without hyphens, so
          // names differ between commands.
          if (extraParameters == null)
          {
            prefix = "_" + Guid.NewGuid().ToString("N");
            extraParameters = ParameterCollector.CollectParameters(insert) ?? new ParameterCollection();
          }
          // The name is the prefix plus the value's position; for example, the third value becomes
          // the prefix followed by 2, holding that literal.
          string name = prefix + i.ToString();
          DbType dbType = Table.GetTable(insert.Columns[i].Name).DbType;
          object constant = GetConstantValue(value);
          result.AddValue(new SqlParameter(name, TypeMapper.ToSqlDataType(dbType)));
          extraParameters.Add(name, dbType, constant);
        }
      }

      // Added columns continue the numbering after the existing values: with two values they take
      // positions 2 and 3. Each gets its column's DefaultValue.
      if (additionalColumns != null && additionalColumns.Count > 0)
      {
        if (extraParameters == null)
        {
          prefix = "_" + Guid.NewGuid().ToString("N");
          extraParameters = ParameterCollector.CollectParameters(insert) ?? new ParameterCollection();
        }
        int index = insert.Values.Count;
        foreach (ColumnMetadata additional in additionalColumns)
        {
          string name = prefix + index.ToString();
          DbType dbType = additional.DbType;
          result.AddValue(new SqlParameter(name, TypeMapper.ToSqlDataType(dbType)));
          extraParameters.Add(name, dbType, additional.DefaultValue);
          index++;
        }
      }
      return result;
    }

    /// <summary>
    /// Base for the executors that send an insert and turn the returned key into a reader.
    /// </summary>
    protected abstract class InsertStatementBase : StatementExecutorBase<T0, T1, SqlInsert>
    {
      private bool isResultEnabled;

      public InsertStatementBase(T0 connection, SqlInsert insert)
        : base(connection, insert)
      {
      }

      protected bool HasResultTarget
      {
        get { return ResultMapping != null; }
      }

      /// <summary>
      /// True when every RETURNING column is a key, so the new key alone can answer the RETURNING.
      /// </summary>
      protected bool IsResultEnabled
      {
        get { return isResultEnabled; }
        private set { isResultEnabled = value; }
      }

      /// <summary>
      /// With no result mapping a ReaderRow for one row is returned. When only keys are asked for,
      /// the value itself becomes a one-row array reader. Otherwise the inserted row is fetched
      /// with a select by key.
      /// </summary>
      protected virtual IDataRecordReader Await<TValue>(TValue value)
      {
        if (HasResultTarget)
        {
          if (IsResultEnabled)
            return new ArrayDataReader<TValue>(ResultMapping, 1, new TValue[] { value });
          return new RecordWrapper(GetConnection().Execute(BuildLookupSelect(value), true).Read(null, FetchMode.Buffered), 1);
        }
        return new ReaderRow(1);
      }

      /// <summary>
      /// Reuses the RETURNING select with a WHERE clause comparing the first primary field to the
      /// new value. First throws if the table has no primary field.
      /// </summary>
      protected virtual SqlSelect BuildLookupSelect<TValue>(TValue value)
      {
        SqlSelect select = (SqlSelect)statement.Returning.Clone();
        ColumnMetadata key = TargetTable.Fields.First(field => field.Primary);
        SqlBinary condition = new SqlBinary();
        condition.Operation = BinaryOperation.Equals;
        SqlColumn keyColumn = new SqlColumn();
        keyColumn.Name = key.Name;
        keyColumn.Alias = key.Name;
        keyColumn.ColumnType = TypeMapper.ToSqlDataType(key.DbType);
        condition.Right = keyColumn;
        condition.Left = new SqlConstant(value, TypeMapper.ToSqlDataType(key.DbType));
        select.Where = condition;
        return select;
      }

      protected override ISchemaProvider ResolveTable(SqlInsert insert)
      {
        return GetMetadataSource().GetColumn(insert.Table.Name);
      }

      protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlInsert insert)
      {
        if (insert.HasReturning)
        {
          ColumnInfoCollection columns = TypeMapper.BuildResultColumns(table, insert.Returning.Columns);
          IsResultEnabled = columns.All(column => column.IsKey);
          return columns;
        }
        return null;
      }
    }
  }
}
