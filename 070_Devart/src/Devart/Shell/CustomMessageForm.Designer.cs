using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
	partial class CustomMessageForm
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlpMain = new TableLayoutPanel();
			this.lbMessage = new TextLabel();
			this.tlpButtons = new TableLayoutPanel();
			this.pbImage = new PictureBox();
			this.chkAdditionalQuestion = new CheckEdit();
			this.border = new BorderControl();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lbMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lbMessage.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdditionalQuestion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdditionalQuestion.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.AutoSize = true;
			this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpMain.ColumnCount = 4;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tlpMain.Controls.Add(this.lbMessage, 2, 0);
			this.tlpMain.Controls.Add(this.tlpButtons, 0, 3);
			this.tlpMain.Controls.Add(this.pbImage, 1, 0);
			this.tlpMain.Controls.Add(this.chkAdditionalQuestion, 2, 1);
			this.tlpMain.Controls.Add(this.border, 0, 2);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
			this.tlpMain.MinimumSize = new System.Drawing.Size(240, 40);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.Padding = new System.Windows.Forms.Padding(0, 16, 0, 0);
			this.tlpMain.RowCount = 4;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(242, 108);
			this.tlpMain.TabIndex = 0;
			// 
			// lbMessage
			// 
			this.lbMessage.Anchor = AnchorStyles.Left;
			this.lbMessage.Cursor = Cursors.Arrow;
			this.lbMessage.EditValue = "lbMessage";
			this.lbMessage.Location = new Point(52, 25);
			this.lbMessage.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lbMessage.Properties.ReadOnly = true;
			this.lbMessage.Properties.ScrollBars = ScrollBars.None;
			this.lbMessage.Size = new Size(63, 13);
			this.lbMessage.TabIndex = 1;
			this.lbMessage.TabStop = false;
			this.lbMessage.UseOptimizedRendering = true;
			// 
			// tlpButtons
			// 
			this.tlpButtons.AutoSize = true;
			this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpButtons.ColumnCount = 1;
			this.tlpMain.SetColumnSpan(this.tlpButtons, 4);
			this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpButtons.Dock = DockStyle.Fill;
			this.tlpButtons.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
			this.tlpButtons.Location = new Point(0, 92);
			this.tlpButtons.Margin = new System.Windows.Forms.Padding(0);
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.Padding = new System.Windows.Forms.Padding(8);
			this.tlpButtons.RowCount = 1;
			this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpButtons.Size = new System.Drawing.Size(242, 16);
			this.tlpButtons.TabIndex = 1;
			// 
			// pbImage
			// 
			this.pbImage.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
			this.pbImage.BackgroundImageLayout = ImageLayout.Center;
			this.pbImage.Location = new Point(0, 0);
			this.pbImage.Margin = new System.Windows.Forms.Padding(0);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new Size(32, 32);
			this.pbImage.TabIndex = 2;
			this.pbImage.TabStop = false;
			// 
			// chkAdditionalQuestion
			// 
			this.chkAdditionalQuestion.Location = new Point(48, 64);
			this.chkAdditionalQuestion.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.chkAdditionalQuestion.Name = "chkAdditionalQuestion";
			this.chkAdditionalQuestion.Properties.AutoWidth = true;
			this.chkAdditionalQuestion.Properties.Caption = "";
			this.chkAdditionalQuestion.Size = new Size(19, 19);
			this.chkAdditionalQuestion.TabIndex = 4;
			// 
			// border
			// 
			this.border.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
			this.tlpMain.SetColumnSpan(this.border, 4);
			this.border.Location = new Point(0, 91);
			this.border.Margin = new System.Windows.Forms.Padding(0);
			this.border.Name = "border";
			this.border.Size = new Size(242, 1);
			this.border.TabIndex = 1;
			// 
			// CustomMessageForm
			// 

			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(306, 174);
			this.Controls.Add(this.tlpMain);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "CustomMessageForm";
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.lbMessage.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lbMessage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdditionalQuestion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdditionalQuestion)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private TableLayoutPanel tlpMain;
		private TableLayoutPanel tlpButtons;
		private PictureBox pbImage;
		private BorderControl border;
		private CheckEdit chkAdditionalQuestion;
		private TextLabel lbMessage;
		#endregion
	}
}
