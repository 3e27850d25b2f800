// Stand-in for the legacy filter control's node factory: the plain group and clause nodes a criterion's tree is made of.
using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace DevExpress.LegacyFiltering
{
  public class FilterControlNodesFactory : INodesFactory
  {
    public IGroupNode Create(GroupType type, ICollection<INode> subNodes)
    {
      var result = new GroupNode();
      result.NodeType = type;
      if (subNodes != null)
        foreach (INode node in subNodes)
        {
          node.SetParentNode(result);
          result.SubNodes.Add(node);
        }
      return result;
    }

    public IClauseNode Create(ClauseType type, OperandProperty firstOperand, ICollection<CriteriaOperator> operands)
    {
      var result = new ClauseNode();
      result.Operation = type;
      result.FirstOperand = firstOperand;
      if (operands != null)
        foreach (CriteriaOperator operand in operands)
          result.AdditionalOperands.Add(operand);
      return result;
    }
  }
}
