/*
 * A modal dialog that asks for a line number and shows the valid range 1 to LinesNumber.
 * CurrentLine returns the chosen line as a zero-based index, and pressing OK with empty text shows
 * a warning and keeps the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Shell { 
	internal class GotoLineForm : SizeableDialog {
		private System.Windows.Forms.Label lbLineRange;
		private DevExpress.XtraEditors.TextEdit tbLineNumber;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.SimpleButton btnOK;
		private int linesNumber;
		public GotoLineForm() {
			InitializeComponent();
			// This runs after InitializeComponent because it replaces the captions of controls
			// created there with resource strings.
			InitializeUI();
		}

		/// <summary>
		/// User Line Number
		/// </summary>
		public int CurrentLine {
			get {
				// The text is one-based and the value zero-based, so "12" gives 11.
				// NumberStyles.None accepts digits only, and the edit mask limits input to nine
				// digits, so the number fits in an int.
				return Int32.Parse(tbLineNumber.Text, NumberStyles.None) - 1;
			}
			set {
				tbLineNumber.Text = (value + 1).ToString(CultureInfo.CurrentCulture);
			}
		}

		public int LinesNumber {
			get {
				return linesNumber;
			}
			set {
				linesNumber = value;
			}
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			lbLineRange.Text = String.Format(CultureInfo.CurrentCulture, TextEditorSR.GotoLineForm_LineRangeCaptionFormat, 1, LinesNumber);
			tbLineNumber.SelectAll();
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			// This guards the parse in CurrentLine, which cannot read empty text; setting Cancel
			// keeps the dialog open so the user can correct the input.
			if (this.DialogResult == DialogResult.OK && String.IsNullOrEmpty(tbLineNumber.Text)) {
				ServiceManager.Messages.ShowWarning(this, TextEditorSR.GotoLineForm_EmptyTextWarning);
				e.Cancel = true;
				return;
			}
		}

		#region Designer

			private void InitializeComponent() {
				this.lbLineRange = new System.Windows.Forms.Label();
				this.tbLineNumber = new DevExpress.XtraEditors.TextEdit();
				this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
				this.btnOK = new DevExpress.XtraEditors.SimpleButton();
				this.SuspendLayout();
				// 
				// lbLineRange
				// 
				this.lbLineRange.AutoSize = true;
				this.lbLineRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.lbLineRange.Location = new System.Drawing.Point(8, 9);
				this.lbLineRange.Name = "lbLineRange";
				this.lbLineRange.Size = new System.Drawing.Size(35, 13);
				this.lbLineRange.TabIndex = 0;
				this.lbLineRange.Text = "&Line number:";
				// 
				// tbLineNumber
				// 
				this.tbLineNumber.Location = new System.Drawing.Point(8, 25);
				this.tbLineNumber.Name = "tbLineNumber";
				this.tbLineNumber.Size = new System.Drawing.Size(230, 22);
				this.tbLineNumber.TabIndex = 1;
				this.tbLineNumber.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
				this.tbLineNumber.Properties.Mask.EditMask = @"[0-9]{1,9}";
				// 
				// btnCancel
				// 
				this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.btnCancel.Location = new System.Drawing.Point(163, 55);
				this.btnCancel.Name = "btnCancel";
				this.btnCancel.Size = new System.Drawing.Size(75, 23);
				this.btnCancel.TabIndex = 2;
				this.btnCancel.Text = "Cancel";
				// 
				// btnOK
				// 
				this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.btnOK.Location = new System.Drawing.Point(82, 55);
				this.btnOK.Name = "btnOK";
				this.btnOK.Size = new System.Drawing.Size(75, 23);
				this.btnOK.TabIndex = 3;
				this.btnOK.Text = "OK";
				// 
				// GotoLineForm
				// 
				this.AcceptButton = this.btnOK;
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.CancelButton = this.btnCancel;
				this.ClientSize = new System.Drawing.Size(246, 86);
				this.Controls.Add(this.btnOK);
				this.Controls.Add(this.btnCancel);
				this.Controls.Add(this.tbLineNumber);
				this.Controls.Add(this.lbLineRange);
				this.DoubleBuffered = true;
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "GotoLineForm";
				this.Text = "Go To Line";
				this.ResumeLayout(false);
				this.PerformLayout();
			}

			private void InitializeUI() {
				//
				// lbLineRange
				//
				this.lbLineRange.Text = TextEditorRes.GotoLineForm_lbLineRange_Text;
				//
				// btnCancel
				//
				this.btnCancel.Text = TextEditorRes.GotoLineForm_btnCancel_Text;
				//
				// btnOK
				//
				this.btnOK.Text = TextEditorRes.GotoLineForm_btnOK_Text;
				//
				// GotoLineForm
				//
				this.Text = TextEditorRes.GotoLineForm_this_Text;
			}

		#endregion
	}
}
