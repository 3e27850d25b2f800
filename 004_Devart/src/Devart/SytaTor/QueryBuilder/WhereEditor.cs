/*
 * Hosts a WhereEditorControl that fills the statement editor and relays its operand edit start and
 * end events as its own, with this editor as sender. Synchronize, Clear and ApplyChanges delegate
 * to the hosted control. The file also declares the DbObjectsEvent payload, a document paired with
 * an array of database objects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
	public class WhereEditor : StatementEditor, IOperandEditNotifier
	{		
		#region Constructors

        public WhereEditor(QueryBuilderControl queryBuilder, EditorType editorType)
			: base(queryBuilder, editorType)
		{
            this.InitializeComponent();            
		}
		
		#endregion

        #region InitializeComponent

        /// <summary> 
        /// Required designer variable.
        /// </summary>       
        private WhereEditorControl whereEditorControl;
        
        #region Windows Form Designer generated code		
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            whereEditorControl = new WhereEditorControl(queryBuilder, this.EditorType);
            this.SuspendLayout();
            // 
            // whereEditor
            // 
            this.whereEditorControl = new WhereEditorControl(queryBuilder, this.EditorType);
            this.whereEditorControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.whereEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.whereEditorControl.Name = "whereEditorControl";
            this.whereEditorControl.OperandEditActivated += new EventHandler(whereEditor_OperandEditActivated);
            this.whereEditorControl.OperandEditClosed += new EventHandler(whereEditor_OperandEditClosed);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.whereEditorControl);
            this.Name = "WhereEditor";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

        #region Events

        public event EventHandler OperandEditActivated;
        public event EventHandler OperandEditClosed;

        #region Handling Events

        private void whereEditor_OperandEditActivated(object sender, EventArgs e)
        {
            // Events with no subscribers are skipped.
            if (this.OperandEditActivated != null)
                this.OperandEditActivated(this, e);
        }

        private void whereEditor_OperandEditClosed(object sender, EventArgs e)
        {
			if (this.OperandEditClosed != null)
				this.OperandEditClosed(this, e);
        }

        #endregion

        #endregion

        #region Methods

        public override void Synchronize()
        {
            this.whereEditorControl.SynchronizeWithControls();
        }

        public override void Clear()
        {
            whereEditorControl.Clear();
        }

        /// <summary>
        /// Validates the open in-place editor, if there is one, then returns false only when the
        /// control's SuppressApplyChanges is set.
        /// </summary>
        public override bool ApplyChanges()
        {
            if (whereEditorControl.ActiveEditor != null)
            {
                whereEditorControl.ActiveEditor.DoValidate();
            }
			return !whereEditorControl.SuppressApplyChanges;
        }
		#endregion
    }

	/// <summary>
	/// Presentation event whose payload is DbObjectsEventArgs.
	/// </summary>
	internal class DbObjectsEvent : Devart.Shell.CompositePresentationEvent<DbObjectsEventArgs>
	{
	}

	internal interface IOperandEditNotifier
	{
		event EventHandler OperandEditActivated;
		event EventHandler OperandEditClosed;
	}

	internal class DbObjectsEventArgs : EventArgs
	{
		#region Fields

		private Devart.Shell.IDocument document;
		private Devart.SytaTor.IDbObject[] objects;

		#endregion

		#region Properties

		public Devart.Shell.IDocument Document
		{
			get { return document; }
			set { document = value; }
		}

		public Devart.SytaTor.IDbObject[] Objects
		{
			get { return objects; }
			set { objects = value; }
		}

		#endregion
	}
}
