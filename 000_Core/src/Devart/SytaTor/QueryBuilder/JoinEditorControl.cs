using DevExpress.LegacyFiltering;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The query builder's join editor: a special root, under it one join node a join of the statement (its tables and
  /// kind) with the join's ON condition under it. No file held it; written from JoinEditor, which hosts it, and the
  /// join nodes, which read it. The nodes' table sources are not set yet. Built with 004.
  /// </summary>
  public class JoinEditorControl : CriteriaEditorControl
  {
    public JoinEditorControl(QueryBuilderControl queryBuilder)
      : base(queryBuilder)
    {
    }

    protected override SelectClauseType SelectClauseType
    {
      get { return SelectClauseType.JoinList; }
    }

    /// <summary>The special root; a group of a join's condition (an AND or OR list) is a plain criteria group.</summary>
    protected override GroupNode CreateGroupNode(GroupNode currentNode)
    {
      return currentNode == null ? new JoinGroupNode() : new CriteriaGroupNode();
    }

    /// <summary>A join node for each join of the statement, its condition under it.</summary>
    protected override void BuildTreeFromCondition()
    {
      RootNode.SubNodes.Clear();
      var statement = Statement as SelectStatement;
      if (statement == null)
        return;
      foreach (JoinItem join in statement.JoinList)
      {
        var node = new JoinGroupNode { IsRootNode = false };
        node.NodeType = JoinGroupType.ConvertFrom(join.JoinType);
        node.Tag = join;
        node.LeftAdditionalElement = Identifier(join.LeftJoinItem);
        node.RightAdditionalElement = Identifier(join.RightJoinItem);
        node.SetOwner(this, RootNode);
        RootNode.SubNodes.Add(node);
        BuildTreeFromCondition(node, join.Condition);
      }
      RefreshTreeAfterNodeChange();
    }

    private static string Identifier(FromListItem item)
    {
      return item == null ? string.Empty : item.GetIdentifier(IdentifierOptions.MarkAliases);
    }

    /// <summary>The join's ON tree, read as one condition, is set as the diagram's links set it.</summary>
    protected override Action<Expression> MakeInsertConditionAction(Expression parentExpression, Expression insertingExpression, CriteriaGroupNode groupNode, bool partial)
    {
      return new Action<Expression>(ActionType.SetJoinCondition, parentExpression, insertingExpression, queryBuilder);
    }

    /// <summary>The ON condition of the node's join (null: none yet).</summary>
    public Expression GetCondition(JoinGroupNode node)
    {
      var join = node == null ? null : node.Tag as JoinItem;
      return join == null ? null : join.Condition;
    }

    /// <summary>Gives the focus to the node that shows the expression (a join or a condition).</summary>
    public void FocusNodeByTag(Expression expression)
    {
      Node node = Find(RootNode, expression);
      if (node != null)
      {
        FocusInfo = new FilterControlFocusInfo(node, 0);
        Invalidate();
      }
    }

    private static Node Find(Node node, Expression expression)
    {
      var criteriaNode = node as ICriteriaNode;
      if (criteriaNode != null && criteriaNode.Tag != null && ReferenceEquals(criteriaNode.Tag, expression))
        return node;
      var group = node as GroupNode;
      if (group != null)
        foreach (INode child in group.SubNodes)
        {
          Node found = Find((Node)child, expression);
          if (found != null)
            return found;
        }
      return null;
    }
  }
}
