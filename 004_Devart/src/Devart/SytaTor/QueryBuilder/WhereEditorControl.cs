/*
 * Specializes the criteria editor for WHERE and HAVING clauses, switching on the EditorType given
 * at construction. BuildTreeFromCondition reloads the tree from the statement's where or having
 * expression, then restores focus by line and resets scrolling. Edits go back as Action objects,
 * with HAVING inserts and root removal using their own action types. A private nodes factory makes
 * clause nodes WhereClauseNode instances, as AddInsertingNode does for inserted clauses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.LegacyFiltering;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    using ClauseType = DevExpress.LegacyFiltering.ClauseType;
    #region Enums

    public enum CriteriaType
    {
        Where,
        Having
    }

    #endregion

    public class WhereEditorControl : CriteriaEditorControl
    {
        #region Fields 

        /// <summary>
        /// Fixed at construction; since Filter equals Where, Filter editors act as Where editors.
        /// </summary>
        private EditorType editorType;

        #endregion

        #region Constructors

        public WhereEditorControl(QueryBuilderControl queryBuilder, EditorType editorType)
            : base (queryBuilder)
        {			
            this.editorType = editorType;
        }

        #endregion

        #region Node methods

        protected override INodesFactory CreateNodesFactory()
        {
            return new WhereEditorControlNodesFactory();
        }

        /// <summary>
        /// Any editor type other than Where maps to the Having clause.
        /// </summary>
        protected override SelectClauseType SelectClauseType
        {
            get
            {
                if (this.editorType == EditorType.Where)
                    return SelectClauseType.Where;
                else
                    return SelectClauseType.Having;
            }
        }

        #region BeginEdit

        public override void SynchronizeWithControls()
        {
            base.SynchronizeWithControls();
        }

        #endregion
        #region Node methods

        /// <summary>
        /// For HAVING, after the base item is obtained, the aggregate repositories are refreshed
        /// from the current select list; with no current select nothing is refreshed.
        /// </summary>
        public override RepositoryItem GetRepositoryItem(Node currentNode)
        {
            RepositoryItem repositoryItem = base.GetRepositoryItem (currentNode);

            if (this.editorType == EditorType.Having)
            {
                SelectStatement selectStatement = queryBuilder.CurrentSelectStatement;
                if (selectStatement != null)
                {
                    this.RepositoryCollection.SetAggregateRepositories(selectStatement.SelectList, queryBuilder.SqlGenerator);
                }
            }

            return repositoryItem;
        }

        #region BuildTree

        protected override void BuildTreeFromCondition()
        {
            BeginUpdate();
            // The base builds first; the root's Tag is then cleared before the statement's list is
            // loaded below.
            base.BuildTreeFromCondition();
            ((CriteriaGroupNode)this.RootNode).Tag = null;
            if (this.Statement != null)
            {
                SelectStatement selectStatement = null;
                // An INSERT contributes its SubQuery; otherwise the statement counts only if it is
                // a SelectStatement.
                if (this.Statement is InsertStatement)
                {
                    selectStatement = ((InsertStatement)this.Statement).SubQuery;
                }
                else
                {
                    selectStatement = this.Statement as SelectStatement;
                }

                if (this.editorType == EditorType.Where)
                {
                    // Without a select, the WHERE editor casts the statement to DeleteStatement,
                    // so the statement must be one.
                    if (selectStatement != null)
                        BuildTreeFromCondition(null, selectStatement.WhereList);
                    else							
                        BuildTreeFromCondition(null, ((DeleteStatement)this.Statement).WhereList);				
                }
                else
                {
                    // HAVING reads selectStatement directly, so it requires a select or an insert
                    // with a subquery.
                    BuildTreeFromCondition(null, selectStatement.HavingList);                    
                }
            }

            this.RefreshTreeAfterNodeChange();
            // A remembered focus goes to the node on that line at the saved element index, or to
            // the root if no node sits on that line.
            if (this.FocusChangeInfo.Update)
            {
                Node node = this.GetFocusedNodeByLine(this.FocusChangeInfo.Line, this.RootNode);
                if (node == null)
                    node = this.RootNode;

                this.FocusInfo = new FilterControlFocusInfo(node, this.FocusChangeInfo.ElementIndex);
            }

            this.CorrectScrollValue(ScrollBarValues.Y, ScrollBarValues.Y);

            this.ScrollBarValues = new Point(0, 0);						

            this.EndUpdate();
        }

        protected override FilterColumnCollection CreateNewFilterColumnCollection()
        {
            return new WhereFilterColumnCollection(this.SourceControl);
        }

        protected override void CreateFilterColumnCollection()
        {
            this.SetFilterColumnsCollection(new WhereFilterColumnCollection(this.SourceControl));                
        }

        protected override void AddElementCollection()
        {
            // Appends a "None" entry to the focused clause's extra SQL functions before the base
            // builds the list; the focused node must be a WhereClauseNode.
            System.Collections.IList operandCollection = ((WhereClauseNode)this.FocusInfo.Node).AdditionalSqlFunctions;
            operandCollection.Add("None");
            base.AddElementCollection();
        }

        #endregion

        /// <summary>
        /// currentNode is ignored; each new group is a fresh CriteriaGroupNode.
        /// </summary>
        protected override GroupNode CreateGroupNode(GroupNode currentNode)
        {
            CriteriaGroupNode groupNode = new CriteriaGroupNode();
            return groupNode;
        }

        /// <summary>
        /// The clause gets the target group's control and group as owner, then is wrapped; the
        /// WhereClauseNode wrapper, not insertingNode, is added and focused at element index 1.
        /// </summary>
        protected override FilterControlFocusInfo AddInsertingNode(Node insertingNode, GroupNode addTo)
        {
            insertingNode.SetOwner(addTo.OwnerControl, addTo);
            WhereClauseNode n = new WhereClauseNode((ClauseNode)insertingNode);
            addTo.SubNodes.Add(n);
            return new FilterControlFocusInfo(n, 1);
        }

        #region BeginEdit

        protected override void GetNodeInfoFromRightEditor(Node currentNode)
        {
            base.GetNodeInfoFromRightEditor(currentNode);
            this.lastCriteriaItemModified = CriteriaItem.Right;
        }

        #endregion

        #region Action handling

        protected internal override void OnRemoveNode(object sender, EventArgs e)
        {
            // Removing the root does not go to the base: focus is remembered on the root at
            // element 0, and an AddWhereCondition action with a null value runs on the same
            // expression BuildTreeFromCondition reads. A null expression does nothing.
            if (this.FocusInfo.Node == this.RootNode)
            {				
                this.RememberFocusChangeInfo(this.RootNode, 0);
                Expression expression = null;
                SelectStatement selectStatement = this.Statement is InsertStatement
                    ? ((InsertStatement)this.Statement).SubQuery
                    : this.Statement as SelectStatement;

                if (this.editorType == EditorType.Where)
                {
                    if (selectStatement != null)
                        expression = selectStatement.WhereList;
                    else
                        expression = ((DeleteStatement)this.Statement).WhereList;
                }
                else
                {
                    expression = selectStatement.HavingList;
                }

                if (expression != null)
                {
                    Action<string> action = new Action<string>(ActionType.AddWhereCondition, expression, null, queryBuilder);

                    this.DoAction(action, this.RootNode as CriteriaGroupNode);
                }
            }
            else
            {
                base.OnRemoveNode(sender, e);
            }
        }

        protected override Action<Expression> MakeInsertConditionAction(Expression parentExpression, Expression insertingExpression, CriteriaGroupNode groupNode, bool partial)
        {
            // HAVING gets its own action types: a partial insert becomes HavingPutLogicalElement
            // and a full one HavingInsertConditionNode; groupNode is passed on only for WHERE.
            if (this.editorType == EditorType.Having)
            {
                if (partial)
                {
                    return new Action<Expression>(ActionType.HavingPutLogicalElement,
                                                  parentExpression, insertingExpression, this.queryBuilder);
                }
                else
                {
                    return new Action<Expression>(ActionType.HavingInsertConditionNode,
                                                  parentExpression, insertingExpression, this.queryBuilder);
                }
            }

            return base.MakeInsertConditionAction(parentExpression, insertingExpression, groupNode, partial);
        }
        #endregion

        #region WhereEditorControlNodesFactory

        /// <summary>
        /// Listing INodesFactory again maps its clause Create to the public method here, so clauses
        /// built through the interface are WhereClauseNode instances.
        /// </summary>
        private class WhereEditorControlNodesFactory : FilterControlNodesFactory, INodesFactory
        {
            public IClauseNode Create(ClauseType type, OperandProperty firstOperand, ICollection<CriteriaOperator> operands)
            {
                WhereClauseNode result = new WhereClauseNode();
                result.Operation = type;
                result.FirstOperand = firstOperand;
                // A null operand collection adds nothing; otherwise operands are appended in
                // collection order.
                if (operands != null)
                {
                    foreach (CriteriaOperator anOperand in operands)
                        result.AdditionalOperands.Add(anOperand);
                }
                return result;
            }

            /// <summary>
            /// Group creation is forwarded unchanged to the inherited Create overload.
            /// </summary>
            IGroupNode INodesFactory.Create(GroupType type, ICollection<INode> subNodes)
            {
                return this.Create(type, subNodes);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
