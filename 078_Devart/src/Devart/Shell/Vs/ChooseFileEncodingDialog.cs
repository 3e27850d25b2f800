/*
 * A dialog that shows a file path and lets the user choose a text encoding from the system list or
 * an auto-detect entry. The caller sets FilePath and, optionally, Encoding before showing the
 * dialog. OnShown fills the list and preselects the matching entry. After the dialog closes with
 * OK, Encoding holds the chosen encoding, or null for auto-detect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using System.Text;

namespace Devart.Shell.Vs
{
	internal sealed class ChooseFileEncodingDialog : SizeableDialog {

		/// <summary>
		/// A shared sentinel whose null EncodingInfo stands for auto-detect. EncodingItem does not
		/// override Equals, so IndexOf finds this exact instance by reference.
		/// </summary>
		private static EncodingItem AutoDetectEncodingItem = new EncodingItem(null);

		private sealed class EncodingItem {
			public EncodingInfo EncodingInfo;

			public EncodingItem(EncodingInfo info) {
				EncodingInfo = info;
			}

			/// <summary>
			/// The text the combo box shows for an item.
			/// </summary>
			public override string ToString() {
				if(EncodingInfo == null) {
					return VsShellSR.EncodingAutoDetect;
				}
				else {
					return EncodingInfo.DisplayName;
				}
			}
		}

		private System.ComponentModel.IContainer components = null;
		private Devart.Shell.Controls.TextLabel lbFilePath;
		private System.Windows.Forms.Label lbEncoding;
		private System.Windows.Forms.ComboBox cbEncodings;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Text.Encoding encoding;

		protected override void Dispose( bool disposing ) {
			if ( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lbFilePath = new Devart.Shell.Controls.TextLabel();
			this.lbEncoding = new System.Windows.Forms.Label();
			this.cbEncodings = new System.Windows.Forms.ComboBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbFilePath
			// 
			this.lbFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbFilePath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbFilePath.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.lbFilePath.Location = new System.Drawing.Point(13, 13);
			this.lbFilePath.Multiline = true;
			this.lbFilePath.Name = "lbFilePath";
			this.lbFilePath.ReadOnly = true;
			this.lbFilePath.Size = new System.Drawing.Size(381, 55);
			this.lbFilePath.TabIndex = 0;
			this.lbFilePath.TabStop = false;
			// 
			// lbEncoding
			// 
			this.lbEncoding.AutoSize = true;
			this.lbEncoding.Location = new System.Drawing.Point(13, 70);
			this.lbEncoding.Name = "lbEncoding";
			this.lbEncoding.Size = new System.Drawing.Size(55, 13);
			this.lbEncoding.TabIndex = 1;
			this.lbEncoding.Text = "&Encoding:";
			// 
			// cbEncodings
			// 
			this.cbEncodings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbEncodings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEncodings.FormattingEnabled = true;
			this.cbEncodings.Location = new System.Drawing.Point(16, 89);
			this.cbEncodings.Name = "cbEncodings";
			this.cbEncodings.Size = new System.Drawing.Size(378, 21);
			this.cbEncodings.TabIndex = 2;
			// 
			// btOK
			// 
			this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(208, 118);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(90, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "&OK";
			this.btOK.UseVisualStyleBackColor = true;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(304, 118);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(90, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "&Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// ChooseFileEncodingDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(406, 152);
			this.Controls.Add( this.btCancel );
			this.Controls.Add( this.btOK );
			this.Controls.Add( this.cbEncodings );
			this.Controls.Add( this.lbEncoding );
			this.Controls.Add( this.lbFilePath );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseFileEncodingDialog";
			this.Text = "Encoding";
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion


		/// <summary>
		/// Replaces the designer's literal texts with resource strings.
		/// </summary>
		private void InitializeStrings() {
			lbEncoding.Text = VsControlsRes.ChooseFileEncodingDialog_lbEncoding_Text;
			btOK.Text = VsControlsRes.ChooseFileEncodingDialog_btOK_Text;
			btCancel.Text = VsControlsRes.ChooseFileEncodingDialog_btCancel_Text;
			Text = VsControlsRes.ChooseFileEncodingDialog_this_Text;
		}

		public ChooseFileEncodingDialog() {
			InitializeComponent();

			InitializeStrings();

			// Font changes are grouped inside one suspend/resume, so layout runs once.
			this.SuspendLayout();
			lbFilePath.Font = WinUtils.FontTahoma;
			lbEncoding.Font = WinUtils.FontTahoma;
			cbEncodings.Font = WinUtils.FontTahoma;
			btOK.Font = WinUtils.FontTahoma;
			btCancel.Font = WinUtils.FontTahoma;
			this.ResumeLayout(true);
		}

		public Encoding Encoding {
			get {
				return encoding;
			}
			set {
				encoding = value;
			}
		}

		public string FilePath {
			get {
				return lbFilePath.Text;
			}
			set {
				lbFilePath.Text = value;
			}
		}

		protected override void OnShown( EventArgs e ) {
			base.OnShown(e);

			// The list is filled when the dialog is shown. A null encoding selects the auto-detect
			// entry.
			FillEncodings(cbEncodings.Items);
			
			if(encoding == null) {
				cbEncodings.SelectedIndex = cbEncodings.Items.IndexOf(AutoDetectEncodingItem);
			}
			else {
				int selectedIndex = -1;
				for(int i=0; i<cbEncodings.Items.Count; i++) {
					EncodingItem item = (EncodingItem)cbEncodings.Items[i];
					// Entries are matched by display name against EncodingName. If nothing
					// matches, the index stays -1 and nothing is selected.
					if(item.EncodingInfo != null && item.EncodingInfo.DisplayName == encoding.EncodingName) {
						selectedIndex = i;
						break;
					}
				}
				cbEncodings.SelectedIndex = selectedIndex;
			}
		}

		protected override void OnClosed( EventArgs e ) {
			base.OnClosed(e);
			
			// Cancel, or no selection, leaves Encoding as it was.
			if(DialogResult == DialogResult.OK && cbEncodings.SelectedItem != null) {
				EncodingInfo encInfo = ((EncodingItem)cbEncodings.SelectedItem).EncodingInfo;
				if(encInfo == null) {
					Encoding = null;
				}
				else {
					// Builds the encoding from the chosen entry's name.
					Encoding = Encoding.GetEncoding( encInfo.Name );
				}
			}
		}

		private void FillEncodings(IList items) {
			items.Add( AutoDetectEncodingItem );
			foreach(EncodingInfo info in FileUtils.GetSystemEncodings(true)) {
				items.Add(new EncodingItem(info));
			}
		}
	}
}
