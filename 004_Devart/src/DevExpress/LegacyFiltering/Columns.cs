/*
 * Declares the contracts of a legacy filter editor: a criteria tree of group, clause and aggregate
 * nodes with parent links, a visitor to walk it and factories to build it. Around the tree sit
 * sources of operator words and display text, and the component and control interfaces that
 * exchange a whole CriteriaOperator with the editor. Filter parameter owners and enums follow; the
 * enums cover change kinds, menus, column value kinds and the parts of a drawn node. Only
 * interfaces, delegates and enums appear here.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Utils.Frames;
using DevExpress.Utils.Menu;

namespace DevExpress.LegacyFiltering
{
	public delegate void ShowFilterControlMenuEventHandler(object sender, ShowFilterControlMenuEventArgs e);
    public delegate void DisposeValueEditorEventHandler(object sender, ValueEditorEventArgs e);
    public delegate void ShowValueEditorEventHandler(object sender, ShowValueEditorEventArgs e);
    /// <summary>
    /// Label info that also exposes the Node it belongs to.
    /// </summary>
    public interface ILabelInfoEx : ILabelInfo
    {
        Node Owner { get; }
    }
    #region INodeVisitor
    /// <summary>
    /// One Visit overload per node interface; because IAggregateNode derives from IClauseNode, an
    /// argument typed as IAggregateNode binds to the aggregate overload, while one typed only as
    /// IClauseNode binds to the clause overload.
    /// </summary>
    public interface INodeVisitor {
        object Visit(IGroupNode group);
        object Visit(IClauseNode clause);
        object Visit(IAggregateNode aggregate);
    }
    #endregion
    #region INodesFactory
    public interface INodesFactory {
        IGroupNode Create(GroupType type, System.Collections.Generic.ICollection<INode> subNodes);
        IClauseNode Create(ClauseType type, OperandProperty firstOperand,
            System.Collections.Generic.ICollection<CriteriaOperator> operands);
    }

    /// <summary>
    /// Adds aggregate nodes, which carry the aggregated property, the aggregate function, the
    /// operand inside it, the clause applied to the result and a condition node.
    /// </summary>
    public interface INodesFactoryEx : INodesFactory {
        IAggregateNode Create(OperandProperty firstOperand, Aggregate aggregate,
            OperandProperty aggregateOperand, ClauseType operation,
            System.Collections.Generic.ICollection<CriteriaOperator> operands,
            INode conditionNode);
    }
    #endregion

	#region Node
	/// <summary>
	/// ParentNode is read-only, so a node is re-parented only through SetParentNode.
	/// </summary>
	public interface INode 
	{
        IGroupNode ParentNode { get; }
        void SetParentNode(IGroupNode parentNode);
        Object Accept(INodeVisitor visitor);
	}
	#endregion 
	#region IGroupNode
	/// <summary>
	/// SubNodes is a mutable list, so children are added and removed through it; NodeType says how
	/// they are combined.
	/// </summary>
	public interface IGroupNode : INode {
        GroupType NodeType { get; }
        System.Collections.Generic.IList<INode> SubNodes { get; }
        int LastElementIndex { get;}
	}
	#endregion
	#region IClauseNode
	public interface IClauseNode : INode {
        OperandProperty FirstOperand { get; }
        ClauseType Operation { get; set; }
        System.Collections.Generic.IList<CriteriaOperator> AdditionalOperands { get; }
        int LastElementIndex { get; }
	}
	#endregion
	#region IAggregateNode
	public interface IAggregateNode : IClauseNode {
        Aggregate Aggregate { get; }
        OperandProperty AggregateOperand { get; }
        INode AggregateCondition { get; set; }
    }
    #endregion

    public interface ILocalaizableCriteriaToStringProcessorOpNamesSource {
        string GetString(GroupOperatorType opType);
        string GetString(UnaryOperatorType opType);
        string GetString(BinaryOperatorType opType);
        string GetString(FunctionOperatorType opType);
        string GetString(Aggregate opType);
        string GetIsNullString();
        string GetIsNotNullString();
        string GetBetweenString();
        string GetInString();
        string GetNotLikeString();
    }
    /// <summary>
    /// Maps a property, given its full path, to a display name, and a raw value to its on-screen
    /// text.
    /// </summary>
    public interface IDisplayCriteriaGeneratorNamesSource {
        string GetDisplayPropertyName(OperandProperty property, string fullPath);
        string GetValueScreenText(OperandProperty property, Object value);
    }
    #region Filtered Components
    /// <summary>
    /// A component whose row filter is a CriteriaOperator; it raises RowFilterChanged and
    /// PropertiesChanged and builds the columns a filter editor offers.
    /// </summary>
    public interface IFilteredComponent {
        event System.EventHandler RowFilterChanged;
        event System.EventHandler PropertiesChanged;
        CriteriaOperator RowCriteria { get; set; }
        FilterColumnCollection CreateFilterColumnCollection();
    }
    public interface IFilteredComponentsProvider {
        System.Collections.ICollection GetFilteredComponents();
    }
    #endregion
    /// <summary>
    /// The editor side: it receives columns with a menu manager and a default column, and reads or
    /// writes the whole criteria through FilterCriteria.
    /// </summary>
    public interface IFilterControl {
        void SetFilterColumnsCollection(FilterColumnCollection columns, IDXMenuManager manager);
        void SetDefaultColumn(FilterColumn column);
        CriteriaOperator FilterCriteria { get; set; }
        bool ShowOperandTypeIcon { get; set; }
        DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; }
    }

    public interface IFilterParameter
    {
        string Name { get; }
        Type Type { get; }
    }

    public interface IFilterParametersOwner
    {
        IList<IFilterParameter> Parameters { get; }
        bool CanAddParameters { get; }
        void AddParameter(string name, Type type);
    }

    #region enums

    public enum FilterChangedAction
    {
        ValueChanged,
        FieldNameChange,
        OperationChanged,
        GroupTypeChanged,
        RemoveNode,
        AddConditionNode,
        AddGroupNode,
        ClearAll
    }

    public delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);

    /// <summary>
    /// Returns true when the column matches the given text.
    /// </summary>
    public delegate bool FilterColumnResolver(FilterColumn column, string text);

    public enum FilterControlMenuType
    {
        Column, Group, Clause, NodeAction, ColumnAndDateTimeConstant, AdditionalOperandParameter
    }

    public enum FilterColumnClauseClass
    {
        Generic,
        DateTime,
        String,
        Lookup,
        Blob
    }

    /// <summary>
    /// Parts of a drawn node that the pointer or focus can be on; None means no part.
    /// </summary>
    public enum ElementType
    {
        None,
        Property,
        Value,
        Operation,
        Group,
        FieldAction,
        CollectionAction,
        NodeRemove,
        NodeAction,
        NodeAdd,
        AdditionalOperandProperty,
        AdditionalOperandParameter,
        GroupRemove,
        CollectionRemove,
        GroupCollapse,
        GroupAdditionalItem,
        SpecialGroup
    }
    #endregion
}
