/*
 * Shows a fixed-size dialog saying the application failed to start. It has an error icon, a
 * message in which the company website text is clickable, and Send Report and Close buttons that
 * close the dialog with OK and Cancel. The constructor builds the layout, puts in localized button
 * texts, then fills the title, icon and message. Clicking the link runs an open-URL command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;

namespace RP
{
	/// <summary>
	/// Форма, отображаемая при неудачной попытке запуска приложения.
	/// </summary>
	internal class CacheLoadErrorForm : Form
	{
		private IContainer components;
		private TableLayoutPanel tlpMain;
		private LinkLabel lbMessageWithLink;
		private Button btSendReport;
		private Button btClose;
		private Label lbErrorIcon;

		public CacheLoadErrorForm()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because it writes to buttons that
			// InitializeComponent creates.
			LocalizeComponent();
			this.Text = ServiceManager.Shell.ApplicationName;
			lbErrorIcon.Image = SystemIcons.Error.ToBitmap();
			string linkText = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CompanyWebsite);
			lbMessageWithLink.Text = string.Format(ErrorsRes.AppStartupFailed, linkText);
			// Only the first occurrence of the website text in the formatted message becomes
			// clickable.
			lbMessageWithLink.LinkArea = new LinkArea(lbMessageWithLink.Text.IndexOf(linkText), linkText.Length);
		}

		/// <summary>
		/// Обрабатывает щелчки по ссылке.
		/// </summary>
		/// <param name="sender">Отправитель события.</param>
		/// <param name="e">Аргументы события.</param>
		private void lbMessageWithLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens the company URL entry, which is a different product-info key from the website
			// text shown in the message.
			OpenUrlCommand val = new OpenUrlCommand(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CompanyUrl));
			((Devart.Shell.Common.CommandBase)val).Execute((object)null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tlpMain = new TableLayoutPanel();
			this.lbMessageWithLink = new LinkLabel();
			this.btSendReport = new Button();
			this.btClose = new Button();
			this.lbErrorIcon = new Label();
			this.tlpMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.AutoSize = true;
			this.tlpMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpMain.ColumnCount = 3;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.Controls.Add(this.lbMessageWithLink, 1, 0);
			this.tlpMain.Controls.Add(this.btSendReport, 2, 1);
			this.tlpMain.Controls.Add(this.btClose, 0, 1);
			this.tlpMain.Controls.Add(this.lbErrorIcon, 0, 0);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point(0, 0);
			this.tlpMain.Margin = new Padding(0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.Padding = new Padding(8);
			this.tlpMain.RowCount = 2;
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.Size = new Size(653, 120);
			this.tlpMain.TabIndex = 0;
			// 
			// lbMessageWithLink
			// 
			this.lbMessageWithLink.AutoSize = true;
			this.tlpMain.SetColumnSpan(this.lbMessageWithLink, 2);
			this.lbMessageWithLink.Dock = DockStyle.Top;
			this.lbMessageWithLink.ImageAlign = ContentAlignment.MiddleLeft;
			this.lbMessageWithLink.ImageKey = "(none)";
			this.lbMessageWithLink.Location = new Point(44, 8);
			this.lbMessageWithLink.Margin = new Padding(4, 0, 0, 0);
			this.lbMessageWithLink.Name = "lbMessageWithLink";
			this.lbMessageWithLink.Size = new Size(601, 13);
			this.lbMessageWithLink.TabIndex = 1;
			this.lbMessageWithLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbMessageWithLink_LinkClicked);
			// 
			// btSendReport
			// 
			this.btSendReport.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btSendReport.AutoSize = true;
			this.btSendReport.DialogResult = DialogResult.OK;
			this.btSendReport.Location = new Point(568, 48);
			this.btSendReport.Margin = new Padding(4, 8, 0, 0);
			this.btSendReport.Name = "btSendReport";
			this.btSendReport.Size = new Size(77, 23);
			this.btSendReport.TabIndex = 2;
			this.btSendReport.Text = "Send &Report";
			this.btSendReport.UseVisualStyleBackColor = true;
			// 
			// btClose
			// 
			this.btClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btClose.AutoSize = true;
			this.tlpMain.SetColumnSpan(this.btClose, 2);
			this.btClose.DialogResult = DialogResult.Cancel;
			this.btClose.Location = new Point(489, 48);
			this.btClose.Margin = new Padding(0, 8, 0, 0);
			this.btClose.Name = "btClose";
			this.btClose.Size = new Size(75, 23);
			this.btClose.TabIndex = 3;
			this.btClose.Text = "&Close";
			this.btClose.UseVisualStyleBackColor = true;
			// 
			// lbErrorIcon
			// 
			this.lbErrorIcon.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.lbErrorIcon.Location = new Point(8, 8);
			this.lbErrorIcon.Margin = new Padding(0);
			this.lbErrorIcon.Name = "lbErrorIcon";
			this.lbErrorIcon.Size = new Size(32, 32);
			this.lbErrorIcon.TabIndex = 0;
			// 
			// CacheLoadErrorForm
			// 
			this.AcceptButton = this.btSendReport;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.btClose;
			this.ClientSize = new Size(653, 120);
			this.Controls.Add(this.tlpMain);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CacheLoadErrorForm";
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Актуализирует локализацию формы.
		/// </summary>
		private void LocalizeComponent()
		{
			btSendReport.Text = ShellRes.CacheLoadErrorForm_btSendReport_Text;
			btClose.Text = ShellRes.CacheLoadErrorForm_btClose_Text;
		}
	}
}
