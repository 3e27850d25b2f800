/*
 * Accepts a license key and a user name, checks the key on every change of either text box to
 * decide whether OK is enabled, and on OK saves the license file and records the user name in the
 * current user's registry. The constructor reads the stored name and an Editable flag from the
 * same key, and an Editable value of 0 keeps the name box disabled. A failed save is reported to
 * the caller through DialogResult.Abort and GetErrorMessage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

namespace Devart.SSIS.Common.Design
{
	internal class ActivateProductForm : Form
	{
		private IContainer components = null;
		private TextBox tbKeyEditor;
		private Button btOk;
		private Button btCancel;
		private TextBox tbUserName;
		private Label lbUserName;
		private Label lbKey;

		/// <summary>
		/// Becomes false once a license carrying a customer name has been saved, after which the
		/// user name can no longer be edited.
		/// </summary>
		private bool editable = true;
		private string error;

		public ActivateProductForm()
		{
			InitializeComponent();

			btOk.Enabled = false;

			editable = true;
			tbUserName.Text = string.Empty;

			using (RegistryKey software_key = Registry.CurrentUser.OpenSubKey(@"Software\Devart\SSIS Data Flow Components\User"))
			{
				if (software_key != null)
				{
					// A missing Editable value defaults to 1, meaning the name is editable.
					editable = Convert.ToBoolean(software_key.GetValue("Editable", 1));
					string userName = software_key.GetValue("UserName") as string;
					if (!string.IsNullOrEmpty(userName))
					{
						tbUserName.Text = userName;
					}
				}
			}

			tbUserName.Enabled = editable;
			lbUserName.Enabled = editable;
		}

		public string GetErrorMessage()
		{
			return error;
		}

		private void SetError(string message)
		{
			error = message;
		}

		/// <summary>
		/// The button's OK result is applied before this handler runs, so setting Abort on a failed
		/// save replaces it; the registry is written whether or not the save worked, and a key that
		/// does not parse writes nothing.
		/// </summary>
		private void btOk_Click(object sender, EventArgs e)
		{
			Devart.Licensing.License license = Devart.Licensing.License.FromBase64(tbKeyEditor.Text, System.Reflection.Assembly.GetExecutingAssembly());
			if (license != null)
			{
				string licenseFileName = Path.Combine(Devart.Licensing.LicenseChecker.GetLicenseFolder(), license.GetLicenseKey()) + ".lic";
				try
				{
					license.SaveToFile(licenseFileName);
				}
				catch (Exception ex)
				{
					this.DialogResult = DialogResult.Abort;
					SetError(ex.Message);
				}

				using (RegistryKey software_key = Registry.CurrentUser.CreateSubKey(@"Software\Devart\SSIS Data Flow Components\User"))
				{
					software_key.SetValue("UserName", tbUserName.Text);
					if (!string.IsNullOrEmpty(license.GetProductName()))
						software_key.SetValue("Company", license.GetProductName());
					// Locks the user name for later openings of the form when the license names a
					// customer.
					if (editable && !string.IsNullOrEmpty(license.GetCustomerName()))
							software_key.SetValue("Editable", 0);

				}
			}
		}

		private void tbKeyEditor_TextChanged(object sender, EventArgs e)
		{
			CheckKey();
		}

		/// <summary>
		/// Enables OK for a parsed key, or for an unparsed one only when the name is editable and
		/// the key box is empty, so a user name can be saved without a key.
		/// </summary>
		private void CheckKey()
		{
			btOk.Enabled = false;
			Devart.Licensing.License license = Devart.Licensing.License.FromBase64(tbKeyEditor.Text, System.Reflection.Assembly.GetExecutingAssembly());
			if (license == null)
			{
				if (editable && string.IsNullOrEmpty(tbKeyEditor.Text))
					btOk.Enabled = true;

				return;
			}

			if (!string.IsNullOrEmpty(license.GetCustomerName()))
			{
				// The box is disabled before its text is set because the text change fires
				// tbUserName_TextChanged, which then turns OK off; the line below turns it back
				// on.
				tbUserName.Enabled = false;
				lbUserName.Enabled = false;
				tbUserName.Text = license.GetCustomerName();
			}

			btOk.Enabled = true;
		}

		/// <summary>
		/// An empty or disabled user name turns OK off; otherwise OK depends on the key, which is
		/// rechecked unless the key box is empty.
		/// </summary>
		private void tbUserName_TextChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(tbUserName.Text) && tbUserName.Enabled )
			{
				if (string.IsNullOrEmpty(tbKeyEditor.Text))
				{
					btOk.Enabled = true;
				}
				else
					CheckKey();
			}
			else
				btOk.Enabled = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tbKeyEditor = new TextBox();
			this.btOk = new Button();
			this.btCancel = new Button();
			this.tbUserName = new TextBox();
			this.lbUserName = new Label();
			this.lbKey = new Label();
			this.SuspendLayout();
			//
			// tbKeyEditor
			//
			this.tbKeyEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbKeyEditor.BorderStyle = BorderStyle.FixedSingle;
			this.tbKeyEditor.Location = new Point(12, 25);
			this.tbKeyEditor.Multiline = true;
			this.tbKeyEditor.Name = "tbKeyEditor";
			this.tbKeyEditor.ScrollBars = ScrollBars.Vertical;
			this.tbKeyEditor.Size = new Size(491, 135);
			this.tbKeyEditor.TabIndex = 2;
			this.tbKeyEditor.TextChanged += new EventHandler(this.tbKeyEditor_TextChanged);
			//
			// btOk
			//
			this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOk.DialogResult = DialogResult.OK;
			this.btOk.Enabled = false;
			this.btOk.Location = new Point(347, 216);
			this.btOk.Name = "btOk";
			this.btOk.Size = new Size(75, 23);
			this.btOk.TabIndex = 5;
			this.btOk.Text = "OK";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new EventHandler(this.btOk_Click);
			//
			// btCancel
			//
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(428, 216);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 6;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			//
			// tbUserName
			//
			this.tbUserName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbUserName.Location = new Point(12, 186);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new Size(491, 20);
			this.tbUserName.TabIndex = 4;
			this.tbUserName.TextChanged += new EventHandler(this.tbUserName_TextChanged);
			//
			// lbUserName
			//
			this.lbUserName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.lbUserName.AutoSize = true;
			this.lbUserName.Location = new Point(9, 170);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new Size(58, 13);
			this.lbUserName.TabIndex = 3;
			this.lbUserName.Text = "&User name";
			//
			// lbKey
			//
			this.lbKey.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.lbKey.AutoSize = true;
			this.lbKey.Location = new Point(9, 8);
			this.lbKey.Name = "lbKey";
			this.lbKey.Size = new Size(64, 13);
			this.lbKey.TabIndex = 1;
			this.lbKey.Text = "License key";
			//
			// ActivateProductForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(515, 245);
			this.Controls.Add(this.lbKey);
			this.Controls.Add(this.tbUserName);
			this.Controls.Add(this.lbUserName);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.tbKeyEditor);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseKeyForm";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "License Key";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
