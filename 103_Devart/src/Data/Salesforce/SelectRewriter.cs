/*
 * Rewrites a parsed SELECT tree into a reduced form that keeps only the constructs it accepts, and
 * returns null when any part cannot be expressed. RewriteSelect drives a JoinEliminationRewriter.
 * This visitor rebuilds each node and rejects an unsupported one by returning null, and that null
 * propagates up to the select. Joins are not kept: VisitJoin only collects them. After the clauses
 * are visited, ConvertJoins turns each join's key equality into a relationship lookup, ANDs the
 * join's other predicates into WHERE, and FixUpColumns rewrites the owner aliases of recorded
 * columns to relation names. The visitor keeps mutable state across one select (clause flags,
 * OR/NOT depth, recorded join keys and columns), so a retry needs Reset first.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Devart.Common;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Internal.PartnerService;
using Devart.Data.Salesforce;

namespace Devart.Data.Salesforce
{
  internal static class SelectRewriter
  {
    /// <summary>
    /// Returns the rewritten select, or null when it cannot be rewritten. With tryRemoveWhere
    /// false, one attempt is made on the select itself. With it true, only a select whose From is a
    /// single table is tried: it is cloned, and if the first attempt fails and there is a WHERE,
    /// the clone's WHERE is cleared and one more attempt runs. At most two attempts run, and a
    /// second-attempt result has no WHERE.
    /// </summary>
    internal static SqlSelect RewriteSelect(IColumnCollection connection, SqlSelect select, bool tryRemoveWhere)
    {
      if (!tryRemoveWhere)
      {
        using (JoinEliminationRewriter rewriter = new JoinEliminationRewriter(connection))
          return (SqlSelect) select.Accept(rewriter);
      }
      else
      {
        if (select.From.Type == SqlNodeType.Table)
        {
          // The clone is the one rewritten, so clearing its Where below leaves the caller's select
          // unchanged.
          SqlSelect newSelect = (SqlSelect) select.Clone();

          using (JoinEliminationRewriter rewriter = new JoinEliminationRewriter(connection))
          {
            while (true)
            {
              SqlSelect resultSelect = (SqlSelect) newSelect.Accept(rewriter);
              if (resultSelect is null == false)
                return resultSelect;

              if (newSelect.Where is null)
                break;

              newSelect.Where = null;

              // A failed visit returns early and leaves level raised and other flags set; without
              // Reset, the level check in VisitSelect would reject the second attempt at once.
              rewriter.Reset();
            }
          }
        }

        // Also reached when From is a join or any other non-table node, so this path never
        // rewrites joins.
        return null;
      }
    }

    #region Nested types

    /// <summary>
    /// Copies a select node by node and returns null for anything it cannot express. Every Visit
    /// result must be checked for null, and a null child makes its parent fail unless the
    /// join-condition rule in VisitBinary allows that child to be dropped.
    /// </summary>
    private sealed class JoinEliminationRewriter : SqlRewriter
    {
      private IColumnCollection connection;

      /// <summary>
      /// Nesting depth of selects; VisitSelect accepts only depth 0, so a select nested inside
      /// another is rejected.
      /// </summary>
      private int level;
      /// <summary>
      /// Clause flags set around the projection, GROUP BY and ORDER BY loops; VisitNull,
      /// VisitColumn and VisitConstant read them to reject nodes that are allowed elsewhere.
      /// </summary>
      private bool checkForProjection;
      private bool checkForGroupBy;
      private bool checkForOrderBy;

      /// <summary>
      /// checkJoin is true only while ConvertJoins visits a join condition; checkForWhere is true
      /// only while the WHERE is visited, and makes VisitColumn require Filterable columns.
      /// </summary>
      private bool checkJoin;
      private bool checkForWhere;

      /// <summary>
      /// Count of OR and NOT operators currently being visited; a part of a join condition may be
      /// dropped only when both are zero.
      /// </summary>
      private int orCounter;
      private int notCounter;

      /// <summary>
      /// Set once any aggregate is accepted; VisitSelect then leaves ORDER BY out of the result.
      /// </summary>
      private bool aggregateFlag;
      /// <summary>
      /// Key pair recorded by VisitBinary for the join being converted: tableName and columnName
      /// belong to the other side, foreignKeyColumnName to joinedTable.
      /// </summary>
      private string tableName;
      private SqlTable joinedTable;
      private string columnName;
      private string foreignKeyColumnName;
      /// <summary>
      /// Joins collected by VisitJoin in visiting order; null when the select has no join.
      /// </summary>
      private List<SqlJoin> joins;

      /// <summary>
      /// Every non-expression column produced by VisitColumn in any clause, kept so FixUpColumns
      /// can set their owner aliases once the joins are known.
      /// </summary>
      private HashSet<SqlColumn> selectColumns;

      internal JoinEliminationRewriter(IColumnCollection connection)
      {
        this.connection = connection;

        this.selectColumns = new HashSet<SqlColumn>();
      }

      /// <summary>
      /// Returns the visitor to its start state before another attempt; it calls
      /// selectColumns.Clear, so it cannot run after Dispose.
      /// </summary>
      internal void Reset()
      {
        this.level = 0;
        this.checkForProjection = false;
        this.checkForGroupBy = false;
        this.checkForOrderBy = false;
        this.checkJoin = false;
        this.checkForWhere = false;
        this.orCounter = 0;
        this.notCounter = 0;
        this.joinedTable = null;
        this.tableName = null;
        this.columnName = this.foreignKeyColumnName = null;

        this.selectColumns.Clear();

        this.joins = null;
      }

      /// <summary>
      /// Afterwards selectColumns is null, so the visitor cannot be used again.
      /// </summary>
      public override void Dispose()
      {
        this.connection = null;

        if (this.joins is null == false)
        {
          this.joins.Clear();
          this.joins = null;
        }

        this.selectColumns.Clear();
        this.selectColumns = null;
      }

      /// <summary>
      /// Turns the collected joins into one condition for WHERE and a map from each join's alias to
      /// its relation name; returns false if any join cannot be matched to a relation.
      /// </summary>
      private bool ConvertJoins(out SqlNode join, out Dictionary<string, string> aliasDictionary)
      {
        join = null;
        aliasDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Any join type other than inner or left fails the whole conversion before any join is
        // processed.
        for (int i = 0; i < this.joins.Count; i++)
        {
          switch (this.joins[i].JoinType)
          {
            case SqlJoinType.Inner:
              break;
            case SqlJoinType.Left:
              break;
            default:
              return false;
          }
        }

        for (int i = 0; i < this.joins.Count; i++)
        {
          SqlJoin join1 = this.joins[i];

          // The cast holds because VisitJoin already required the right side to visit as a table.
          this.joinedTable = (SqlTable) join1.Right;
          this.foreignKeyColumnName = null;
          this.columnName = null;

          // While checkJoin is set, VisitBinary records a column = column equality against
          // joinedTable as the key pair and returns null for it, and an AND drops that null side.
          // The condition therefore keeps only the other predicates, or becomes null when the key
          // equality was all there was.
          this.checkJoin = true;
          SqlNode condition = Visit(join1.Condition);
          this.checkJoin = false;

          // Fails when no key equality was found, for example ON a.X > b.Y or an equality under OR
          // or NOT.
          if (string.IsNullOrEmpty(this.foreignKeyColumnName) || string.IsNullOrEmpty(this.columnName))
            return false;

          // The relation must start from the other table's column and point to the joined table's
          // column.
          IKey relation = GetRelation(this.tableName, this.columnName, this.joinedTable.Name, this.foreignKeyColumnName);

          if (relation is null)
            return false;

          string name = relation.Name;
          // The key is the join's alias, or its table name when there is no alias, compared
          // ignoring case; Add throws on a duplicate key, such as two joins with the same alias.
          aliasDictionary.Add(this.joinedTable.Alias ?? this.joinedTable.Name, name);

          // A left join keeps rows whose related record is missing; an inner join gets
          // relationName.foreignKeyColumn IS NOT NULL so such rows drop out. For example, ON
          // c.AccountId = a.Id through relation R adds R.Id IS NOT NULL.
          if (join1.JoinType == SqlJoinType.Inner)
          {
            SqlColumn column = new SqlColumn();
            column.Name = this.foreignKeyColumnName;
            column.TableName = this.joinedTable.Name;
            column.OwnerAlias = name;

            SqlUnary unary = new SqlUnary();
            unary.Operation = UnaryOperation.IsNotNull;
            unary.Argument = column;

            condition = Op(condition, unary, BinaryOperation.And);
          }

          // Conditions of all joins are ANDed; Op skips null operands, so a left join whose
          // condition was only its key adds nothing.
          join = Op(join, condition, BinaryOperation.And);
        }

        return true;
      }

      /// <summary>
      /// Looks up metadata for both tables and columns through connection. It returns the first
      /// relation in entity1.ParentRelations whose Field is field11 by the != comparison and whose
      /// RelatedField names field22, ignoring case. Polymorphic relations are skipped unless
      /// entity2.Name is the literal "Name". Returns null when none matches.
      /// </summary>
      private IKey GetRelation(string tableName1, string columnName1, string tableName2, string columnName2)
      {
        ISchemaProvider entity1 = this.connection.GetColumn(tableName1);
        ColumnMetadata field11 = entity1.GetTable(columnName1);
        ISchemaProvider entity2 = this.connection.GetColumn(tableName2);
        ColumnMetadata field22 = entity2.GetTable(columnName2);

        foreach (IKey relation in entity1.ParentRelations)
        {
          if (relation.Polymorphic && entity2.Name != "Name")
            continue;
          if (!string.Equals(relation.RelatedField, field22.Name, StringComparison.CurrentCultureIgnoreCase))
            continue;
          if (relation.Field != field11)
            continue;
          return relation;
        }
        return null;
      }

      /// <summary>
      /// With joins, each recorded column's OwnerAlias becomes the relation name mapped from its
      /// own alias, or failing that from its table name. A column matching neither gets null, which
      /// leaves base-table columns unqualified. For example, with the map {a → R}, a.Name becomes
      /// R.Name and c.Email gets no owner alias. Without joins, every owner alias is cleared.
      /// </summary>
      private void FixUpColumns(Dictionary<string, string> aliasMap)
      {
        if (aliasMap is null == false && aliasMap.Count > 0)
        {
          foreach (SqlColumn column in this.selectColumns)
          {
            if (string.IsNullOrEmpty(column.OwnerAlias) || !aliasMap.TryGetValue(column.OwnerAlias, out string str))
              aliasMap.TryGetValue(column.TableName.ToUpper(), out str);
            column.OwnerAlias = str;
          }
        }
        else
        {
          foreach (SqlColumn column in this.selectColumns)
            column.OwnerAlias = null;
        }
      }

      /// <summary>
      /// Combines two optional nodes: when one is null the other is returned unchanged, and when
      /// both are null the result is null.
      /// </summary>
      private static SqlNode Op(SqlNode left, SqlNode right, BinaryOperation operation)
      {
        if (left is null)
          return right;
        if (right is null)
          return left;

        SqlBinary sqlBinary = new SqlBinary();
        sqlBinary.Operation = operation;
        sqlBinary.Left = left;
        sqlBinary.Right = right;
        return sqlBinary;
      }

      /// <summary>
      /// Builds a new select clause by clause, and any rejected part returns null for the whole
      /// select. WHERE is visited before FROM, so joins are not yet known there and checkJoin stays
      /// false.
      /// </summary>
      internal override SqlNode VisitSelect(SqlSelect expr)
      {
        // DISTINCT selects and any select nested inside another are not rewritten.
        if (expr.IsDistinct)
          return null;
        if (this.level > 0)
          return null;
        ++this.level;
        SqlSelect result = new SqlSelect();

        if (expr.Limit is null == false)
        {
          result.Limit = Visit(expr.Limit) as SqlLimit;
          if (result.Limit is null)
            return null;
        }

        if (expr.Where is null == false)
        {
          this.checkForWhere = true;
          result.Where = Visit(expr.Where);
          this.checkForWhere = false;

          if (result.Where is null)
            return null;

          // For the ContentDocumentLink table, the WHERE must be a single equality on Id,
          // ContentDocumentId or LinkedEntityId, or a single IN on ContentDocumentId or
          // LinkedEntityId. Any other WHERE, including an AND of such tests, is rejected.
          if (expr.From is SqlTable && ((SqlTable) expr.From).Name.Equals("ContentDocumentLink", StringComparison.InvariantCultureIgnoreCase)
              && !((expr.Where is SqlBinary && ((SqlBinary) expr.Where).Operation == BinaryOperation.Equals && ("Id".Equals(((SqlColumn) ((SqlBinary) expr.Where).Left).Name, StringComparison.InvariantCultureIgnoreCase) || "ContentDocumentId".Equals(((SqlColumn) ((SqlBinary) expr.Where).Left).Name, StringComparison.InvariantCultureIgnoreCase) || "LinkedEntityId".Equals(((SqlColumn) ((SqlBinary) expr.Where).Left).Name, StringComparison.InvariantCultureIgnoreCase))) || (expr.Where is SqlIn &&
              ("ContentDocumentId".Equals(((SqlColumn) ((SqlIn) expr.Where).Argument).Name, StringComparison.InvariantCultureIgnoreCase) || "LinkedEntityId".Equals(((SqlColumn) ((SqlIn) expr.Where).Argument).Name, StringComparison.InvariantCultureIgnoreCase)))))
            return null;

        }
        if (expr.Having is null == false)
        {
          result.Having = Visit(expr.Having);
          if (result.Having is null)
            return null;
        }

        // checkForProjection makes VisitNull reject NULL in the select list.
        this.checkForProjection = true;
        bool flag = false;

        for (int i = 0; i < expr.Columns.Count; ++i)
        {
          SqlColumn column = expr.Columns[i];
          column = Visit(column) as SqlColumn;
          if (column is null)
            return null;

          // flag stays false only when no selected column is a plain column or an aggregate over a
          // column, for example an empty column list. COUNT(*) counts, because
          // VisitAggregateFunction turns its argument into the Id column.
          flag |= !column.IsExpression;

          if (column.IsExpression && column.Expression.Type == SqlNodeType.AggregateFunction)
          {
            SqlAggregateFunction function = (SqlAggregateFunction) column.Expression;
            if (function.Argument.Type == SqlNodeType.Column)
              flag = true;
          }

          result.AddColumn(column);
        }

        this.checkForProjection = false;

        if (!flag)
          return null;

        // When an aggregate was accepted, ORDER BY is left out of the result instead of being
        // checked.
        if (expr.HasOrderBy && !this.aggregateFlag)
        {
          this.checkForOrderBy = true;

          for (int index = 0; index < expr.OrderBy.Count; ++index)
          {
            SqlNode sqlNode = Visit(expr.OrderBy[index].Argument);
            if (sqlNode is null)
              return null;
            result.AddOrderBy(sqlNode, expr.OrderBy[index].Ascending);
          }

          this.checkForOrderBy = false;
        }

        // GROUP BY columns must carry the FeatureFlags.Value4096 bit, which VisitColumn checks,
        // and VisitConstant rejects constants here.
        if (expr.HasGroupBy)
        {
          this.checkForGroupBy = true;

          for (int index = 0; index < expr.GroupBy.Count; ++index)
          {
            SqlNode group = Visit(expr.GroupBy[index]);
            if (group is null)
              return null;
            result.AddGroupBy(group);
          }

          this.checkForGroupBy = false;
        }

        // Visiting a join records it in joins and returns its leftmost table, so result.From ends
        // as the base table alone.
        result.From = Visit(expr.From) as SqlTable;
        if (result.From is null)
          return null;

        Dictionary<string, string> aliasMap = null;

        if (this.joins is null == false)
        {
          SqlNode join;
          if (!ConvertJoins(out join, out aliasMap))
            return null;

          // Join conditions are ANDed onto the visited WHERE.
          result.Where = Op(result.Where, join, BinaryOperation.And);
        }

        // Runs after ConvertJoins so the alias map is ready; without joins it clears all owner
        // aliases.
        FixUpColumns(aliasMap);

        // level is decremented only on success; failed paths leave it raised until Reset.
        --this.level;
        return result;
      }

      /// <summary>
      /// Rejects cross, full and right joins, records the join, checks that its right side visits
      /// as a table, then continues down the left side. The join itself leaves the tree, and
      /// ConvertJoins later rebuilds it as a WHERE condition.
      /// </summary>
      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        if (expr.JoinType == SqlJoinType.Cross
            || expr.JoinType == SqlJoinType.Full
            || expr.JoinType == SqlJoinType.Right)
          return null;

        if (this.joins is null)
          this.joins = new List<SqlJoin>();

        this.joins.Add(expr);
        SqlTable sqlTable = Visit(expr.Right) as SqlTable;
        if (sqlTable is null)
          return null;
        return Visit(expr.Left);
      }

      /// <summary>
      /// Copies only the table's name and alias.
      /// </summary>
      internal override SqlNode VisitTable(SqlTable expr)
      {
        SqlTable result = new SqlTable();
        result.Name = expr.Name;
        result.Alias = expr.Alias;

        return result;
      }

      /// <summary>
      /// UNION, CASE and EXISTS nodes are always rejected.
      /// </summary>
      internal override SqlNode VisitUnion(SqlUnion expr) => null;

      /// <summary>
      /// Accepts a predicate combined with a predicate; a column or date function compared with a
      /// constant, parameter or NULL; and the mirrored forms. A column = column comparison is used
      /// only to detect join keys.
      /// </summary>
      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Arithmetic operators such as a + b are rejected.
        if (expr.IsArithmetic)
          return null;

        SqlNode node1 = null;
        SqlNode node2 = null;
        BinaryOperation operation = expr.Operation;

        SqlNodeType leftNodeType = expr.Left.Type;
        SqlNodeType rightNodeType = expr.Right.Type;

        // checkFK is fixed before the children are visited. Once a key pair is recorded, a later
        // null child can no longer be dropped, and a second column equality is not recorded.
        bool checkFK = !string.IsNullOrEmpty(this.columnName);

        if (expr.Operation == BinaryOperation.Or)
          this.orCounter++;

        switch (leftNodeType)
        {
          case SqlNodeType.Binary:
          case SqlNodeType.Unary:
          case SqlNodeType.Like:
            switch (rightNodeType)
            {
              case SqlNodeType.Binary:
              case SqlNodeType.Unary:
              case SqlNodeType.Like:
                node1 = Visit(expr.Left);
                node2 = Visit(expr.Right);

                if ((node1 is null) || (node2 is null))
                {
                  // Inside a join condition, before any key is recorded and outside OR and NOT,
                  // the side that visited to null, such as the recorded key equality, is dropped
                  // and the other is kept. In a WHERE this never applies, so one rejected side
                  // rejects the whole operator.
                  if (this.checkJoin && !checkFK && this.orCounter == 0 && this.notCounter == 0)
                    return node1 ?? node2;
                  return null;
                }
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
          case SqlNodeType.Null:
            switch (rightNodeType)
            {
              case SqlNodeType.Column:
              case SqlNodeType.CoreFunction:
                // For a constant on the left, the column is visited first and placed on the left.
                // For example, 5 < Amount becomes Amount > 5 with the operator mirrored.
                node1 = Visit(expr.Right);
                if (node1 is null)
                  return null;
                node2 = Visit(expr.Left);
                operation = Mirror(expr.Operation);
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Column:
            switch (rightNodeType)
            {
              case SqlNodeType.Column:
                // Only an equality between two columns, at the top level of a join condition,
                // records a key pair, and the side on joinedTable decides which column is the
                // foreign key. For ON c.AccountId = a.Id with joinedTable a, columnName is
                // AccountId, tableName is c's table name and foreignKeyColumnName is Id.
                if (!checkFK && this.checkJoin && (expr.Operation == BinaryOperation.Equals) && this.orCounter == 0 && this.notCounter == 0)
                {
                  SqlColumn leftColumn = Visit(expr.Left) as SqlColumn;
                  if (leftColumn is null)
                    return null;
                  SqlColumn rightColumn = Visit(expr.Right) as SqlColumn;
                  if (rightColumn is null)
                    return null;

                  if (rightColumn.TableName.Equals(this.joinedTable.Name, StringComparison.CurrentCultureIgnoreCase))
                  {
                    this.columnName = leftColumn.Name;
                    this.tableName = leftColumn.TableName;
                    this.foreignKeyColumnName = rightColumn.Name;
                  }
                  else
                    if (leftColumn.TableName.Equals(this.joinedTable.Name, StringComparison.CurrentCultureIgnoreCase))
                  {
                    this.columnName = rightColumn.Name;
                    this.tableName = rightColumn.TableName;
                    this.foreignKeyColumnName = leftColumn.Name;
                  }
                }

                // A column = column comparison is never kept in the output, whether in a join
                // condition or elsewhere.
                return null;
              case SqlNodeType.Constant:
              case SqlNodeType.Null:
              case SqlNodeType.Parameter:
                node1 = Visit(expr.Left);
                if (node1 is null)
                  return null;
                node2 = Visit(expr.Right);
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.CoreFunction:
            switch (rightNodeType)
            {
              case SqlNodeType.Constant:
              case SqlNodeType.Null:
              case SqlNodeType.Parameter:
                node1 = Visit(expr.Left);
                if (node1 is null)
                  return null;
                node2 = Visit(expr.Right);
                break;
              default:
                return null;
            }
            break;
          default:
            return null;
        }

        if (expr.Operation == BinaryOperation.Or)
          this.orCounter--;

        // Columns for which IsBooleanColumn is true may only be compared with = or <>.
        if (node1.Type == SqlNodeType.Column
          && expr.Operation != BinaryOperation.Equals
          && expr.Operation != BinaryOperation.NotEquals
          && IsBooleanColumn((SqlColumn) node1))
          return null;

        // Ordering comparisons against NULL, or on a column whose DbType is Boolean, are rejected.
        if (expr.Left.Type == SqlNodeType.Column
          && (((expr.Right.Type == SqlNodeType.Null || (connection.GetColumn(((SqlColumn) expr.Left).TableName).GetTable(((SqlColumn) expr.Left).Name)).DbType == System.Data.DbType.Boolean)
              && ((expr.Operation == BinaryOperation.LessThan
              || expr.Operation == BinaryOperation.LessThanOrEquals
              || expr.Operation == BinaryOperation.GreaterThan
              || expr.Operation == BinaryOperation.GreaterThanOrEquals)))))
          return null;

        SqlBinary binaryExpr = new SqlBinary();
        binaryExpr.Operation = operation;
        binaryExpr.Left = node1;
        binaryExpr.Right = node2;

        // A nullable column on the original left side, compared with a constant by <, <=, >, >= or
        // <>, gets an explicit IS NOT NULL: Amount <> 5 becomes Amount IS NOT NULL AND Amount <>
        // 5. The mirrored form 5 < Amount is not wrapped, because its expr.Left is the constant.
        if (expr.Left.Type == SqlNodeType.Column
          && expr.Right.Type != SqlNodeType.Null && expr.Right.Type != SqlNodeType.Parameter
          && (expr.Operation == BinaryOperation.LessThan
              || expr.Operation == BinaryOperation.LessThanOrEquals
              || expr.Operation == BinaryOperation.GreaterThan
              || expr.Operation == BinaryOperation.GreaterThanOrEquals
              || expr.Operation == BinaryOperation.NotEquals))
        {
          SqlColumn column = (SqlColumn) expr.Left;
          ColumnMetadata property = connection.GetColumn(column.TableName).GetTable(column.Name);
          if (property.Nullable)
          {
            SqlUnary checkOnNull = new SqlUnary();
            checkOnNull.Operation = UnaryOperation.IsNotNull;
            checkOnNull.Argument = node1;

            SqlBinary combinedCheck = new SqlBinary();
            combinedCheck.Operation = BinaryOperation.And;
            combinedCheck.Left = checkOnNull;
            combinedCheck.Right = binaryExpr;
            return combinedCheck;
          }
        }
        return binaryExpr;
      }

      /// <summary>
      /// Swaps the direction of ordering comparisons so the operands can trade places; equality,
      /// inequality and other operators come back unchanged.
      /// </summary>
      private static BinaryOperation Mirror(BinaryOperation operation)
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

      internal override SqlNode VisitCase(SqlCase expr) => null;

      /// <summary>
      /// Keeps only functions that DateFunctions.IsDateFunction accepts with exactly one column
      /// argument, rebuilt around the visited column.
      /// </summary>
      internal override SqlNode VisitCoreFunction(SqlCoreFunction expr)
      {
        if (!DateFunctions.IsDateFunction(expr.Name))
          return null;
        if (expr.Arguments is null || expr.Arguments.Count != 1 || expr.Arguments[0].Type != SqlNodeType.Column)
          return null;

        SqlNode argument = Visit(expr.Arguments[0]);
        if (argument is null)
          return null;
        string name = expr.Name;
        List<SqlNode> arguments = new List<SqlNode>();
        arguments.Add(argument);
        return new SqlCoreFunction(name, arguments);
      }

      /// <summary>
      /// Accepts IS NULL and IS NOT NULL on a column, and any unary operator over a predicate; a
      /// constant or any other argument is rejected.
      /// </summary>
      internal override SqlNode VisitUnary(SqlUnary expr)
      {
        SqlNode visited = null;

        UnaryOperation operation = expr.Operation;

        // notCounter marks that a NOT is being visited, which stops parts of a join condition from
        // being dropped inside it.
        if (expr.Operation == UnaryOperation.Not)
          this.notCounter++;

        switch (expr.Argument.Type)
        {
          case SqlNodeType.Constant:
            return null;
          case SqlNodeType.Column:
            switch (operation)
            {
              case UnaryOperation.IsNull:
              case UnaryOperation.IsNotNull:
                visited = Visit(expr.Argument);
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Binary:
          case SqlNodeType.Unary:
          case SqlNodeType.Like:
          case SqlNodeType.In:
            visited = Visit(expr.Argument);
            break;
          default:
            return null;
        }

        if (expr.Operation == UnaryOperation.Not)
          this.notCounter--;

        if (visited is null)
          return null;

        SqlUnary result = new SqlUnary();
        result.Argument = visited;
        result.Operation = expr.Operation;

        return result;
      }

      /// <summary>
      /// Copies a column, rejecting * and expression columns other than aggregates. In WHERE the
      /// column's metadata must mark it Filterable, and in GROUP BY it must carry the
      /// FeatureFlags.Value4096 bit; a column without a table name fails either check.
      /// </summary>
      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        if (expr.IsStar)
          return null;

        if (expr.IsExpression && expr.Expression.Type != SqlNodeType.AggregateFunction)
          return null;

        SqlColumn result = new SqlColumn();

        if (expr.Expression is null == false)
        {
          result.Expression = Visit(expr.Expression);
          if (result.Expression is null)
            return null;
        }
        else
        {
          if (this.checkForWhere)
          {
            if (string.IsNullOrEmpty(expr.TableName) || !connection.GetColumn(expr.TableName).GetTable(expr.Name).Filterable)
              return null;
          }

          if (this.checkForGroupBy)
          {
            if (string.IsNullOrEmpty(expr.TableName) || (connection.GetColumn(expr.TableName).GetTable(expr.Name).ProviderFlags & (int)FeatureFlags.Value4096) == 0)
              return null;
          }
        }

        result.Name = expr.Name;
        result.Alias = expr.Alias;
        result.TableName = expr.TableName;
        result.OwnerAlias = expr.OwnerAlias;
        result.ColumnType = expr.ColumnType;

        // Plain columns are recorded so that FixUpColumns can later change their OwnerAlias in the
        // result.
        if (!result.IsExpression)
          this.selectColumns.Add(result);

        return result;
      }

      /// <summary>
      /// Constants are rejected in GROUP BY and ORDER BY, for example ORDER BY 1.
      /// </summary>
      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        if (this.checkForGroupBy || this.checkForOrderBy)
          return null;

        SqlConstant result = new SqlConstant();
        result.Value = expr.Value;
        result.ValueType = expr.ValueType;

        return result;
      }

      internal override SqlNode VisitExists(SqlExists expr) => null;

      /// <summary>
      /// Accepts an aggregate over a column that CanAggregateField allows, with DISTINCT only on
      /// COUNT.
      /// </summary>
      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        // The argument is visited first; a star argument comes back null from VisitColumn and is
        // handled below.
        SqlNode arg = Visit(expr.Argument);

        if (expr.IsDistinct
          && expr.AggregationType != SqlAggregationType.Count)
          return null;

        if (arg is null)
        {
          if (expr.AggregationType == SqlAggregationType.Count
            && expr.Argument.Type == SqlNodeType.Column)
          {
            // Only a plain star column is rewritten, so COUNT(*) passes while any other null
            // argument fails.
            SqlColumn starColumn = (SqlColumn) expr.Argument;
            if (starColumn is null == false && starColumn.IsStar && !starColumn.IsExpression)
            {
              arg = (SqlNode) starColumn.Clone();
              ((SqlColumn) arg).Name = "Id"; // COUNT(*) equals to COUNT(Id)
            }
            else
              return null;
          }
          else
            return null;
        }
        else
        {
          SqlColumn column = arg as SqlColumn;

          if (column is null || !CanAggregateField(expr.AggregationType, connection.GetColumn(column.TableName).GetTable(column.Name)))
            return null;
        }

        // Marks the select so that its ORDER BY is dropped.
        this.aggregateFlag = true;

        SqlAggregateFunction result = new SqlAggregateFunction();
        result.Argument = arg;
        result.AggregationType = expr.AggregationType;
        result.IsDistinct = expr.IsDistinct;
        return result;
      }

      /// <summary>
      /// A limit with an offset is rejected; only the count is kept.
      /// </summary>
      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        if (expr.Offset != null)
          return null;

        SqlNode sqlNode = Visit(expr.Count);
        if (sqlNode is null)
          return null;
        SqlLimit result = new SqlLimit();
        result.Count = sqlNode;
        return result;
      }

      /// <summary>
      /// NULL is allowed in predicates but not as a selected column.
      /// </summary>
      internal override SqlNode VisitNull(SqlNull expr)
      {
        if (this.checkForProjection)
          return null;

        return (SqlNull) expr.Clone();
      }

      /// <summary>
      /// Accepts a column LIKE a constant or parameter. An ESCAPE clause is allowed only when it is
      /// the constant backslash, and the escape is not copied to the result.
      /// </summary>
      internal override SqlNode VisitLike(SqlLike expr)
      {
        if (expr.Escape != null)
        {
          bool flag = expr.Escape.Type == SqlNodeType.Constant;
          if (flag)
          {
            string str = ((SqlConstant) expr.Escape).Value as string;
            flag = !string.IsNullOrEmpty(str) && "\\".Equals(str);
          }

          if (!flag)
            return null;
        }

        if (expr.Argument.Type != SqlNodeType.Column)
          return null;
        if (expr.Pattern.Type != SqlNodeType.Constant && expr.Pattern.Type != SqlNodeType.Parameter)
          return null;
        SqlColumn sqlColumn = Visit(expr.Argument) as SqlColumn;
        if (sqlColumn is null || sqlColumn.IsExpression)
          return null;
        SqlNode node = Visit(expr.Pattern);
        if (node == null)
          return null;

        SqlLike result = new SqlLike();
        result.Argument = sqlColumn;
        result.Pattern = node;
        return result;
      }

      /// <summary>
      /// Rewrites x BETWEEN a AND b as x &gt;= a AND x &lt;= b, using the same visited argument
      /// node on both sides, so Amount BETWEEN 1 AND 10 becomes Amount &gt;= 1 AND Amount &lt;= 10.
      /// Columns for which IsBooleanColumn is true are rejected.
      /// </summary>
      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        SqlNode arg = Visit(expr.Argument);
        if (arg is null || arg.Type == SqlNodeType.Column && IsBooleanColumn((SqlColumn) arg))
          return null;

        SqlNode begin = Visit(expr.Begin);
        if (begin is null)
          return null;

        SqlNode end = Visit(expr.End);
        if (end is null)
          return null;

        SqlBinary result = new SqlBinary(BinaryOperation.And);
        result.Left = new SqlBinary(BinaryOperation.GreaterThanOrEquals, arg, begin);
        result.Right = new SqlBinary(BinaryOperation.LessThanOrEquals, arg, end);
        return result;
      }

      /// <summary>
      /// Accepts a column IN a non-empty list of values that each visit successfully; an IN over a
      /// subquery, an empty list or a missing argument is rejected.
      /// </summary>
      internal override SqlNode VisitIn(SqlIn expr)
      {
        if (expr.IsSubquery || expr.Expressions is null || expr.Expressions.Count == 0 || expr.Argument is null)
          return null;

        SqlColumn sqlColumn = Visit(expr.Argument) as SqlColumn;
        if (sqlColumn is null)
          return null;

        List<SqlNode> expressions = new List<SqlNode>(expr.Expressions.Count);
        foreach (SqlNode expr1 in expr.Expressions)
        {
          SqlNode sqlNode = Visit(expr1);
          if (sqlNode is null)
            return null;
          expressions.Add(sqlNode);
        }
        return new SqlIn(sqlColumn, expressions, null);
      }

      /// <summary>
      /// Looks up the column's metadata and compares its NativeType with 2.
      /// </summary>
      private bool IsBooleanColumn(SqlColumn column)
      {
        ColumnMetadata field = connection.GetColumn(column.TableName).GetTable(column.Name);
        return field.NativeType == 2;
      }

      /// <summary>
      /// COUNT, MIN and MAX accept every field type except the eight listed; AVG and SUM accept
      /// only double, int, currency and percent. Any other aggregation type throws
      /// NotSupportedException, which propagates out of RewriteSelect instead of producing null.
      /// </summary>
      private bool CanAggregateField(SqlAggregationType function, ColumnMetadata field)
      {
        fieldType type = (fieldType) field.NativeType;

        switch (function)
        {
          case SqlAggregationType.Count:
          case SqlAggregationType.Min:
          case SqlAggregationType.Max:
            return type != fieldType.base64
              && type != fieldType.boolean
              && type != fieldType.time
              && type != fieldType.address
              && type != fieldType.anyType
              && type != fieldType.encryptedstring
              && type != fieldType.location
              && type != fieldType.multipicklist;
          case SqlAggregationType.Avg:
          case SqlAggregationType.Sum:
            return type == fieldType.@double
                  || type == fieldType.@int
                  || type == fieldType.currency
                  || type == fieldType.percent;
          default:
            throw new NotSupportedException(string.Format("SqlAggregationType '{0}' is not supported.", function));
        }
      }
    }

    #endregion
  }
}
