/*
 * Edits a MySQL user's SSL requirement through an authentication combo box, whose index maps
 * directly onto the Authentications enum, and issuer, subject and cipher memos that are enabled
 * only for the Specified choice. Loading fills the controls from the user object, and the change
 * handlers copy edits back into LocalObject and set WasChanged unless Loading is set. Before
 * changes are applied, a Specified user with no cipher, issuer or subject is rejected. After they
 * are applied, the three strings are cleared for any other choice.
 */
namespace MySqlSecurity.Editors
{
	using System;
	using System.Reflection;
	using System.Windows.Forms;

	using DevExpress.XtraEditors;

	using Devart.SytaTor.Security.MySql;
	using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Utils;

    internal partial class MySqlUserSslEditorPage : SecurityEditorPage
	{
		public MySqlUserSslEditorPage() : base()
		{
			InitializeComponent();
			LocalizeComponent();
			
			// Item order must match the Authentications enum values, because the selected index is
			// cast to and from that enum.
			this.authenticationComboBox.Properties.Items.Add(MySqlSR.AuthenticationNotRequired);
			this.authenticationComboBox.Properties.Items.Add("SSL");
			this.authenticationComboBox.Properties.Items.Add("X509");
			this.authenticationComboBox.Properties.Items.Add(MySqlSR.AuthenticationSpecified);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region ISecurityRoot Members

		public override string Id
		{
			get { return "PageUserSSL"; }
		}

		#endregion

		protected override void LoadToControlsInternal(Devart.SytaTor.DbObjects.DbObject dbObject)
		{
			if(!(dbObject is MySqlUser))
				return;
			base.LoadToControlsInternal(dbObject);

			MySqlUser user = (MySqlUser)dbObject;
			
			this.authenticationComboBox.SelectedIndex = (int)(user.Authentication);
			// Servers at version 40000 or lower get empty, disabled SSL fields and a disabled
			// combo box.
			if(dbObject.ConnectionSupport.ServerInformation.ServerVersionNumber > 40000) 
			{
				this.issuerMemo.Text = user.X509Issuer;
				this.subjectMemo.Text = user.X509Subject;
				this.cipherMemo.Text = user.SslCipher;
				this.authenticationComboBox.Enabled = true;

				bool bIsAuthentication = user.Authentication == Authentications.Specified;
                this.cipherMemo.Enabled = this.subjectMemo.Enabled = 
					this.issuerMemo.Enabled = this.subjectLabel.Enabled = 
					this.cipherLabel.Enabled = this.issuerLabel.Enabled = bIsAuthentication;
			} 
			else 
			{
				subjectMemo.Text = cipherMemo.Text = issuerMemo.Text = string.Empty;
				this.authenticationComboBox.Enabled = false;
				this.cipherMemo.Enabled = this.subjectMemo.Enabled = 
					this.issuerMemo.Enabled = this.subjectLabel.Enabled = 
					this.cipherLabel.Enabled = this.issuerLabel.Enabled = false;
			}

			// The cast throws unless the IsEmbedded property returns a bool.
			this.Enabled = !((bool) dbObject.ConnectionSupport.GetProperty("IsEmbedded"));
		}

		public override void BeforeApplyChanges()
		{
			MySqlUser user = (MySqlUser)LocalObject;
			// Rejects only when all three strings are null or empty, so a cipher alone passes.
			if (user.Authentication == Authentications.Specified && string.IsNullOrEmpty(user.SslCipher))
				if (string.IsNullOrEmpty(user.X509Issuer) && string.IsNullOrEmpty(user.X509Subject))
					throw new MessageException(MySqlSR.SslOptionsAreNotSet);
		}

		public override void AfterApplyChanges()
		{
			MySqlUser user = LocalObject as MySqlUser;
			if(user == null)
				return;

			if (user.Authentication != Authentications.Specified)
				user.X509Issuer = user.X509Subject = user.SslCipher = string.Empty;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Editors start 8 pixels right of the widest label: with labels 79 and 60 wide at Left
			// 16, they move to Left 103.
			int iMaxWidth = MiscUtils.Max(this.authenticationLabel.Width, this.issuerLabel.Width, this.subjectLabel.Width, this.cipherLabel.Width);

			this.subjectMemo.Left = this.cipherMemo.Left = this.issuerMemo.Left = this.authenticationComboBox.Left = this.authenticationLabel.Left + iMaxWidth + 8;
		}
	}
}
