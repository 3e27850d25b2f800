/*
 * Runs a parsed SQL UPDATE against a table by turning it into helper selects and a parameterized
 * update statement. The constructor validates the target columns and coerces literal values to the
 * column types. It then either builds a preview select or rewrites the update so that literals
 * become generated parameters and computed values come from a key select. Read runs the key select
 * when there is one, feeds its rows and the collected parameters into the inner statement, and can
 * wrap the result in a reader for the RETURNING columns. KeyFilterBase serves executors that
 * locate rows by the key parameters in WHERE and rebuild returned rows from the affected keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class UpdateCommand2<TCommand, TEntityWriteableProvider> : DmlStatementBuilder<TCommand, SqlUpdate> where TCommand : IDataCommand
  {
    /// <summary>
    /// Set from builder.Preview; Read then returns the key select's rows instead of updating.
    /// </summary>
    private bool _preview;
    private IDataReaderCore _innerSelect;
    /// <summary>
    /// Select that yields key columns and computed values for the rows to update; null when
    /// CreateBuilder needs none.
    /// </summary>
    private IDataReaderCore _rowIdSelect;
    private IDataReaderCore _returningSelect;
    private ColumnInfoCollection _returningColumns;
    /// <summary>
    /// Generated parameters plus those collected from the statement, shared between CreateBuilder
    /// and Read.
    /// </summary>
    private IParameterCollection _parameters;

    internal UpdateCommand2(TCommand command, SqlUpdate builder)
      : base(command, builder)
    {
      this.Initialize(builder);
    }

    protected override void ReleaseResources(bool disposing)
    {
      // The readers created in Initialize are disposed and their references cleared, so a second
      // release does not dispose them again.
      if (disposing)
      {
        if (_rowIdSelect != null)
        {
          _rowIdSelect.Dispose();
          _rowIdSelect = null;
        }
        
        _returningSelect = null;
        if (_innerSelect != null)
        {
          _innerSelect.Dispose();
          _innerSelect = null;
        }
        _parameters = null;
      }
      base.ReleaseResources(disposing);
    }

    public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
    {
      IDataRecordReader dec = null;
      if (_rowIdSelect != null)
      {
        // In preview mode the rows the update would touch are returned, wrapped with -1 as the
        // affected count.
        if (_preview)
          return new RecordWrapper(_rowIdSelect.Read(parameters, mode), -1);
        using (IDataRecordReader selectDecoder = _rowIdSelect.Read(parameters, mode))
        {
          ReaderParameters pDecoder = new ReaderParameters(selectDecoder);
          // Caller parameters are merged into the generated collection, then everything is copied
          // into the reader-backed parameters, so the inner statement sees both the fixed values
          // and the key select's columns.
          if (_parameters != null)
          {
            if (parameters != null)
              _parameters.AddRange(parameters);
            TypeMapper.CopyParameters(_parameters, pDecoder);
          }
          else if (parameters != null)
            TypeMapper.CopyParameters(parameters, pDecoder);

          dec = _innerSelect.ReadRow(pDecoder);
        }
      }
      else
      {
        if (parameters != null && _parameters != null)
          _parameters.AddRange(parameters);
        // Without a key select, the merged generated parameters are used when they exist;
        // otherwise the caller's parameters are used.
        dec = _innerSelect.Read(_parameters ?? parameters, mode);
      }
      // With RETURNING, the result goes into a BatchReader that runs the returning select and
      // takes the update's rows as its parameters.
      if (_returningSelect != null)
        return new BatchReader(GetConnection(), Table, _returningColumns, _returningSelect, new ReaderParameters(dec), dec.FieldCount2);
      return dec;
    }

    private void Initialize(SqlUpdate builder)
    {
      // Validation runs before coercion, and both run before any select is built, so a rejected
      // statement creates no readers.
      OnCheck(builder);
      OnVisit(builder);
      ColumnMetadata[] keyColumns = GetPrimaryKeyColumns(Table);
      List<ColumnMetadata> otherKeys = GetAdditionalColumns(Table, builder);

      _preview = builder.Preview;
      // For example, SET Name = 'x' on a table keyed by Id gives SELECT Id, 'x' AS Name; a value
      // whose column is already listed, such as a key column, is not added twice.
      if (_preview)
      {
        SqlSelect select = new SqlSelect();
        select.From = (SqlTable)builder.Table.Clone();
        if (builder.Where != null)
          select.Where = (SqlNode)builder.Where.Clone();
        for (int k = 0; k < keyColumns.Length; k++)
        {
          ColumnMetadata key = keyColumns[k];
          select.AddColumn(new SqlColumn() { Name = key.Name, Alias = key.Name });
        }
        for (int i = 0; i < builder.Values.Count; i++)
        {
          SqlNode value = builder.Values[i];
          if (value.Type != SqlNodeType.Parameter)
          {
            if (!select.Columns.Any(c => string.Equals(c.Alias, builder.Columns[i].Name, StringComparison.OrdinalIgnoreCase)))
              select.AddColumn(new SqlColumn() { Alias = builder.Columns[i].Name, Expression = (SqlNode)value.Clone() });
          }
        }
        _rowIdSelect = GetConnection().Execute(select, false);
        return;
      }

      SqlSelect returningSelect = null;
      SqlSelect keySelect;
      SqlUpdate update = CreateBuilder(builder, keyColumns, otherKeys, out keySelect, ref returningSelect);
      if (keySelect != null)
      {
        // A key select without columns means the table exposes no key columns by which rows could
        // be located.
        if (keySelect.Columns == null)
          throw new InvalidOperationException(string.Format("Table '{0}' does not have any key columns.", Table.Name));
        _rowIdSelect = GetConnection().Execute(keySelect, false);
      }
      if (returningSelect != null)
        _returningSelect = GetConnection().Execute(returningSelect, true);
      _innerSelect = CreateSelectForStatement(update);
    }

    private void OnCheck(SqlUpdate builder)
    {
      // Only tables carrying the Cached flag accept UPDATE.
      if ((Table.Flags & ConnectionFlags.Cached) != ConnectionFlags.Cached)
        throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE statement.", Table.Name));

      if (builder.HasReturning)
        ValidateReturning(Table, builder.Returning);

      for (int i = 0; i < builder.Columns.Count; i++)
      {
        SqlColumn column = builder.Columns[i];
        SqlNode value = builder.Values[i];

        ColumnMetadata sc = Table.GetTable(column.Name);
        // A column needs the Variable flag. With neither Variable nor Fixed it is reported as
        // read-only; with only Fixed it is reported as not updatable.
        if ((sc.Flags & ParameterFlags.Variable) != ParameterFlags.Variable && (sc.Flags & ParameterFlags.Fixed) != ParameterFlags.Fixed)
          throw new InvalidOperationException(string.Format("Column '{0}' is read-only and cannot be used in the 'UPDATE' statement.", column.Name));
        else if ((sc.Flags & ParameterFlags.Variable) != ParameterFlags.Variable)
          throw new InvalidOperationException(string.Format("Column '{0}' is not updatable and cannot be used in the 'UPDATE' statement.", column.Name));

        // Only literal NULL, null constants and, when TreatEmptyStringAsNull is set, empty strings
        // are caught here; expressions are not evaluated.
        if (!sc.Nullable)
        {
          bool isnull = false;
          switch (value.Type)
          {
            case SqlNodeType.Null:
              isnull = true;
              break;
            case SqlNodeType.Constant:
              object objectValue = ((SqlConstant)value).Value;
              isnull = (objectValue == null || (TreatEmptyStringAsNull && objectValue is string && string.IsNullOrEmpty((string)objectValue)));
              break;
          }

          if (isnull)
            throw new InvalidOperationException(string.Format("Column '{0}' does not accept NULL values.", column.Name));
        }
      }
    }

    private void OnVisit(SqlUpdate builder)
    {
      for (int i = 0; i < builder.Columns.Count; i++)
        if (builder.Values[i].Type == SqlNodeType.Constant)
          OnVisit((SqlConstant)builder.Values[i], Table.GetTable(builder.Columns[i].Name));
    }

    private void OnVisit(SqlConstant node, ColumnMetadata container)
    {
      SqlDataType columnType = TypeMapper.ToSqlDataType(container.DbType);
      // Constants whose type already matches are left alone. Byte and Decimal targets are not
      // converted, date and boolean targets convert string values, and Double only relabels the
      // type without changing the value.
      if (node.ValueType != columnType)
      {
        switch (columnType)
        {
          case SqlDataType.Byte:
          case SqlDataType.Decimal:
            break;
          case SqlDataType.DateTime:
          case SqlDataType.Time:
          case SqlDataType.Date:
            node.Value = ConvertDateTimeDirectly(node.Value);
            node.ValueType = columnType;
            break;

          case SqlDataType.Boolean:
            node.Value = ConvertBooleanDirectly(node.Value);
            node.ValueType = columnType;
            break;

          case SqlDataType.Double:
            node.ValueType = columnType;
            break;
        }
      }
    }

    private static object ConvertDateTimeDirectly(object value)
    {
      // Strings are parsed with DateTime.Parse under the current culture, which throws on an
      // unparsable string; non-strings pass through unchanged.
      if (value != null && value is string)
        return DateTime.Parse((string)value);
      return value;
    }

    private static object ConvertBooleanDirectly(object value)
    {
      // "true" or "False" parse as booleans; otherwise an integer string maps zero to false and
      // any other number to true, so "0" gives false and "5" gives true; other strings stay
      // unchanged.
      if (value != null && value is string)
      {
        bool boolValue;
        if (bool.TryParse((string)value, out boolValue))
          return boolValue;
        else
        {
          int intValue;
          if (int.TryParse((string)value, out intValue))
            return Convert.ToBoolean(intValue);
        }
      }
      return value;
    }

    /// <summary>
    /// Builds the rewritten update from the assigned columns plus any remaining additional key
    /// columns, with every value as a parameter and a WHERE from BuildSelectStatement. leftSelect
    /// receives the select that supplies row keys and computed values; secondSelect is set only
    /// when RETURNING is present.
    /// </summary>
    private SqlUpdate CreateBuilder(SqlUpdate builder, ColumnMetadata[] betterKeys, List<ColumnMetadata> otherKeys, out SqlSelect leftSelect, 
      ref SqlSelect secondSelect)
    {
      SqlUpdate query = new SqlUpdate();
      query.Table = (SqlTable)builder.Table.Clone();
      if (builder.Returning != null)
      {
        query.Returning = (SqlSelect)builder.Returning.Clone();
        secondSelect = BuildReturningSelect(query, out _returningColumns);
      }
      foreach (SqlColumn column in builder.Columns)
      {
        query.AddColumn((SqlColumn)column.Clone());
        // Additional key columns that the statement already assigns are removed from otherKeys,
        // which modifies the list passed in; the rest are appended as extra columns.
        if (otherKeys != null && otherKeys.Contains(Table.GetTable(column.Name)))
          otherKeys.Remove(Table.GetTable(column.Name));
      }

      if (otherKeys != null)
        foreach (ColumnMetadata f in otherKeys)
          query.AddColumn(new SqlColumn() { Name = f.Name, TableName = f.Parent.Name, ColumnType = SqlDataType.Unknown });
      bool hasparams = false;
      string parName = null;
      int index;
      for (index = 0; index < builder.Values.Count; index++)
      {
        SqlNode value = builder.Values[index];
        // A caller parameter keeps its form but gets the column's type, and the original node is
        // retyped as well.
        if (value.Type == SqlNodeType.Parameter)
        {
          SqlDataType type = TypeMapper.ToSqlDataType(Table.GetTable(builder.Columns[index].Name).DbType);
          SqlParameter par = (SqlParameter)value.Clone();
          par.DataType = type;
          ((SqlParameter)value).DataType = type;
          query.AddValue(par);
        }
        else
        {
          // Each non-parameter value becomes a parameter named "_" plus one fresh GUID in N format
          // plus its index, so the second value gets "_<guid>1". Constants and NULL store their
          // value in _parameters now, while other expressions set hasparams and are computed later
          // by the key select.
          if (_parameters == null)
          {
            parName = "_" + Guid.NewGuid().ToString("N");
            _parameters = ParameterCollector.CollectParameters(builder) ?? new ParameterCollection();
          }
          string name = parName + index.ToString();
          DbType dbType = Table.GetTable(builder.Columns[index].Name).DbType;
          query.AddValue(new SqlParameter(name, TypeMapper.ToSqlDataType(dbType)));
          if (value.Type == SqlNodeType.Constant || value.Type == SqlNodeType.Null)
            _parameters.Add(name, dbType, (value.Type == SqlNodeType.Constant) ? ((SqlConstant)value).Value : null);
          else
            hasparams = true;
        }
      }
      Dictionary<string, ColumnMetadata> otherParameters = null;

      if (otherKeys != null)
      {
        // Parameters for the extra key columns continue the numbering after the values: with three
        // values they take suffixes 3, 4 and so on. otherParameters maps each name to its column
        // for BuildSelectStatement.
        int i = builder.Values.Count;
        if (parName == null)
          parName = "_" + Guid.NewGuid().ToString("N");
        otherParameters = new Dictionary<string, ColumnMetadata>();
        foreach (ColumnMetadata k in otherKeys)
        {
          string nm = parName + i.ToString();
          DbType type = k.DbType;
          query.AddValue(new SqlParameter(nm, TypeMapper.ToSqlDataType(type)));
          otherParameters.Add(nm, k);
          i++;
        }
      }

      // Makes sure a collection exists even when every value was a caller parameter.
      if (_parameters == null)
        _parameters = ParameterCollector.CollectParameters(builder) ?? new ParameterCollection();
      query.Where = BuildSelectStatement(builder.Table, builder.Where, betterKeys, otherParameters, _parameters, out leftSelect);
      if (hasparams)
      {
        // If BuildSelectStatement produced no key select, one is made over the same table and
        // WHERE, so computed values still have a source.
        if (leftSelect == null)
        {
          leftSelect = new SqlSelect();
          leftSelect.From = (SqlTable)builder.Table.Clone();
          if (builder.Where != null)
            leftSelect.Where = (SqlNode)builder.Where.Clone();
        }
        for (int i = 0; i < builder.Values.Count; i++)
        {
          SqlNode value = builder.Values[i];
          // Each computed value is added to the key select under its generated parameter name. For
          // example, SET Total = Price * 2 at index 1 yields the column Price * 2 AS "_<guid>1",
          // which Read then copies into the update's parameters.
          if (value.Type != SqlNodeType.Constant && value.Type != SqlNodeType.Parameter && value.Type != SqlNodeType.Null)
          {
            SqlParameter par = (SqlParameter)query.Values[i];
            leftSelect.AddColumn(new SqlColumn() { Alias = par.Name, Expression = (SqlNode)value.Clone() });
          }
        }
      }
      return query;
    }

    /// <summary>
    /// Base for executors that update rows identified by the parameters compared in the WHERE
    /// clause, and that rebuild RETURNING rows from the keys of the updated entities.
    /// </summary>
    protected abstract class KeyFilterBase : StatementExecutorBase<TCommand, TEntityWriteableProvider, SqlUpdate>
    {
      private string[] _where;
      /// <summary>
      /// Set by BuildReturning to true when every RETURNING column is a key, so returned rows can
      /// be built from the keys alone.
      /// </summary>
      private bool _hasAllKeys;

      public KeyFilterBase(TCommand command, SqlUpdate query)
        : base(command, query)
      {
        KeyColumnNames = this.ExtractKeyNames(query.Where);
      }

      protected string[] KeyColumnNames
      {
        get { return _where; }
        private set { _where = value; }
      }

      protected bool HasRowSource
      {
        get { return ResultMapping != null; }
      }

      protected bool HasFilter
      {
        get { return _hasAllKeys; }
        private set { _hasAllKeys = value; }
      }

      protected virtual IDataRecordReader BuildReader<TEntity>(TEntity[] entities)
      {
        // Without RETURNING only a row count is produced. When all returned columns are keys, the
        // entities themselves form the rows. Otherwise, if any entities were updated, the
        // returning select is rerun filtered on their primary keys, and with no entities an empty
        // reader carrying the mapping is returned.
        if (HasRowSource)
        {
          if (HasFilter)
            return new ArrayDataReader<TEntity>(ResultMapping, entities.Length, entities);

          if (entities.Length > 0)
            return new RecordWrapper(GetConnection().Execute(BuildKeySelect(entities), true).Read(null, FetchMode.Buffered), entities.Length);
          return new ReaderRow(entities.Length, ResultMapping);
        }
        return new ReaderRow(entities.Length);
      }

      protected virtual SqlSelect BuildKeySelect<TEntity>(TEntity[] entities)
      {
        SqlSelect returning = (SqlSelect)statement.Returning.Clone();
        // The first primary field is used; a table without one makes First throw.
        ColumnMetadata field = TargetTable.Fields.First(f => f.Primary);
        // One key gives an equality with the constant on the left, and several give an IN list:
        // keys 7 and 9 give Id IN (7, 9).
        if (entities.Length == 1)
        {
          returning.Where = new SqlBinary()
          {
            Operation = BinaryOperation.Equals,
            Right = new SqlColumn() { Name = field.Name, Alias = field.Name, ColumnType = TypeMapper.ToSqlDataType(field.DbType) },
            Left = new SqlConstant(entities[0], TypeMapper.ToSqlDataType(field.DbType))
          };
        }
        else
        {
          returning.Where = new SqlIn()
          {
            Argument = new SqlColumn() { Name = field.Name, Alias = field.Name, ColumnType = TypeMapper.ToSqlDataType(field.DbType) },
            Expressions = entities.Select(a => new SqlConstant(a, TypeMapper.ToSqlDataType(field.DbType))).OfType<SqlNode>().ToList()
          };
        }
        return returning;
      }

      protected override ISchemaProvider ResolveTable(SqlUpdate query)
      {
        return GetMetadataSource().GetColumn(query.Table.Name);
      }

      protected override ColumnInfoCollection BuildReturning(ISchemaProvider entityType, SqlUpdate query)
      {
        if (query.HasReturning)
        {
          ColumnInfoCollection helper = TypeMapper.BuildResultColumns(entityType, query.Returning.Columns);
          HasFilter = helper.All(a => a.IsKey);
          return helper;
        }
        return null;
      }

      protected virtual string[] ExtractKeyNames(SqlNode where)
      {
        List<string> list = new List<string>();
        CollectWhereParameters((SqlBinary)where, list);
        return list.ToArray();
      }

      private static void CollectWhereParameters(SqlBinary where, List<string> list)
      {
        if (where.Left.Type == SqlNodeType.Column)
          list.Add(((SqlParameter)where.Right).Name);
        else
        {
          CollectWhereParameters((SqlBinary)where.Left, list);
          CollectWhereParameters((SqlBinary)where.Right, list);
        }
      }
    }
  }
}
