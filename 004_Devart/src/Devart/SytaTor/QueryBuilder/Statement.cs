/*
 * Shared criteria editing types: which part of a condition was changed, how valid a node's
 * expression is, where focus lands after a rebuild, and the node contract tying a tree node to a
 * statement Expression and its parent CriteriaGroupNode.
 */
using System;
using DevExpress.LegacyFiltering;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    #region Enums

    public enum CriteriaItem
    {
        Type,
        Left,
        Right
    }

    public enum NodeExpressionValidity
    {
        Valid,
        Partially,
        Invalid
    }

    #endregion

    #region FocusChangeInfo

    public struct FocusChangeInfo
    {
        public int Line;
        public int ElementIndex;
        public bool Update;
    }

    #endregion

    #region ICriteriaNode

    public interface ICriteriaNode : INode
    {
        Expression Tag { get; set; }

        bool TagIsSubQuery(int operandIndex);

        new CriteriaGroupNode ParentNode { get; }

        bool AllowDragDrop { get; }

        NodeExpressionValidity GetNodeValidity();
    }

    #endregion
}
