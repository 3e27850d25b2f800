/*
 * Provides Magento-specific handling for two kinds of statement: deleting shipment tracks and
 * calling the "getfakedeleted" stored procedure. ShipmentTrackDelete hands each DELETE to a nested
 * row deleter, which builds a DML request and counts the executions the connection reports as
 * successful. SqlStoredProcedure is the expression node carrying a procedure name and its argument
 * nodes. FakeDeletedProcedure declares that procedure's single string argument and builds an
 * executor whose result has the table's one primary-key column and no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data;

using Devart.Data.Magento;

namespace Devart.Data.Magento
{
  
  /// <summary>
  /// Delete builder that, for the shipment-track table, widens the key set and runs the request
  /// through its nested row deleter.
  /// </summary>
  internal sealed class ShipmentTrackDelete : DeleteBuilderBase<IDataCommand, MagentoXmlWriter>
  {
    /// <summary>
    /// Cached delegate for IsTrackKeyColumn, created on first use by GetPrimaryKeyColumns and
    /// reused by later calls.
    /// </summary>
    private static Func<ColumnMetadata, bool> trackKeyFilter;

    internal ShipmentTrackDelete(IDataCommand connection, Devart.Data.Expressions.SqlDelete statement)
      : base(connection, statement)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlDelete statement)
    {
      return new ShipmentTrackDelete.ShipmentTrackRowDeleter(this.GetConnection(), statement);
    }

    /// <summary>
    /// The table-name match ignores case, so "salesordershipmenttracks" also takes the first
    /// branch; any other table falls back to the base key columns.
    /// </summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      if (string.Equals(table.Name, "SalesOrderShipmentTracks", StringComparison.InvariantCultureIgnoreCase))
      {
        ICollection<ColumnMetadata> fields = table.Fields;
        if (trackKeyFilter == null)
          trackKeyFilter = new Func<ColumnMetadata, bool>(ShipmentTrackDelete.IsTrackKeyColumn);
        Func<ColumnMetadata, bool> filter = trackKeyFilter;
        return System.Linq.Enumerable.ToArray<ColumnMetadata>(System.Linq.Enumerable.Where<ColumnMetadata>((IEnumerable<ColumnMetadata>) fields, filter));
      }
      else
        return base.GetPrimaryKeyColumns(table);
    }

    /// <summary>
    /// A column counts as a key if it is flagged primary or is named exactly
    /// "shipment_increment_id", with a case-sensitive comparison.
    /// </summary>
    private static bool IsTrackKeyColumn(ColumnMetadata column)
    {
      return column.Primary || column.Name == "shipment_increment_id";
    }

    private sealed class ShipmentTrackRowDeleter : DeleteBuilderBase<IDataCommand, MagentoXmlWriter>.TableResolver
    {
      internal ShipmentTrackRowDeleter(IDataCommand connection, Devart.Data.Expressions.SqlDelete statement)
        : base(connection, statement)
      {
      }

      /// <summary>
      /// The request is built against TargetTable from the delete statement and the current
      /// parameters, and becomes the Result that the read methods execute.
      /// </summary>
      protected override MagentoXmlWriter CreateResult(Devart.Data.Expressions.SqlDelete statement, IParameterCollection context)
      {
        return MagentoQueryBuilder.BuildDmlRequest(this.TargetTable, (Devart.Data.Expressions.SqlDmlStatement) statement, context);
      }

      /// <summary>
      /// A single execution reports one affected row when the connection returns true and zero
      /// otherwise.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        if (((MagentoConnection2)this.GetConnection()).ExecuteBoolean(this.Result, context))
          return new ReaderRow(1);
        else
          return new ReaderRow(0);
      }

      /// <summary>
      /// The request is run again on every pass while IsReadOnly() returns true, and only passes
      /// that return true are counted; for example, three passes with results true, false, true
      /// give a ReaderRow of 2.
      /// </summary>
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection reader)
      {
        int deleted = 0;
        while (reader.IsReadOnly())
        {
          if (((MagentoConnection2)this.GetConnection()).ExecuteBoolean(this.Result, reader))
            ++deleted;
        }
        return new ReaderRow(deleted);
      }
    }
  }
}
namespace Devart.Data.Expressions
{
  /// <summary>
  /// Expression node for a stored procedure call; Arguments may stay null when the parameterless
  /// constructor is used.
  /// </summary>
  internal sealed class SqlStoredProcedure : SqlNode
  {
    internal string Name;
    internal List<SqlNode> Arguments;

    internal SqlStoredProcedure()
      : base(SqlNodeType.StoredProcedure)
    {
    }

    internal SqlStoredProcedure(List<SqlNode> arguments)
      : base(SqlNodeType.StoredProcedure)
    {
      this.Arguments = arguments;
    }

    /// <summary>
    /// Makes a deep copy: each argument node is cloned into a new list of the same capacity, while
    /// a null argument list stays null in the copy.
    /// </summary>
    public override object Clone()
    {
      SqlStoredProcedure sqlStoredProcedure = new SqlStoredProcedure();
      sqlStoredProcedure.Name = this.Name;
      if (this.Arguments != null)
      {
        sqlStoredProcedure.Arguments = new System.Collections.Generic.List<SqlNode>(this.Arguments.Count);
        foreach (SqlNode sqlNode in this.Arguments)
          sqlStoredProcedure.Arguments.Add((SqlNode) sqlNode.Clone());
      }
      return sqlStoredProcedure;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitStoredProcedure(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitStoredProcedure(this);
    }
  }
}
namespace Devart.Data.Magento
{
  /// <summary>
  /// Executor for stored procedure calls in which only "getfakedeleted" is recognised, matched
  /// without regard to case.
  /// </summary>
  internal sealed class FakeDeletedProcedure : StoredProcedureExecutor<IDataCommand>
  {
    private const string FakeDeletedName = "getfakedeleted";

    public FakeDeletedProcedure(IDataCommand connection, Devart.Data.Expressions.SqlStoredProcedure procedure)
      : base(connection, procedure)
    {
    }

    /// <summary>
    /// Declares one String argument for "getfakedeleted" and returns null for any other procedure
    /// name.
    /// </summary>
    protected override System.Collections.Generic.List<System.Data.DbType> GetArgumentTypes(string procedureName)
    {
      string lowered = procedureName.ToLowerInvariant();
      string key = lowered;
      if (lowered != null && key == "getfakedeleted")
      {
        List<System.Data.DbType> list = new List<System.Data.DbType>();
        list.Add(System.Data.DbType.String);
        return list;
      }
      else
        return null;
    }

    protected override IDataReaderCore BuildCommand(Devart.Data.Expressions.SqlStoredProcedure procedure)
    {
      return new FakeDeletedProcedure.FakeDeletedExecutor(this.GetConnection(), procedure);
    }

    private sealed class FakeDeletedExecutor : DbCommandBase
    {
      private string procedureName;
      private string[] argumentNames;
      private IDataCommand connection;
      private static Func<Devart.Data.Expressions.SqlNode, string> parameterNameSelector;
      private static Func<ColumnMetadata, bool> primaryColumnFilter;

      /// <summary>
      /// The name is lower-cased once here, so later comparisons compare against a lower-case
      /// value.
      /// </summary>
      internal FakeDeletedExecutor(IDataCommand connection, Devart.Data.Expressions.SqlStoredProcedure procedure)
      {
        this.connection = connection;
        this.procedureName = procedure.Name.ToLower();
        FakeDeletedProcedure.FakeDeletedExecutor executor = this;
        System.Collections.Generic.List<Devart.Data.Expressions.SqlNode> arguments = procedure.Arguments;
        if (FakeDeletedProcedure.FakeDeletedExecutor.parameterNameSelector == null)
          FakeDeletedProcedure.FakeDeletedExecutor.parameterNameSelector = new Func<Devart.Data.Expressions.SqlNode, string>(FakeDeletedExecutor.GetParameterName);
        Func<Devart.Data.Expressions.SqlNode, string> func = FakeDeletedProcedure.FakeDeletedExecutor.parameterNameSelector;
        // Every argument must be a SqlParameter, because GetParameterName casts it; any other node
        // type throws InvalidCastException before the name check below runs.
        string[] strArray = System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<Devart.Data.Expressions.SqlNode, string>((IEnumerable<Devart.Data.Expressions.SqlNode>)arguments, func));
        executor.argumentNames = strArray;
        // Any name other than "getfakedeleted" is rejected at construction, so Read only ever sees
        // that name.
        if (this.procedureName.ToLowerInvariant() != "getfakedeleted")
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", (object) this.procedureName));
      }

      public override IDataRecordReader Read(IParameterCollection context, FetchMode executionContext)
      {
        string lowered = this.procedureName.ToLowerInvariant();
        string key = lowered;
        if (lowered != null && key == "getfakedeleted")
        {
          // The first argument's value in the context is read as the table name, so the call needs
          // at least one argument whose value is a string.
          string tableName = (string) context[this.argumentNames[0]].Value;
          ICollection<ColumnMetadata> fields = this.connection.Parameters.GetColumn(tableName).Fields;
          if (FakeDeletedProcedure.FakeDeletedExecutor.primaryColumnFilter == null)
            FakeDeletedProcedure.FakeDeletedExecutor.primaryColumnFilter = new Func<ColumnMetadata, bool>(FakeDeletedExecutor.IsPrimaryColumn);
          Func<ColumnMetadata, bool> func = FakeDeletedProcedure.FakeDeletedExecutor.primaryColumnFilter;
          // Single throws if the table has no primary column or has more than one, so only tables
          // with exactly one primary key are accepted.
          ColumnMetadata keyColumn = System.Linq.Enumerable.Single<ColumnMetadata>((IEnumerable<ColumnMetadata>)fields, func);
          ColumnInfoCollection columns = new ColumnInfoCollection();
          columns.Add(new ColumnInfo(keyColumn));
          columns.Seal();
          // The schema describes the key column, but the reader holds an empty array and therefore
          // returns no rows.
          int[] values = new int[0];
          return new ArrayDataReader<int>(columns, 0, values);
        }
        else
          throw new InvalidOperationException(this.procedureName);
      }

      /// <summary>
      /// The connection reference is cleared only on explicit disposal, not during finalization.
      /// </summary>
      protected override void ReleaseResources(bool disposing)
      {
        if (!disposing)
          return;
        this.connection = null;
      }

      private static string GetParameterName(Devart.Data.Expressions.SqlNode node)
      {
        return ((Devart.Data.Expressions.SqlParameter) node).Name;
      }

      private static bool IsPrimaryColumn(ColumnMetadata column)
      {
        return column.Primary;
      }
    }
  }
}
