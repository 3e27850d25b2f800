/*
 * Rewrites an SQL UPDATE into a command whose SET values are all parameters, plus an optional key
 * select and an optional RETURNING select, all built once in the constructor. Execute runs the key
 * select first when there is one, gives the update command a reader over its rows along with the
 * merged parameters, and wraps the outcome when RETURNING was given. In preview mode only a select
 * of keys and literal new values is built and run. The nested request base reads key parameter
 * names from the WHERE and shapes results from reported keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class UpdateCommandBase<TConnection, TRequest> : DmlCommandBase<TConnection, SqlUpdate> where TConnection : IConnection
  {
    /// <summary>
    /// Set from the statement's Preview flag; when true only keySelectCommand is built, and Execute
    /// returns its rows without updating.
    /// </summary>
    private bool isPreview;
    /// <summary>
    /// Built by Initialize outside preview: updateCommand always, keySelectCommand when BuildUpdate
    /// needs keys or computed values, and returningCommand only for a RETURNING clause.
    /// </summary>
    private DateTimeConstants updateCommand;
    private DateTimeConstants keySelectCommand;
    private DateTimeConstants returningCommand;
    private ColumnCollection returningColumns;
    /// <summary>
    /// Holds values for constants moved out of the SET list; created in BuildUpdate, reused on
    /// every Execute where caller values are merged in, and left null in preview.
    /// </summary>
    private IParameterMap parameters;

    internal UpdateCommandBase(TConnection connection, SqlUpdate node)
      : base(connection, node) {
      Initialize(node);
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (keySelectCommand != null) {
          keySelectCommand.Dispose();
          keySelectCommand = null;
        }
        if (returningCommand != null) {
          returningCommand.Dispose();
          returningCommand = null;
        }
        if (updateCommand != null) {
          updateCommand.Dispose();
          updateCommand = null;
        }
        parameters = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// With a key select, its rows are read first and the update command wraps a reader over them;
    /// without one, the update runs directly with the stored or caller parameters.
    /// </summary>
    public override DataRecordBase Execute(IParameterMap parameterValues, CommandFlags flags) {
      DataRecordBase result = null;
      if (keySelectCommand != null) {
        // Preview returns the key select rows unchanged, reported with -1 records affected, and
        // nothing is updated.
        if (isPreview)
          return new RecordsAffectedReader(keySelectCommand.Execute(parameterValues, flags), -1);
        using (DataRecordBase keys = keySelectCommand.Execute(parameterValues, flags)) {
          ReaderWrapper wrapper = new ReaderWrapper(keys);
          // Caller values are merged into the stored set before it goes onto the key reader
          // wrapper, so generated constant parameters and caller parameters reach the update
          // together.
          if (parameters != null) {
            if (parameterValues != null)
              parameters.Merge(parameterValues);
            ColumnMapper.CopyParameters(parameters, (IParameterMap)wrapper);
          }
          else if (parameterValues != null)
            ColumnMapper.CopyParameters(parameterValues, (IParameterMap)wrapper);
          result = updateCommand.WrapReader(wrapper);
        }
      }
      else {
        // Stored constants and caller values are combined in parameters, which is used when set;
        // otherwise the caller values go through alone.
        if (parameterValues != null && parameters != null)
          parameters.Merge(parameterValues);
        result = updateCommand.Execute(parameters ?? parameterValues, flags);
      }
      if (returningCommand != null)
        return new ReturningReader(Connection, Table, returningColumns, returningCommand, new ReaderWrapper(result), result.GetRecordsAffected());
      return result;
    }

    private void Initialize(SqlUpdate update) {
      // Validation runs before ConvertConstants, so NULL and empty-string checks see the constants
      // as written.
      Validate(update);
      ConvertConstants(update);
      // GetRequiredColumns gives columns that BuildUpdate appends to the SET list when the
      // statement does not set them.
      ColumnMetadata[] keyColumns = SelectFilteredColumns(Table);
      List<ColumnMetadata> requiredColumns = GetRequiredColumns(Table, update);
      isPreview = update.Preview;
      if (isPreview) {
        // Preview select: same table and WHERE, each key column by name, then each non-parameter
        // value aliased as its target column unless that alias exists. For SET Name = 'x', Id = 5
        // with key Id it yields Id and 'x' AS Name; Id = 5 is dropped since alias Id is taken
        // (case-insensitive).
        SqlSelect select = new SqlSelect();
        select.From = (SqlTable)update.Table.Clone();
        if (update.Where != null)
          select.Where = (SqlNode)update.Where.Clone();
        foreach (ColumnMetadata keyColumn in keyColumns) {
          SqlColumn column = new SqlColumn();
          column.Name = keyColumn.Name;
          column.Alias = keyColumn.Name;
          select.AddColumn(column);
        }
        for (int i = 0; i < update.Values.Count; i++) {
          SqlNode value = update.Values[i];
          if (value.Type == SqlNodeType.Parameter)
            continue;
          string name = update.Columns[i].Name;
          if (!select.Columns.Any(c => string.Equals(c.Alias, name, StringComparison.OrdinalIgnoreCase))) {
            SqlColumn column = new SqlColumn();
            column.Alias = name;
            column.Expression = (SqlNode)value.Clone();
            select.AddColumn(column);
          }
        }
        keySelectCommand = Connection.CreateNodeCommand(select, false);
        return;
      }
      SqlSelect returningSelect = null;
      SqlSelect keySelect;
      SqlUpdate command = BuildUpdate(update, keyColumns, requiredColumns, out keySelect, ref returningSelect);
      if (keySelect != null) {
        // A key select without columns is rejected with a missing-key error instead of being run.
        if (keySelect.Columns == null)
          throw new InvalidOperationException(string.Format("Table '{0}' does not have any key columns.", Table.Name));
        keySelectCommand = Connection.CreateNodeCommand(keySelect, false);
      }
      if (returningSelect != null)
        returningCommand = Connection.CreateNodeCommand(returningSelect, true);
      updateCommand = CreateUpdateCommand(command);
    }

    /// <summary>
    /// Checks the table allows UPDATE, validates RETURNING, then for each SET pair (Columns[i] with
    /// Values[i]) that the column is writable and, if not nullable, not assigned NULL.
    /// </summary>
    private void Validate(SqlUpdate update) {
      if ((Table.Flags & TableFlags.Updatable) != TableFlags.Updatable)
        throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE statement.", Table.Name));
      if (update.HasReturning)
        ValidateReturning(Table, update.Returning);
      for (int i = 0; i < update.Columns.Count; i++) {
        SqlColumn column = update.Columns[i];
        SqlNode value = update.Values[i];
        ColumnMetadata metadata = Table.GetColumn(column.Name);
        // A column flagged neither updatable nor insertable is reported as read-only; an
        // insertable-only column gets the separate not-updatable message.
        if ((metadata.Flags & IRequestContext.Updatable) != IRequestContext.Updatable && (metadata.Flags & IRequestContext.Insertable) != IRequestContext.Insertable)
          throw new InvalidOperationException(string.Format("Column '{0}' is read-only and cannot be used in the 'UPDATE' statement.", column.Name));
        if ((metadata.Flags & IRequestContext.Updatable) != IRequestContext.Updatable)
          throw new InvalidOperationException(string.Format("Column '{0}' is not updatable and cannot be used in the 'UPDATE' statement.", column.Name));
        if (!metadata.Nullable) {
          SqlNodeType type = value.Type;
          bool isNull = type == SqlNodeType.Null;
          // A null constant counts as NULL, and with EmptyStringIsNull an empty string does too,
          // so SET Name = '' on a non-nullable Name throws.
          if (!isNull && type == SqlNodeType.Constant) {
            object constant = ((SqlConstant)value).Value;
            isNull = constant == null || EmptyStringIsNull && constant is string && string.IsNullOrEmpty((string)constant);
          }
          if (isNull)
            throw new InvalidOperationException(string.Format("Column '{0}' does not accept NULL values.", column.Name));
        }
      }
    }

    /// <summary>
    /// Produces an UPDATE whose values are all parameters: parameter values keep their names and
    /// take the column's SQL type; every other value becomes a generated parameter named prefix
    /// plus its SET index, with constants and NULL stored in parameters and expressions left for
    /// the key select.
    /// </summary>
    private SqlUpdate BuildUpdate(SqlUpdate update, ColumnMetadata[] keyColumns, List<ColumnMetadata> requiredColumns, out SqlSelect keySelect, ref SqlSelect returningSelect) {
      SqlUpdate result = new SqlUpdate();
      result.Table = (SqlTable)update.Table.Clone();
      if (update.Returning != null) {
        result.Returning = (SqlSelect)update.Returning.Clone();
        returningSelect = CreateReturningSelect(result, out returningColumns);
      }
      // Required columns already set by the statement are removed from the list so they are not
      // appended twice.
      foreach (SqlColumn column in update.Columns) {
        result.AddColumn((SqlColumn)column.Clone());
        if (requiredColumns != null && requiredColumns.Contains(Table.GetColumn(column.Name)))
          requiredColumns.Remove(Table.GetColumn(column.Name));
      }
      if (requiredColumns != null) {
        foreach (ColumnMetadata required in requiredColumns) {
          SqlColumn added = new SqlColumn();
          added.Name = required.Name;
          added.TableName = required.Parent.Name;
          added.ColumnType = SqlDataType.Unknown;
          result.AddColumn(added);
        }
      }
      bool hasExpressions = false;
      string prefix = null;
      for (int i = 0; i < update.Values.Count; i++) {
        SqlNode value = update.Values[i];
        if (value.Type == SqlNodeType.Parameter) {
          SqlDataType dataType = ColumnMapper.ToSqlDataType(Table.GetColumn(update.Columns[i].Name).DbType);
          SqlParameter parameter = (SqlParameter)value.Clone();
          parameter.DataType = dataType;
          ((SqlParameter)value).DataType = dataType;
          result.AddValue(parameter);
        }
        else {
          if (parameters == null) {
            // The prefix is '_' plus a 32-digit hex GUID, made once per statement. For SET A = @p,
            // B = 5, C = UPPER(D) the values become @p, prefix1 holding 5, and prefix2 with no
            // stored value.
            prefix = "_" + Guid.NewGuid().ToString("N");
            parameters = SqlScopeFactory.CreateParameters(update) ?? new RowBuffer();
          }
          string name = prefix + i.ToString();
          DbType dbType = Table.GetColumn(update.Columns[i].Name).DbType;
          result.AddValue(new SqlParameter(name, ColumnMapper.ToSqlDataType(dbType)));
          if (value.Type == SqlNodeType.Constant || value.Type == SqlNodeType.Null)
            parameters.Add(name, dbType, value.Type == SqlNodeType.Constant ? ((SqlConstant)value).Value : null);
          else
            hasExpressions = true;
        }
      }
      Dictionary<string, ColumnMetadata> requiredParameters = null;
      if (requiredColumns != null) {
        // Required-column parameters continue numbering after the SET values: three values and two
        // required columns give prefix3 and prefix4, and the name-to-column map goes to
        // BuildKeyWhere.
        int index = update.Values.Count;
        if (prefix == null)
          prefix = "_" + Guid.NewGuid().ToString("N");
        requiredParameters = new Dictionary<string, ColumnMetadata>();
        foreach (ColumnMetadata required in requiredColumns) {
          string name = prefix + index.ToString();
          DbType dbType = required.DbType;
          result.AddValue(new SqlParameter(name, ColumnMapper.ToSqlDataType(dbType)));
          requiredParameters.Add(name, required);
          index++;
        }
      }
      if (parameters == null)
        parameters = SqlScopeFactory.CreateParameters(update) ?? new RowBuffer();
      result.Where = BuildKeyWhere(update.Table, update.Where, keyColumns, requiredParameters, parameters, out keySelect);
      // Each computed expression joins the key select, which is built over the same table and
      // WHERE if absent, aliased with its generated parameter name so key rows carry the value to
      // bind. result.Values[i] still matches update.Values[i] because the loop above added one
      // value per SET item.
      if (hasExpressions) {
        if (keySelect == null) {
          keySelect = new SqlSelect();
          keySelect.From = (SqlTable)update.Table.Clone();
          if (update.Where != null)
            keySelect.Where = (SqlNode)update.Where.Clone();
        }
        for (int i = 0; i < update.Values.Count; i++) {
          SqlNode value = update.Values[i];
          if (value.Type != SqlNodeType.Constant && value.Type != SqlNodeType.Parameter && value.Type != SqlNodeType.Null) {
            SqlParameter parameter = (SqlParameter)result.Values[i];
            SqlColumn column = new SqlColumn();
            column.Alias = parameter.Name;
            column.Expression = (SqlNode)value.Clone();
            keySelect.AddColumn(column);
          }
        }
      }
      return result;
    }

    private void ConvertConstants(SqlUpdate update) {
      for (int i = 0; i < update.Columns.Count; i++)
        if (update.Values[i].Type == SqlNodeType.Constant)
          ConvertConstant((SqlConstant)update.Values[i], Table.GetColumn(update.Columns[i].Name));
    }

    private void ConvertConstant(SqlConstant constant, ColumnMetadata column) {
      SqlDataType dataType = ColumnMapper.ToSqlDataType(column.DbType);
      // Date and time strings go through DateTime.Parse, which follows the current culture and
      // throws on bad text; Boolean accepts 'true'/'false' or an integer string, so '0' gives
      // false and '2' true; Double only changes the type tag; other types are untouched.
      if (constant.ValueType == dataType)
        return;
      switch (dataType) {
        case SqlDataType.DateTime:
        case SqlDataType.Time:
        case SqlDataType.Date:
          constant.Value = ToDateTime(constant.Value);
          constant.ValueType = dataType;
          break;
        case SqlDataType.Boolean:
          constant.Value = ToBoolean(constant.Value);
          constant.ValueType = dataType;
          break;
        case SqlDataType.Double:
          constant.ValueType = dataType;
          break;
      }
    }

    private static object ToDateTime(object value) {
      if (value is string)
        return DateTime.Parse((string)value);
      return value;
    }

    private static object ToBoolean(object value) {
      if (value is string) {
        bool boolValue;
        if (bool.TryParse((string)value, out boolValue))
          return boolValue;
        int intValue;
        if (int.TryParse((string)value, out intValue))
          return Convert.ToBoolean(intValue);
      }
      return value;
    }

    /// <summary>
    /// Request-side command for a rewritten update: reads key parameter names from the WHERE at
    /// construction and turns the keys a request reports into a result reader.
    /// </summary>
    protected abstract class UpdateRequestBase : SqlNodeCommand<TConnection, TRequest, SqlUpdate>
    {
      private string[] whereKeys;
      private bool isBatch;

      public UpdateRequestBase(TConnection connection, SqlUpdate update)
        : base(connection, update) {
        WhereKeys = GetKeyNames(update.Where);
      }

      protected string[] WhereKeys {
        get { return whereKeys; }
        private set { whereKeys = value; }
      }

      /// <summary>
      /// True when Parameters is set; CreateParameters below builds columns only for an update with
      /// RETURNING.
      /// </summary>
      protected bool HasWhere {
        get { return Parameters != null; }
      }

      protected bool IsBatch {
        get { return isBatch; }
        private set { isBatch = value; }
      }

      /// <summary>
      /// With RETURNING: if every returning column is a key, the keys themselves are the rows;
      /// otherwise the RETURNING list is selected, filtered by those keys; with no keys only the
      /// zero count and Parameters are passed on. Without RETURNING only the key count is reported.
      /// </summary>
      protected virtual DataRecordBase CreateResult<T>(T[] keys) {
        if (HasWhere) {
          if (IsBatch)
            return new KeyValuesReader<T>(Parameters, keys.Length, keys);
          if (keys.Length > 0)
            return new RecordsAffectedReader(Connection.CreateNodeCommand(BuildKeySelect(keys), true).Execute(null, CommandFlags.Default), keys.Length);
          return new ExecutionResult(keys.Length, Parameters);
        }
        return new ExecutionResult(keys.Length);
      }

      /// <summary>
      /// Filters on the table's first primary field: one key gives a single equality with the
      /// constant on the left, as 7 = Id; several give Id IN (7, 9). First throws when no field is
      /// primary.
      /// </summary>
      protected virtual SqlSelect BuildKeySelect<T>(T[] keys) {
        SqlSelect select = (SqlSelect)node.Returning.Clone();
        ColumnMetadata keyColumn = Input.Fields.First(field => field.Primary);
        if (keys.Length == 1) {
          SqlBinary condition = new SqlBinary();
          condition.Operation = BinaryOperation.Equals;
          SqlColumn column = new SqlColumn();
          column.Name = keyColumn.Name;
          column.Alias = keyColumn.Name;
          column.ColumnType = ColumnMapper.ToSqlDataType(keyColumn.DbType);
          condition.Right = column;
          condition.Left = new SqlConstant(keys[0], ColumnMapper.ToSqlDataType(keyColumn.DbType));
          select.Where = condition;
        }
        else {
          SqlIn condition = new SqlIn();
          SqlColumn column = new SqlColumn();
          column.Name = keyColumn.Name;
          column.Alias = keyColumn.Name;
          column.ColumnType = ColumnMapper.ToSqlDataType(keyColumn.DbType);
          condition.Argument = column;
          condition.Expressions = keys.Select(key => new SqlConstant(key, ColumnMapper.ToSqlDataType(keyColumn.DbType))).OfType<SqlNode>().ToList();
          select.Where = condition;
        }
        return select;
      }

      protected override DeleteCommand CreateInput(SqlUpdate update) {
        return Schema.GetTable(update.Table.Name);
      }

      protected override ColumnCollection CreateParameters(DeleteCommand table, SqlUpdate update) {
        if (update.HasReturning) {
          ColumnCollection columns = ColumnMapper.CreateColumns(table, update.Returning.Columns);
          IsBatch = columns.All(column => column.IsKey);
          return columns;
        }
        return null;
      }

      protected virtual string[] GetKeyNames(SqlNode where) {
        List<string> names = new List<string>();
        CollectKeyNames((SqlBinary)where, names);
        return names.ToArray();
      }

      /// <summary>
      /// Walks the WHERE as a tree of binary nodes: a node with a column on the left adds the
      /// parameter name on its right, any other node recurses into both sides, so (Id = a) AND (Sub
      /// = b) yields a, b. Other shapes, or no WHERE, fail a cast or member access.
      /// </summary>
      private static void CollectKeyNames(SqlBinary condition, List<string> names) {
        if (condition.Left.Type == SqlNodeType.Column) {
          names.Add(((SqlParameter)condition.Right).Name);
          return;
        }
        CollectKeyNames((SqlBinary)condition.Left, names);
        CollectKeyNames((SqlBinary)condition.Right, names);
      }
    }
  }
}
