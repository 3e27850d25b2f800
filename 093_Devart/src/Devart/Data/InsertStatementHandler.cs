/*
 * Builds and runs an INSERT for one target object. The constructor checks that the object can be
 * created and validates the statement. It then rewrites the statement into an internal insert
 * whose values are all parameters, adding defaults for required fields the user left out, and
 * compiles it once. A RETURNING clause is compiled into a second detail select. The nested
 * ReturningHandler produces the returned row for single-record inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  // Performs INSERT operation for a given object.
  internal abstract class InsertStatementHandler<Tc, Ts> : CommandBuilderBase<Tc, SqlInsert> where Tc : IDataCommand
  {
    private DynamicSelectData dynamicSelectData;
    private DynamicSelectData returningSelectData;
    private ColumnInfoCollection returningColumns;
    private IParameterCollection resultMap;

    internal InsertStatementHandler(Tc command, SqlInsert native)
      : base(command, native)
    {
      Init(native);
    }

    /// <summary>
    /// base.Release sits in finally so it still runs if disposing a compiled select throws.
    /// </summary>
    protected override void Release(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (dynamicSelectData != null)
          {
            dynamicSelectData.Dispose();
            dynamicSelectData = null;
          }

          if (returningSelectData != null)
          {
            returningSelectData.Dispose();
            returningSelectData = null;
          }

          resultMap = null;
        }
      }
      finally
      {
        base.Release(disposing);
      }
    }

    #region ISqlObject

    public override IDataRecordReader Execute(IParameterCollection parameters, FetchMode behavior)
    {
      // Case with user's parameters.
      if (resultMap != null && parameters != null)
        resultMap.BindValues(parameters);

      // Without a generated map the caller's parameters go straight through; with one, the map
      // already holds the user's values bound above as well as the generated ones.
      IDataRecordReader result = dynamicSelectData.Execute(resultMap ?? parameters, behavior);

      // The insert result is buffered and handed, with the returning select and its columns, to a
      // CompositeReader.
      if (returningSelectData != null)
        return new CompositeReader(Command, ExecutionObject, returningColumns, returningSelectData, new BufferedReader(result), result.Behavior);

      return result;
    }

    #endregion ISqlObject

    #region InsertCommand

    private void Init(SqlInsert native)
    {
      if ((ExecutionObject.Flags & ObjectFlags.Creatable) != ObjectFlags.Creatable)
        throw new System.InvalidOperationException(string.Format("Table '{0}' does not support INSERT statement.", ExecutionObject.Name));

      // Validation runs before any rewriting, so an invalid statement throws before anything is
      // compiled.
      List<ColumnMetadata> remaining = GetRequiredFields(ExecutionObject, native);
      if (native.HasReturning)
        ValidateReturning(ExecutionObject, native.Returning);
      ValidateFieldValues(ExecutionObject, native.Columns, native.Values, true);

      SqlSelect dynamicNative = null;
      // dynamicNative is set only when the statement has RETURNING, so returningSelectData
      // otherwise stays null and Execute returns the plain result.
      SqlInsert prepared = PrepareInternalInsert(native, remaining, ref dynamicNative);
      dynamicSelectData = BuildDynamicSelect(prepared);
      if (dynamicNative != null)
        returningSelectData = Command.BuildDetailSelect(dynamicNative, true);
    }

    private SqlInsert PrepareInternalInsert(SqlInsert native, List<ColumnMetadata> remaining, ref SqlSelect dynamicNative)
    {
      SqlInsert prepared = new SqlInsert();

      prepared.Table = (SqlTable)native.Table.Clone();
      if (native.Returning != null)
      {
        prepared.Returning = (SqlSelect)native.Returning.Clone();
        // The returning select is built while prepared holds only the table and RETURNING clause,
        // before any column or value is added; it also fills returningColumns.
        dynamicNative = BuildDynamicSelect(prepared, out returningColumns);
      }

      // Add columns provided by the user.

      foreach (SqlColumn column in native.Columns)
      {
        string columnName = column.Name;
        prepared.AddColumn((SqlColumn)column.Clone());
        if (remaining != null && remaining.Contains(ExecutionObject.GetField(columnName)))
          remaining.Remove(ExecutionObject.GetField(columnName));
      }

      // Set additional fields that are required.

      if (remaining != null)
      {
        // Missing required columns go after the user's columns; their values are appended below in
        // the same list order, keeping columns and values aligned by position.
        foreach (ColumnMetadata field in remaining)
          prepared.AddColumn(new SqlColumn { Name = field.Name, TableName = field.Parent.Name, ColumnType = SqlDataType.Unknown });
      }

      string parameterPrefix = null;
      for (int i = 0; i < native.Values.Count; i++)
      {
        SqlNode nativeValue = native.Values[i];

        // Parameter values stay parameters but get the data type of the target column, set on both
        // the clone and the original node.
        if (nativeValue.Type == SqlNodeType.Parameter)
        {
          // Workaround: fix DataType for parameters
          SqlDataType dataType = SqlTypeMapper.ToSqlDataType(ExecutionObject.GetField(native.Columns[i].Name).DbType);
          var sqlParameter = (SqlParameter)nativeValue.Clone();
          sqlParameter.DataType = dataType;
          ((SqlParameter)nativeValue).DataType = dataType;

          prepared.AddValue(sqlParameter);
          continue;
        }

        // Created on the first literal value: the prefix is an underscore plus a 32-digit GUID,
        // and the map starts with the statement's own parameters.
        if (resultMap == null)
        {
          parameterPrefix = "_" + Guid.NewGuid().ToString("N");
          resultMap = ParameterCollector.Collect(native) ?? new ParameterCollection();
        }

        // Names use the value's position, so values (@a, 5, 'x') give prefix1 and prefix2; no
        // prefix0 is made because position 0 is a user parameter.
        string name = parameterPrefix + i.ToString();
        DbType dbType = ExecutionObject.GetField(native.Columns[i].Name).DbType;
        object value = GetNodeValue(nativeValue);

        prepared.AddValue(new SqlParameter(name, SqlTypeMapper.ToSqlDataType(dbType)));
        resultMap.AddParameter(name, dbType, value);
      }

      if (remaining != null && remaining.Count > 0)
      {
        if (resultMap == null)
        {
          parameterPrefix = "_" + Guid.NewGuid().ToString("N");
          resultMap = ParameterCollector.Collect(native) ?? new ParameterCollection();
        }

        // Numbering continues after the user's values: with 3 values and 2 required defaults, the
        // defaults are prefix3 and prefix4.
        int i = native.Values.Count;
        foreach (ColumnMetadata field in remaining)
        {
          var name = parameterPrefix + i.ToString();
          DbType dbType = field.DbType;
          prepared.AddValue(new SqlParameter(name, SqlTypeMapper.ToSqlDataType(dbType)));
          resultMap.AddParameter(name, dbType, field.DefaultValue);
          ++i;
        }
      }
      return prepared;
    }

    #endregion

    /// <summary>
    /// Produces a single-row insert result: the key itself when every RETURNING column is a key, a
    /// select of the new row by primary key otherwise, and a bare one-row result without RETURNING.
    /// </summary>
    protected abstract class ReturningHandler : StatementHandler<Tc, Ts, SqlInsert>
    {
      private bool isReturning;

      public ReturningHandler(Tc command, SqlInsert native)
        : base(command, native)
      {
      }

      protected bool HasOutputColumns
      {
        get { return Columns != null; }
      }

      protected bool IsReturning
      {
        get { return isReturning; }
        private set { isReturning = value; }
      }

      protected virtual IDataRecordReader WaitForResult<TKey>(TKey key)
      {
        if (HasOutputColumns)
        {
          if (IsReturning)
            return new ArrayDataReader<TKey>(Columns, 1, new TKey[] { key });
          return new AffectedRowsReader(Context.BuildDetailSelect(BuildReturningSelect(key), true).Execute(null, FetchMode.Default), 1);
        }
        return new KeyedRow(1);
      }

      protected virtual SqlSelect BuildReturningSelect<TKey>(TKey key)
      {
        SqlSelect select = (SqlSelect)statement.Returning.Clone();
        // First throws InvalidOperationException when the table has no primary field.
        ColumnMetadata keyField = TargetTable.Fields.First(field => field.Primary);
        select.Where = new SqlBinary
        {
          Operation = BinaryOperation.Equals,
          Right = new SqlColumn { Name = keyField.Name, Alias = keyField.Name, ColumnType = SqlTypeMapper.ToSqlDataType(keyField.DbType) },
          Left = new SqlConstant(key, SqlTypeMapper.ToSqlDataType(keyField.DbType))
        };
        return select;
      }

      protected override ISchemaProvider ResolveTable(SqlInsert native)
      {
        return QueryInfo.FindTable(native.Table.Name);
      }

      protected override ColumnInfoCollection ResolveColumns(ISchemaProvider table, SqlInsert native)
      {
        if (native.HasReturning)
        {
          ColumnInfoCollection columns = SqlTypeMapper.BuildColumnList(table, native.Returning.Columns);
          // All is also true for an empty list; this runs inside the base constructor, before any
          // derived constructor body.
          IsReturning = columns.All(column => column.IsKey);
          return columns;
        }
        return null;
      }
    }
  }
}
