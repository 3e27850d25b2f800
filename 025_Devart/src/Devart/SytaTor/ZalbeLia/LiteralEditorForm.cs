/*
 * Dialog for entering or editing a snippet literal's name, default value and description. The
 * constructor pre-fills the three text boxes from an optional literal, then replaces the designer
 * captions with resource strings. The OK handler accepts the input only when the trimmed name is
 * non-empty and passes the caller's predicate. The caller reads the results back through the
 * Literal* properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia {
	public class LiteralEditorForm : SizeableDialog {
		/// <summary>
		/// Caller-supplied check on the trimmed name. A false result is reported as the name
		/// already existing, and null skips the check.
		/// </summary>
		Predicate<string> validation;

		private IContainer components;
		private LabelControl lbName;
		private LabelControl lbValue;
		private LabelControl lbDescription;
		private TextEdit edDescription;
		private TextEdit edName;
		private TextEdit edValue;
		private SimpleButton btOk;
		private SimpleButton btCancel;

		public LiteralEditorForm(Predicate<string> validation)
			: this(null, validation) {
		}

		/// <summary>
		/// A null literal leaves all fields empty. InitializeStrings must run after
		/// InitializeComponent, because it writes into the controls that InitializeComponent
		/// creates.
		/// </summary>
		public LiteralEditorForm(SnippetLiteral literal, Predicate<string> validation) {
			InitializeComponent();
			InitializeStrings();

			if(literal != null) {
				edName.Text = literal.Id;
				edValue.Text = literal.DefaultValue;
				edDescription.Text = literal.Tooltip;
			}

			this.validation = validation;
		}

		/// <summary>
		/// Trimmed, so it equals the value checked in btOk_Click. Value and tooltip are returned
		/// untrimmed.
		/// </summary>
		public string LiteralId {
			get { return edName.Text.Trim(); }
		}

		public string LiteralTooltip {
			get { return edDescription.Text; }
		}

		public string LiteralValue {
			get { return edValue.Text; }
		}

		protected override string HelpKeyword {
			get { return CommonHelpKeywords.SnippetManagerLiteralEdit; }
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			if(e.KeyCode == Keys.Escape && Control.ModifierKeys == Keys.None) {
				Close();
			}
		}

		/// <summary>
		/// The OK button has no DialogResult of its own, so the dialog stays open on a failed
		/// check. The error is shown and focus goes back to the name box. Setting DialogResult
		/// after both checks pass is what closes the dialog.
		/// </summary>
		private void btOk_Click(object sender, EventArgs e) {
			// The checks run on the trimmed name, the one LiteralId returns.
			string macroses = edName.Text.Trim();

			if(String.IsNullOrEmpty(macroses)) {
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.LiteralIdEmptyError);
				edName.Select();
				return;
			}

			if(validation != null && !validation(macroses)) {
				ServiceManager.Messages.ShowError(this, String.Format(ZalbeLiaSR.LiteralExistsError, macroses));
				edName.Select();
				return;
			}

			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lbName = new LabelControl();
			this.lbValue = new LabelControl();
			this.lbDescription = new LabelControl();
			this.edDescription = new TextEdit();
			this.edName = new TextEdit();
			this.edValue = new TextEdit();
			this.btOk = new SimpleButton();
			this.btCancel = new SimpleButton();
			((ISupportInitialize)(this.edDescription.Properties)).BeginInit();
			((ISupportInitialize)(this.edName.Properties)).BeginInit();
			((ISupportInitialize)(this.edValue.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			this.lbName.Location = new Point(12, 5);
			this.lbName.Name = "lbName";
			this.lbName.TabIndex = 0;
			this.lbName.Text = "&Name:";
			// 
			// lbValue
			// 
			this.lbValue.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			this.lbValue.Location = new Point(12, 47);
			this.lbValue.Name = "lbValue";
			this.lbValue.TabIndex = 2;
			this.lbValue.Text = "Defa&ult value:";
			// 
			// lbDescription
			// 
			this.lbDescription.AutoSizeMode = LabelAutoSizeMode.Horizontal;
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
			this.btOk.Click += new EventHandler(this.btOk_Click);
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
			((ISupportInitialize)(this.edDescription.Properties)).EndInit();
			((ISupportInitialize)(this.edName.Properties)).EndInit();
			((ISupportInitialize)(this.edValue.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Overwrites the designer captions, so the resource strings are the ones shown.
		/// </summary>
		private void InitializeStrings() {
			lbName.Text = ZalbeLiaRes.LiteralEditorForm_lbName_Text;
			lbValue.Text = ZalbeLiaRes.LiteralEditorForm_lbValue_Text;
			btOk.Text = ZalbeLiaRes.LiteralEditorForm_btOk_Text;
			btCancel.Text = ZalbeLiaRes.LiteralEditorForm_btCancel_Text;
			lbDescription.Text = ZalbeLiaRes.LiteralEditorForm_lbDescription_Text;
			this.Text = ZalbeLiaRes.LiteralEditorForm_this_Text;
		}
	}
}
