/*
 * Connection editor for Zoho. The constructor fills the API version, domain and time-zone lists,
 * hides inherited controls it does not use, and restacks the rest in rows 33 pixels apart.
 * Switching the API version relabels the token box between security token (v1) and refresh token
 * (v2), then reloads settings. LoadSettings copies connection string values into the controls, and
 * the processingCodeArgument flag stops the version combo's change event from re-entering it.
 * Choosing a time zone writes its StandardName, or an empty value for the local entry, back as the
 * Zoho Time Zone argument.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Zoho;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Zoho.Design
{
	internal partial class ZohoConnectionUIControl : ExternalConnectionUIControl
	{
		/// <summary>
		/// This string sits at index 0 of the time-zone combo; the selection handler tells it apart
		/// from the TimeZoneInfo items by its type.
		/// </summary>
		private const string LocalTimeZone = "Local time zone";

		public ZohoConnectionUIControl()
			: base(ZohoConnectionManagerInfo.Instance)
		{
			InitializeComponent();
			this.InitTzCombo();

			DomainComboBox.Items.Add("crm.zoho.com");
			DomainComboBox.Items.Add("crm.zoho.eu");
			DomainComboBox.Items.Add("crm.zoho.com.cn");
			DomainComboBox.SelectedIndex = 0;

			lbUserName.Text = "API Version";
			cbMode.Tag = "API Version";
			cbMode.DropDownStyle = ComboBoxStyle.DropDownList;
			cbMode.Items.Add(ZohoAPIVersion.v1.ToString());
			cbMode.Items.Add(ZohoAPIVersion.v2.ToString());
			cbMode.SelectedIndexChanged += UpdateCaptions;

			chkIntegrated.Visible = true;
			btnShowAdvanced.Visible = false;
			pbChkIntegrated.Visible = false;
			lbServer.Visible = false;
			chkShowAdvanced.Visible = false;
			cbServer.Visible = false;
			cbUserName.Visible = false;
			lbIntegrated.Visible = false;
			tbPassword.Visible = false;

			const int Space = 33;

			// Rows are 33 pixels apart, with each combo 6 pixels above its label: API version
			// label at 27 and combo at 21, domain at 60 and 54, token at 93 and 87, time zone at
			// 126 and 120, and chkIntegrated at 153.
			lbUserName.Top = 27;
			cbMode.Top = lbUserName.Top - 6;
			lbDomain.Top = lbUserName.Top + Space;
			DomainComboBox.Top = cbMode.Top + Space;
			lbSecurityToken.Top = lbDomain.Top + Space;
			SecurityTokenBox.Top = DomainComboBox.Top + Space;
			lbTimeZone.Top = lbSecurityToken.Top + Space;
			cbTimeZone.Top = SecurityTokenBox.Top + Space;
			chkIntegrated.Top = cbTimeZone.Top + Space;

			this.MaxHeight(Space * 5);
		}

		private void InitTzCombo()
		{
			cbTimeZone.Items.Add(LocalTimeZone);
			cbTimeZone.SelectedIndex = 0;

			// TimeZoneInfo objects are stored rather than names, so LoadSettings can find an entry
			// with Items.IndexOf on a zone from GetSystemTimeZones.
			var zones = TimeZoneInfo.GetSystemTimeZones();
			foreach (var tz in zones)
				cbTimeZone.Items.Add(tz);
		}

		private void UpdateCaptions(object sender, EventArgs e)
		{
			// v1 uses a security token and the time-zone setting; v2 uses a refresh token,
			// disables the time zone and enables chkIntegrated.
			if (cbMode.Text == ZohoAPIVersion.v1.ToString())
			{
				lbSecurityToken.Text = "&Security Token";
				SecurityTokenBox.Tag = "Security Token";
				tbPassword.ReadOnly = false;
				chkIntegrated.Enabled = false;
				cbTimeZone.Enabled = true;
			}
			else
			{
				lbSecurityToken.Text = "&Refresh Token";
				SecurityTokenBox.Tag = "Refresh Token";
				tbPassword.ReadOnly = true;
				chkIntegrated.Enabled = true;
				cbTimeZone.Enabled = false;
			}

			// LoadSettings sets cbMode.Text, which raises this handler again; the flag stops that
			// nested call from reloading a second time.
			if (!processingCodeArgument) 
				LoadSettings();
		}

		protected void OnTextChanged(object sender, EventArgs e)
		{
			base.OnControlChanged(sender, e);
		}

		public override void LoadSettings()
		{
			processingCodeArgument = true;
			try
			{
				// A missing Persist Security Info leaves the box unchecked, and a missing API
				// Version falls back to v1.
				chkPersistSecurityInfo.Checked = ConnectionStringBuilder["Persist Security Info"] != null && bool.Parse(ConnectionStringBuilder["Persist Security Info"].ToString());
				DomainComboBox.Text = ConnectionStringBuilder["Domain"] == null ? String.Empty : ConnectionStringBuilder["Domain"].ToString();
				cbMode.Text = ConnectionStringBuilder["API Version"] == null ? ZohoAPIVersion.v1.ToString() : ConnectionStringBuilder["API Version"].ToString();
				if (cbMode.Text == ZohoAPIVersion.v1.ToString())
				{
					this.SecurityTokenBox.Text = ConnectionStringBuilder["Security Token"] == null ? String.Empty : ConnectionStringBuilder["Security Token"].ToString();
					string timeToneStandartName = ConnectionStringBuilder["Zoho Time Zone"] as string;
					if (!string.IsNullOrEmpty(timeToneStandartName))
					{
						// The stored value is matched against the display name, Id and standard
						// name, because the selection handler stores StandardName.
						var tz = TimeZoneInfo.GetSystemTimeZones().Cast<TimeZoneInfo>().Where(t => t.DisplayName == timeToneStandartName || t.Id == timeToneStandartName || t.StandardName == timeToneStandartName).FirstOrDefault();
						if (tz != null)
						{
							int i = cbTimeZone.Items.IndexOf(tz);
							cbTimeZone.SelectedIndex = i;
						}
					}
				}
				else
					SecurityTokenBox.Text = ConnectionStringBuilder["Refresh Token"] == null ? String.Empty : ConnectionStringBuilder["Refresh Token"].ToString();
				tbCode.Text = this.Code;
			}
			finally
			{
				processingCodeArgument = false;
			}
		}

		void OnZohoTimeZone_SelectedIndexChanged(object sender, EventArgs e)
		{
			object item = cbTimeZone.Items[cbTimeZone.SelectedIndex];
			if (item is TimeZoneInfo)
			{
				TimeZoneInfo tz = (TimeZoneInfo)item;
				// The zone is saved by StandardName, which LoadSettings matches on when the
				// connection is reopened.
				this.SetConnectionArgument("Zoho Time Zone", tz.StandardName);
			}
			else
			{
				if (item is string && ((string)item) == LocalTimeZone)
				{
					this.SetConnectionArgument("Zoho Time Zone", string.Empty);
					return;
				}
				// Only the local-zone string and TimeZoneInfo entries are ever added to the combo,
				// so any other item throws.
				throw new InvalidOperationException();
			}
		}
	}
}
