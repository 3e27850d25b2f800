using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;

namespace Devart.Shell.Forms
{
	partial class ChooseFileEncodingDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbFilePath = new global::Devart.Shell.Controls.TextLabel();
			this.lbEncoding = new DevExpress.XtraEditors.LabelControl();
			this.cbEncodings = new DevExpress.XtraEditors.ComboBox();
			this.btOK = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			//
			// lbFilePath
			//
			this.lbFilePath.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			this.cbEncodings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			//
			// ChooseFileEncodingDialog
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(406, 152);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.cbEncodings);
			this.Controls.Add(this.lbEncoding);
			this.Controls.Add(this.lbFilePath);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseFileEncodingDialog";
			this.Text = "Encoding";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		private TextLabel lbFilePath;
		private LabelControl lbEncoding;
		private DevExpress.XtraEditors.ComboBox cbEncodings;
		private SimpleButton btOK;
		private SimpleButton btCancel;
	}
}
