/*
 * Dialog for creating or editing a snippet literal's name, default value and tooltip. The
 * constructor can prefill the fields from an existing literal, and it stores a caller-supplied
 * name check. Clicking OK closes the dialog only when the trimmed name is non-empty and the check
 * accepts it. The caller then reads the entered values back through the three Literal properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.ComponentModel;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
	public class LiteralEditorForm : Shell.Controls.SizeableDialog
	{
		/// <summary>
		/// Caller-supplied test of the trimmed name; returning false rejects the name with the
		/// "literal exists" error, and null skips this test.
		/// </summary>
		private Predicate<string> validation;

		public LiteralEditorForm(Predicate<string> validation)
			: this(null, validation)
		{
		}

		public LiteralEditorForm(SnippetLiteral literal, Predicate<string> validation)
		{
			InitializeComponent();
			// Replaces the designer captions with resource strings, so it must run after
			// InitializeComponent has created the controls.
			LocalizeComponent();

			// With a null literal the fields start empty, which is the case for adding a new
			// literal.
			if (literal != null)
			{
				txtName.Text = literal.Id;
				edValue.Text = literal.DefaultValue;
				edDescription.Text = literal.Tooltip;
			}

			this.validation = validation;
		}

		#region Properties

		public string LiteralId
		{
			// Trimmed to match what the OK handler validated, so "  id " gives "id"; the value and
			// tooltip are returned untrimmed.
			get { return txtName.Text.Trim(); }
		}

		public string LiteralTooltip
		{
			get { return edDescription.Text; }
		}

		public string LiteralValue
		{
			get { return edValue.Text; }
		}

		protected override string HelpKeyword
		{
			get { return Shell.Common.CommonHelpKeywords.SnippetManagerLiteralEdit; }
		}

		#endregion

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape closes the form only when no modifier key is held.
			if (e.KeyCode == Keys.Escape && Control.ModifierKeys == Keys.None)
			{
				this.Close();
			}
		}

		#region Private Members
		
		private void OnOKButtonClick(object sender, EventArgs args)
		{
			// The trimmed name is checked, the one LiteralId returns.
			string id = txtName.Text.Trim();

			// Because id is trimmed, a name of only spaces is rejected here as well.
			if (string.IsNullOrEmpty(id))
			{
				Shell.ServiceManager.Messages.ShowError(this, ZalbeLiaSR.LiteralIdEmptyError);
				txtName.Select();
				return;
			}

			if (validation != null && !validation(id))
			{
				Shell.ServiceManager.Messages.ShowError(this, string.Format(ZalbeLiaSR.LiteralExistsError, id));
				txtName.Select();
				return;
			}

			// Setting DialogResult closes the modal form; both failure paths instead keep it open
			// and move focus back to the name box.
			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components;
		private LabelControl lbName;
		private LabelControl lbValue;
		private LabelControl lbDescription;
		private TextEdit edDescription;
		private TextEdit txtName;
		private TextEdit edValue;
		private SimpleButton btOk;
		private SimpleButton btCancel;
		
		#endregion

		#region Windows Form Designer generated code
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.lbName = new DevExpress.XtraEditors.LabelControl();
			this.lbValue = new DevExpress.XtraEditors.LabelControl();
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.edDescription = new DevExpress.XtraEditors.TextEdit();
			this.txtName = new DevExpress.XtraEditors.TextEdit();
			this.edValue = new DevExpress.XtraEditors.TextEdit();
			this.btOk = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.edDescription.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edValue.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbName.Location = new System.Drawing.Point(12, 5);
			this.lbName.Name = "lbName";
			this.lbName.TabIndex = 0;
			this.lbName.Text = "&Name:";
			// 
			// lbValue
			// 
			this.lbValue.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbValue.Location = new System.Drawing.Point(12, 47);
			this.lbValue.Name = "lbValue";
			this.lbValue.TabIndex = 2;
			this.lbValue.Text = "Defa&ult value:";
			// 
			// lbDescription
			// 
			this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbDescription.Location = new System.Drawing.Point(12, 89);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.TabIndex = 4;
			this.lbDescription.Text = "&Description:";
			// 
			// edDescription
			// 
			this.edDescription.Location = new System.Drawing.Point(12, 106);
			this.edDescription.Name = "edDescription";
			this.edDescription.Size = new System.Drawing.Size(216, 20);
			this.edDescription.TabIndex = 5;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(12, 22);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(216, 20);
			this.txtName.TabIndex = 1;
			// 
			// edValue
			// 
			this.edValue.Location = new System.Drawing.Point(12, 64);
			this.edValue.Name = "edValue";
			this.edValue.Size = new System.Drawing.Size(216, 20);
			this.edValue.TabIndex = 3;
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(27, 143);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(83, 23);
			this.btOk.TabIndex = 6;
			this.btOk.Text = "&OK";
			this.btOk.Click += this.OnOKButtonClick;
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(130, 143);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(83, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "&Cancel";
			// 
			// LiteralEditorForm
			// 
			this.AcceptButton = this.btOk;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(240, 174);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.edValue);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.edDescription);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.lbValue);
			this.Controls.Add(this.lbName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LiteralEditorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit literal";
			((System.ComponentModel.ISupportInitialize)(this.edDescription.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edValue.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion Windows Form Designer generated code

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LocalizeComponent()
		{
			this.lbName.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_lbName_Text;
			this.lbValue.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_lbValue_Text;
			this.btOk.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_btOk_Text;
			this.btCancel.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_btCancel_Text;
			this.lbDescription.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_lbDescription_Text;
			this.Text = Devart.SytaTor.ZalbeLiaRes.LiteralEditorForm_this_Text;
		}
	}
}
