/*
 * Shows a file path and lets the user choose a text encoding, or an auto-detect entry, from a
 * combo box. The caller sets FileName and Encoding before showing the dialog. OnShown fills the
 * list and preselects the entry whose display name equals Encoding's EncodingName, or auto-detect
 * when Encoding is null. When the dialog closes with OK, OnClosed writes the choice back into
 * Encoding, with null meaning auto-detect, so the caller reads Encoding afterwards.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.XtraEditors;

namespace YX
{
	internal sealed class ChooseFileEncodingDialog : SizeableDialog
	{
		#region Private fields

		private TextLabel lbFilePath;
		private LabelControl lbEncoding;
		private DevExpress.XtraEditors.ComboBox cbEncodings;
		private SimpleButton btOK;
		private SimpleButton btCancel;

		/// <summary>
		/// One shared item with null Info stands for auto-detect, and IndexOf in OnShown finds this
		/// same instance.
		/// </summary>
		private static readonly EncodingItem autoDetectItem = new EncodingItem(null);
		#endregion

		public ChooseFileEncodingDialog()
		{
			InitializeComponent();

			// Runs after InitializeComponent so the resource strings replace the designer's
			// default texts.
			LocalizeComponent();

			SuspendLayout();

			lbFilePath.Font = WinUtils.FontTahoma;
			lbEncoding.Font = WinUtils.FontTahoma;
			cbEncodings.Font = WinUtils.FontTahoma;
			btOK.Font = WinUtils.FontTahoma;
			btCancel.Font = WinUtils.FontTahoma;

			ResumeLayout();
		}


		public Encoding Encoding { get; set; }

		public string FileName
		{
			get
			{
				return lbFilePath.Text;
			}
			set
			{
				lbFilePath.Text = value;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			FillEncodings(cbEncodings.Properties.Items);

			if (Encoding == null)
			{
				cbEncodings.SelectedIndex = cbEncodings.Properties.Items.IndexOf(autoDetectItem);
				return;
			}

			// If no display name matches, the index stays -1 and nothing is selected, so OnClosed
			// leaves Encoding unchanged.
			int selectedIndex = -1;
			for (int index = 0; index < cbEncodings.Properties.Items.Count; index++)
			{
				EncodingItem item = (EncodingItem) cbEncodings.Properties.Items[index];
				if (item.Info != null && item.Info.DisplayName == Encoding.EncodingName)
				{
					selectedIndex = index;
					break;
				}
			}

			cbEncodings.SelectedIndex = selectedIndex;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Cancel, or OK with no selection, keeps whatever Encoding the caller set.
			if (DialogResult == DialogResult.OK && cbEncodings.SelectedItem != null)
			{
				var info = ((EncodingItem) cbEncodings.SelectedItem).Info;
				if (info == null)
				{
					Encoding = null;
				}
				else
				{
					// The Encoding object is rebuilt from the code-page name held in the chosen
					// EncodingInfo.
					Encoding = System.Text.Encoding.GetEncoding(info.Name);
				}
			}
		}

		private void FillEncodings(System.Collections.IList items)
		{
			// Added first, so auto-detect is always at index 0, above the system encodings.
			items.Add(autoDetectItem);

			foreach (System.Text.EncodingInfo info in FileUtils.GetSystemEncodings(true))
			{
				items.Add(new EncodingItem(info));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code

		private void InitializeComponent()
		{
			lbFilePath = new TextLabel();
			lbEncoding = new LabelControl();
			cbEncodings = new DevExpress.XtraEditors.ComboBox();
			btOK = new SimpleButton();
			btCancel = new SimpleButton();
			SuspendLayout();
			//
			// lbFilePath
			//
			lbFilePath.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbFilePath.BorderStyle = BorderStyle.None;
			lbFilePath.Cursor = Cursors.Arrow;
			lbFilePath.Location = new System.Drawing.Point(13, 13);
			lbFilePath.Multiline = true;
			lbFilePath.Name = "lbFilePath";
			lbFilePath.ReadOnly = true;
			lbFilePath.Size = new System.Drawing.Size(381, 55);
			lbFilePath.TabIndex = 0;
			lbFilePath.TabStop = false;
			//
			// lbEncoding
			//
			lbEncoding.AutoSize = true;
			lbEncoding.Location = new System.Drawing.Point(13, 70);
			lbEncoding.Name = "lbEncoding";
			lbEncoding.Size = new System.Drawing.Size(55, 13);
			lbEncoding.TabIndex = 1;
			lbEncoding.Text = "&Encoding:";
			//
			// cbEncodings
			//
			cbEncodings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cbEncodings.Location = new System.Drawing.Point(16, 89);
			cbEncodings.Name = "cbEncodings";
			cbEncodings.Size = new System.Drawing.Size(378, 21);
			cbEncodings.TabIndex = 2;
			//
			// btOK
			//
			btOK.Anchor = AnchorStyles.Bottom;
			btOK.DialogResult = DialogResult.OK;
			btOK.Location = new System.Drawing.Point(208, 118);
			btOK.Name = "btOK";
			btOK.Size = new System.Drawing.Size(90, 23);
			btOK.TabIndex = 3;
			btOK.Text = "&OK";
			//
			// btCancel
			//
			btCancel.Anchor = AnchorStyles.Bottom;
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new System.Drawing.Point(304, 118);
			btCancel.Name = "btCancel";
			btCancel.Size = new System.Drawing.Size(90, 23);
			btCancel.TabIndex = 4;
			btCancel.Text = "&Cancel";
			//
			// ChooseFileEncodingDialog
			//
			AcceptButton = btOK;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btCancel;
			ClientSize = new System.Drawing.Size(406, 152);
			Controls.Add(btCancel);
			Controls.Add(btOK);
			Controls.Add(cbEncodings);
			Controls.Add(lbEncoding);
			Controls.Add(lbFilePath);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ChooseFileEncodingDialog";
			Text = "Encoding";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		#region Localization

		private void LocalizeComponent()
		{
			lbEncoding.Text = VsControlsRes.ChooseFileEncodingDialog_lbEncoding_Text;
			btOK.Text = VsControlsRes.ChooseFileEncodingDialog_btOK_Text;
			btCancel.Text = VsControlsRes.ChooseFileEncodingDialog_btCancel_Text;
			Text = VsControlsRes.ChooseFileEncodingDialog_this_Text;
		}

		#endregion

		private sealed class EncodingItem
		{
			public EncodingItem(System.Text.EncodingInfo info)
			{
				Info = info;
			}

			public System.Text.EncodingInfo Info;

			public override string ToString()
			{
				// A null Info marks the auto-detect entry, and the combo box displays this text.
				if (Info == null)
				{
					return VsShellSR.EncodingAutoDetect;
				}

				return Info.DisplayName;
			}
		}
		private IContainer components;
	}
}
