/*
 * Rewrites a SQL expression tree, replacing table names found in a lookup map and turning DateTime
 * constants into local time unless dates are already local. Rename builds a TableRenameVisitor for
 * one pass and disposes it afterwards, dropping its map.
 */
namespace Devart.Data
{
  using System.Collections.Generic;
  using System;
  using Devart.Data.Expressions;

  internal static class SqlTableRenamer
  {
    internal static SqlNode Rename(SqlNode expression, Dictionary<string, string> changeTableNames, bool datesAreLocal, bool caseSensitive)
    {
      using (var visitor = new TableRenameVisitor(changeTableNames, datesAreLocal, caseSensitive))
        return visitor.Visit(expression);
    }

    private sealed class TableRenameVisitor : SqlRewriter
    {
      private Dictionary<string, string> _changeTableNames;
      bool _datesAreLocal, _caseSensitive;

      internal TableRenameVisitor(Dictionary<string, string> changeTableNames, bool datesAreLocal, bool caseSensitive)
      {
        _changeTableNames = changeTableNames;
        _datesAreLocal = datesAreLocal;
        _caseSensitive = caseSensitive;
      }

      public override void Dispose()
      {
        _changeTableNames = null;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        if (!expr.IsDefiningQuery)
        {
          string newName;
          // Without case sensitivity the name is upper-cased before lookup, so keys must be upper
          // case: key "ORDERS" matches table "Orders". Defining-query tables keep their names.
          if (_changeTableNames.TryGetValue(_caseSensitive ? expr.Name : (expr.Name.ToUpper()), out newName))
          {
            SqlTable ret = (SqlTable)expr.Clone();
            ret.Name = newName;
            return ret;
          }
        }

        return base.VisitTable(expr);
      }

      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        SqlConstant result = new SqlConstant();
        result.ValueType = expr.ValueType;

        // Each constant is copied into a new node; with _datesAreLocal false a DateTime value
        // passes through ToLocalTime.
        if (expr.ValueType == SqlDataType.DateTime && !_datesAreLocal)
          result.Value = ((DateTime)expr.Value).ToLocalTime();
        else
          result.Value = expr.Value;
        return result;
      }
    }
  }
}
