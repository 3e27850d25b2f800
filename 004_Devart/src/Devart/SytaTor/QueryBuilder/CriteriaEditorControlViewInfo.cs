/*
 * Adapts the legacy filter control so it can edit SQL query criteria and join conditions. The
 * control-level view info takes operator captions and icons from the current statement's operators
 * and the shell image service. Group types and group nodes add an Xor group, collapsing and a
 * validity rollup over subnodes. Each group node creates its own collapse-aware view info and a
 * label builder, so layout, painting and clickable label text all pass through
 * CriteriaGroupNodeViewInfo and CriteriaFilterControlLabelInfo. Join groups reuse this machinery
 * with a fixed table of join types and show left and right table names around the join keyword.
 * Most classes reach the owning CriteriaEditorControl by casting OwnerControl.
 */
using System;
using System.Collections.Generic;
using DevExpress.LegacyFiltering;
using DevExpress.XtraEditors;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Helpers;
using INode = DevExpress.LegacyFiltering.INode;

namespace Devart.SytaTor.QueryBuilder
{
    using ClauseType = DevExpress.LegacyFiltering.ClauseType;
    /// <summary>
    /// Control-level view info that replaces operation captions and clause or group images; each
    /// override reads from the owning CriteriaEditorControl or from the shell image service.
    /// </summary>
    public class CriteriaEditorControlViewInfo : FilterControlViewInfo
    {
        #region Constructors (1)

        public CriteriaEditorControlViewInfo(CriteriaEditorControl owner) : base(owner)
        {
            
        }
        
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns true for every column and clause type, so this check never withholds an
        /// operation from the menu.
        /// </summary>
        protected override bool AllowAddClauseTypeInMenu(DevExpress.LegacyFiltering.FilterColumn column, ClauseType type)
        {
            return true;
        }

     

        protected override string GetOperationName(ClauseType type)
        {
            // The caption is looked up by the clause type's name in the query builder's current
            // statement operators, so the menu text follows that statement's operator set.
            return ((CriteriaEditorControl)OwnerControl).QueryBuilder.CurrentStatement.Operators.GetMenuStringByType(type.ToString());
        }
        protected override Image GetClauseImageByType(ClauseType type)
        {

            // A negative ImageIndex means the clause has no image and yields null, even for the
            // names below; only non-negative types reach the name checks.
            if (type.ImageIndex > -1)
            {
                // Five clause names are matched by their string form and take icons from the shell
                // image service at DefaultImageSize; any other name falls back to the base image.
                if (type.ToString() == "Exists")
                    return ServiceManager.Images.GetImage(2001, DefaultImageSize.Width, DefaultImageSize.Height);
                else if (type.ToString() == "NotExists")
                  return ServiceManager.Images.GetImage(2002, DefaultImageSize.Width, DefaultImageSize.Height);
                else if (type.ToString() == "Not")
                  return ServiceManager.Images.GetImage(2003, DefaultImageSize.Width, DefaultImageSize.Height);
                else if (type.ToString() == "NotGreater")
                  return ServiceManager.Images.GetImage(2006, DefaultImageSize.Width, DefaultImageSize.Height);
                else if (type.ToString() == "NotLesser")
                  return ServiceManager.Images.GetImage(2007, DefaultImageSize.Width, DefaultImageSize.Height);
                else
                    return base.GetClauseImageByType(type);
            }
            return null;
        }

        protected override Image GetGroupImageByType(DevExpress.LegacyFiltering.GroupType type)
        {
            // Xor is not one of the base group types, so its icon comes from the shell image
            // service; every other group type uses the base image.
            if (type.ToString() == "Xor")
                return ServiceManager.Images.GetImage(2000, DefaultImageSize.Width, DefaultImageSize.Height);
            else
                return base.GetGroupImageByType(type);
        }

        protected override bool IsDateTimeOperatorClause(ClauseType type)
        {
            // Keeps the base answer only for clause types whose integer value is below 30; higher
            // values are never treated as date-time operators.
            return base.IsDateTimeOperatorClause(type) && ((int)type)<30;
        }
        #endregion Methods
    }

    /// <summary>
    /// Group type that can also represent Xor, and that reads the list of selectable group types
    /// from its owning editor control instead of a fixed list.
    /// </summary>
    public class CriteriaGroupType : GroupType
    {
        #region Constants (1)

        /// <summary>
        /// Editor whose GroupValues back the Values property; it is set at creation and set again
        /// by CriteriaGroupNode.SetOwner when the node is attached to a control.
        /// </summary>
        private CriteriaEditorControl m_ownerControl;

        #endregion Constants

        #region Constructors (1)

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private CriteriaGroupType(int value, string name, int imageIndex, CriteriaEditorControl ownerControl) :base(value,name, imageIndex)
        {
            m_ownerControl = ownerControl;
        }

        #endregion Constructors

   

        #region Properties (2)

        public CriteriaEditorControl OwnerControl
        {
            get { return m_ownerControl; }
            set { m_ownerControl = value; }
        }

        public override GroupType[] Values
        {
            get
            {
                // The list is read from the owner on every access and is not cached, so an owner
                // must be set before Values is used.
                GroupType[] values = m_ownerControl.GroupValues;
                return values;
            }
        }
        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public static CriteriaGroupType Create(string name, CriteriaEditorControl ownerControl)
        {
            // Xor is built directly with a fixed value and image index. Any other name is parsed
            // by GroupType.FromString, and its value, canonical name and image index are copied
            // into a new CriteriaGroupType so the owner control can be attached to it.
            if (name == "Xor")
            {
                return new CriteriaGroupType(4, "Xor", 8, ownerControl);
            }
            else
            {
                GroupType groupType = GroupType.FromString(name);
                return new CriteriaGroupType(groupType.Value, groupType.ToString(), groupType.ImageIndex, ownerControl);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Node view info that shrinks a collapsed group to a single row.
    /// </summary>
    public class CriteriaGroupNodeViewInfo : GroupNodeViewInfo
    {
        #region Constructors (1)

        public CriteriaGroupNodeViewInfo(DevExpress.LegacyFiltering.Node owner)
            : base(owner)
        { 
        }

        #endregion Constructors

        #region Properties (1)

        public override int Height
        {
            get
            {
                // A collapsed group is exactly one node row high, ControlViewInfo.NodeHeight; an
                // expanded group uses the base height.
                return ((CriteriaGroupNode)Owner).IsCollapsed ? ControlViewInfo.NodeHeight : base.Height;
            }
        }

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public override void UpdateBounds()
        {
            // Bounds are recalculated only for an expanded group. A collapsed group keeps its
            // previous bounds, in step with the single-row Height above and with
            // CriteriaGroupNode.Paint.
            if(!((CriteriaGroupNode)Owner).IsCollapsed)
                base.UpdateBounds(); 
        }

        #endregion Methods
    }

    /// <summary>
    /// Group node of the criteria tree. It adds collapsing, a validity rollup over its subnodes, an
    /// expression Tag, optional elements on each side of the operator, and virtual extension points
    /// that JoinGroupNode overrides.
    /// </summary>
    public class CriteriaGroupNode : GroupNode, ICriteriaNode
    {
        #region Constants (3)

        /// <summary>
        /// Text shown before the group operator when HasAdditionalGroupElements is true; an empty
        /// value is displayed as the empty-value prompt.
        /// </summary>
        private string m_leftAdditionalElement = string.Empty;

        private string m_rightAdditionalElement = string.Empty;
     
        /// <summary>
        /// Collapse state; change it through IsCollapsed so the base subnode flag stays in step
        /// with it.
        /// </summary>
        private bool m_isCollapsed = false;
        
        /// <summary>
        /// Statement expression this node was built from, if any; it is exposed through the virtual
        /// Tag property.
        /// </summary>
        private Devart.SytaTor.LanguageService.StatementExpressions.Expression tag = null;
        #endregion Constants

        #region Constructors (2)

        public CriteriaGroupNode()
        {
           
        }

        public CriteriaGroupNode(GroupType type)
        {
            // Sets the group type directly; JoinGroupNode uses this to start with the default
            // Inner join type.
            NodeType = type;
        }

        #endregion Constructors

        #region Properties (6)

        public virtual bool AllowDragDrop
        {
            get { return true;  }
        }
        /// <summary>
        /// Explicit interface member: returns the parent as a CriteriaGroupNode, or null when there
        /// is no parent or the parent is another kind of node.
        /// </summary>
        CriteriaGroupNode ICriteriaNode.ParentNode
        {
            get { return ParentNode as CriteriaGroupNode; }
        }

        /// <summary>
        /// The worst result wins. Any Invalid child returns Invalid at once, a Partially child
        /// lowers the result to Partially, and an empty group is Valid. For example, children
        /// Valid, Partially, Valid give Partially; Valid, Invalid return Invalid without checking
        /// the rest. Child groups recurse through their own GetNodeValidity. Every subnode must
        /// implement ICriteriaNode, or the cast throws.
        /// </summary>
        public virtual NodeExpressionValidity GetNodeValidity()
        {
            NodeExpressionValidity result = NodeExpressionValidity.Valid;
            foreach (DevExpress.LegacyFiltering.INode node in this.SubNodes)
            {
                NodeExpressionValidity nodeValidity = ((ICriteriaNode)node).GetNodeValidity();
                if (nodeValidity == NodeExpressionValidity.Invalid)
                    return nodeValidity;
                else if (nodeValidity == NodeExpressionValidity.Partially)
                    result = nodeValidity;
            }
            return result;
        }
        /// <summary>
        /// Checks only direct subnodes for a non-null Tag, not deeper descendants.
        /// </summary>
        public bool ContainsChildNodesWithTags
        {
            get
            {
                foreach (DevExpress.LegacyFiltering.INode iNode in SubNodes)
                {
                    if (((ICriteriaNode)iNode).Tag != null)
                        return true;
                }

                return false;
            }
        }

        public virtual Devart.SytaTor.LanguageService.StatementExpressions.Expression Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public bool IsCollapsed
        {
            get { return m_isCollapsed; }
            set 
            {
                m_isCollapsed = value;
                     // The base allowCheckSubnodes flag is kept as the inverse: false while
                     // collapsed and true while expanded.
                     allowCheckSubnodes= !m_isCollapsed;
            }
        }

        /// <summary>
        /// Base groups never report a subquery; JoinGroupNode overrides this to inspect its join
        /// item. The operand index is 0 for the left element and 1 for the right, as computed by
        /// the label info's GetFont and GetDisplayColor.
        /// </summary>
        public virtual bool TagIsSubQuery(int operandIndex)
        {
            return false;
        }
        #endregion Properties

        #region Methods (9)

        // Public Methods (6) 

        public virtual bool IsChild(ICriteriaNode innerNode)
        {
            // Searches depth-first. A direct subnode match returns true; otherwise each child that
            // is a CriteriaGroupNode is searched recursively, and the loop stops at the first hit.
            // Other children are skipped, and the node is never counted as its own child.
            bool isChild = false;

            if (SubNodes.Contains(innerNode))
            {
                isChild = true;
            }
            else
            {
                foreach (DevExpress.LegacyFiltering.INode node in SubNodes)
                {					
					CriteriaGroupNode _node = node as CriteriaGroupNode;
					if(_node != null)
                        isChild = _node.IsChild(innerNode);
                    if (isChild) break;
                }

            }

            return isChild;
        }

        public override void Paint(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info, FilterControlPainter painter)
        {
            // A collapsed group is drawn by painter.DrawNode for this node alone, so its subnodes
            // are not painted. With no painter, the base paint runs even for a collapsed group.
            if (painter != null && IsCollapsed)
            {
                painter.DrawNode(this, info);
            }
            else
            {
                base.Paint(info, painter);
            }
        }

        public override void SetOwner(FilterControl owner, GroupNode parentNode)
        {
            // The group type is pointed at the new control before the base attach runs, so its
            // Values come from this control. The owner becomes null when the control is not a
            // CriteriaEditorControl.
            CriteriaGroupType groupType = NodeType as CriteriaGroupType;
            if (groupType != null)
                groupType.OwnerControl = owner as CriteriaEditorControl;
            base.SetOwner(owner, parentNode);
        }

        /// <summary>
        /// False here. When true, the label shows LeftAdditionalElement, the operator and
        /// RightAdditionalElement in place of the operator alone.
        /// </summary>
        public virtual bool HasAdditionalGroupElements {
            get { return false; }
        }

        public string LeftAdditionalElement
        {
            get { return m_leftAdditionalElement; }
            set { m_leftAdditionalElement = value; }
        }

        public string RightAdditionalElement
        {
            get { return m_rightAdditionalElement; }
            set { m_rightAdditionalElement = value; }
        }

        /// <summary>
        /// When true, the label shows only the add and remove buttons; JoinGroupNode returns true
        /// while it is the root.
        /// </summary>
        public virtual bool DisplayAsSpecialRoot {
            get { return false; }
        }

        public virtual string GetMenuStringByType()
        {
            return NodeType.ToString();
        }

        // Private and Internal Methods (3)
        protected override GroupType CreateGroupType()
        {
            // New groups default to And; the owner control is attached when it is a
            // CriteriaEditorControl and is null otherwise.
            return CriteriaGroupType.Create("And", OwnerControl as CriteriaEditorControl);
        }

        /// <summary>
        /// These two factories plug the collapse-aware view info and the criteria label builder
        /// into the base node.
        /// </summary>
        protected override NodeViewInfo CreateViewInfo()
        {
            return new CriteriaGroupNodeViewInfo(this);
        }  

        protected override FilterControlLabelInfo CreateLabelInfo()
        {
            return new CriteriaFilterControlLabelInfo(this);
        }

        #endregion Methods
    }

    
    /// <summary>
    /// Builds the sequence of label pieces (texts, buttons and spaces) for a criteria node, chooses
    /// their colors and fonts, and maps special values to display texts.
    /// </summary>
    public class CriteriaFilterControlLabelInfo : FilterControlLabelInfo
    {
        /// <summary>
        /// Underlined copy of m_underlineSourceFont, owned and disposed by this object; it marks
        /// operands that hold subqueries.
        /// </summary>
        private Font m_underlineFont;

        private Font m_underlineSourceFont;

        /// <summary>
        /// Rebuilds the cached font only when none exists or when a different Font object, compared
        /// by reference, is passed, and disposes the old one first. Repeated calls with the same
        /// font return the same instance.
        /// </summary>
        private Font GetUnderlineFont(Font font)
        {
            if (m_underlineFont == null || !object.ReferenceEquals(m_underlineSourceFont, font))
            {
                if (m_underlineFont != null)
                    m_underlineFont.Dispose();
                m_underlineFont = new Font(font, System.Drawing.FontStyle.Underline);
                m_underlineSourceFont = font;
            }
            return m_underlineFont;
        }

        #region Constructors (1)

        public CriteriaFilterControlLabelInfo(DevExpress.LegacyFiltering.Node node)
            : base(node)
        {
            alwaysDisplayBracket = true; // it is used to display special set of parenthesises for criteria editor
        }
        
        #endregion Constructors

        #region Methods (5)

        // Public Methods (1) 

        public override FilterLabelInfoViewInfo CreateFilterLabelInfoViewInfo()
        {
            return new CriteriaFilterLabelInfoViewInfo(this);
        }


        // Protected Methods (6) 

        protected override void AddGroupLabelInfoTexts(DevExpress.LegacyFiltering.GroupNode node)
        {
            // The cast requires a CriteriaGroupNode. Focus indices give each clickable piece its
            // position inside the node.
            CriteriaGroupNode groupNode = (CriteriaGroupNode)node;
            int elementIndex = 0;
            if (groupNode.DisplayAsSpecialRoot)
            {
                // A special root gets only the add and remove buttons, at focus indices 0 and 1,
                // which matches JoinGroupNode.LastElementIndex of 1 for a root.
                AddLabelInfoText("@+", new FilterControlFocusInfo(groupNode, 0), Color.Empty, ElementType.NodeAdd, true);
                AddLabelInfoText("@-", new FilterControlFocusInfo(groupNode, 1), Color.Empty, ElementType.GroupRemove, true);
            }
            else
            {
                // The collapse toggle appears only when the group has subnodes: "@$" while
                // collapsed and "@%" while expanded.
                // CriteriaFilterLabelInfoTextViewInfo.DrawButton recognizes both and draws them as
                // glyphs; the toggle's focus index is -1.
                if (groupNode.SubNodes.Count > 0)
                {
                    if (groupNode.IsCollapsed)
                    {
                        AddLabelInfoText("@$", new FilterControlFocusInfo(groupNode, -1), Color.Empty, ElementType.GroupCollapse, true);
                    }
                    else
                    {
                        AddLabelInfoText("@%", new FilterControlFocusInfo(groupNode, -1), Color.Empty, ElementType.GroupCollapse, true);
                    }
                }

                string text = string.Empty;
                // The left element, operator and right element get focus indices 0, 1 and 2,
                // matching LastElementIndex 2 for a non-root join group. Color indices 0 and 1
                // link the two elements to the left and right operands of TagIsSubQuery.
                if (groupNode.HasAdditionalGroupElements)
                {
                    text = GetDisplayText(groupNode.LeftAdditionalElement, groupNode);
                    AddLabelInfoText(text, new FilterControlFocusInfo(node, elementIndex++), GetDisplayColor(groupNode,text,0), ElementType.GroupAdditionalItem, true);
                    AddSpace();
                    AddLabelInfoText(groupNode.GetMenuStringByType(), new FilterControlFocusInfo(node, elementIndex++), Owner.OwnerControl.FilterViewInfo.GroupOperatorColor, ElementType.SpecialGroup, true);
                    AddSpace();
                    text = GetDisplayText(groupNode.RightAdditionalElement, groupNode);
                    AddLabelInfoText(text, new FilterControlFocusInfo(node, elementIndex++), GetDisplayColor(groupNode,text,1), ElementType.GroupAdditionalItem, true);
                }
                else
                {
                    AddLabelInfoText(groupNode.GetMenuStringByType(), new FilterControlFocusInfo(node, elementIndex++), Owner.OwnerControl.FilterViewInfo.GroupOperatorColor, ElementType.Group, true);
                }
                // The add button is enabled only when the editor's ValidateNodeAdding allows it;
                // the remove button is always enabled.
                AddLabelInfoText("@+", new FilterControlFocusInfo(groupNode, 0), Color.Empty, ElementType.NodeAdd,  ((CriteriaEditorControl)Owner.OwnerControl).ValidateNodeAdding(node));
                AddLabelInfoText("@-", new FilterControlFocusInfo(groupNode, 0), Color.Empty, ElementType.GroupRemove, true);
            }
        }

        /// <summary>
        /// Keeps the text up to the first line break found within the first 100 characters, or
        /// otherwise the first 100 characters, and appends "...". For example, "abc\ndef" gives
        /// "abc..." and a 150-character single line gives its first 100 characters plus "...". A
        /// break at position 120 is never seen, so that text is cut at 100.
        /// </summary>
        private static string CutLongNotificationText(string notificationText)
        {
            // The search count is capped at the text length, so IndexOfAny stays in range for
            // strings shorter than 100 characters.
            int newLineSep = notificationText.IndexOfAny(new char[] {'\r', '\n'}, 0, notificationText.Length < 100 ? notificationText.Length : 100);
            if (newLineSep > -1)
            {
                return notificationText.Substring(0, newLineSep) + "...";
            }
            else if (notificationText.Length > 100)
            {
                return notificationText.Substring(0, 100) + "...";
            }
            else
            {
                return notificationText;
            }
        }

        protected override void AddClauseLabelInfoTexts(ClauseNode node)
        {
            CriteriaClauseNode item = node as CriteriaClauseNode;
            // Clauses inside a collapsed group add no label pieces, so they take no room in the
            // collapsed row. The node must be a CriteriaClauseNode whose parent is a
            // CriteriaGroupNode.
            if (((CriteriaGroupNode)item.ParentNode).IsCollapsed)
            {
                return;
            }
                           

            int elementIndex = 0;
            // The first operand is shown only when the statement's operators allow it for this
            // clause, and its text is shortened by CutLongNotificationText. When it is shown it
            // takes focus index 0 and the operation takes 1; otherwise the operation takes 0.
            if (item.ValidateFirstOperandDisplaying(((CriteriaEditorControl)item.OwnerControl).Statement.Operators))
            {
                string text = CutLongNotificationText(GetDisplayText(item.FirstOperand, item));
                AddLabelInfoText(text, new FilterControlFocusInfo(item, elementIndex++), GetDisplayColor(item, text, 0), ElementType.Property, true);
                AddSpace();
            }
            // The operation piece is clickable only when IsOperationActionAllowed is true.
            AddLabelInfoText(GetOperation(item.Operation.ToString()), new FilterControlFocusInfo(item, elementIndex), Owner.OwnerControl.FilterViewInfo.OperatorColor, ElementType.Operation, item.IsOperationActionAllowed);
            if (item.IsOperationActionAllowed)
            {
                elementIndex++;
            }
            AddSpace();
            AddAdditionalOperands(item);
            AddLabelInfoText("@-", new FilterControlFocusInfo(item, 0), Color.Empty, ElementType.NodeRemove, true);
        }

        /// <summary>
        /// Underlines a piece only when the subqueries feature is available, the piece is active,
        /// and the operand it maps to holds a subquery tag.
        /// </summary>
        protected override Font GetFont(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info, int index)
        {
            Font font = base.GetFont(info, index);
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries")
                && ViewInfo[index].InfoText.Active)
            {
                int operandIndex = -1;
                NodeElement element = ViewInfo[index].InfoText.Tag as NodeElement;
                ICriteriaNode criteriaNode = Owner as ICriteriaNode;
                CriteriaClauseNode clauseNode = criteriaNode as CriteriaClauseNode;
                if (clauseNode != null)
                {
                    // A value element is mapped by the editor from its element index to an
                    // additional-operand index. That index is shifted by one when the first
                    // operand is displayed, because the first operand takes 0; for example,
                    // additional operand 0 becomes 1.
                    if (element.Type == ElementType.Value)
                    {
                        operandIndex = (clauseNode.OwnerControl as CriteriaEditorControl).GetAdditionalOperandIndexByElementIndex(clauseNode, element.GetFocusInfo().ElementIndex);
                        if (operandIndex > -1 && clauseNode.ValidateFirstOperandDisplaying(((CriteriaEditorControl)clauseNode.OwnerControl).Statement.Operators))
                        {
                            operandIndex++;
                        }
                    }
                    // The first operand, shown as a Property element, is always operand 0.
                    if (element.Type == ElementType.Property) operandIndex = 0;
                  
                }

                if (criteriaNode is CriteriaGroupNode && element.Type == ElementType.GroupAdditionalItem)
                {
                    // For groups, the left additional element (element index 0) is operand 0 and
                    // the right one is 1, the numbering that JoinGroupNode.TagIsSubQuery expects.
                    operandIndex = element.GetFocusInfo().ElementIndex == 0 ? 0 : 1;
                }
                // An operandIndex still at -1 means the piece maps to no operand, and the base
                // TagIsSubQuery returns false for any index.
                if (criteriaNode != null && criteriaNode.TagIsSubQuery(operandIndex))
                    return GetUnderlineFont(font);
            }
            return font;
        }

          

        /// <summary>
        /// Null or empty text shows the node's empty-value prompt. "None" becomes "@&amp;", whose
        /// '&amp;' is the identifier that CriteriaFilterLabelInfoTextViewInfo handles in its image
        /// overrides.
        /// </summary>
        protected string GetDisplayText(string displayedText, Node node)
        {
            if (string.IsNullOrEmpty(displayedText))
            {
                return GetEmptyValue(node);
            }
            else if (displayedText == "None")
            {
                return "@&";
            }
            return displayedText;
        }

        protected string GetDisplayText(DevExpress.Data.Filtering.OperandProperty operandProperty, Node node)
        {
            // A null operand, or one with an empty property name, shows the empty-value prompt;
            // otherwise the filter columns supply the display name.
            if (!(object.Equals(operandProperty, null) || string.IsNullOrEmpty(operandProperty.PropertyName)))
            {
                return Owner.OwnerControl.FilterColumns.GetDisplayPropertyName(operandProperty);
            }
            else
            {
                return GetEmptyValue(node);
            }
        }

        protected override string GetEmptyValue(INode node)
        {
            // Exists and NotExists clauses prompt for a subquery in place of the base empty-value
            // text. The cast requires a CriteriaClauseNode; JoinFilterControlLabelInfo answers
            // JoinGroupNode itself before calling this.
            if (((CriteriaClauseNode)node).Operation.ToString() == "Exists" || ((CriteriaClauseNode)node).Operation.ToString() == "NotExists")
            {
                return QueryBuilderSR.EnterSubquery;
            }
            else
            {
                return base.GetEmptyValue(node);
            }
        }

        protected override string GetNextTernaryOperator(ClauseType type)
        {
            // With a CriteriaEditorControl owner, the statement's operators pick the next ternary
            // operator by clause name and ConstToString turns it back into text; other owners use
            // the base logic.
            CriteriaEditorControl criteriaControl = Owner.OwnerControl as CriteriaEditorControl;
            if (criteriaControl != null)
            {
                Devart.SytaTor.LanguageService.StatementExpressions.Operators sqlOperators = ((CriteriaEditorControl)Owner.OwnerControl).Statement.Operators;
                return sqlOperators.ConstToString(sqlOperators.GetNextTernaryOperator(type.ToString()));
            }
            else
            {
                return base.GetNextTernaryOperator(type);
            }
        }

        /// <summary>
        /// Writes one additional operand, optionally wrapped in parentheses, and returns the focus
        /// info that all of its pieces share.
        /// </summary>
        protected override FilterControlFocusInfo ProcessOperandText(ClauseNode node, int nodeIndex, string text, Color color, ElementType elementType)
        {

            bool needBraces = false;
            CriteriaClauseNode clauseNode = node as CriteriaClauseNode;      
            CriteriaEditorControl ownerControl = Owner.OwnerControl as CriteriaEditorControl;
            if (ownerControl == null) return base.ProcessOperandText(node, nodeIndex, text,color, elementType);
            // Parentheses are needed when the operand at nodeIndex has an additional SQL function
            // that is neither "None" nor a subquery function; an index beyond the function list
            // means no function. A space precedes the operand whenever operand functions are
            // allowed at all.
            if (clauseNode.ValidateAdditionalOperandsFunction(ownerControl.Statement.Operators))
            {
                if (clauseNode.AdditionalSqlFunctions.Count > nodeIndex)
                {
                    string func = clauseNode.AdditionalSqlFunctions[nodeIndex].ToString();
                    if (func != "None" && !ownerControl.Statement.Functions.IsSubqueryFunction(func))
                    {
                        needBraces = true;
                    }
                }
                AddSpace();
            }
            FilterControlFocusInfo focusInfo;
            // With the first operand visible, the focus index comes from the clause's
            // GetAdditionalOperandFocusIndex; otherwise every operand focuses element 1.
            if (clauseNode.ValidateFirstOperandDisplaying(ownerControl.Statement.Operators))
            {
                focusInfo = new FilterControlFocusInfo(clauseNode, clauseNode.GetAdditionalOperandFocusIndex(nodeIndex));
            }
            else
            {
                focusInfo = new FilterControlFocusInfo(clauseNode, 1);
            }
            if (needBraces)
            {
                // The parentheses are inactive pieces drawn in the control's fore color, and they
                // share the operand's focus info.
                AddLabelInfoText("(", focusInfo, ownerControl.FilterViewInfo.PaintAppearance.ForeColor, ElementType.None, false);
            }
            // The color index counts a displayed first operand as 0, so additional operand 0 uses
            // index 1; without the first operand the additional operand index is used unchanged.
            int focusIndex = clauseNode.ValidateFirstOperandDisplaying(ownerControl.Statement.Operators) ? nodeIndex + 1 : nodeIndex;
            AddLabelInfoText(text, focusInfo, GetDisplayColor(clauseNode, text, focusIndex), elementType, true);
            if (needBraces)
            {
                AddLabelInfoText(")", focusInfo, ownerControl.FilterViewInfo.PaintAppearance.ForeColor, ElementType.None, false);
            }
            return focusInfo;
            
        }

        // Private and Internal Methods (2) 

        private string GetOperation(string ownerOperation)
        {            
            // "None" is looked up as a menu string, while every other operation is converted by
            // ConstToString.
            if (ownerOperation == "None")
            {
                return ((CriteriaEditorControl)(Owner.OwnerControl)).Statement.Operators.GetMenuStringByType(ownerOperation);
            }
            return ((CriteriaEditorControl)(Owner.OwnerControl)).Statement.Operators.ConstToString(ownerOperation);
        }

        private Color  GetDisplayColor(ICriteriaNode item, string text, int index)
        {
            // Empty-value prompts use the empty-value color. When the subqueries feature is
            // available, operands tagged as subqueries use the field-name color, and everything
            // else uses the value color. The index uses the same operand numbering as
            // TagIsSubQuery.
            if (text == GetEmptyValue(item))
            {
                return ((DevExpress.LegacyFiltering.FilterControl)Owner.OwnerControl).FilterViewInfo.EmptyValueColor;
            }
            else if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries") && item.TagIsSubQuery(index))
            {
                return ((DevExpress.LegacyFiltering.FilterControl)Owner.OwnerControl).FilterViewInfo.FieldNameColor;
            }
            return ((DevExpress.LegacyFiltering.FilterControl)Owner.OwnerControl).FilterViewInfo.ValueColor;
        }

        #endregion Methods
    }

    /// <summary>
    /// Label view info whose only change is to create a CriteriaFilterLabelInfoTextViewInfo for
    /// each text piece, placed at the label's client location.
    /// </summary>
    public class CriteriaFilterLabelInfoViewInfo : FilterLabelInfoViewInfo
    {
        #region Constructors (1)

        public CriteriaFilterLabelInfoViewInfo(DevExpress.Utils.Frames.ILabelInfo label):base(label)
        {
           
        }

        #endregion Constructors

        #region Methods (2)

        // Protected Methods (1) 

        protected override DevExpress.Utils.Frames.LabelInfoTextViewInfoBase CreateViewInfo(DevExpress.Utils.Frames.LabelInfoText infoText, int width)
        {
            return new CriteriaFilterLabelInfoTextViewInfo(this, infoText, width, Label.ClientLocation);
        }        

        #endregion Methods
    }
    /// <summary>
    /// Group type for joins: one shared instance per JoinType, built once in the static
    /// constructor, with values 4 to 11 and image index -1.
    /// </summary>
    public class JoinGroupType : GroupType
    {
        #region Constants (1)

        /// <summary>
        /// Maps each JoinType to its single JoinGroupType. The constructor is private and only the
        /// static constructor creates instances, so comparing instances by reference works.
        /// </summary>
        private static Dictionary<Devart.SytaTor.LanguageService.StatementExpressions.JoinType, JoinGroupType> m_joinTypes;


        #endregion Constants

        #region Constructors (2)
        static JoinGroupType()
        {
            m_joinTypes = new Dictionary<Devart.SytaTor.LanguageService.StatementExpressions.JoinType, JoinGroupType>();
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Inner, new JoinGroupType(4, "Inner"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Left, new JoinGroupType(5, "Left"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Right, new JoinGroupType(6, "Right"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Natural, new JoinGroupType(7, "Natural"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Full, new JoinGroupType(8, "Full"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.NaturalLeft, new JoinGroupType(9, "NaturalLeft"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.NaturalRight, new JoinGroupType(10, "NaturalRight"));
            m_joinTypes.Add(Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Cross, new JoinGroupType(11, "Cross"));
        }
        private JoinGroupType(int value, string name) :
            base(value,name, -1)
        {
           
        }

        #endregion Constructors

        #region Properties (2)

        public static JoinGroupType Default
        {
            get
            {
                // Inner is the default; JoinGroupNode's constructor uses it and ConvertFrom falls
                // back to it.
                return m_joinTypes[Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Inner];
            }
        }

        public static Dictionary<Devart.SytaTor.LanguageService.StatementExpressions.JoinType, JoinGroupType> JoinTypes
        {
            get { return m_joinTypes; }
        }
        #endregion Properties

        #region Methods (2)

        // Public Methods (2) 

        public static JoinGroupType ConvertFrom(Devart.SytaTor.LanguageService.StatementExpressions.JoinType joinType)
        {
            // A join type missing from the table maps to Inner instead of failing.
            JoinGroupType result;
            if (m_joinTypes.TryGetValue(joinType, out result))
            {
                return result;
            }
            return m_joinTypes[Devart.SytaTor.LanguageService.StatementExpressions.JoinType.Inner]; 
            
        }

        /// <summary>
        /// Reverse lookup by reference over the table. It returns 0 when this instance is not a
        /// table value, and GetNodeValidity treats 0 as invalid.
        /// </summary>
        public Devart.SytaTor.LanguageService.StatementExpressions.JoinType GetJoinType()
        {
            foreach (Devart.SytaTor.LanguageService.StatementExpressions.JoinType type in m_joinTypes.Keys)
            {
                if (m_joinTypes[type] == this)
                    return type;
            }
            return 0;
        }

        #endregion Methods
    }

    /// <summary>
    /// Group node for one join. The left and right additional elements hold table names, the source
    /// infos describe those tables, and NodeType is a JoinGroupType.
    /// </summary>
    public class JoinGroupNode : CriteriaGroupNode
    {
        #region Constants (5)

        private Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo m_leftSourceInfo;

        private Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo m_rightSourceInfo;
        
        /// <summary>
        /// New join nodes start as the root, which shows only the add and remove buttons.
        /// </summary>
        private bool m_isRootNode = true;

        #endregion Constants

        #region Constructors (1)

        public JoinGroupNode():base(JoinGroupType.Default)
        {
           
        }

        #endregion Constructors

        #region Properties (8)

        /// <summary>
        /// Join groups cannot be dragged.
        /// </summary>
        public override bool AllowDragDrop
        {
            get { return false; }
        }

        public bool IsRootNode
        {
            get { return m_isRootNode; }
            set { m_isRootNode = value; }
        }

        public Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo LeftSourceInfo
        {
            get { return m_leftSourceInfo; }
            set { m_leftSourceInfo = value; }
        }

        public Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo RightSourceInfo
        {
            get { return m_rightSourceInfo; }
            set { m_rightSourceInfo = value; }
        }    

        #endregion Properties

        #region Methods (7)

         

        // Public Methods (4) 

        public override NodeExpressionValidity GetNodeValidity()
        {
            // NodeType must be a JoinGroupType. The node is Invalid when either table name is
            // empty, the join type is 0, or either source info is missing. Otherwise it is Valid
            // only inside a JoinEditorControl whose active syntax schema is SqlSyntaxSchema, and
            // only if the join condition is Empty or Prohibited or the editor already has a
            // condition for this node.
            Devart.SytaTor.LanguageService.StatementExpressions.JoinType joinType = (NodeType as JoinGroupType).GetJoinType();
            if (string.IsNullOrEmpty(LeftAdditionalElement)
                  || string.IsNullOrEmpty(RightAdditionalElement)
                  || joinType ==  0
                  || LeftSourceInfo == null
                  || RightSourceInfo == null)
            {
                return NodeExpressionValidity.Invalid;
            }
            else
            {
                JoinEditorControl editor = OwnerControl as JoinEditorControl;
                if (editor == null)
                {
                    return NodeExpressionValidity.Invalid;
                }
                else if (editor.QueryBuilder.GetActiveSqlSupport().SyntaxSchema is Devart.SytaTor.LanguageService.SqlSyntaxSchema)
                { 
                    Devart.SytaTor.LanguageService.StatementExpressions.JoinCondition joinCondition = 
                        editor.Statement.Analyzer.StatementSupport.GetJoinCondition(joinType);
                    if (joinCondition == Devart.SytaTor.LanguageService.StatementExpressions.JoinCondition.Empty
                           || joinCondition == Devart.SytaTor.LanguageService.StatementExpressions.JoinCondition.Prohibited
                           || editor.GetCondition(this) != null)
                     return NodeExpressionValidity.Valid;
                }
            }
            return NodeExpressionValidity.Invalid;
        }

        protected override FilterControlLabelInfo CreateLabelInfo()
        {
            return new JoinFilterControlLabelInfo(this);
        } 

        public override bool HasAdditionalGroupElements
        {
            get
            {
                return true;
            }
        }

        public override bool DisplayAsSpecialRoot
        {
            get
            {
                return IsRootNode;
            }
        }

        public override int LastElementIndex
        {
            get
            {
                // These are the last focus indices that AddGroupLabelInfoTexts assigns: add and
                // remove (0 to 1) for a root, and left, operator and right (0 to 2) otherwise.
                return IsRootNode ? 1 : 2;
            }
        }

        public override bool TagIsSubQuery(int operandIndex)
        {
            Devart.SytaTor.LanguageService.StatementExpressions.JoinItem item = Tag as Devart.SytaTor.LanguageService.StatementExpressions.JoinItem;
            if (item != null)
            {
                // Operand 0 checks the left from-list item and any higher index checks the right
                // one; an index of -1 gives false.
                return
                     operandIndex == 0 && IsSubQueryItem(item.LeftJoinItem)
                     || operandIndex > 0 && IsSubQueryItem(item.RightJoinItem);
            }
            else
            {
                return base.TagIsSubQuery(operandIndex);
            }
        }

     

        private bool IsSubQueryItem(Devart.SytaTor.LanguageService.StatementExpressions.FromListItem item)
        {
           Devart.SytaTor.LanguageService.StatementExpressions.Expression  expression = item.Expression;
           // A from-list item counts as a subquery when its expression is a Select expression; a
           // null expression does not.
           return expression != null
                && expression.ExpressionType == Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType.Select;
        }

        public override string GetMenuStringByType()
        {
            return GetMenuStringByType(NodeType);
        }

        // Public Static Methods (1) 

        public static string GetMenuStringByType(GroupType type)
        {
            // The type must be a JoinGroupType; SqlGenerator.GenerateJoinType renders its join
            // type as text.
            return Devart.SytaTor.QueryBuilder.SqlGenerator.GenerateJoinType((type as JoinGroupType).GetJoinType());
        }
        #endregion Methods
    }
}
