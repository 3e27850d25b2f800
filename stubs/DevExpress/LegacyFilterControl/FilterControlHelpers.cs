// Stand-in for the filter control's helpers: a node tree made into a criterion and back, the last node of a tree, and
// which operations a kind of column allows.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.LegacyFiltering;

namespace DevExpress.XtraEditors.Filtering
{
  public static class FilterControlHelpers
  {
    /// <summary>The criterion a node stands for; null where it holds no condition or an operation of its owner's own.</summary>
    public static CriteriaOperator ToCriteria(INode node)
    {
      var group = node as IGroupNode;
      if (group != null)
      {
        CriteriaOperator[] operands = group.SubNodes.Select(ToCriteria).Where(o => !ReferenceEquals(o, null)).ToArray();
        if (operands.Length == 0)
          return null;
        bool or = group.NodeType == GroupType.Or || group.NodeType == GroupType.NotOr;
        CriteriaOperator result = operands.Length == 1 ? operands[0] : new GroupOperator(or ? GroupOperatorType.Or : GroupOperatorType.And, operands);
        return group.NodeType == GroupType.NotAnd || group.NodeType == GroupType.NotOr ? new UnaryNotOperator(result) : result;
      }
      var clause = node as IClauseNode;
      return clause == null ? null : ToCriteria(clause);
    }

    private static CriteriaOperator ToCriteria(IClauseNode clause)
    {
      CriteriaOperator left = clause.FirstOperand;
      IList<CriteriaOperator> operands = clause.AdditionalOperands;
      CriteriaOperator first = operands.Count > 0 ? operands[0] : null;
      ClauseType type = clause.Operation;
      if (type == ClauseType.Equal) return new BinaryOperator(left, first, BinaryOperatorType.Equal);
      if (type == ClauseType.NotEqual) return new BinaryOperator(left, first, BinaryOperatorType.NotEqual);
      if (type == ClauseType.Greater) return new BinaryOperator(left, first, BinaryOperatorType.Greater);
      if (type == ClauseType.GreaterOrEqual) return new BinaryOperator(left, first, BinaryOperatorType.GreaterOrEqual);
      if (type == ClauseType.Less) return new BinaryOperator(left, first, BinaryOperatorType.Less);
      if (type == ClauseType.LessOrEqual) return new BinaryOperator(left, first, BinaryOperatorType.LessOrEqual);
      if (type == ClauseType.Like) return new BinaryOperator(left, first, BinaryOperatorType.Like);
      if (type == ClauseType.NotLike) return new UnaryNotOperator(new BinaryOperator(left, first, BinaryOperatorType.Like));
      if (type == ClauseType.Contains) return LikePattern(left, first, "%", "%");
      if (type == ClauseType.DoesNotContain) return new UnaryNotOperator(LikePattern(left, first, "%", "%"));
      if (type == ClauseType.BeginsWith) return LikePattern(left, first, "", "%");
      if (type == ClauseType.EndsWith) return LikePattern(left, first, "%", "");
      if (type == ClauseType.Between) return new BetweenOperator(left, first, operands.Count > 1 ? operands[1] : null);
      if (type == ClauseType.NotBetween) return new UnaryNotOperator(new BetweenOperator(left, first, operands.Count > 1 ? operands[1] : null));
      if (type == ClauseType.IsNull) return new UnaryOperator(UnaryOperatorType.IsNull, left);
      if (type == ClauseType.IsNotNull) return new UnaryNotOperator(new UnaryOperator(UnaryOperatorType.IsNull, left));
      if (type == ClauseType.AnyOf) return new InOperator(left, operands.ToArray());
      if (type == ClauseType.NoneOf) return new UnaryNotOperator(new InOperator(left, operands.ToArray()));
      return null;
    }

    private static CriteriaOperator LikePattern(CriteriaOperator left, CriteriaOperator value, string before, string after)
    {
      var operand = value as OperandValue;
      object text = ReferenceEquals(operand, null) ? null : operand.Value;
      return new BinaryOperator(left, new OperandValue(before + text + after), BinaryOperatorType.Like);
    }

    /// <summary>The node tree of a criterion, made by the factory (null for none or one it cannot show).</summary>
    public static INode ToNode(CriteriaOperator criteria, INodesFactory factory)
    {
      var group = criteria as GroupOperator;
      if (!ReferenceEquals(group, null))
        return factory.Create(group.OperatorType == GroupOperatorType.Or ? GroupType.Or : GroupType.And, group.Operands.Select(o => ToNode(o, factory)).Where(n => n != null).ToList());
      var not = criteria as UnaryNotOperator;
      if (!ReferenceEquals(not, null))
      {
        INode inner = ToNode(not.Operand, factory);
        var innerGroup = inner as IGroupNode;
        if (innerGroup != null)
          return factory.Create(innerGroup.NodeType == GroupType.Or ? GroupType.NotOr : GroupType.NotAnd, innerGroup.SubNodes.ToList());
        var innerClause = inner as IClauseNode;
        ClauseType negated = innerClause == null ? null : Negate(innerClause.Operation);
        return negated == null ? null : factory.Create(negated, innerClause.FirstOperand, innerClause.AdditionalOperands.ToList());
      }
      var binary = criteria as BinaryOperator;
      if (!ReferenceEquals(binary, null) && binary.LeftOperand is OperandProperty)
        return factory.Create(ToClauseType(binary.OperatorType), (OperandProperty)binary.LeftOperand, new[] { binary.RightOperand });
      var unary = criteria as UnaryOperator;
      if (!ReferenceEquals(unary, null) && unary.OperatorType == UnaryOperatorType.IsNull && unary.Operand is OperandProperty)
        return factory.Create(ClauseType.IsNull, (OperandProperty)unary.Operand, new CriteriaOperator[0]);
      var between = criteria as BetweenOperator;
      if (!ReferenceEquals(between, null) && between.TestExpression is OperandProperty)
        return factory.Create(ClauseType.Between, (OperandProperty)between.TestExpression, new[] { between.BeginExpression, between.EndExpression });
      var inOperator = criteria as InOperator;
      if (!ReferenceEquals(inOperator, null) && inOperator.LeftOperand is OperandProperty)
        return factory.Create(ClauseType.AnyOf, (OperandProperty)inOperator.LeftOperand, inOperator.Operands);
      return null;
    }

    private static ClauseType ToClauseType(BinaryOperatorType type)
    {
      switch (type)
      {
        case BinaryOperatorType.NotEqual: return ClauseType.NotEqual;
        case BinaryOperatorType.Greater: return ClauseType.Greater;
        case BinaryOperatorType.GreaterOrEqual: return ClauseType.GreaterOrEqual;
        case BinaryOperatorType.Less: return ClauseType.Less;
        case BinaryOperatorType.LessOrEqual: return ClauseType.LessOrEqual;
        case BinaryOperatorType.Like: return ClauseType.Like;
        default: return ClauseType.Equal;
      }
    }

    private static ClauseType Negate(ClauseType type)
    {
      if (type == ClauseType.Like) return ClauseType.NotLike;
      if (type == ClauseType.Between) return ClauseType.NotBetween;
      if (type == ClauseType.IsNull) return ClauseType.IsNotNull;
      if (type == ClauseType.AnyOf) return ClauseType.NoneOf;
      return null;
    }

    /// <summary>The deepest last node under a node (the node itself where it has none).</summary>
    public static INode GetLastNode(INode node)
    {
      var group = node as IGroupNode;
      while (group != null && group.SubNodes.Count > 0)
      {
        node = group.SubNodes[group.SubNodes.Count - 1];
        group = node as IGroupNode;
      }
      return node;
    }

    /// <summary>Text operations need a text column, ordering needs no blob, null tests suit any.</summary>
    public static bool IsValidClause(ClauseType clause, FilterColumnClauseClass clauseClass)
    {
      if (clause == ClauseType.IsNull || clause == ClauseType.IsNotNull)
        return true;
      if (clauseClass == FilterColumnClauseClass.Blob)
        return false;
      bool text = clause == ClauseType.Like || clause == ClauseType.NotLike || clause == ClauseType.Contains
        || clause == ClauseType.DoesNotContain || clause == ClauseType.BeginsWith || clause == ClauseType.EndsWith;
      return !text || clauseClass == FilterColumnClauseClass.String;
    }
  }
}
