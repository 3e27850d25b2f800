/*
 * Shows a modal dialog with a component's license details. The constructor puts the assembly's
 * product version in the header and reads the license state from the component helper without
 * asking the server. Activate opens an activation dialog; on OK it re-reads the details and asks
 * the helper to fetch them from the server, and on Abort it shows any error text. Copy Info builds
 * a plain-text report of product, version and license fields and puts it on the clipboard. All
 * license data comes through the helper and connection manager given to the constructor.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.li;

namespace Devart.SSIS.Common.Design
{
	internal class LicenseInfoForm : Form
	{
		#region Fields

		/// <summary>
		/// Supplies the icon, product names, version and license details read by every other
		/// member.
		/// </summary>
		private ComponentHelper m_baseClassSSIS;
		/// <summary>
		/// Passed through to GetLicenseInfo so the helper looks up the license for this connection.
		/// </summary>
		private ConnectionManager m_connectionManager;

		private System.ComponentModel.IContainer components = null;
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

		#endregion

		#region Constructor

		#region LicenseInfoForm

		public LicenseInfoForm(ComponentHelper baseClassSSIS
			, ConnectionManager connectionManager)
		{
			InitializeComponent();
			this.m_baseClassSSIS = baseClassSSIS;
			m_connectionManager = connectionManager;

			Icon = baseClassSSIS.GetConnectionIcon();

			FileVersionInfo vi = FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);
			lbTop.Text = string.Format("Devart SSIS Data Flow Components v{0}.{1}.{2}",
				vi.ProductMajorPart, vi.ProductMinorPart, vi.ProductBuildPart);

			// Asking source for license state but not checkout license
			ShowLicenseParams(false);
		}
		#endregion

		#endregion		

		#region Buttons 
		#region btPurchase_Click

		private void btPurchase_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor.example/purchase.html");
		}

		#endregion

		#region btActivate_Click

		private void btActivate_Click(object sender, EventArgs e)
		{
			ActivationForm activationForm = new ActivationForm();
			// Passing this makes the license form the owner. Only OK and Abort are handled, so
			// Cancel or any other result leaves the labels as they were.
			DialogResult result = activationForm.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				// Checkout license
				ShowLicenseParams(true);
			}
			else if (result == DialogResult.Abort)
			{
				// An Abort with empty or null error text shows no message.
				if (!string.IsNullOrEmpty(activationForm.LastActivationError()))    // Network error
					MessageBox.Show(activationForm.LastActivationError(), "Error Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region btCopyInf_Click

		private void btCopyInf_Click(object sender, EventArgs e)
		{
			Clipboard.SetText(GetLicensingInformation());
		}

		/// <summary>
		/// Result looks like "Product: X", "Version: Y", then a blank line, a banner and the
		/// per-source license lines, each ending in a newline.
		/// </summary>
		private string GetLicensingInformation()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("Product: ");
			sb.AppendLine(m_baseClassSSIS.GetComponentGroupName());
			sb.Append("Version: ");
			sb.AppendLine(m_baseClassSSIS.GetComponentVersion());
			AppendLicenseInformation(sb, m_baseClassSSIS);

			return sb.ToString();
		}

		private void AppendLicenseInformation(StringBuilder sb, ComponentHelper baseClassSSIS)
		{
			sb.AppendLine();
			sb.AppendLine("=========================");
			sb.AppendLine("Licenses");
			sb.AppendLine("=========================");

			// Called with false, the same non-checkout mode the constructor uses, so the report
			// reflects the current local state.
			LicenseDetails baseClassInfo = baseClassSSIS.GetLicenseInfo(m_connectionManager, false);

			sb.AppendLine();

			// Data Source
			sb.Append("Data Source: ");
			sb.AppendLine(baseClassSSIS.GetProductName());

			// State
			sb.Append("State: ");
			sb.AppendLine(baseClassInfo.GetState());

			// LicensedTo
			sb.Append("Licensed to: ");
			sb.AppendLine(baseClassInfo.GetLicensedTo());

			// Company
			sb.Append("Company: ");
			sb.AppendLine(baseClassInfo.GetCompany());

			// AccessibleUsers
			sb.Append("License number: ");
			// Invariant culture keeps the digits independent of the user's locale. A count of 1 or
			// less prints "user" and more than 1 prints "users", for example "5 users".
			sb.Append(baseClassInfo.GetUserCount().ToString(CultureInfo.InvariantCulture));
			sb.Append(" user");
			if (baseClassInfo.GetUserCount() > 1)
				sb.Append("s");
			sb.AppendLine();
		}

		#endregion
		#endregion

		#region LicenseInfoForm

		/// <param name="userGetDataFromServer">User aks for updating license state</param>
		private void ShowLicenseParams(bool userGetDataFromServer = false)
		{
			// If the helper returns null, the three labels keep their previous text, which at
			// first is the designer's "label1".
			LicenseDetails newEventState = m_baseClassSSIS.GetLicenseInfo(m_connectionManager, userGetDataFromServer);

			if (newEventState != null)
			{
				lbCompanyMsg.Text = newEventState.GetCompany();
				lbLicensedToMsg.Text = newEventState.GetLicensedTo();
				lbStatusMsg.Text = newEventState.GetState();
			}
		}

		#endregion

		#region Designer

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
			this.btActivate.Click += new EventHandler(this.btActivate_Click);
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
			this.btPurchase.Click += new EventHandler(this.btPurchase_Click);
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
			this.pnDetailInfo.Size = new Size(343, 163);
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
			this.btCopyInfo.Click += new EventHandler(this.btCopyInf_Click);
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
			this.lbTop.Text = "Devart SSIS Data Flow Components v1.0.0";
			this.lbTop.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// LicenseInfoForm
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

		#endregion
	}
}
