using System;
using System.Collections.Generic;
using Devart.Data.Expressions;
using System.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Decides whether a select can be sent to the web API as it stands; any construct the API cannot
  /// express makes the whole rewrite yield null.
  /// </summary>
  internal static class MailChimpSelectTransformer
  {
    /// <summary>
    /// Returns null when the statement cannot be passed through; the cast succeeds on null as well.
    /// </summary>
    internal static SqlSelect Transform(IServiceMetadata metadata, SqlSelect select)
    {
      using (Rewriter transformer = new Rewriter(metadata))
        return (SqlSelect)select.Accept(transformer);
    }

    /// <summary>
    /// Every Visit override returns null to refuse a node, and each caller passes that null upward,
    /// so one refused node refuses the whole select.
    /// </summary>
    private sealed class Rewriter : SqlRewriter
    {
      private IServiceMetadata metadata;
      private List<MetadataField> whereColumns;
      private List<MetadataField> fkKeyFieldsColumns;
      private MailChimpMetadataObject mdObject;

      internal Rewriter(IServiceMetadata metadata)
      {
        this.metadata = metadata;
        this.whereColumns = new List<MetadataField>();
        this.fkKeyFieldsColumns = new List<MetadataField>();
      }

      /// <summary>
      /// Clears the per-statement state so one rewriter can check another select without carrying
      /// over earlier filter columns.
      /// </summary>
      internal void Reset()
      {
        this.mdObject = null;
        this.whereColumns.Clear();
        this.fkKeyFieldsColumns.Clear();
      }

      public override void Dispose()
      {
        this.metadata = null;
        this.mdObject = null;
        this.whereColumns = null;
        this.fkKeyFieldsColumns = null;
      }
      
      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        // Distinct, grouping, having, scoped and column-less selects have no API equivalent.
        if (statement.IsDistinct || statement.Having != null || statement.HasGroupBy ||
          statement.Columns == null || statement.Columns.Count < 1 || statement.Scoped)
          return null;

        SqlSelect retVal = new SqlSelect();

        retVal.From = Visit(statement.From) as SqlTable;
        if (retVal.From == null)
          return null;

        // The metadata object must be set before columns, filters and sort are visited, since
        // those visits look fields up on it.
        this.mdObject = (MailChimpMetadataObject)this.metadata.GetObject(((SqlTable)retVal.From).Name);

        for (int i = 0; i < statement.Columns.Count; i++)
        {
          SqlColumn column = statement.Columns[i];
          column = Visit(column) as SqlColumn;
          if (column == null)
            return null;
          retVal.AddColumn(column);
        }

        if (statement.Where != null)
        {
          // Parent key fields are gathered before the filter is visited, because VisitBinary needs
          // them to decide which columns may accompany a primary-key filter.
          this.fkKeyFieldsColumns.AddRange(this.mdObject.GetAllParents().Keys.ToArray());
          retVal.Where = Visit(statement.Where);
          if (retVal.Where == null)
            return null;
        }

        if (statement.OrderBy != null)
        {
          // Only one sort column is accepted, and none at all on entities that have a parent
          // entity.
          if (statement.OrderBy.Count != 1 || !string.IsNullOrEmpty(this.mdObject.ParentEntity))
            return null;
          OrderItem orderItem = (OrderItem)statement.OrderBy[0];
          SqlNode argument = this.Visit(orderItem);
          if (argument == null)
            return null;
          retVal.AddOrderBy(argument, orderItem.Ascending);
        }

        if (statement.Limit != null)
        {
          // Limits are passed only to objects that support them and that have no parent entity.
          if (!this.mdObject.SupportLimit || !string.IsNullOrEmpty(this.mdObject.ParentEntity))
            return null;

          retVal.Limit = Visit(statement.Limit) as SqlLimit;
          if (retVal.Limit == null)
            return null;
        }

        return retVal;
      }
      
      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        return null;
      }
      
      internal override SqlNode VisitTable(SqlTable expr)
      {
        if (expr.Type != SqlNodeType.Table)
          return null;

        return new SqlTable()
        {
          Name = expr.Name,
          Alias = expr.Alias
        };
      }

      internal override SqlNode VisitUnion(SqlUnion expr)
      {
        return null;
      }
      
      internal override SqlNode VisitCase(SqlCase expr)
      {
        return null;
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        if (expr.IsExpression)
          return null;
        return (SqlColumn)base.VisitColumn(expr);
      }
      
      internal override SqlNode VisitExists(SqlExists expr)
      {
        return null;
      }
      
      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        return null;
      }

      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        return new SqlConstant()
        {
          Value = expr.Value,
          ValueType = expr.ValueType
        };
      }

      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        SqlLimit retVal = new SqlLimit();

        if (expr.Count != null)
        {
          if (expr.Count.Type != SqlNodeType.Constant)
            return null;
          int count;
          // Only constant counts of at most 100 are passed; a count that does not parse as an int
          // is refused.
          if (!int.TryParse(((SqlConstant)expr.Count).Value.ToString(), out count) || count > 100)
            return null;
          retVal.Count = this.Visit(expr.Count);
          if (retVal.Count == null)
            return null;
        }

        if (expr.Offset != null)
        {
          if (expr.Offset.Type != SqlNodeType.Constant)
            return null;
          retVal.Offset = this.Visit(expr.Offset);
          if (retVal.Offset == null)
            return null;
        }

        return retVal;
      }

      internal override SqlNode VisitNull(SqlNull expr)
      {
        SqlNode retVal = (SqlNull)expr.Clone();
        return retVal;
      }

      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        if (node.Argument.Type != SqlNodeType.Column)
          return null;
        SqlColumn column = (SqlColumn)node.Argument;
        // The column must be marked sortable in the metadata for the sort to be passed to the API.
        MailChimpMetadataField field = (MailChimpMetadataField)this.mdObject.GetField(column.Name);
        if(!field.Sortable)
          return null;

        return this.Visit(node.Argument);     
      }
      
      /// <summary>
      /// Accepts only AND trees whose leaves compare a column with a constant or parameter; OR and
      /// arithmetic are refused.
      /// </summary>
      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        if (expr.IsArithmetic)
          return null;
        if (expr.Operation == BinaryOperation.Or)
          return null;

        SqlNodeType leftNodeType = expr.Left.Type;
        SqlNodeType rightNodeType = expr.Right.Type;
        switch (leftNodeType)
        {
          case SqlNodeType.Binary:
            // A nested comparison must have a comparison on both sides, so (a = 1) AND (b = 2)
            // passes, but a mixed pair does not.
            if (rightNodeType != SqlNodeType.Binary)
              return null;
            SqlNode left = this.Visit(expr.Left);
            SqlNode right = this.Visit(expr.Right);
            if (left == null || right == null)
              return null;
            return new SqlBinary
            {
              Operation = expr.Operation,
              Left = left,
              Right = right
            };

          case SqlNodeType.Column:
            if (!expr.IsComparison)
              return null;
            if (rightNodeType != SqlNodeType.Constant && rightNodeType != SqlNodeType.Parameter)
              return null;
            SqlColumn column = (SqlColumn)expr.Left;
            MailChimpMetadataField mField = (MailChimpMetadataField)this.mdObject.GetField(column.Name);
            if(!mField.Filterable)
              return null;
            // Each SQL operator maps to one API filter kind the field must declare: = to Equals,
            // >= to Starts, > to Since, <= to Ends.
            if (!(expr.Operation == BinaryOperation.Equals && (mField.SupportedFilterOperation & MailChimpFieldSupportedFilterOperation.Equals) == MailChimpFieldSupportedFilterOperation.Equals ||
              expr.Operation == BinaryOperation.GreaterThanOrEquals && (mField.SupportedFilterOperation & MailChimpFieldSupportedFilterOperation.Starts) == MailChimpFieldSupportedFilterOperation.Starts ||
              expr.Operation == BinaryOperation.GreaterThan && (mField.SupportedFilterOperation & MailChimpFieldSupportedFilterOperation.Since) == MailChimpFieldSupportedFilterOperation.Since ||
              expr.Operation == BinaryOperation.LessThanOrEquals && (mField.SupportedFilterOperation & MailChimpFieldSupportedFilterOperation.Ends) == MailChimpFieldSupportedFilterOperation.Ends))
              return null;
            // A field may be filtered only once, so a range such as x >= 1 AND x <= 5 on the same
            // field is refused.
            if (this.whereColumns.Contains(mField))
              return null;
            // Once a primary key is filtered, only parent key fields may join it; a primary-key
            // filter is in turn refused after any non-parent-key filter.
            if (this.whereColumns.Any(f => f.Primary) && !this.fkKeyFieldsColumns.Contains(mField))
              return null;
            if (mField.Primary && this.whereColumns.Any(f => !this.fkKeyFieldsColumns.Contains(f)))
              return null;
            this.whereColumns.Add(mField);
            left = this.Visit(expr.Left);
            if (left == null)
              return null;
            right = this.Visit(expr.Right);
            break;

          // The constant-first form is checked as column-first with the operator mirrored, so
          // 5 < col becomes col > 5.
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            if (rightNodeType != SqlNodeType.Column)
              return null;
            return this.VisitBinary(new SqlBinary { Operation = MirrorOperation(expr.Operation), Left = expr.Right, Right = expr.Left });

          default:
            return null;
        }
        return new SqlBinary
        {
          Operation = expr.Operation,
          Left = left,
          Right = right
        };
      }
      
      private static BinaryOperation MirrorOperation(BinaryOperation operation)
      {
        switch (operation)
        {
          case BinaryOperation.GreaterThan: return BinaryOperation.LessThan;
          case BinaryOperation.GreaterThanOrEquals: return BinaryOperation.LessThanOrEquals;
          case BinaryOperation.LessThan: return BinaryOperation.GreaterThan;
          case BinaryOperation.LessThanOrEquals: return BinaryOperation.GreaterThanOrEquals;
          default: return operation;
        }
      }

      internal override SqlNode VisitUnary(SqlUnary expr)
      {
        return null;
      }

      internal override SqlNode VisitLike(SqlLike expr)
      {
        return null;
      }

      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        return null;
      }
      
      internal override SqlNode VisitIn(SqlIn expr)
      {
        return null;
      }
    }
  }
}
