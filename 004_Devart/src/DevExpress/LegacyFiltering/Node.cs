/*
 * Holds the legacy filter tree: an abstract Node with group and clause subclasses, a helper that
 * turns group and clause types into localized menu text, an abstract column description, and a
 * visitor that collects the properties a criteria expression refers to. Each node builds its view
 * info when constructed, but gets its control, parent group and label info only through SetOwner.
 * So members that read LabelInfo or OwnerControl need SetOwner to have run first. GroupNode passes
 * SetOwner, painting, hit testing, label rebuilding and clearing down to its subnodes, depth first
 * and in list order. Visitors reach a node through Accept, which calls the Visit overload for a
 * group or for a clause.
 */
namespace DevExpress.LegacyFiltering {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.Data;
    using DevExpress.Data.Filtering;
    using DevExpress.Data.Filtering.Helpers;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraEditors.Filtering;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.Utils;
    using DevExpress.Utils.Frames;
    using DevExpress.Utils.Paint;
    using System.Windows.Forms;
    using DevExpress.Utils.Drawing;
    using DevExpress.Utils.Localization;
    using DevExpress.Utils.Controls;



    #region CLASSES

    public abstract class Node : INode {
        public Node() {
            // CreateViewInfo is virtual and runs from the base constructor, so an override
            // executes before the derived constructor body and must not rely on state that body
            // sets.
            ViewInfo = CreateViewInfo();
        }
        FilterControl fControl;
        NodeViewInfo fViewInfo;
        FilterControlLabelInfo fLabelInfo;
        GroupNode fParentNode;
        protected virtual FilterControlLabelInfo CreateLabelInfo() {
            return new FilterControlLabelInfo(this);
        }
        /// <summary>
        /// The parent is set first, then the control, then a fresh label info is created and filled
        /// with this node. Before the first call LabelInfo is null, and each later call replaces
        /// it.
        /// </summary>
        public virtual void SetOwner(FilterControl owner, GroupNode parentNode) {
            SetParentNode(parentNode);
            fControl = owner;
            fLabelInfo = CreateLabelInfo();
            fLabelInfo.CreateLabelInfoTexts(this);
        }
        /// <summary>
        /// Rebuilds the texts in the existing label info, so SetOwner must have run first or
        /// LabelInfo is null here.
        /// </summary>
        public virtual void RecalcLabelInfo() {
            LabelInfo.Clear();
            LabelInfo.CreateLabelInfoTexts(this);
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use FilterControl.FilterCriteria or FilterControl.ToCriteria instead")]
        public CriteriaOperator ToCriteria() {
            return FilterControlHelpers.ToCriteria(this);
        }
        public abstract string Text { get; }
        public NodeViewInfo ViewInfo {
            get { return fViewInfo; }
            set { fViewInfo = value; }
        }
        public FilterControl OwnerControl {
            get { return fControl; }
        }
        public IGroupNode ParentNode {
            get { return fParentNode; }
        }
        public FilterControlLabelInfo LabelInfo {
            get { return fLabelInfo; }
        }
        protected internal virtual void ClearLabelInfoViewInfo() {
            if(LabelInfo == null) return;
            LabelInfo.ViewInfo.Clear();
        }
        protected internal virtual void ClearActiveItem() {
            if(LabelInfo == null) return;
            LabelInfo.ViewInfo.ActiveItem = null;
        }
        /// <summary>
        /// Tests only this node's text bounds and returns its label info or null; GroupNode extends
        /// the search to subnodes.
        /// </summary>
        protected internal virtual FilterControlLabelInfo GetLabelInfoByCoordinates(int x, int y) {
            if(ViewInfo.TextBounds.Contains(x, y)) return LabelInfo;
            return null;
        }
        public abstract void Paint(ControlGraphicsInfoArgs info, FilterControlPainter painter);
        protected abstract NodeViewInfo CreateViewInfo();
        /// <summary>
        /// Only text bounds are computed here, and GroupNode does not override it, so a caller
        /// measuring a tree must call it on each node.
        /// </summary>
        public virtual void CalcSizes(ControlGraphicsInfoArgs info) {
            ViewInfo.CalcTextBounds(info);
        }
        /// <summary>
        /// With no parent, the result is what GetLastNode gives for this node itself. If the node
        /// is first among its siblings, or not found in the list (index -1), the parent is
        /// returned. Otherwise, for siblings A, B where this is B (index 1), the result is
        /// GetLastNode applied to A.
        /// </summary>
        public Node GetPrevNode() {
            if(ParentNode == null)
                return (Node)FilterControlHelpers.GetLastNode(this);
            int index = ParentNode.SubNodes.IndexOf(this);
            if(index <= 0)
                return (Node)ParentNode;
            return (Node)FilterControlHelpers.GetLastNode(ParentNode.SubNodes[index - 1]);
        }
        protected abstract object Accept(INodeVisitor visitor);

        /// <summary>
        /// The cast means any parent passed in must be a GroupNode or null; another IGroupNode
        /// implementation throws InvalidCastException.
        /// </summary>
        void SetParentNode(INode node) {
            fParentNode = (GroupNode)node;
        }

        #region INode
        void INode.SetParentNode(IGroupNode node) {
            SetParentNode(node);
        }
        object INode.Accept(INodeVisitor visitor) {
            return Accept(visitor);
        }
        #endregion
    }
    /// <summary>
    /// Starts as an And group, though CreateGroupType can be overridden to pick another start type.
    /// </summary>
    public class GroupNode : Node, IGroupNode {
        public GroupNode() {
            NodeType = CreateGroupType();
        }
        GroupType fNodeType = GroupType.And;
        /// <summary>
        /// When false, hit testing stops at the group's own text and never searches its subnodes.
        /// </summary>
        protected bool allowCheckSubnodes = true;
        IList<INode> fSubNodes = new List<INode>();
        protected virtual GroupType CreateGroupType() {
            return GroupType.And;
        }
        /// <summary>
        /// A group exposes a single element, at index 0.
        /// </summary>
        public virtual int LastElementIndex { get { return 0; } }
        public GroupType NodeType {
            get { return fNodeType; }
            set { fNodeType = value; }
        }
        public IList<INode> SubNodes {
            get { return fSubNodes; }
        }
        protected override NodeViewInfo CreateViewInfo() {
            return new GroupNodeViewInfo(this);
        }
        /// <summary>
        /// Subnodes get this group as their parent, and their label infos are built before the
        /// group's own. The foreach casts each INode to Node, so a subnode of another type throws
        /// InvalidCastException, as in the other loops below.
        /// </summary>
        public override void SetOwner(FilterControl owner, GroupNode parentNode) {
            foreach(Node subNode in SubNodes) subNode.SetOwner(owner, this);
            base.SetOwner(owner, parentNode);
        }
        public override string Text {
            get { return NodeType.ToString(); }
        }
        /// <summary>
        /// The group's own text wins first; then each subnode is searched recursively in list
        /// order, and the first hit is returned.
        /// </summary>
        protected internal override FilterControlLabelInfo GetLabelInfoByCoordinates(int x, int y) {
            FilterControlLabelInfo result = base.GetLabelInfoByCoordinates(x, y);
            if(result != null) return result;
            if(allowCheckSubnodes) {
                foreach(Node node in SubNodes) {
                    result = node.GetLabelInfoByCoordinates(x, y);
                    if(result != null) return result;
                }
            }
            return null;
        }
        protected internal override void ClearLabelInfoViewInfo() {
            base.ClearLabelInfoViewInfo();
            foreach(Node node in SubNodes) node.ClearLabelInfoViewInfo();
        }
        protected internal override void ClearActiveItem() {
            base.ClearActiveItem();
            foreach(Node node in SubNodes) node.ClearActiveItem();
        }
        /// <summary>
        /// Tree lines are drawn after all subnodes, so they end up on top of what the children
        /// painted.
        /// </summary>
        public override void Paint(ControlGraphicsInfoArgs info, FilterControlPainter painter) {
            painter.PreparePainter(this, info);
            painter.DrawNode(this, info);
            foreach(Node node in SubNodes) node.Paint(info, painter);
            painter.DrawTreeLines(this, info);
        }
        public override void RecalcLabelInfo() {
            base.RecalcLabelInfo();
            foreach(Node node in SubNodes) node.RecalcLabelInfo();
        }
        protected override object Accept(INodeVisitor visitor) {
            return visitor.Visit((IGroupNode)this);
        }
    }
    public class ClauseNode : Node, IClauseNode {
        /// <summary>
        /// The list reference never changes, but its contents are edited in place. The class
        /// property and the IClauseNode property both return this same list.
        /// </summary>
        protected readonly IList<CriteriaOperator> FAdditionalOperands = new List<CriteriaOperator>();
        public ClauseNode() {
            Operation = CreateClauseType();
        }
        OperandProperty fFirstOperand;
        ClauseType fOperation = ClauseType.Equal;
        protected virtual ClauseType CreateClauseType() {
            return ClauseType.Equal;
        }

        /// <summary>
        /// LastElementIndex counts from these two base elements: with no additional operands it is
        /// 1, and with two it is 2 + 2 - 1 = 3.
        /// </summary>
        public virtual int BaseElementsNumber { get { return 2; } }
        public virtual int LastElementIndex { get { return BaseElementsNumber + AdditionalOperands.Count - 1; } }
        public OperandProperty FirstOperand {
            get { return fFirstOperand; }
            set { fFirstOperand = value; }
        }
        public ClauseType Operation {
            get { return fOperation; }
            set { fOperation = value; }
        }
        public IList<CriteriaOperator> AdditionalOperands {
            get { return FAdditionalOperands; }
        }

        protected override NodeViewInfo CreateViewInfo() {
            return new ClauseNodeViewInfo(this);
        }
        /// <summary>
        /// Joins the first operand, the operation name and each additional operand with single
        /// spaces. A null first operand or a null entry in the list throws NullReferenceException.
        /// </summary>
        public override string Text {
            get {
                String Result = FirstOperand.ToString() + " " + Operation.ToString();
                foreach(CriteriaOperator AdditionalOperand in AdditionalOperands)
                    Result += " " + AdditionalOperand.ToString();
                return Result;
            }
        }
        /// <summary>
        /// Unlike a group, a clause has no children and draws no tree lines.
        /// </summary>
        public override void Paint(ControlGraphicsInfoArgs info, FilterControlPainter painter) {
            painter.PreparePainter(this, info);
            painter.DrawNode(this, info);
        }
        /// <summary>
        /// Reads the owner control, so these three flags need SetOwner to have run.
        /// </summary>
        public bool ShowOperandTypeIcon { get { return OwnerControl.ShowOperandTypeIcon; } }
        public bool ShowParameterTypeIcon { get { return OwnerControl.ShowParameterTypeIcon; } }
        public bool ShowTypeIcon { get { return ShowOperandTypeIcon || ShowParameterTypeIcon; } }

        public void SwapAdditionalOperandType(int index, OperandProperty defaultProperty) {
            // Passes no default parameter, so a value operand whose only shown icon is the
            // parameter icon stays as it is.
            SwapAdditionalOperandType(index, defaultProperty, null);
        }
        /// <summary>
        /// Switches the operand at index to the next kind allowed by the icons shown, and does
        /// nothing when neither icon is shown. OperandParameter derives from OperandValue, so its
        /// test must come first. With both icons and a default parameter, the kinds cycle value,
        /// then property, then parameter, then value again. An index outside the list throws
        /// ArgumentOutOfRangeException from the list.
        /// </summary>
        public void SwapAdditionalOperandType(int index, OperandProperty defaultProperty, OperandParameter defaultParameter) {
            if(!ShowTypeIcon) return;
            CriteriaOperator operand = AdditionalOperands[index];
            if(operand is OperandParameter)
                operand = new OperandValue();
            else if(operand is OperandValue) {
                if(ShowOperandTypeIcon)
                    operand = defaultProperty;
                else if(defaultParameter != null) {
                    operand = defaultParameter;
                }
            } else {
                if(ShowParameterTypeIcon)
                    operand = defaultParameter != null ? defaultParameter : new OperandValue();
                else
                    operand = new OperandValue();
            }

            AdditionalOperands[index] = operand;
        }

        protected override object Accept(INodeVisitor visitor) {
            return visitor.Visit((IClauseNode)this);
        }

        #region IClauseNode Members

        /// <summary>
        /// Both interface members route to the same operation field and the same list as the public
        /// members.
        /// </summary>
        ClauseType IClauseNode.Operation { get { return Operation; } set { Operation = value; } }

        IList<CriteriaOperator> IClauseNode.AdditionalOperands { get { return FAdditionalOperands; } }

        #endregion
    }
    #endregion
    #region OperationHelper
    /// <summary>
    /// Each overload checks the guards in order and returns the localized string for the first
    /// match through Localizer.Active. Any type without a case falls back to its enum name.
    /// </summary>
    public class OperationHelper {
        public static string GetMenuStringByType(GroupType type) {
            switch(type) {
                case var _ when type == GroupType.And: return Localizer.Active.GetLocalizedString(StringId.FilterGroupAnd);
                case var _ when type == GroupType.Or: return Localizer.Active.GetLocalizedString(StringId.FilterGroupOr);
                case var _ when type == GroupType.NotOr: return Localizer.Active.GetLocalizedString(StringId.FilterGroupNotOr);
                case var _ when type == GroupType.NotAnd: return Localizer.Active.GetLocalizedString(StringId.FilterGroupNotAnd);
            }
            return type.ToString();
        }
        public static string GetMenuStringByType(ClauseType type) {
            switch(type) {
                case var _ when type == ClauseType.Equal: return Localizer.Active.GetLocalizedString(StringId.FilterClauseEquals);
                case var _ when type == ClauseType.Contains: return Localizer.Active.GetLocalizedString(StringId.FilterClauseContains);
                case var _ when type == ClauseType.DoesNotContain: return Localizer.Active.GetLocalizedString(StringId.FilterClauseDoesNotContain);
                case var _ when type == ClauseType.BeginsWith: return Localizer.Active.GetLocalizedString(StringId.FilterClauseBeginsWith);
                case var _ when type == ClauseType.EndsWith: return Localizer.Active.GetLocalizedString(StringId.FilterClauseEndsWith);
                case var _ when type == ClauseType.Like: return Localizer.Active.GetLocalizedString(StringId.FilterClauseLike);
                case var _ when type == ClauseType.NotLike: return Localizer.Active.GetLocalizedString(StringId.FilterClauseNotLike);
                case var _ when type == ClauseType.AnyOf: return Localizer.Active.GetLocalizedString(StringId.FilterClauseAnyOf);
                case var _ when type == ClauseType.NoneOf: return Localizer.Active.GetLocalizedString(StringId.FilterClauseNoneOf);
                case var _ when type == ClauseType.Greater: return Localizer.Active.GetLocalizedString(StringId.FilterClauseGreater);
                case var _ when type == ClauseType.GreaterOrEqual: return Localizer.Active.GetLocalizedString(StringId.FilterClauseGreaterOrEqual);
                case var _ when type == ClauseType.Less: return Localizer.Active.GetLocalizedString(StringId.FilterClauseLess);
                case var _ when type == ClauseType.LessOrEqual: return Localizer.Active.GetLocalizedString(StringId.FilterClauseLessOrEqual);
                case var _ when type == ClauseType.Between: return Localizer.Active.GetLocalizedString(StringId.FilterClauseBetween);
                case var _ when type == ClauseType.NotBetween: return Localizer.Active.GetLocalizedString(StringId.FilterClauseNotBetween);
                case var _ when type == ClauseType.IsNull: return Localizer.Active.GetLocalizedString(StringId.FilterClauseIsNull);
                case var _ when type == ClauseType.IsNotNull: return Localizer.Active.GetLocalizedString(StringId.FilterClauseIsNotNull);
                // NotEqual maps to the string id for "does not equal", not to one for "not equal".
                case var _ when type == ClauseType.NotEqual: return Localizer.Active.GetLocalizedString(StringId.FilterClauseDoesNotEqual);
            }
            return type.ToString();
        }
    }
    #endregion
    #region FilterColumn

    /// <summary>
    /// A column can sit under a parent column. For a column City under a root column Address,
    /// FullName is "Address.City" and Level is 1. With the default null Parent these are just the
    /// field name and 0.
    /// </summary>
    public abstract class FilterColumn : System.IDisposable, IBoundProperty {
        #region properties

        public string FullName {
            get {
                return Parent == null ? FieldName : Parent.FullName + "." + FieldName;
            }
        }
        public int Level {
            get {
                return Parent == null ? 0 : Parent.Level + 1;
            }
        }
        public abstract string ColumnCaption { get; }
        public abstract string FieldName { get; }
        public abstract Type ColumnType { get; }
        public abstract FilterColumnClauseClass ClauseClass { get; }
        /// <summary>
        /// Decides validity from the column's clause class alone, not from the exact column type.
        /// </summary>
        public virtual bool IsValidClause(ClauseType clause) {
            return FilterControlHelpers.IsValidClause(clause, ClauseClass);
        }
        public abstract RepositoryItem ColumnEditor { get; }
        public abstract Image Image { get; }
        public bool IsList { get { return false; } }
        #endregion

        #region methods
        /// <summary>
        /// These setters do nothing by default, so changes take effect only in subclasses that
        /// override them.
        /// </summary>
        public virtual void SetColumnEditor(RepositoryItem item) { }
        public virtual void SetColumnCaption(string caption) { }
        public virtual void SetImage(Image image) { }
        public virtual void Dispose() { }
        
        #endregion

        #region IBoundProperty Members

        /// <summary>
        /// Copies Children into a new list on each read, so edits to the result do not affect the
        /// column. The base Children returns null, which the loop cannot iterate, so a subclass
        /// must return a list before this member is read.
        /// </summary>
        List<IBoundProperty> IBoundProperty.Children {
            get { 
                List<IBoundProperty> Result = new List<IBoundProperty>();
                foreach(IBoundProperty Child in Children)
                    Result.Add(Child);
                return Result; 
            }
        }
        string IBoundProperty.DisplayName {
            get { return ColumnCaption; }
        }
        bool IBoundProperty.HasChildren {
            get { return HasChildren; }
        }
        bool IBoundProperty.IsAggregate {
            get { return IsAggregate; }
        }
        IBoundProperty IBoundProperty.Parent {
            get { return Parent; }
        }
        string IBoundProperty.Name {
            get { return FieldName; }
        }
        System.Type IBoundProperty.Type {
            get { return ColumnType; }
        }
        public virtual bool HasChildren {
            get { return false; }
        }
        public virtual bool IsAggregate {
            get { return false; }
        }
        public virtual FilterColumn Parent {
            get { return null; }
        }
        public virtual List<FilterColumn> Children {
            get { return null; }
        }

        #endregion
        /// <summary>
        /// Builds the same dotted path as FullName, but from captions instead of field names.
        /// </summary>
        public override string ToString() {
            return Parent == null ? ColumnCaption : Parent.ToString() + "." + ColumnCaption;
        }
    }

    #endregion

    /// <summary>
    /// Walks a criteria tree and records each OperandProperty it meets as a key in the dictionary.
    /// Equal operands, by OperandProperty's own equality, end up as a single key. Every Visit
    /// returns null, since the walk is run only for its side effect on Columns.
    /// </summary>
    public class ColumnsContainedCollector : IClientCriteriaVisitor<CriteriaOperator>, ICriteriaVisitor<CriteriaOperator> {
        protected readonly IDictionary Columns = new System.Collections.Specialized.HybridDictionary();
        public ColumnsContainedCollector() { }
        /// <summary>
        /// A join operand is not entered, so properties inside it are never recorded.
        /// </summary>
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(JoinOperand theOperand) {
            return null;
        }
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(OperandProperty theOperand) {
            Columns[theOperand] = theOperand;
            return null;
        }
        /// <summary>
        /// Both the collection property and the condition are walked, so properties in the
        /// condition are recorded along with outer ones.
        /// </summary>
        CriteriaOperator IClientCriteriaVisitor<CriteriaOperator>.Visit(AggregateOperand theOperand) {
            Process(theOperand.CollectionProperty);
            Process(theOperand.Condition);
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(FunctionOperator theOperator) {
            foreach(CriteriaOperator operand in theOperator.Operands) {
                Process(operand);
            }
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(OperandValue theOperand) {
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(GroupOperator theOperator) {
            foreach(CriteriaOperator operand in theOperator.Operands) {
                Process(operand);
            }
            return null;
        }
        /// <summary>
        /// The left operand and every value in the list are walked.
        /// </summary>
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(InOperator theOperator) {
            Process(theOperator.LeftOperand);
            foreach(CriteriaOperator operand in theOperator.Operands) {
                Process(operand);
            }
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(UnaryOperator theOperator) {
            Process(theOperator.Operand);
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(BinaryOperator theOperator) {
            Process(theOperator.LeftOperand);
            Process(theOperator.RightOperand);
            return null;
        }
        CriteriaOperator ICriteriaVisitor<CriteriaOperator>.Visit(BetweenOperator theOperator) {
            Process(theOperator.TestExpression);
            Process(theOperator.BeginExpression);
            Process(theOperator.EndExpression);
            return null;
        }
        /// <summary>
        /// Null operands are skipped, so absent parts such as an aggregate with no condition do not
        /// throw.
        /// </summary>
        void Process(CriteriaOperator op) {
            if(op == null) return;
            op.Accept(this);
        }
        /// <summary>
        /// Uses a fresh collector each call and returns the dictionary's key collection, holding
        /// each distinct property once.
        /// </summary>
        public static ICollection CollectColumns(CriteriaOperator criteria) {
            ColumnsContainedCollector collector = new ColumnsContainedCollector();
            collector.Process(criteria);
            return collector.Columns.Keys;
        }
        /// <summary>
        /// Walks the whole tree before the lookup; it does not stop at the first match.
        /// </summary>
        public static bool IsContained(CriteriaOperator criteria, OperandProperty op) {
            ColumnsContainedCollector collector = new ColumnsContainedCollector();
            collector.Process(criteria);
            return collector.Columns.Contains(op);
        }
    }
}
