/*
 * Reads result sets, reporting Time columns as TimeSpan and adding base table details to the
 * schema table. After the base schema table is filled, the command text is parsed again. Only a
 * SELECT whose FROM is a single named table updates the rows. Any parse failure or other statement
 * shape leaves the base schema unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Data.Expressions;
using System.Linq;

namespace Devart.Data.BigQuery
{
  internal sealed class SchemaReader : ResultSetDataReaderBase
  {
    internal SchemaReader(BigQueryCommand command, Devart.Data.IDataRecordReader resultSet, CommandBehavior behavior)
      : 
      base(command, resultSet, behavior)
    {
    }
    protected override Type GetClrType(DbType dbType)
    {
      if (dbType == DbType.Time)
      {
        return typeof(TimeSpan);
      }
      else
      {
        return base.GetClrType(dbType);
      }
    }
    protected override void FillSchemaTable(DataTable table)
    {
      base.FillSchemaTable(table);
      SqlNode statement = null;
      Devart.Data.Internal.Parser.BlockAwareLexer lexer;
      Devart.Data.Internal.Parser.SqlParserBase parser;
      try
      {
        lexer = new Devart.Data.Internal.Parser.BlockAwareLexer();
        parser = new global::SqlExpressionParser(lexer);
        // Backquotes are turned into double quotes before parsing, so `ds.orders` reaches the
        // parser as "ds.orders".
        lexer.SetFullText(commandText.Replace('`', '"'));
        if (parser.Parse(false))
        {
          statement = parser.GetSqlNode();
        }
      }
      catch (Exception)
      {
        return;
      }

      if (!(statement is SqlSelect))
      {
        return;
      }

      if (!(((SqlSelect)statement).From is SqlTable))
      {
        return;
      }

      // These three columns are writable only while the rows are updated and are set read-only
      // again afterwards.
      table.Columns[SchemaTableColumn.IsExpression].ReadOnly = false;
      table.Columns[SchemaTableColumn.BaseTableName].ReadOnly = false;
      table.Columns[SchemaTableColumn.BaseSchemaName].ReadOnly = false;
      table.BeginLoadData();
      SqlTable source = (SqlTable)((SqlSelect)statement).From;
      if (!source.IsDefiningQuery && !string.IsNullOrEmpty(source.Name))
      {
        foreach (DataRow row in table.Rows)
        {
          // Schema rows are matched to select-list columns by alias against ColumnName. A row with
          // no matching alias goes to the base-table branch.
          SqlColumn column = ((SqlSelect)statement).Columns.FirstOrDefault(delegate(SqlColumn candidate) { return candidate.Alias == (string)row[SchemaTableColumn.ColumnName]; });
          if (column != null && column.IsExpression)
          {
            row[SchemaTableColumn.IsExpression] = true;
          }
          else
          {
            // A qualified name such as "ds.orders" gives schema "ds" and table "orders". An
            // unqualified "orders" takes its schema from the connection's data set id when that id
            // is not empty.
            string[] nameParts = source.Name.Split('.');
            if (nameParts.Length > 1)
            {
              row[SchemaTableColumn.BaseSchemaName] = nameParts[0];
              row[SchemaTableColumn.BaseTableName] = nameParts[1];
            }
            else
            {
              if (!string.IsNullOrEmpty(((ConnectionSettings)connection.GetOptions()).GetDataSetId()))
              {
                row[SchemaTableColumn.BaseSchemaName] = ((ConnectionSettings)connection.GetOptions()).GetDataSetId();
              }

              row[SchemaTableColumn.BaseTableName] = nameParts[0];
            }
          }
        }
      }

      table.EndLoadData();
      table.Columns[SchemaTableColumn.IsExpression].ReadOnly = true;
      table.Columns[SchemaTableColumn.BaseTableName].ReadOnly = true;
      table.Columns[SchemaTableColumn.BaseSchemaName].ReadOnly = true;
      // AcceptChanges turns the edits into the rows' original values, so the table reports no
      // pending changes.
      table.AcceptChanges();
    }
  }
}
