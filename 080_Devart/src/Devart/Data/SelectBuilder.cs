/*
 * Derives from a parsed SQL statement one single-table SELECT per listed schema table, so each
 * table can be queried on its own. CollectSelects walks the statement with TableColumnCollector.
 * That collector starts from an empty SELECT per table and adds every column the statement
 * qualifies with that table's name. It also gathers comparisons against constants into each
 * table's WHERE. A comparison under NOT or OR, or against anything but an equi-join column of
 * another listed table, clears the table's filter and locks it out. BuildResult then types the
 * columns from the schema or falls back to key columns. BuildSelectColumns does the column half
 * for one table, on a copy of an existing select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal static class SelectBuilder
  {
    internal static List<SqlSelect> CollectSelects(IColumnCollection schema, SqlNode statement, List<ISchemaProvider> tables)
    {
      using (TableColumnCollector collector = new TableColumnCollector(schema, tables))
      {
        collector.Visit(statement);

        return collector.BuildResult();
      }
    }

    internal static SqlSelect BuildSelectColumns(IColumnCollection schema, SqlSelect select, ISchemaProvider table)
    {
      // The clone keeps the input's other clauses, but its column list is emptied and refilled
      // with columns of the table found anywhere in the original select.
      SqlSelect result = (SqlSelect)select.Clone();
      result.Columns.Clear();

      using (ColumnCollector collector = new ColumnCollector(schema, table, result))
      {
        collector.Visit(select);

        return collector.BuildColumns();
      }
    }

    private sealed class TableColumnCollector : SqlVisitor
    {
      private IColumnCollection schema;
      /// <summary>
      /// Keys are table names, upper-cased with ToUpper unless the schema is case-sensitive; every
      /// lookup by a column's TableName normalizes the same way.
      /// </summary>
      private Dictionary<string, SqlSelect> selectsByName;
      private Dictionary<SqlSelect, ISchemaProvider> tablesBySelect;
      private Dictionary<SqlSelect, HashSet<string>> columnNamesBySelect;
      /// <summary>
      /// Selects whose filter has been dropped; once a select is here it never gets a filter again
      /// for the rest of the walk.
      /// </summary>
      private HashSet<SqlSelect> unfilteredSelects;
      /// <summary>
      /// True while inside a CASE; comparisons there neither add nor drop filters.
      /// </summary>
      private bool inCase;
      /// <summary>
      /// Replaced by a fresh instance on entering each SELECT or UNION and restored on leaving, so
      /// NOT or OR nesting in an outer query does not carry into a subquery.
      /// </summary>
      private VisitState state;
      private bool caseSensitive;

      internal TableColumnCollector(IColumnCollection schemaCollection, List<ISchemaProvider> tables)
      {
        schema = schemaCollection;
        unfilteredSelects = new HashSet<SqlSelect>();
        selectsByName = new Dictionary<string, SqlSelect>(tables.Count);
        tablesBySelect = new Dictionary<SqlSelect, ISchemaProvider>(tables.Count);
        columnNamesBySelect = new Dictionary<SqlSelect, HashSet<string>>();
        // The schema must be a SchemaObjectCache, since the cast here is how the case setting is
        // read.
        caseSensitive = ((SchemaObjectCache)schemaCollection).IsCaseSensitive();
        InitData(tables);
      }

      public override void Dispose()
      {
        schema = null;
        selectsByName = null;
        tablesBySelect = null;
        columnNamesBySelect = null;
        unfilteredSelects = null;
      }


      internal List<SqlSelect> BuildResult()
      {
        List<SqlSelect> result = new List<SqlSelect>(selectsByName.Count);
        foreach (KeyValuePair<SqlSelect, ISchemaProvider> pair in tablesBySelect)
        {
          // A table that had none of its columns named gets its primary key columns, or its first
          // field when it has no key, so its SELECT still has a column list.
          if (pair.Key.HasColumns)
          {
            foreach (SqlColumn column in pair.Key.Columns)
            {
              // The owner alias is cleared because the per-table SELECT reads the table directly;
              // the type comes from the schema's metadata for that column.
              column.OwnerAlias = null;
              column.ColumnType = TypeMapper.ToSqlDataType(pair.Value.GetTable(column.Name).DbType);
            }
          }
          else
          {
            var keyFields = pair.Value.Fields.Where(field => field.Primary).ToList();
            if (keyFields.Count == 0)
              keyFields.Add(pair.Value.Fields.First());

            foreach (ColumnMetadata field in keyFields)
            {
              SqlColumn column = new SqlColumn();
              column.Name = field.Name;
              column.ColumnType = TypeMapper.ToSqlDataType(field.DbType);
              column.TableName = pair.Value.Name;
              pair.Key.AddColumn(column);
            }
          }

          result.Add(pair.Key);
        }
        return result;
      }

      internal override void VisitColumn(SqlColumn expr)
      {
        if (!string.IsNullOrEmpty(expr.TableName))
        {
          SqlSelect select;
          // Columns without a table name, or naming a table not in the list, add nothing here but
          // are still visited below.
          if (selectsByName.TryGetValue(caseSensitive ? expr.TableName : expr.TableName.ToUpper(), out select))
          {

            HashSet<string> columnNames;
            if (!columnNamesBySelect.TryGetValue(select, out columnNames))
              columnNamesBySelect[select] = columnNames = new HashSet<string>();

            // Duplicates are detected by upper-cased name whatever the case setting, so a.Id and
            // a.ID add a single column, keeping the first spelling.
            string columnName = expr.Name.ToUpper();
            if (columnNames.Add(columnName))
              select.AddColumn((SqlColumn)expr.Clone());
          }
        }

        base.VisitColumn(expr);
      }

      internal override void VisitSelect(SqlSelect expr)
      {
        VisitState previousState = state;
        state = new VisitState();

        base.VisitSelect(expr);

        state = previousState;
      }

      internal override void VisitUnion(SqlUnion expr)
      {
        VisitState previousState = state;
        state = new VisitState();

        base.VisitUnion(expr);

        state = previousState;
      }

      internal override void VisitJoin(SqlJoin expr)
      {
        // Both join inputs are visited before the condition, and InJoinCondition is set only
        // around the condition.
        Visit(expr.Right);
        Visit(expr.Left);
        if (expr.Condition != null)
        {
          state.InJoinCondition = true;
          Visit(expr.Condition);
          state.InJoinCondition = false;
        }

        base.VisitJoin(expr);
      }

      internal override void VisitUnary(SqlUnary expr)
      {
        // Depth counts enclosing NOTs and ORs; a comparison under either cannot be pushed down as a
        // plain filter.
        if (expr.Operation == UnaryOperation.Not)
          state.Depth++;

        base.VisitUnary(expr);

        if (expr.Operation == UnaryOperation.Not)
          state.Depth--;
      }

      internal override void VisitBinary(SqlBinary expr)
      {
        bool isComparison = false;
        switch (expr.Operation)
        {
        case BinaryOperation.LessThan:
        case BinaryOperation.LessThanOrEquals:
        case BinaryOperation.NotEquals:
        case BinaryOperation.GreaterThan:
        case BinaryOperation.GreaterThanOrEquals:
        case BinaryOperation.Equals:
          isComparison = true;
          break;
        }

        // Three cases. A column compared with a constant is used as written. A constant compared
        // with a column has its operator reversed, so 5 < t.a becomes t.a > 5. A column compared
        // with anything else goes to the overload that may drop filters.
        if (isComparison && !inCase)
          if (expr.Left.Type == SqlNodeType.Column)
            if (expr.Right.Type == SqlNodeType.Constant)
              GetColumnContext((SqlColumn)expr.Left, (SqlConstant)expr.Right, expr.Operation);
            else
              GetColumnContext((SqlColumn)expr.Left, expr.Right, expr.Operation);
          else if (expr.Right.Type == SqlNodeType.Column)
            if (expr.Left.Type == SqlNodeType.Constant)
              GetColumnContext((SqlColumn)expr.Right, (SqlConstant)expr.Left, ReverseOperation(expr.Operation));
            else
              GetColumnContext((SqlColumn)expr.Right, expr.Left, expr.Operation);


        // Comparisons were already handled above at the current depth, so an OR only raises the
        // depth its operands see. Example: in t.a = 1 OR t.b = 2 both comparisons are visited at
        // Depth 1, so t loses its filter.
        if (expr.Operation == BinaryOperation.Or)
          state.Depth++;

        base.VisitBinary(expr);

        if (expr.Operation == BinaryOperation.Or)
          state.Depth--;
      }

      internal override void VisitCase(SqlCase expr)
      {
        // Only the outermost CASE sets and clears the flag, so leaving a nested CASE does not end
        // the outer one.
        if (!inCase)
        {
          inCase = true;
          base.VisitCase(expr);
          inCase = false;
        }
        else
          base.VisitCase(expr);
      }

      private void InitData(List<ISchemaProvider> tables)
      {
        foreach (ISchemaProvider table in tables)
        {
          SqlSelect select = new SqlSelect();
          SqlTable from = new SqlTable();
          from.Name = table.Name;
          select.From = from;
          // Add throws if two tables have the same normalized name.
          selectsByName.Add(caseSensitive ? table.Name : table.Name.ToUpper(), select);
          tablesBySelect.Add(select, table);
        }
      }

      private void GetColumnContext(SqlColumn column, SqlConstant constant, BinaryOperation operation)
      {
        if (!string.IsNullOrEmpty(column.TableName))
        {
          SqlSelect select;
          // Once a select is in unfilteredSelects, every later comparison on it is skipped.
          if (selectsByName.TryGetValue(caseSensitive ? column.TableName : column.TableName.ToUpper(), out select) && !unfilteredSelects.Contains(select))
          {
            // Under NOT or OR the table is marked unfiltered and loses its filter, since such a
            // condition cannot be pushed down as written.
            if (state.Depth > 0)
            {
              if (!unfilteredSelects.Add(select))
                return;

              select.Where = null;
              return;
            }

            // A fresh column and constant are built so the filter shares no nodes with the
            // statement being walked.
            SqlColumn filterColumn = new SqlColumn();
            filterColumn.Name = column.Name;
            filterColumn.TableName = column.TableName;

            SqlConstant filterValue = new SqlConstant();
            filterValue.Value = constant.Value;
            filterValue.ValueType = constant.ValueType;

            SqlBinary condition = new SqlBinary();
            condition.Operation = operation;
            condition.Left = filterColumn;
            condition.Right = filterValue;

            // Comparisons on one table are joined with OR, so the filter keeps every row that any
            // of them could match. Example: t.a = 1 AND t.a > 5 at top level gives WHERE (t.a = 1)
            // OR (t.a > 5).
            if (select.Where != null)
            {
              SqlBinary combined = new SqlBinary();
              combined.Operation = BinaryOperation.Or;
              combined.Left = select.Where;
              combined.Right = condition;

              select.Where = combined;
            }
            else
              select.Where = condition;
          }
        }
      }

      private void GetColumnContext(SqlColumn column, SqlNode other, BinaryOperation operation)
      {
        if (!string.IsNullOrEmpty(column.TableName))
        {
          SqlSelect select;
          if (selectsByName.TryGetValue(caseSensitive ? column.TableName : column.TableName.ToUpper(), out select) && !unfilteredSelects.Contains(select))
          {
            // The filter survives only for column = column where the other column belongs to a
            // different listed table. For example, a.id = b.aid keeps both filters, but a.x =
            // f(b.y), a.x = a.y or a comparison with an unlisted table's column drops a's filter.
            bool dropFilter = true;
            SqlSelect otherSelect = null;
            if (other.Type == SqlNodeType.Column)
            {
              SqlColumn otherColumn = (SqlColumn)other;
              // Table names are compared ignoring case under the current culture here, whatever
              // the schema's setting. A non-equality between two listed tables, such as a.x > b.y,
              // finds otherSelect and so drops both tables' filters.
              if (!string.IsNullOrEmpty(otherColumn.TableName) && !string.Equals(column.TableName, otherColumn.TableName, StringComparison.CurrentCultureIgnoreCase))
                dropFilter = !selectsByName.TryGetValue(caseSensitive ? otherColumn.TableName : otherColumn.TableName.ToUpper(), out otherSelect) || operation != BinaryOperation.Equals;
            }

            if (dropFilter)
            {
              unfilteredSelects.Add(select);
              select.Where = null;
              if (otherSelect != null)
              {
                unfilteredSelects.Add(otherSelect);
                otherSelect.Where = null;
              }
            }
          }
        }
      }

      private static BinaryOperation ReverseOperation(BinaryOperation operation)
      {
        switch (operation)
        {
        case BinaryOperation.LessThan:
          return BinaryOperation.GreaterThan;
        case BinaryOperation.LessThanOrEquals:
          return BinaryOperation.GreaterThanOrEquals;
        case BinaryOperation.GreaterThan:
          return BinaryOperation.LessThan;
        case BinaryOperation.GreaterThanOrEquals:
          return BinaryOperation.LessThanOrEquals;
        default:
          return operation;
        }
      }

      private sealed class VisitState
      {
        /// <summary>
        /// Number of NOT and OR nodes enclosing the current point within the current query.
        /// </summary>
        internal int Depth;
        internal bool InJoinCondition;
      }
    }

    /// <summary>
    /// Gathers columns like TableColumnCollector but for a single table and without filters; table
    /// names match ordinally, ignoring case unless the schema is case-sensitive.
    /// </summary>
    private sealed class ColumnCollector : SqlVisitor
    {
      private IColumnCollection schema;
      private ISchemaProvider table;
      private HashSet<string> columnNames;
      private SqlSelect select;

      internal ColumnCollector(IColumnCollection schemaCollection, ISchemaProvider sourceTable, SqlSelect targetSelect)
      {
        schema = schemaCollection;
        table = sourceTable;
        columnNames = new HashSet<string>();
        select = targetSelect;
      }

      public override void Dispose()
      {
        schema = null;
        table = null;
        columnNames = null;
      }

      internal SqlSelect BuildColumns()
      {
        if (select.HasColumns)
        {
          foreach (SqlColumn column in select.Columns)
          {
            column.OwnerAlias = null;
            column.ColumnType = TypeMapper.ToSqlDataType(table.GetTable(column.Name).DbType);
          }
        }
        else
        {
          // Same fallback as BuildResult: primary key columns, otherwise the first field.
          var keyFields = table.Fields.Where(field => field.Primary).ToList();
          if (keyFields.Count == 0)
            keyFields.Add(table.Fields.First());

          foreach (ColumnMetadata field in keyFields)
          {
            SqlColumn column = new SqlColumn();
            column.Name = field.Name;
            column.ColumnType = TypeMapper.ToSqlDataType(field.DbType);
            column.TableName = table.Name;
            select.AddColumn(column);
          }
        }

        return select;
      }

      internal override void VisitColumn(SqlColumn expr)
      {
        // Only columns that name this collector's table are added.
        if (!string.IsNullOrEmpty(expr.TableName) && string.Equals(expr.TableName, table.Name, ((SchemaObjectCache)schema).IsCaseSensitive() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
        {
          string columnName = expr.Name.ToUpper();
          if (columnNames.Add(columnName))
            select.AddColumn((SqlColumn)expr.Clone());
        }

        base.VisitColumn(expr);
      }
    }
  }
}
