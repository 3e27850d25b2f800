/*
 * Shared base for DML statements that run against one table. The constructor fetches the table
 * schema by name, and subclasses reach it through GetTable. They use it to check INSERT/UPDATE
 * column lists against column flags, to list computed or defaulted columns, and to build key
 * conditions. For update/delete statements, PrepareReturning reduces RETURNING to the primary keys
 * and builds a SELECT that fetches the requested columns by those keys. BuildRowSelect turns a
 * WHERE into a key equality condition, either from key values read straight from the WHERE or
 * through an inner SELECT that supplies them.
 */
namespace Devart.Data
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using Devart.Data.Expressions;

  /// <summary>
  /// Base for DML commands.
  /// </summary>
  internal abstract class DmlCommandBase<TConnection, TCommand> : StatementBase<TConnection>
      where TConnection : Connection
      where TCommand : Expressions.SqlDmlStatement
  {
    /// <summary>
    /// Table schema.
    /// </summary>
    private EntityBase tableDef;

    /// <summary>
    /// Subclasses turn the parsed statement into the provider command that actually gets executed.
    /// </summary>
    protected abstract Command CreateCommand(TCommand sourceCommand);

    internal DmlCommandBase(TConnection connection, TCommand t_cmd) : base(connection, null)
    {
      // The schema is looked up once, by the table name of the parsed statement, and kept for the
      // life of the command.
      tableDef = Connection.FetchTable(t_cmd.Table.Name);
    }

    /// <summary>
    /// Table schema.
    /// </summary>
    protected EntityBase GetTable()
    {
      return tableDef;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Drops the schema reference so a disposed command no longer holds the table metadata.
        tableDef = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Both hooks default to true; overrides can turn off the separate returning SELECT, or stop
    /// treating empty string constants as NULL in ValidateDmlColumns.
    /// </summary>
    protected virtual bool UseReturning() { return true; }
    protected virtual bool EmptyStringIsNull() { return true; }

    /// <summary>
    /// Get primary key fields.
    /// </summary>
    /// <returns>Returns selected fields.</returns>
    protected virtual ColumnBase[] GetPrimaryColumns(EntityBase tableDef)
    {
      // Columns come back in schema order; an entity without primary columns gives an empty array.
      return tableDef.Fields.Where(p => p.Primary).ToArray();
    }

    protected virtual List<ColumnBase> GetOutputColumns(EntityBase table, SqlDmlStatement cmd)
    {
      // The default of null means no extra output columns; subclasses may supply them.
      return null;
    }

    /// <summary>
    /// Prepare RETURNING clause of update/delete command.
    /// </summary>
    /// <param name="cmd"><see cref="SqlUpdateStatementBase"/> update/delete command</param>
    /// <param name="returningFields">Stores returned fields.</param>
    /// <returns>Returns created <see cref="SqlSelect"/> to fetch new values, or null.</returns>
    protected SqlSelect PrepareReturning(SqlUpdateStatementBase cmd, out FieldCollection returningFields)
    {
      // Maps the requested RETURNING columns onto schema fields so each one's key flag can be
      // checked.
      returningFields = SqlTypeMapper.BuildColumns(GetTable(), cmd.Returning.Columns);
      // A separate SELECT is needed only when some requested column is not a key; if all are keys,
      // the DML's own RETURNING yields them and null is returned.
      if (UseReturning() && returningFields.Any(p => !p.IsKey))
      {
        // The SELECT is cloned from the RETURNING list here, before that list is cleared below; in
        // the other order it would lose the requested columns.
        SqlSelect newCmd = BuildReturningSelect(cmd, GetTable());
        cmd.Returning.Columns.Clear();

        foreach (ColumnBase field in GetTable().Fields.Where(p => p.Primary))
        {
          // The DML now returns just the primary keys, each aliased "p_" plus its name, matching
          // the parameter names in the SELECT's WHERE; for key Id this gives returning column Id
          // AS p_Id and condition p_Id = Id.
          cmd.Returning.Columns.Add(new SqlColumn() { Name = field.Name, Alias = "p_" + field.Name, ColumnType = SqlTypeMapper.ToSqlDataType(field.DbType) });
        }

        return newCmd;
      }

      return null;
    }

    protected static SqlSelect BuildReturningSelect(SqlUpdateStatementBase cmd, EntityBase tableDef)
    {
      // Works on a clone so the statement's own RETURNING node is left unchanged.
      var select = (SqlSelect)cmd.Returning.Clone();

      var conds = new List<SqlBinary>();
      foreach (var primary in tableDef.Fields.Where(p => p.Primary))
      {
        var cond = new SqlBinary
        {
          Operation = BinaryOperation.Equals,
          Left = new SqlParameter("p_" + primary.Name, SqlTypeMapper.ToSqlDataType(primary.DbType)),
          Right = new SqlColumn() { Name = primary.Name, Alias = primary.Name }
        };
        conds.Add(cond);
      }
      // One equality per primary key, all joined with AND.
      select.Where = CreateWhere(conds, BinaryOperation.And, 0);

      return select;
    }

    private static SqlBinary CreateWhere(List<SqlBinary> conds, BinaryOperation op, int ndx)
    {
      // Builds a right-nested chain from ndx onward: for conditions a, b, c it returns a AND (b
      // AND c), and the last condition is returned as is.
      if (ndx >= conds.Count - 1)
        return conds[ndx];
      
      return new SqlBinary
      {
        Operation = op,
        Left = conds[ndx],
        Right = CreateWhere(conds, op, ndx + 1)
      };
    }

    /// <summary>
    /// Create condition statement for update/delete-like commands.
    /// </summary>
    /// <param name="keyFields">Primary keys.</param>
    /// <param name="select">Select to fetch key values, or null.</param>
    /// <returns>Returns created <see cref="SqlNode"/> node.</returns>
    protected static SqlNode BuildRowSelect(SqlTable fromTable, SqlNode where, ColumnBase[] keyFields, Dictionary<string, ColumnBase> addCols, CommandContext fixer, out SqlSelect select)
    {
      // usePars stays true unless every key value can be read straight from the WHERE; in that
      // case no inner select has to supply them.
      var usePars = true;
      var paramNames = new string[keyFields.Length];
      SqlNode[] values = null;
      if (where != null)
      {
        values = new SqlNode[keyFields.Length];
        // This succeeds only if the WHERE is an AND of key equalities with non-null constants or
        // parameters that covers every key.
        if (KeyValues(keyFields, where, out values))
        {
          for (int i = 0; i < values.Length; i++)
          {
            string name = null;
            // A constant gets a fresh parameter name ("_" plus a GUID in hex) and is registered in
            // the fixer with the key's DbType, so the condition uses parameters throughout; a
            // parameter keeps its own name.
            if (values[i].Type == SqlNodeType.Constant)
            {
              name = "_" + Guid.NewGuid().ToString("N");
              fixer.Add(name, keyFields[i].DbType, ((SqlConstant)values[i]).Value);
            }
            else
              name = ((SqlParameter)values[i]).Name;
            paramNames[i] = name;
          }
          usePars = false;
        }
      }
      
      // Extra columns in addCols also force the inner select, even when the key values came
      // straight from the WHERE.
      var useInnerSelect = addCols != null && addCols.Count > 0;
      select = null;
      if (usePars || useInnerSelect)
      {
        // The select reads from clones of the table and the WHERE, so it shares no nodes with the
        // caller's statement.
        select = new SqlSelect() { From = (SqlTable)fromTable.Clone() };
        if (where != null)
          select.Where = (SqlNode)where.Clone();
        if (usePars)
        {
          for (int i = 0; i < keyFields.Length; i++)
          {
            var key = keyFields[i];
            var name = paramNames[i];

            // A key without a name from the WHERE step gets a generated one; the select's column
            // alias and the condition's parameter share it, which is how selected key values feed
            // the condition.
            if (name == null)
              paramNames[i] = name = "_" + Guid.NewGuid().ToString("N");
            select.AddColumn(new SqlColumn { Name = key.Name, Alias = name, TableName = key.Parent.Name });
          }
        }
        if (addCols != null)
          foreach (var kvp in addCols)
            select.AddColumn(new SqlColumn { Name = kvp.Value.Name, Alias = kvp.Key, TableName = kvp.Value.Parent.Name });
      }

      // Builds key1 = @n1 AND key2 = @n2, nested to the left; for keys Id and Region this is (Id =
      // @a) AND (Region = @b), and with no keys null is returned.
      SqlNode cond = null;
      for (int i = 0; i < keyFields.Length; i++)
      {
        var key = keyFields[i];
        var currCond = new SqlBinary
        {
          Left = new SqlColumn {Name = key.Name, TableName = key.Parent.Name},
          Operation = BinaryOperation.Equals,
          Right = new SqlParameter(paramNames[i], SqlTypeMapper.ToSqlDataType(key.DbType))
        };
        if (cond == null)
          cond = currCond;
        else
          cond = new SqlBinary(BinaryOperation.And, cond, currCond);
      }

      return cond;
    }

    protected static void ValidateReturning(EntityBase table, SqlSelect select)
    {
      // Only a RETURNING that reads plain columns of the DML's own table is accepted; a FROM that
      // is not a table, or any WHERE, GROUP BY, ORDER BY, DISTINCT or LIMIT, raises
      // NotSupportedException.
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

      var tableNode = (SqlTable)select.From;
      // Table names are compared case-insensitively using the current culture.
      if (!String.Equals(tableNode.Name, table.Name, StringComparison.CurrentCultureIgnoreCase))
        throw new NotSupportedException("RETURNING table name does not match table name used in DML statement.");

      bool usePars = true;
      foreach (SqlColumn col in select.Columns)
      {
        // Each column must be a plain name, either unqualified or qualified with the DML table's
        // name.
        if (col.IsExpression || (!String.IsNullOrEmpty(col.TableName) && !String.Equals(col.TableName, table.Name, StringComparison.CurrentCultureIgnoreCase)))
          throw new NotSupportedException("RETURNING clause is not supported. Reason: invalid column.");
        var field = table.FindField(col.Name);
        usePars &= field.Primary;
      }
    }

    protected void ValidateDmlColumns(EntityBase fields, List<SqlColumn> columns, List<SqlNode> values, bool insertMode)
    {
      // Columns and values are paired by index, so both lists must exist and have the same length.
      if (columns == null || values == null || columns.Count != values.Count)
        throw new InvalidOperationException("DML statement is not supported. Number of columns does not match with number of values.");

      var mode = insertMode ? "INSERT" : "UPDATE";
      HashSet<ColumnBase> used = null;
      // Only INSERT tracks which columns were given, so that required columns left out can be
      // found afterwards.
      if (insertMode)
        used = new HashSet<ColumnBase>();

      // A column passes only if its flags hold CanInsert for INSERT or CanUpdate for UPDATE.
      var mask = insertMode ? ColumnFlags.CanInsert : ColumnFlags.CanUpdate;

      for (int i = 0; i < columns.Count; i++)
      {
        var argCol = columns[i];
        var argVal = values[i];
        // A value must be NULL, a literal or a parameter; expressions are rejected.
        var isValue = argVal.Type == SqlNodeType.Null || argVal.Type == SqlNodeType.Constant || argVal.Type == SqlNodeType.Parameter;
        if (!isValue || argCol.IsExpression)
          throw new NotSupportedException(String.Format("'{0}' statement does not support expressions as values.", mode));

        if (!fields.ContainsField(argCol.Name))
          throw new InvalidOperationException(String.Format("Unknown column '{0}'.", argCol.Name));

        var col = fields.FindField(argCol.Name);
        if ((col.Flags & mask) != mask)
          throw new InvalidOperationException(String.Format("Column '{0}' is read-only and cannot be used in the '{1}' statement.", argCol.Name, mode));

        // A date or datetime literal aimed at a string column is turned back into its original
        // text, so the text is stored as written rather than as a parsed date; this happens only
        // when that original text is non-empty.
        if (argVal.Type == SqlNodeType.Constant && col.DbType == DbType.String)
        {
          var val = (SqlConstant)argVal;
          if (val.ValueType == SqlDataType.DateTime || val.ValueType == SqlDataType.Date)
            if (!String.IsNullOrEmpty(val.OriginalValue))
            {
              val.Value = val.OriginalValue;
              val.ValueType = SqlDataType.String;
            }
        }

        // A NULL node, a null constant or, when EmptyStringIsNull is true, an empty string
        // constant all count as NULL; parameters are not checked, since their values are unknown
        // here.
        if (col.Nullable == false)
        {
          bool isNull = argVal.Type == SqlNodeType.Null;
          if (!isNull && argVal.Type == SqlNodeType.Constant)
          {
            object val = ((SqlConstant)argVal).Value;
            isNull = val == null || (EmptyStringIsNull() && val is string && String.IsNullOrEmpty((string)val));
          }
          if (isNull)
            throw new InvalidOperationException(String.Format("Column '{0}' does not accept NULL values.", argCol.Name));
        }

        // On INSERT, required columns without a default get the same NULL test.
        if (insertMode && col.Required && !col.HasDefault)
        {
          bool isNull = argVal.Type == SqlNodeType.Null;
          if (!isNull && argVal.Type == SqlNodeType.Constant)
          {
            object val = ((SqlConstant)argVal).Value;
            isNull = val == null || (EmptyStringIsNull() && val is string && String.IsNullOrEmpty((string)val));
          }
          if (isNull)
            throw new InvalidOperationException(String.Format("Required column '{0}' does not accept NULL values.", argCol.Name));
        }

        if (insertMode)
          used.Add(col);
      }

      // Every required field of the table must appear in the INSERT column list.
      if (insertMode)
      {
        foreach (var field in fields.Fields)
          if(!used.Contains(field))
            if (field.Required)
              throw new InvalidOperationException(String.Format("Required column '{0}' is missing.", field.Name));
      }
    }

    /// <summary>
    /// Collects the fields missing from columns that are computed or, when useDefaults is true,
    /// have a default; it returns null rather than an empty list when there are none.
    /// </summary>
    protected static List<ColumnBase> GetMissingColumns(EntityBase fields, List<SqlColumn> columns, bool useDefaults = true)
    {
      var cols = new HashSet<ColumnBase>();
      for (int i = 0; i < columns.Count; i++)
      {
        var col = columns[i];
        var field = fields.FindField(col.Name);
        cols.Add(field);
      }

      List<ColumnBase> defaultFields = null;
      foreach (var field in fields.Fields)
        if (!cols.Contains(field))
          if (field.Computed || (useDefaults && field.HasDefault))
          {
            if (defaultFields == null)
              defaultFields = new List<ColumnBase>();
            defaultFields.Add(field);
          }
      return defaultFields;
    }

    /// <summary>
    /// Returns the value for a constant node and null for any other node, so a null result does not
    /// tell a NULL literal from a non-constant.
    /// </summary>
    protected object GetConstantValue(SqlNode crit)
    {
      object value = null;
      if (crit.Type == SqlNodeType.Constant)
        value = ((SqlConstant)crit).Value;
      return value;
    }

    private static bool KeyValues(ColumnBase[] keyFields, SqlNode where, out SqlNode[] values)
    {
      // Fills values in keyFields order; this succeeds only if the WHERE walk succeeds and every
      // key received a value.
      values = new SqlNode[keyFields.Length];
      return KeyValues(where, keyFields, values) && !values.Any(p => p == null);
    }

    private static bool KeyValues(SqlNode where, ColumnBase[] keys, SqlNode[] values)
    {
      // Walks the WHERE tree: AND recurses into both sides, and only Equals between a column and a
      // non-null constant or a parameter counts, with the column on either side; OR, other
      // operators and column-to-column tests fail.
      if (where.Type == SqlNodeType.Binary)
      {
        var bin = (SqlBinary)where;
        if (bin.Operation == BinaryOperation.And)
        {
          if (!KeyValues(bin.Left, keys, values))
            return false;
          return KeyValues(bin.Right, keys, values);
        }
        if (bin.Operation == BinaryOperation.Equals)
        {
          if (bin.Left.Type == SqlNodeType.Column || bin.Right.Type == SqlNodeType.Column)
          {
            SqlColumn sqlCol = null;
            SqlNode sqlArg = null;
            if (bin.Left.Type == SqlNodeType.Column)
            {
              sqlCol = (SqlColumn)bin.Left;
              sqlArg = bin.Right;
            }
            else
            {
              sqlCol = (SqlColumn)bin.Right;
              sqlArg = bin.Left;
            }
            if (sqlArg.Type == SqlNodeType.Constant && ((SqlConstant)sqlArg).Value != null
              || sqlArg.Type == SqlNodeType.Parameter)
            {
              var used = false;
              for (int i = 0; i < keys.Length; i++)
              {
                // Key names match case-insensitively; the match fails if the key was already
                // filled by an earlier equality or if the column is not a key.
                if (String.Equals(sqlCol.Name, keys[i].Name, StringComparison.InvariantCultureIgnoreCase))
                {
                  if (values[i] != null)
                    break;
                  values[i] = sqlArg;
                  used = true;
                  break;
                }
              }
              return used;
            }
          }
        }
      }
      return false;
    }
  }
}
