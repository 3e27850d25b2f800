/*
 * Sets up the designer layout and event handlers for the statement control. A vertical split holds
 * the diagram in the upper panel and the tabbed editor in the lower, collapsible panel. A label
 * laid over the diagram shows the target table. The handlers keep help priority, colors, layout
 * and that label in step with focus, options, theme, parent size and statement changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Services.Command;

using Devart.Ole.UndoManager;

using Devart.Diagram;

using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.LanguageService.StatementExpressions;

using DevExpress.Utils;

namespace sfuW
{
    partial class StatementControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Panel2 is fixed, so resizing the control changes the diagram's height while the editor
        /// keeps its size. Panel2 is also the panel that the collapse toggle hides.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this._tabbedEditor = new StatementTabbedEditor(this);
            this._splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            this._lbTargetTable = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            //
            // tabbedEditor
            //
            this._tabbedEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tabbedEditor.Location = new System.Drawing.Point(0, 224);
            this._tabbedEditor.Name = "tabbedEditor";
            this._tabbedEditor.Size = new System.Drawing.Size(560, 200);
            this._tabbedEditor.TabIndex = 2;
            //
            // splitContainer
            //
            this._splitContainer.Size = new System.Drawing.Size(560, 424);
            this._splitContainer.MinimumSize = new System.Drawing.Size(0, 250);
            this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainer.Horizontal = false;
            this._splitContainer.SplitterPosition = 220;
            this._splitContainer.Name = "splitContainer";
            this._splitContainer.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this._splitContainer.TabStop = false;
            this._splitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this._splitContainer.Panel2.Controls.Add(this._tabbedEditor);
            this._splitContainer.Panel2.DockPadding.Top = 1;
            this._splitContainer.Panel2.MinSize = 100;
            this._splitContainer.Panel1.Enter += new EventHandler(_diagramControl_Enter);
            this._splitContainer.Panel1.Leave += new EventHandler(_diagramControl_Leave);
            this._splitContainer.Panel1.DockPadding.Bottom = 1;
            this._splitContainer.Panel1.MinSize = 70;
            //
            // lbTargetTable
            //
            this._lbTargetTable.AllowHtmlString = true;
            this._lbTargetTable.Appearance.Options.UseTextOptions = true;
            this._lbTargetTable.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this._lbTargetTable.Name = "lbTargetTable";
            this._lbTargetTable.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this._lbTargetTable.Padding = new System.Windows.Forms.Padding(2);
            this._lbTargetTable.Font = VisualStyleConstants.FontUI;
            this._lbTargetTable.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this._lbTargetTable_HyperlinkClick);
            this._lbTargetTable.MouseUp += new System.Windows.Forms.MouseEventHandler(this._lbTargetTable_MouseUp);
            this._lbTargetTable.MouseDown += new MouseEventHandler(_lbTargetTable_MouseDown);
            this._lbTargetTable.Location = new System.Drawing.Point(4, 4);
            //
            // StatementControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this._splitContainer });
            this.Name = "StatementControl";
            this.Size = new System.Drawing.Size(560, 424);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Drops the diagram's help context back to normal priority when focus leaves the diagram
        /// panel. The context stays null until the builder raises HelpContextCreated.
        /// </summary>
        void _diagramControl_Leave(object sender, EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.Normal;
        }

        /// <summary>
        /// Pressing Delete while the target table label holds focus runs the diagram's
        /// DeleteAction. The key is still passed on to base processing afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData == Keys.Delete) && Control.FromHandle(msg.HWnd).Equals(_lbTargetTable))
            {
                _parentControl.DiagramControl.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction)).Execute();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Entering the diagram panel raises its help context to the highest priority; this is the
        /// counterpart of _diagramControl_Leave.
        /// </summary>
        void _diagramControl_Enter(object sender, EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.Highest;
        }

        /// <summary>
        /// Lets the user pick the target table. The dialog opens on the current target object, or
        /// else on the script's database when one is set.
        /// </summary>
        private void _lbTargetTable_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            DestinationTableForm dtf = new DestinationTableForm(Devart.SytaTor.QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport.Provider);
            TableExpression tableExpr = this.Statement[SelectClauseType.TargetTable] as TableExpression;

            dtf.BeginInit();
            dtf.ConnectionSupport = QueryBuilder.ConnectionSupport;
            if (tableExpr != null && tableExpr.DbObject != null)
            {
                dtf.SelectedObject = tableExpr.DbObject;
            }
            else if (!string.IsNullOrEmpty(this.Statement.Analyzer.ScriptState.Database))
            {
                dtf.Database = this.Statement.Analyzer.ScriptState.Database;
            }
            dtf.EndInit();

            // Only a confirmed, non-null choice that differs from the current target produces an
            // action. For example, if there is no target and the user picks a table, one
            // TargetObjectChange action runs through the builder. Picking the same table does
            // nothing.
            if (dtf.ShowDialog() == DialogResult.OK)
            {
                IDbTable selectedTable = (IDbTable)dtf.SelectedObject;
                if (((tableExpr == null) && (selectedTable != null)) || (tableExpr != null && (tableExpr.DbObject != selectedTable))) 
                {
                    List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(1);
                    if (selectedTable != null)
                    {
                        actions.Add(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.TargetObjectChange, Statement, selectedTable.FullName, String.Empty, QueryBuilder));

                        QueryBuilder.ExecuteActions(actions);
                    }
                }
            }
            // The dialog is disposed after it closes, whatever was chosen.
            dtf.Dispose();
        }

        /// <summary>
        /// Option changes in other groups are ignored.
        /// </summary>
        private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "QueryBuilder")
            {
                InitializeDiagramColors();

                QueryBuilder.UpdateOptions();
            }
        }

        protected override void OnVisualStyleChanged(IVisualStyleService visualStyle)
        {
            base.OnVisualStyleChanged(visualStyle);

            InitializeDiagramColors();
        }

        /// <summary>
        /// Each parent change adds a SizeChanged subscription on the new parent. The old parent's
        /// subscription is removed.
        /// </summary>
        private Control _sizeChangedParent;

        /// <summary>
        /// Keeps exactly one SizeChanged subscription. The handler is removed from the previous
        /// parent before it is added to the new one, and nothing is added when the control is
        /// detached.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (_sizeChangedParent != null)
                _sizeChangedParent.SizeChanged -= new EventHandler(Parent_SizeChanged);
            _sizeChangedParent = this.Parent;
            if (this.Parent != null)
                this.Parent.SizeChanged += new EventHandler(Parent_SizeChanged);
        }

        /// <summary>
        /// Reruns this control's resize logic whenever the parent resizes, even if this control's
        /// own size stays the same.
        /// </summary>
        void Parent_SizeChanged(object sender, EventArgs e)
        {
            this.OnResize(e);
        }

        /// <summary>
        /// Handles changes to a detached subquery. While it has neither FROM items nor select items
        /// nothing is inserted, but the label is refreshed in every case.
        /// </summary>
        void _statement_Changed(object sender, StatementChangedEventArgs e)
        {
            bool empty = (this.QueryStatement.FromList.Count == 0) && 
                         (this.QueryStatement.SelectList.Count == 0);

            if ((this.QueryStatement.ParentExpression == null) || (this.QueryStatement.ParentExpression.Statement == null))
            {
                if (!empty)
                {
                    // Inserts the subquery into the enclosing select through the builder's undo
                    // manager. The cast that follows relies on the statement's parent expression
                    // now being a FromListItem; its alias becomes the parent control's text.
                    if (_parentSelectStatement != null)
                    {
                        SubQueryInsertAction subAction = new SubQueryInsertAction(_parentSelectStatement, this.QueryStatement, _parentControl);
                        subAction.Do(_parentControl.UndoManager);
                        this.Parent.Text = ((FromListItem)_statement.ParentExpression).Alias;
                    }
                }
            }

            UpdateTargetTable();
        }

        private void _lbTargetTable_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                this.Focus();
        }

        /// <summary>
        /// Any button press on the label moves focus to this control; MouseUp does the same for the
        /// right button only.
        /// </summary>
        private void _lbTargetTable_MouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();
        }
    }
}
