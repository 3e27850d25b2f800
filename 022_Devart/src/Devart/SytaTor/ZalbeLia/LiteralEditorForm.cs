/*
 * A dialog for creating or editing a snippet literal's name, default value and tooltip. When given
 * an existing literal, the constructor fills the three boxes from its Id, DefaultValue and
 * Tooltip. It also keeps a name-check predicate. The OK handler trims the name, rejects an empty
 * one, asks the predicate, and only then sets DialogResult.OK. The caller then reads LiteralId,
 * LiteralValue and LiteralTooltip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using Devart.Shell;
using DevExpress.LookAndFeel;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// The LiteralEditorForm class.
	/// </summary>
	public class LiteralEditorForm : SizeableDialog
	{
		#region Fields

		/// <summary>
		/// Must return true when the name is still free. When null, the uniqueness check is skipped
		/// and only the empty-name check applies.
		/// </summary>
		private readonly Predicate<string> isNotExistPredicate;
		private System.ComponentModel.IContainer components = null;
		private LabelControl lbName;
		private LabelControl lbValue;
		private LabelControl lbDescription;
		private TextEdit edDescription;
		private TextEdit edName;
		private TextEdit edValue;
		private SimpleButton btOk;
		private SimpleButton btCancel;

		#endregion

		#region Initialization

		public LiteralEditorForm(Predicate<string> validation) : this(null, validation)
		{
			
		}

		public LiteralEditorForm(SnippetLiteral literal, Predicate<string> validation)
		{
			InitializeComponent();
			// Runs after InitializeComponent because it writes into the controls created there,
			// replacing their designer texts.
			UpdateLocalization();

			if (literal != null)
			{
				edName.Text = literal.Id;
				edValue.Text = literal.DefaultValue;
				edDescription.Text = literal.Tooltip;
			}

			isNotExistPredicate = validation;
		}

		#endregion

		#region Properties

		public string LiteralId
		{
			get
			{
				// Trimmed the same way as in bOk_Click, so the returned id is exactly the one that
				// was validated.
				return edName.Text.Trim();
			}
		}

		public string LiteralTooltip
		{
			get
			{
				return edDescription.Text;
			}
		}

		public string LiteralValue
		{
			get
			{
				return edValue.Text;
			}
		}

		protected override string HelpKeyword
		{
			get
			{
				return CommonHelpKeywords.SnippetManagerLiteralEdit;
			}
		}
		#endregion Properties

		#region Methods

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Only a bare Escape closes the form, and it does so without running the OK checks.
			// Escape combined with Ctrl, Shift or Alt is ignored here.
			if (e.KeyCode == Keys.Escape && Control.ModifierKeys == Keys.None)
				this.Close();
		}

		private void bOk_Click(object sender, System.EventArgs e)
		{
			string name = edName.Text.Trim();
			if (string.IsNullOrEmpty(name))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.LiteralIdEmptyError);
				edName.Select();
				return;
			}
			
			// A false answer means the name is taken. The error is shown, focus returns to the
			// name box, and the dialog stays open because DialogResult is left unset.
			if (this.isNotExistPredicate != null && !this.isNotExistPredicate(name))
			{
				ServiceManager.Messages.ShowError(this, string.Format(ZalbeLiaSR.LiteralExistsError, name));
				edName.Select();
				return;
			}
			// Setting DialogResult is what closes a modal dialog, so this is reached only after
			// both checks pass.
			this.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lbName = new LabelControl();
			this.lbValue = new LabelControl();
			this.lbDescription = new LabelControl();
			this.edDescription = new TextEdit();
			this.edName = new TextEdit();
			this.edValue = new TextEdit();
			this.btOk = new SimpleButton();
			this.btCancel = new SimpleButton();
			this.edDescription.Properties.BeginInit();
			this.edName.Properties.BeginInit();
			this.edValue.Properties.BeginInit();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbName.Location = new Point(12, 5);
			this.lbName.Name = "lbName";
			this.lbName.TabIndex = 0;
			this.lbName.Text = "&Name:";
			// 
			// lbValue
			// 
			this.lbValue.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbValue.Location = new Point(12, 47);
			this.lbValue.Name = "lbValue";
			this.lbValue.TabIndex = 2;
			this.lbValue.Text = "Defa&ult value:";
			// 
			// lbDescription
			// 
			this.lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbDescription.Location = new Point(12, 89);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.TabIndex = 4;
			this.lbDescription.Text = "&Description:";
			// 
			// edDescription
			// 
			this.edDescription.Location = new Point(12, 106);
			this.edDescription.Name = "edDescription";
			this.edDescription.Size = new Size(216, 20);
			this.edDescription.TabIndex = 5;
			// 
			// edName
			// 
			this.edName.Location = new Point(12, 22);
			this.edName.Name = "edName";
			this.edName.Size = new Size(216, 20);
			this.edName.TabIndex = 1;
			// 
			// edValue
			// 
			this.edValue.Location = new Point(12, 64);
			this.edValue.Name = "edValue";
			this.edValue.Size = new Size(216, 20);
			this.edValue.TabIndex = 3;
			// 
			// btOk
			// 
			this.btOk.Location = new Point(27, 143);
			this.btOk.Name = "btOk";
			this.btOk.Size = new Size(83, 23);
			this.btOk.TabIndex = 6;
			this.btOk.Text = "&OK";
			this.btOk.Click += new EventHandler(this.bOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(130, 143);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(83, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "&Cancel";
			// 
			// LiteralEditorForm
			// 
			this.AcceptButton = this.btOk;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(240, 174);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.edValue);
			this.Controls.Add(this.edName);
			this.Controls.Add(this.edDescription);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.lbValue);
			this.Controls.Add(this.lbName);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LiteralEditorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edit literal";
			this.edDescription.Properties.EndInit();
			this.edName.Properties.EndInit();
			this.edValue.Properties.EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private void UpdateLocalization()
        {
			lbName.Text = ZalbeLiaRes.LiteralEditorForm_lbName_Text;
			lbValue.Text = ZalbeLiaRes.LiteralEditorForm_lbValue_Text;
			btOk.Text = ZalbeLiaRes.LiteralEditorForm_btOk_Text;
			btCancel.Text = ZalbeLiaRes.LiteralEditorForm_btCancel_Text;
			lbDescription.Text = ZalbeLiaRes.LiteralEditorForm_lbDescription_Text;
			this.Text = ZalbeLiaRes.LiteralEditorForm_this_Text;
		}
		#endregion Methods
	}
}
