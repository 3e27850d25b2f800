/*
 * Wraps a JoinEditorControl as the statement editor for joins, filling the editor area with it.
 * Synchronize, Clear and Navigate pass straight to the control. ApplyChanges first validates the
 * control's active editor and then reports whether applying is allowed. Operand edit start and
 * close events from the control are raised again with this editor as sender, through the
 * IOperandEditNofifications events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinEditor : StatementEditor, IOperandEditNofifications
    {
        private JoinEditorControl joinEditorControl;

        public event EventHandler OperandEditActivated;

        public event EventHandler OperandEditClosed;

        public JoinEditor(QueryBuilderControl queryBuilder)
            : base(queryBuilder, EditorType.Join)
        {
            InitializeComponents();
        }

        public override void Synchronize()
        {
            joinEditorControl.SynchronizeWithControls();
        }

        public override void Clear()
        {
            joinEditorControl.Clear();
        }

        public override bool ApplyChanges()
        {
            // Validating any open editor first lets its pending value be checked before
            // SuppressApplyChanges is read; a true flag makes this return false.
            joinEditorControl.ActiveEditor?.DoValidate();
            return !joinEditorControl.SuppressApplyChanges;
        }

        public void Navigate(Expression expression)
        {
            // Moves focus to the control's node whose tag is the given expression.
            joinEditorControl.FocusNodeByTag(expression);
        }

        private void InitializeComponents()
        {
            joinEditorControl = new JoinEditorControl(queryBuilder);
            SuspendLayout();

            joinEditorControl.BorderStyle = BorderStyles.NoBorder;
            joinEditorControl.Dock = DockStyle.Fill;
            joinEditorControl.Name = "joinEditorControl";
            joinEditorControl.OperandEditActivated += joinEditorControl_OperandEditActivated;
            joinEditorControl.OperandEditClosed += joinEditorControl_OperandEditClosed;

            AutoScaleDimensions = new SizeF(6, 13);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(joinEditorControl);
            Name = "JoinEditor";
            ResumeLayout(false);
        }

        private void joinEditorControl_OperandEditActivated(object sender, EventArgs e)
        {
            // Raised again with this editor as sender, so subscribers see the JoinEditor and not
            // the inner control.
            OperandEditActivated?.Invoke(this, e);
        }

        private void joinEditorControl_OperandEditClosed(object sender, EventArgs e)
        {
            OperandEditClosed?.Invoke(this, e);
        }
    }
}
