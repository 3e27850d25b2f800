/*
 * Implements the toolbar commands registered in the constructor. Each command has an update
 * handler that sets the command's Enabled, Checked or Visible state from the statement, the
 * diagram selection or the builder. Its invoke handler changes the statement through builder
 * actions, loads another statement, or changes the split layout.
 */
using System;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Resources;
using Devart.SytaTor.QueryBuilder;
using Devart.Shell.Resources;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace sfuW
{
    /// <summary>
    /// This class is an entry point for query builder toolbar commands.
    /// </summary>
    partial class StatementControl
    {
        #region Toolbar commands

        /// <summary>
        /// Command state update handler for the 'Group By' command.
        /// </summary>
        private void IsGroupedStatement(object sender, ref CommandStatus commandStatus, object argument)
        {
            // Group By is enabled only when there is at least one FROM item and at least one
            // select item with a reference. It shows as checked when it is enabled and the
            // statement is grouped.
            bool enabled = false;
            if (this.QueryStatement != null && this.QueryStatement.FromList.Count > 0)
            {
                foreach (SelectListItem item in this.QueryStatement.SelectList)
                {
                    if (item.Reference != null)
                    {
                        enabled = true;
                        break;
                    }
                }
            }

            ((ICommand)sender).Enabled = enabled;
            ((ICommand)sender).Checked = enabled && this.QueryStatement.Grouped;
        }

        /// <summary>
        /// Command handler for the 'Group By' command.
        /// </summary>
        private void SwitchGroupByClause(object sender, ref CommandStatus commandStatus, object argument)
        {
            // Requests the opposite of the command's current checked state as a ListGroup action
            // run by the builder.
            Devart.SytaTor.QueryBuilder.Action<bool> action = new Devart.SytaTor.QueryBuilder.Action<bool>(ActionType.ListGroup, null, !((ICommand)sender).Checked, String.Empty, _parentControl);
            _parentControl.DoAction(action);
        }

        private void SwitchToEditor(Object sender, ref CommandStatus status, Object param)
        {
            // Toggles focus between editor and diagram. If the visible editor or the split
            // container holds focus, the first control of the diagram panel is selected. Otherwise
            // the editor is focused.
            if (_tabbedEditor.Visible)
            {
                if (this.ActiveControl == _tabbedEditor ||
                    this.ActiveControl == _splitContainer)
                {
                    _splitPanel.Controls[0].Select();
                    return;
                }
            }
            
            _tabbedEditor.FocusEditor();
        }

        private void ShowHideTabbedEditor(Object sender, ref CommandStatus status, Object param)
        {
            // Collapsing hides Panel2, which holds the tabbed editor.
            _splitContainer.Collapsed = !_splitContainer.Collapsed;
        }

        private void UpdateTabbedEditorStatus(Object sender, ref CommandStatus status, Object param)
        {
            ((ICommand)sender).Enabled = true;
            ((ICommand)sender).Checked = !_splitContainer.Collapsed;
        }

        #region Subquery Builder

        private void CreateSubqueryHandler(object sender, ref CommandStatus commandStatus, object argument)
        {
            // Creates an empty select with no parent expression, sharing the root's script state
            // and connection, and loads it. The constructor treats a statement without a parent
            // expression as a detached subquery.
            SelectStatement st = new SelectStatement(_parentControl.LanguageService, null);
            st.Analyzer = (SelectStatementAnalyzer)((LanguageServiceBase)_parentControl.LanguageService).CreateStatementAnalyzer(DesignStatementType.SelectAnalysis, _parentControl.ConnectionSupport);
            st.Analyzer.ScriptState = _parentControl.RootStatement.Analyzer.ScriptState;
            st.ConnectionSupport = _parentControl.RootStatement.ConnectionSupport;

            _parentControl.LoadStatement(st, true);
        }

        private void UpdateCreateSubqueryStatus(object sender, ref CommandStatus commandStatus, object argument)
        {
            // Enables the command for the root select or any non-empty select; otherwise the
            // command's state is left untouched.
            if (QueryStatement != null && (object.ReferenceEquals(QueryStatement, this.QueryBuilder.RootStatement) || !QueryStatement.IsEmpty))
            {
                ((ICommand)sender).Enabled = true;
            }
        }

        private void ExecuteCurrentStatementHandler(object sender, ref CommandStatus commandStatus, object argument)
        {
            this.QueryBuilder.ExecuteStatement(this.Statement, this.Title);
        }

        private void UpdateExecuteCurrentStatementState(object sender, ref CommandStatus commandStatus, object argument)
        {
            // Execute is offered only when the builder has a document or sits in a
            // QueryDesignerPanel. Combining Visible with Enabled by OR keeps a shown command
            // visible even after it becomes disabled.
            if (this.QueryBuilder.Document != null || this.QueryBuilder.Parent is QueryDesignerPanel)
            {
                ((ICommand)sender).Enabled = QueryStatement != null && !QueryStatement.IsEmpty;
                ((ICommand)sender).Visible |= ((ICommand)sender).Enabled;
            }
            else
            {
                ((ICommand)sender).Enabled = false;
                ((ICommand)sender).Visible = false;
            }
        }

        private void CreateSelectSubqueryHandler(object sender, ref CommandStatus commandStatus, object argument)
        {
            FromListItem fromListItem = null;
            // In Grid selection mode with exactly one selected table, that table's FROM item is
            // wrapped; a missing item throws. Otherwise the statement's own FROM item parent is
            // used, or null if it has no such parent.
            if (this.Controller.SelectionMode == SelectionModeTypes.Grid && this.Controller.Diagram.ControllerService.SelectionService.SelectionCount == 1)
            {
                SelectTableModel selectedTable = (SelectTableModel)this.Controller.Diagram.ControllerService.SelectionService.ModelSelections[0];
                fromListItem = this.QueryStatement.FromList.GetByIdentifier(selectedTable.Identifier, IdentifierOptions.Full);
                if (fromListItem == null)
                    throw new InvalidOperationException("Cannot find a from list item for the model");
            }
            else if (this.QueryStatement.ParentExpression != null)
            {
                fromListItem = this.QueryStatement.ParentExpression as FromListItem;
            }

            WrapStatementAction action = new WrapStatementAction(this.QueryStatement, fromListItem, QueryBuilder);
            QueryBuilder.DoAction(action);
        }

        private void UpdateWrapToSubqueryCommand(object sender, ref CommandStatus commandStatus, object argument)
        {
            ((ICommand)sender).Enabled = this.Controller.CanWrapToSubquery();
        }

        private void CreateInsertSubqueryHandler(object sender, ref CommandStatus commandStatus, object argument)
        {
            this.QueryBuilder.WrapToQuery(DesignStatementType.InsertExpression);
        }

        private void UpdateWrapToInsertCommand(object sender, ref CommandStatus commandStatus, object argument)
        {
            // With no language service the command is shown but disabled. With DML support it is
            // shown and enabled as the controller allows. Otherwise its state is left untouched.
            if (this.QueryBuilder.LanguageService == null)
            {
                ((ICommand)sender).Visible = true;
                ((ICommand)sender).Enabled = false;
                return;
            }

            if (((LanguageServiceBase)this.QueryBuilder.LanguageService).SupportsDmlExpressions)
            {
                ((ICommand)sender).Visible = true;                
                ((ICommand)sender).Enabled = this.Controller.CanWrapToInsert();
                return;
            }
            
        }

        #endregion

        #endregion
    }
}
