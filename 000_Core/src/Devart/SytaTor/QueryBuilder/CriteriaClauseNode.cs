using System.Collections;
using System.Linq;
using DevExpress.LegacyFiltering;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A condition of the criteria editors (WHERE, HAVING, a join's ON): a clause node of the filter tree that carries
  /// its statement's condition (Tag) and the SQL functions its operands are wrapped in. No file held it; written from
  /// WhereClauseNode and JoinClauseNode, which derive from it, and from the criteria captions that read it. Built with 004.
  /// </summary>
  public class CriteriaClauseNode : ClauseNode, ICriteriaNode
  {
    public CriteriaClauseNode()
    {
      AdditionalSqlFunctions = new ArrayList();
    }

    public Expression Tag { get; set; }

    /// <summary>The SQL function each additional operand is wrapped in ("None" for none), by operand.</summary>
    public IList AdditionalSqlFunctions { get; set; }

    public virtual bool AllowDragDrop
    {
      get { return true; }
    }

    /// <summary>Whether the operation can be clicked (and so takes an element index of its own).</summary>
    public virtual bool IsOperationActionAllowed
    {
      get { return true; }
    }

    CriteriaGroupNode ICriteriaNode.ParentNode
    {
      get { return ParentNode as CriteriaGroupNode; }
    }

    /// <summary>Whether the operands may be wrapped in SQL functions under the current operation.</summary>
    public virtual bool ValidateAdditionalOperandsFunction(Operators operators)
    {
      return false;
    }

    /// <summary>Whether the caption shows the first operand: an EXISTS test has none.</summary>
    public bool ValidateFirstOperandDisplaying(Operators operators)
    {
      string operation = Operation.ToString();
      return operation != "Exists" && operation != "NotExists";
    }

    /// <summary>The caption element index of an additional operand: after the first operand and the clickable operation.</summary>
    public int GetAdditionalOperandFocusIndex(int operandIndex)
    {
      return (IsOperationActionAllowed ? 2 : 1) + operandIndex;
    }

    /// <summary>Whether the condition's operand at the index (0: the first operand) is a subquery.</summary>
    public virtual bool TagIsSubQuery(int operandIndex)
    {
      Expression operand = Tag == null || operandIndex < 0 ? null : Tag.GetParts().ElementAtOrDefault(operandIndex);
      return operand != null && (operand is SelectStatement || SelectStatement.FindSubQueries(operand, 0, null) > 0);
    }

    /// <summary>Invalid with no first operand where one is shown, partial while an operand is still empty.</summary>
    public virtual NodeExpressionValidity GetNodeValidity()
    {
      if (ValidateFirstOperandDisplaying(null) && (ReferenceEquals(FirstOperand, null) || string.IsNullOrEmpty(FirstOperand.PropertyName)))
        return NodeExpressionValidity.Invalid;
      foreach (var operand in AdditionalOperands)
      {
        var value = operand as DevExpress.Data.Filtering.OperandValue;
        if (ReferenceEquals(operand, null) || (!ReferenceEquals(value, null) && value.Value == null))
          return NodeExpressionValidity.Partially;
      }
      return NodeExpressionValidity.Valid;
    }
  }
}
