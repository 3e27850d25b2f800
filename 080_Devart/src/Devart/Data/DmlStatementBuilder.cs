/*
 * Builds the SQL and checks shared by providers that run INSERT and UPDATE statements against a
 * table described by ISchemaProvider and ColumnMetadata. The constructor resolves the target table
 * once, and the instance methods read it through Table until ReleaseResources drops it. The
 * validation methods throw NotSupportedException or InvalidOperationException before any SQL is
 * produced. BuildReturningSelect splits a RETURNING list into a statement that returns only
 * primary keys and a follow-up SELECT that looks the row up by those keys. BuildSelectStatement
 * derives a key condition from an existing WHERE tree and, when needed, a SELECT to run
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  #region DmlStatementBuilder

  /// <summary>
  /// Derived builders supply CreateSelectForStatement and may override SupportsReturning,
  /// TreatEmptyStringAsNull, GetPrimaryKeyColumns and GetAdditionalColumns to change the shared
  /// behaviour.
  /// </summary>
  internal abstract class DmlStatementBuilder<TCommand, TStatement> : ProviderCommandBase<TCommand>
    where TCommand : IDataCommand
    where TStatement : SqlDmlStatement
  {
    private ISchemaProvider _intoTable;

    internal DmlStatementBuilder(TCommand command, TStatement statement)
      : base(command, null)
    {
      // Resolved once from the statement's table name and kept for the builder's lifetime; Table
      // exposes it to the methods below.
      _intoTable = GetMetadataSource().GetColumn(statement.Table.Name);
    }

    protected override void ReleaseResources(bool disposing)
    {
      // The reference is dropped only on explicit disposal; base cleanup runs in both cases.
      if (disposing)
        _intoTable = null;
      base.ReleaseResources(disposing);
    }

    protected abstract IDataReaderCore CreateSelectForStatement(TStatement statement);

    /// <summary>
    /// When a derived builder returns false, BuildReturningSelect leaves the RETURNING list alone
    /// and always returns null.
    /// </summary>
    protected virtual bool SupportsReturning => true;

    /// <summary>
    /// When true, ValidateDmlValues treats a string constant that is null or empty as NULL for
    /// non-nullable and required columns, so '' is rejected there.
    /// </summary>
    protected virtual bool TreatEmptyStringAsNull => true;

    protected ISchemaProvider Table => _intoTable;

    /// <summary>
    /// Default picks every field flagged Primary, in table order.
    /// </summary>
    protected virtual ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      return table.Fields.Where(field => field.Primary).ToArray();
    }

    /// <summary>
    /// Default null means no extra columns; derived builders override it to add columns for a
    /// statement.
    /// </summary>
    protected virtual List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, SqlDmlStatement statement)
    {
      return null;
    }

    /// <summary>
    /// tcs describes the requested RETURNING columns and is computed before the list is rewritten,
    /// so it keeps the caller's columns. When returning is supported and at least one requested
    /// column is not a key, the statement's RETURNING list is replaced by the primary keys aliased
    /// p_&lt;name&gt;, and the returned SELECT reads the requested columns filtered by
    /// p_&lt;name&gt; parameters, so the keys the statement returns feed the lookup. Otherwise
    /// nothing changes and null is returned; an empty RETURNING list also yields null.
    /// </summary>
    protected SqlSelect BuildReturningSelect(SqlUpdateStatementBase stmt, out ColumnInfoCollection tcs)
    {
      tcs = TypeMapper.BuildResultColumns(Table, stmt.Returning.Columns);
      if (SupportsReturning)
      {
        if (tcs.Any(tc => !tc.IsKey))
        {
          // The lookup select clones the RETURNING list before it is cleared below; swapping these
          // steps would leave the lookup with no columns.
          SqlSelect select = CreateKeyLookupSelect(stmt, Table);

          stmt.Returning.Columns.Clear();
          ColumnMetadata[] fields = Table.Fields.Where(f => f.Primary).ToArray();
          foreach (ColumnMetadata field in fields)
          {
            // The alias p_<name> equals the parameter name CreateKeyLookupSelect uses, which links
            // each returned key to the lookup.
            stmt.Returning.Columns.Add(new SqlColumn()
            {
              Name = field.Name,
              Alias = "p_" + field.Name,
              ColumnType = TypeMapper.ToSqlDataType(field.DbType)
            });
          }
          return select;
        }
      }

      return null;
    }

    /// <summary>
    /// Clones the RETURNING select and replaces its WHERE with p_&lt;name&gt; = &lt;name&gt; for
    /// each primary key column, joined by AND; for keys Id and Ver that is :p_Id = Id AND :p_Ver =
    /// Ver. At least one key column is needed: with none, CreateBinaryTree reads list[0] of an
    /// empty list and throws ArgumentOutOfRangeException.
    /// </summary>
    protected static SqlSelect CreateKeyLookupSelect(SqlUpdateStatementBase updateStmt, ISchemaProvider table)
    {
      SqlSelect select = (SqlSelect)updateStmt.Returning.Clone();
      List<SqlBinary> conditions = new List<SqlBinary>();

      ColumnMetadata[] keyFields = table.Fields.Where(f => f.Primary).ToArray();
      foreach (ColumnMetadata field in keyFields)
      {
        SqlParameter parameter = new SqlParameter("p_" + field.Name, TypeMapper.ToSqlDataType(field.DbType));

        conditions.Add(new SqlBinary
        {
          Operation = BinaryOperation.Equals,
          Left = parameter,
          Right = new SqlColumn
          {
            Name = field.Name,
            Alias = field.Name
          }
        });
      }

      select.Where = CreateBinaryTree(conditions, BinaryOperation.And, 0);

      return select;
    }

    /// <summary>
    /// Joins the list from index onward into a right-nested chain: A, B, C from index 0 give A op
    /// (B op C). The last element is returned as is, so a single condition gets no wrapper node.
    /// </summary>
    private static SqlBinary CreateBinaryTree(List<SqlBinary> list, BinaryOperation operation, int index)
    {
      if (index >= list.Count - 1)
        return list[index];

      SqlBinary node = new SqlBinary();
      node.Operation = operation;
      node.Left = list[index];
      node.Right = CreateBinaryTree(list, operation, index + 1);

      return node;
    }

    /// <summary>
    /// Returns an AND of column = parameter per field, nested to the left: fields A, B, C give ((A
    /// = :a) AND (B = :b)) AND (C = :c), and no fields give null. Parameter names come from the
    /// WHERE when it binds every field by equality, otherwise from fresh aliases that selectAfter
    /// fetches. selectAfter is also built when keys is non-empty, adding each key column under its
    /// dictionary key, and stays null only when neither applies.
    /// </summary>
    protected static SqlNode BuildSelectStatement(SqlTable table, SqlNode where, ColumnMetadata[] fields, Dictionary<string, ColumnMetadata> keys, IParameterCollection parameters, out SqlSelect selectAfter)
    {
      bool bCreateBinaries = true;
      string[] names = new string[fields.Length];
      SqlNode[] nodes;

      if (where != null)
      {
        nodes = null;
        // Example: fields Id, Ver with WHERE Id = 5 AND Ver = :v add a new '_'+GUID parameter
        // holding 5 for Id and reuse v for Ver.
        if (TryGetValues(fields, where, out nodes))
        {
          for (int i = 0; i < nodes.Length; i++)
          {
            string name = null;
            if (nodes[i].Type == SqlNodeType.Constant)
            {
              // A constant becomes its own uniquely named parameter, typed by the field's DbType,
              // in the caller's collection; a parameter node keeps its existing name.
              name = "_" + Guid.NewGuid().ToString("N");
              parameters.Add(name, fields[i].DbType, ((SqlConstant)nodes[i]).Value);
            }
            else
              name = ((SqlParameter)nodes[i]).Name;
            names[i] = name;
          }

          // The WHERE supplied every value, so the select below need not fetch the fields.
          bCreateBinaries = false;
        }
      }

      bool bHasKeyDictionary = (keys != null) && (keys.Count > 0);
      selectAfter = null;

      if (bCreateBinaries || bHasKeyDictionary)
      {
        selectAfter = new SqlSelect();
        // selectAfter gets clones of the table and WHERE nodes rather than the caller's instances.
        selectAfter.From = (SqlTable)table.Clone();

        if (where != null)
          selectAfter.Where = (SqlNode)where.Clone();

        if (bCreateBinaries)
        {
          for (int i = 0; i < fields.Length; i++)
          {
            ColumnMetadata field = fields[i];
            string name = names[i];
            // Names are empty here whenever the WHERE did not bind every field, so each field gets
            // a fresh alias that the condition below reuses as its parameter name.
            if (name == null)
              names[i] = name = "_" + Guid.NewGuid().ToString("N");
            selectAfter.AddColumn(new SqlColumn()
            {
              Name = field.Name,
              Alias = name,
              TableName = field.Parent.Name
            });
          }
        }

        if (bHasKeyDictionary)
        {
          foreach (KeyValuePair<string, ColumnMetadata> kvPair in keys)
          {
            selectAfter.AddColumn(new SqlColumn()
            {
              Name = kvPair.Value.Name,
              Alias = kvPair.Key,
              TableName = kvPair.Value.Parent.Name
            });
          }
        }
      }

      SqlNode result = null;
      for (int i = 0; i < fields.Length; i++)
      {
        ColumnMetadata field = fields[i];
        SqlBinary cond = new SqlBinary()
        {
          Left = new SqlColumn()
          {
            Name = field.Name,
            TableName = field.Parent.Name
          },
          Operation = BinaryOperation.Equals,
          Right = new SqlParameter(names[i], TypeMapper.ToSqlDataType(field.DbType))
        };

        // The first condition starts the chain; each later one wraps the chain so far as its left
        // operand.
        if (result == null)
          result = cond;
        else
          result = new SqlBinary(BinaryOperation.And, result, cond);
      }

      return result;
    }

    /// <summary>
    /// Accepts only a plain list of columns from the statement's own table: a FROM that is not a
    /// table, or any WHERE, GROUP BY, ORDER BY, DISTINCT or LIMIT throws NotSupportedException.
    /// Table names compare ignoring case under the current culture.
    /// </summary>
    protected static void ValidateReturning(ISchemaProvider table, SqlSelect select)
    {
      if (select.From.Type != SqlNodeType.Table)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: FROM clause.");

      if (select.Where != null)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: WHERE clause.");

      if (select.HasGroupBy)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: GROUP BY clause.");

      if (select.HasOrderBy)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: ORDER BY clause.");

      if (select.IsDistinct)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: SELECT DISTINCT.");

      if (select.Limit != null)
        throw new NotSupportedException("RETURNING clause is not supported. Reason: LIMIT clause.");

      SqlTable sqlTable = (SqlTable)select.From;
      if (!string.Equals(sqlTable.Name, table.Name, System.StringComparison.CurrentCultureIgnoreCase))
        throw new NotSupportedException("RETURNING table name does not match table name used in DML statement.");

      bool allFieldsAreKeys = true;

      foreach (SqlColumn column in select.Columns)
      {
        if (column.IsExpression)
          throw new NotSupportedException("RETURNING clause is not supported. Reason: invalid column.");
        // An unqualified column passes; a qualified one must name the statement's table.
        if (!string.IsNullOrEmpty(column.TableName))
          if (!string.Equals(column.TableName, table.Name, StringComparison.CurrentCultureIgnoreCase))
            throw new NotSupportedException("RETURNING clause is not supported. Reason: invalid column.");
        ColumnMetadata field = table.GetTable(column.Name);
        allFieldsAreKeys &= field.Primary;
      }
    }

    /// <summary>
    /// Checks each column/value pair of an INSERT or UPDATE and throws on the first violation.
    /// Parameters pass the null checks, since only NULL nodes and constant values are inspected.
    /// For an insert, every Required field must also appear in the column list.
    /// </summary>
    protected void ValidateDmlValues(ISchemaProvider table, List<SqlColumn> columns, List<SqlNode> values, bool insert)
    {
      if (columns == null || values == null || columns.Count != values.Count)
        throw new InvalidOperationException("DML statement is not supported. Number of columns does not match with number of values.");

      string statement = insert ? "INSERT" : "UPDATE";

      HashSet<ColumnMetadata> FieldsForInsert = null;
      if (insert)
        FieldsForInsert = new HashSet<ColumnMetadata>();

      // Insert needs the Fixed flag (Createable) and update needs the Variable flag (Updateable),
      // as UpdateCommand2 reads them, and every bit of the flag must be set.
      ParameterFlags kind = insert ? ParameterFlags.Fixed : ParameterFlags.Variable;
      for (int i = 0; i < columns.Count; i++)
      {
        SqlColumn column = columns[i];
        SqlNode value = values[i];

        // A column given as an expression is rejected with the same message as an expression
        // value.
        if (!(value.Type == SqlNodeType.Null || value.Type == SqlNodeType.Constant || value.Type == SqlNodeType.Parameter) || column.IsExpression)
          throw new NotSupportedException(string.Format("'{0}' statement does not support expressions as values.", statement));

        if (!table.HasTable(column.Name))
          throw new InvalidOperationException(string.Format("Unknown column '{0}'.", column.Name));

        ColumnMetadata field = table.GetTable(column.Name);

        // Example: an update of a column whose flags lack Variable fails here with the read-only
        // message.
        if ((field.Flags & kind) != kind)
          throw new InvalidOperationException(string.Format("Column '{0}' is read-only and cannot be used in the '{1}' statement.", column.Name, statement));

        // A date constant bound for a string column is set back to the text it was parsed from, so
        // the column receives that text; it stays a date when no original text was kept.
        if (value.Type == SqlNodeType.Constant && field.DbType == DbType.String)
        {
          SqlConstant constant = (SqlConstant)values[i];
          if (constant.ValueType == SqlDataType.DateTime || constant.ValueType == SqlDataType.Date)
          {
            // Changing constant from DateTime to string
            if (!string.IsNullOrEmpty(constant.OriginalValue))
            {
              constant.Value = constant.OriginalValue;
              constant.ValueType = SqlDataType.String;
            }
          }
        }

        // A non-nullable column rejects a NULL node, a constant whose value is null and, when
        // TreatEmptyStringAsNull is true, an empty string constant.
        if (!field.Nullable)
        {
          bool isNull = value.Type == SqlNodeType.Null;
          if (!isNull && value.Type == SqlNodeType.Constant)
          {
            object constantValue = ((SqlConstant)values[i]).Value;
            isNull = (constantValue == null) || (TreatEmptyStringAsNull && (constantValue is string) && string.IsNullOrEmpty((string)constantValue));
          }
          if (isNull)
            throw new InvalidOperationException(string.Format("Column '{0}' does not accept NULL values.", column.Name));
        }

        // On insert, required columns without a default get the same null test.
        if (insert && field.Required && !field.HasDefault)
        {
          bool isNull = value.Type == SqlNodeType.Null;
          if (!isNull && value.Type == SqlNodeType.Constant)
          {
            object constantValue = ((SqlConstant)values[i]).Value;
            isNull = (constantValue == null) || (TreatEmptyStringAsNull && (constantValue is string) && string.IsNullOrEmpty((string)constantValue));
          }
          if (isNull)
            throw new InvalidOperationException(string.Format("Required column '{0}' does not accept NULL values.", column.Name));
        }

        // Recorded so the check after the loop can find required fields absent from the column
        // list.
        if (insert)
          FieldsForInsert.Add(field);
      }

      if (insert)
      {
        // Unlike the per-value check, this test uses Required alone; HasDefault plays no part.
        foreach (ColumnMetadata field in table.Fields)
          if (!FieldsForInsert.Contains(field) && field.Required)
            throw new InvalidOperationException(string.Format("Required column '{0}' is missing.", field.Name));
      }
    }

    /// <summary>
    /// Returns the table's fields not named in columns that are computed or, when checkHasDefault
    /// is true, have a default; null, not an empty list, when there are none. Example: columns
    /// [Name] on a table with computed Total and defaulted Created give [Total, Created] in table
    /// order, or [Total] with checkHasDefault false.
    /// </summary>
    protected static List<ColumnMetadata> GetMissingColumns(ISchemaProvider table, List<SqlColumn> columns, bool checkHasDefault = true)
    {
      HashSet<ColumnMetadata> fieldsContains = new HashSet<ColumnMetadata>();
      for (int i = 0; i < columns.Count; i++)
      {
        SqlColumn column = columns[i];
        ColumnMetadata field = table.GetTable(column.Name);
        fieldsContains.Add(field);
      }

      List<ColumnMetadata> result = null;
      foreach (ColumnMetadata field in table.Fields)
        if (!fieldsContains.Contains(field))
          if (field.Computed || (checkHasDefault && field.HasDefault))
          {
            if (result == null)
              result = new List<ColumnMetadata>();
            result.Add(field);
          }

      return result;
    }

    /// <summary>
    /// Gives a constant's value and null for any other node, so a null result does not tell a NULL
    /// constant from a parameter.
    /// </summary>
    protected object GetConstantValue(SqlNode node)
    {
      object result = null;
      if (node.Type == SqlNodeType.Constant)
        result = ((SqlConstant)node).Value;
      return result;
    }

    /// <summary>
    /// Fills one slot per field from the WHERE tree and succeeds only if the walk succeeds and no
    /// slot is left empty.
    /// </summary>
    private static bool TryGetValues(ColumnMetadata[] fields, SqlNode where, out SqlNode[] values)
    {
      values = new SqlNode[fields.Length];
      if (TryGetValues(where, fields, values))
      {
        SqlNode[] cmp = values;
        return !cmp.Any(u => u == null);
      }
      return false;
    }

    /// <summary>
    /// Walks AND nodes left then right and accepts only equalities between a column, on either
    /// side, and a non-null constant or a parameter. Any other node, such as OR, returns false, as
    /// does a column not among fields or a field bound twice: the second Id = ... finds its slot
    /// full and breaks with result still false.
    /// </summary>
    private static bool TryGetValues(SqlNode sqlNode, ColumnMetadata[] fields, SqlNode[] values)
    {
      if (sqlNode.Type == SqlNodeType.Binary)
      {
        SqlBinary binary = (SqlBinary)sqlNode;
        if (binary.Operation == BinaryOperation.And)
        {
          if (!TryGetValues(binary.Left, fields, values))
            return false;

          return TryGetValues(binary.Right, fields, values);
        }
        if (binary.Operation == BinaryOperation.Equals)
        {
          if (binary.Left.Type == SqlNodeType.Column || binary.Right.Type == SqlNodeType.Column)
          {
            SqlColumn column = null;
            SqlNode node = null;
            if (binary.Left.Type == SqlNodeType.Column)
            {
              column = (SqlColumn)binary.Left;
              node = binary.Right;
            }
            else
            {
              column = (SqlColumn)binary.Right;
              node = binary.Left;
            }
            if ((node.Type == SqlNodeType.Constant && ((SqlConstant)node).Value != null)
                || node.Type == SqlNodeType.Parameter)
            {
              bool result = false;
              for (int i = 0; i < fields.Length; i++)
              {
                // Field names compare case-insensitively under the invariant culture, so ID
                // matches a field named Id.
                if (string.Equals(column.Name, fields[i].Name, System.StringComparison.InvariantCultureIgnoreCase))
                {
                  if (values[i] != null)
                    break;

                  values[i] = node;
                  result = true;
                  break;
                }
              }
              return result;
            }
          }
        }
      }
      return false;
    }
  }
  #endregion
}
