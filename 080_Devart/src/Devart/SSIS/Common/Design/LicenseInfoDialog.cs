/*
 * Shows license status, user and company for a component's connection, and lets the user open the
 * activation form or copy a text summary to the clipboard. UpdateInfo fills the labels from the
 * LicenseChecker that GetNativeConnection returns. It runs once during construction and again,
 * with refresh set, after an activation closes with OK. The heading is built from the product
 * major, minor and build parts of the assembly's file version.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
	internal class LicenseInfoDialog : Form
	{
		private ComponentBase component;
		private ConnectionManager connectionManager;

		private IContainer components = null;
		private Button btActivate;
		private Label lbStatusMsg;
		private Button btPurchase;
		private Label lbLicensedTo;
		private Label lbCompanyMsg;
		private Label lbStatus;
		private Label lbLicensedToMsg;
		private Label lbCompany;
		private Button btOk;
		private Panel pnDetailInfo;
		private Button btCopyInfo;
		private Label lbTop;

		public LicenseInfoDialog(ComponentBase component, ConnectionManager connectionManager)
		{
			this.component = component;
			this.connectionManager = connectionManager;
			InitializeComponent();
			Icon = component.GetLargeIcon();

			System.Diagnostics.FileVersionInfo ver = FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);

			lbTop.Text = string.Format("Devart SSIS Data Flow Components v{0}.{1}.{2}",
					ver.ProductMajorPart, ver.ProductMinorPart, ver.ProductBuildPart);

			UpdateInfo();
		}

		/// <summary>
		/// Opens the purchase page through the shell, which uses the default browser.
		/// </summary>
		private void StartBtPurchaseClick(object sender, EventArgs e)
		{
			Process.Start("http://www.devart.example/purchase.html");
		}

		/// <summary>
		/// OK reloads the license data with refresh, Abort shows the stored error only when one
		/// exists, and Cancel does nothing.
		/// </summary>
		private void StartBtActivateClick(object sender, EventArgs e)
		{
			ActivateProductForm activateForm = new ActivateProductForm();
			DialogResult result = activateForm.ShowDialog(this);
			if (result == DialogResult.OK)
				UpdateInfo(true);
			else if (result == DialogResult.Abort)
			{
				if (!string.IsNullOrEmpty(activateForm.GetErrorMessage()))
					MessageBox.Show(activateForm.GetErrorMessage(), "Error Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// When no license object comes back, the labels keep their previous text.
		/// </summary>
		private void UpdateInfo(bool refresh = false)
		{
			Devart.Licensing.LicenseChecker license = component.GetNativeConnection(connectionManager, refresh);
			if (license != null)
			{
				lbCompanyMsg.Text = license.GetCompanyName();
				lbLicensedToMsg.Text = license.GetUserName();
				lbStatusMsg.Text = license.GetStatusMessage();
			}
		}

		private void StartBtInfoClick(object sender, EventArgs e)
		{
			Clipboard.SetText(GetClipboardText());
		}

		/// <summary>
		/// Builds the summary as product and version lines followed by the license block.
		/// </summary>
		private string GetClipboardText()
		{
			StringBuilder str = new StringBuilder();
			str.Append("Product: ");
			str.AppendLine(ProductInfo.ProductName);
			str.Append("Version: ");
			str.AppendLine(ProductInfo.AssemblyVersion);
			AppendLicInfoText(str, component);
			return str.ToString();
		}

		/// <summary>
		/// Appends a headed block with the data source label, state, user, company and licensed
		/// user count. The count is formatted with the invariant culture and pluralised above 1: a
		/// value of 1 gives "1 user" and 5 gives "5 users".
		/// </summary>
		private void AppendLicInfoText(StringBuilder text, ComponentBase source)
		{
			text.AppendLine();
			text.AppendLine("=========================");
			text.AppendLine("Licenses");
			text.AppendLine("=========================");

			Devart.Licensing.LicenseChecker license = source.GetNativeConnection(connectionManager, false);
			text.AppendLine();
			text.Append("Data Source: ");
			text.AppendLine(source.GetConnectionLabel());
			text.Append("State: ");
			text.AppendLine(license.GetStatusMessage());
			text.Append("Licensed to: ");
			text.AppendLine(license.GetUserName());
			text.Append("Company: ");
			text.AppendLine(license.GetCompanyName());
			text.Append("License number: ");
			text.Append(license.GetLicenseType().ToString(System.Globalization.CultureInfo.InvariantCulture));
			text.Append(" user" );
			if (license.GetLicenseType() > 1)
				text.Append("s");
			text.AppendLine();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btActivate = new Button();
			this.lbStatusMsg = new Label();
			this.btPurchase = new Button();
			this.lbLicensedTo = new Label();
			this.lbCompanyMsg = new Label();
			this.lbStatus = new Label();
			this.lbLicensedToMsg = new Label();
			this.lbCompany = new Label();
			this.btOk = new Button();
			this.pnDetailInfo = new Panel();
			this.btCopyInfo = new Button();
			this.lbTop = new Label();
			this.pnDetailInfo.SuspendLayout();
			this.SuspendLayout();
			//
			// btActivate
			//
			this.btActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btActivate.Location = new Point(93, 248);
			this.btActivate.Name = "btActivate";
			this.btActivate.Size = new Size(75, 23);
			this.btActivate.TabIndex = 1;
			this.btActivate.Text = "Activate";
			this.btActivate.UseVisualStyleBackColor = true;
			this.btActivate.Click += new EventHandler(this.StartBtActivateClick);
			//
			// lbStatusMsg
			//
			this.lbStatusMsg.AutoSize = true;
			this.lbStatusMsg.Location = new Point(77, 50);
			this.lbStatusMsg.Name = "lbStatusMsg";
			this.lbStatusMsg.Size = new Size(35, 13);
			this.lbStatusMsg.TabIndex = 5;
			this.lbStatusMsg.Text = "label1";
			//
			// btPurchase
			//
			this.btPurchase.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btPurchase.Location = new Point(12, 248);
			this.btPurchase.Name = "btPurchase";
			this.btPurchase.Size = new Size(75, 23);
			this.btPurchase.TabIndex = 0;
			this.btPurchase.Text = "Purchase";
			this.btPurchase.UseVisualStyleBackColor = true;
			this.btPurchase.Click += new EventHandler(this.StartBtPurchaseClick);
			//
			// lbLicensedTo
			//
			this.lbLicensedTo.AutoSize = true;
			this.lbLicensedTo.Location = new Point(3, 9);
			this.lbLicensedTo.Name = "lbLicensedTo";
			this.lbLicensedTo.Size = new Size(65, 13);
			this.lbLicensedTo.TabIndex = 4;
			this.lbLicensedTo.Text = "Licensed to:";
			//
			// lbCompanyMsg
			//
			this.lbCompanyMsg.AutoSize = true;
			this.lbCompanyMsg.Location = new Point(77, 31);
			this.lbCompanyMsg.Name = "lbCompanyMsg";
			this.lbCompanyMsg.Size = new Size(35, 13);
			this.lbCompanyMsg.TabIndex = 5;
			this.lbCompanyMsg.Text = "label1";
			//
			// lbStatus
			//
			this.lbStatus.AutoSize = true;
			this.lbStatus.Location = new Point(3, 50);
			this.lbStatus.Name = "lbStatus";
			this.lbStatus.Size = new Size(40, 13);
			this.lbStatus.TabIndex = 2;
			this.lbStatus.Text = "Status:";
			//
			// lbLicensedToMsg
			//
			this.lbLicensedToMsg.AutoSize = true;
			this.lbLicensedToMsg.Location = new Point(77, 9);
			this.lbLicensedToMsg.Name = "lbLicensedToMsg";
			this.lbLicensedToMsg.Size = new Size(35, 13);
			this.lbLicensedToMsg.TabIndex = 5;
			this.lbLicensedToMsg.Text = "label1";
			//
			// lbCompany
			//
			this.lbCompany.AutoSize = true;
			this.lbCompany.Location = new Point(3, 31);
			this.lbCompany.Name = "lbCompany";
			this.lbCompany.Size = new Size(54, 13);
			this.lbCompany.TabIndex = 3;
			this.lbCompany.Text = "Company:";
			//
			// btOk
			//
			this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOk.DialogResult = DialogResult.OK;
			this.btOk.Location = new Point(368, 248);
			this.btOk.Name = "btOk";
			this.btOk.Size = new Size(75, 23);
			this.btOk.TabIndex = 2;
			this.btOk.Text = "OK";
			this.btOk.UseVisualStyleBackColor = true;
			//
			// pnDetailInfo
			//
			this.pnDetailInfo.BorderStyle = BorderStyle.FixedSingle;
			this.pnDetailInfo.Controls.Add(this.lbLicensedTo);
			this.pnDetailInfo.Controls.Add(this.lbStatusMsg);
			this.pnDetailInfo.Controls.Add(this.lbCompany);
			this.pnDetailInfo.Controls.Add(this.lbLicensedToMsg);
			this.pnDetailInfo.Controls.Add(this.lbStatus);
			this.pnDetailInfo.Controls.Add(this.lbCompanyMsg);
			this.pnDetailInfo.Location = new Point(12, 71);
			this.pnDetailInfo.Name = "pnDetailInfo";
			this.pnDetailInfo.Size = new Size(343, 147);
			this.pnDetailInfo.TabIndex = 6;
			//
			// btCopyInfo
			//
			this.btCopyInfo.Location = new Point(368, 71);
			this.btCopyInfo.Name = "btCopyInfo";
			this.btCopyInfo.Size = new Size(75, 23);
			this.btCopyInfo.TabIndex = 7;
			this.btCopyInfo.Text = "CopyInfo";
			this.btCopyInfo.UseVisualStyleBackColor = true;
			this.btCopyInfo.Click += new EventHandler(this.StartBtInfoClick);
			//
			// lbTop
			//
			this.lbTop.BackColor = SystemColors.ControlLightLight;
			this.lbTop.Dock = DockStyle.Top;
			this.lbTop.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.lbTop.ForeColor = Color.Navy;
			this.lbTop.Location = new Point(0, 0);
			this.lbTop.Name = "lbTop";
			this.lbTop.Size = new Size(455, 54);
			this.lbTop.TabIndex = 8;
			this.lbTop.Text = "Devart SSIS Data Flow Components v1.0.0\r\n";
			this.lbTop.TextAlign = ContentAlignment.MiddleLeft;
			//
			// LicenseInfoDialog
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(455, 283);
			this.Controls.Add(this.lbTop);
			this.Controls.Add(this.btCopyInfo);
			this.Controls.Add(this.pnDetailInfo);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.btActivate);
			this.Controls.Add(this.btPurchase);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseInfoForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "License Information";
			this.pnDetailInfo.ResumeLayout(false);
			this.pnDetailInfo.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
