/*
 * Lets the user pick a connection and database, saves the choice on the wizard, and warns if that
 * database already holds a test framework. Each edit in the destination control raises
 * PropertyChanged. The handler stores the connection or database name on the wizard, refreshes the
 * buttons, and starts an async check. While the test support service loads the database, the check
 * shows a spinner, then shows a warning icon and a message chosen by the version it finds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI;
using DevExpress.XtraEditors;
using InstallTestFramework.Wizards;
using SupportFiles;

namespace DatabaseWizardPages {

	class FrameworkCheckPage : Devart.Shell.Wizards.WizardPage {
		InstallTestFrameworkWizard Wizard;
		IContainer components;
		Devart.SytaTor.Controls.DatabaseDestinationControl databaseDestinationControl;

		PictureBox icon;
		DevExpress.XtraEditors.LabelControl errorMessage;
		Devart.Shell.Controls.LoadingCircle waitControl;
		ConnectionErrorBox errorBox;

		/// <summary>
		/// The wizard argument must be an InstallTestFrameworkWizard, or the cast throws. Any
		/// connection and database already on the wizard are copied into the control, so the page
		/// shows the earlier choice.
		/// </summary>
		public FrameworkCheckPage(IWizard wizard) : base(wizard) {
			
			Wizard = (InstallTestFrameworkWizard)wizard;
			this.InitializeComponent();
			
			if (Wizard.ConnectionSupport != null) {
				IDataConnection connection = this.Wizard.ConnectionSupport.DataConnection;
				string database = this.Wizard.Database;
				
				this.databaseDestinationControl.SetProperty(DestinationProperty.Connection, connection);
				
				if (!string.IsNullOrEmpty(database)) {
					this.databaseDestinationControl.SetProperty(DestinationProperty.DatabaseName, database);
				}
			}

			this.icon.Image = SystemIcons.Warning.ToBitmap();
			this.errorBox.DestinationControl = this.databaseDestinationControl;
		}
		
		IDataConnectionSupport Connection {
			get { return Wizard.ConnectionSupport; }
			set { Wizard.ConnectionSupport = value; }
		}
		
		/// <summary>
		/// Read fresh from the wizard each time, so assignments are ignored.
		/// </summary>
		protected override bool CanContinue {
			get { return this.Wizard.HasRequiredInputs(); }
			set {  }
		}
		
		protected override void LoadStateInternal(bool IsNextButton) {
			base.LoadStateInternal(IsNextButton);
			
			this.UpdateButtons();
		}

		/// <summary>
		/// The load runs only with a database name, a connection and a supported server; otherwise
		/// the warning is hidden. A null state hides the icon and message. A non-null state shows
		/// "already installed" when its secondary version is supported, and "version conflict"
		/// otherwise.
		/// </summary>
		async void CollectErrorMessage() {
			if (!string.IsNullOrEmpty(this.Wizard.Database) && this.Connection != null && SupportResources.IsSupportedServer(this.Connection)) {
				this.waitControl.Visible = true;
				var state = await this.Wizard.GetTestSupportService().LoadDatabase(this.Connection, this.Wizard.Database);
				this.waitControl.Visible = false;
				this.icon.Visible = errorMessage.Visible = state != null;
				if (state != null) {
					errorMessage.Visible = true;
					if (SupportResources.IsSupportedVersion(state.GetSecondaryVersion()))
						errorMessage.Text = TestSupportSR.FrameworkAlreadyInstalled;
					else
						errorMessage.Text = TestSupportSR.VersionConflict;
				}
			}
			else
				this.icon.Visible = this.errorMessage.Visible = false;
		}

		void databaseDestinationControl_PropertyChanged(object sender, Devart.Shell.PropertyChangedEventArgs<DestinationProperty> e) {
			switch (e.PropertyId) {
				case DestinationProperty.Connection:
					// The control's value is cast to IDataConnection, and its ConnectionSupport
					// replaces the wizard's.
					Connection = ((IDataConnection)databaseDestinationControl.GetProperty(e.PropertyId)).ConnectionSupport;
					break;
				case DestinationProperty.DatabaseName:
					Wizard.Database = (string)databaseDestinationControl.GetProperty(e.PropertyId);
					break;
			}
			// Buttons are refreshed after the wizard fields change, because CanContinue reads
			// them.
			this.UpdateButtons();
			CollectErrorMessage();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The icon and error box share point (8,170), and the message sits beside them at x=48.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			this.databaseDestinationControl = new Devart.SytaTor.Controls.DatabaseDestinationControl();

			this.icon = new PictureBox();
			this.errorMessage = new DevExpress.XtraEditors.LabelControl();
			this.waitControl = new LoadingCircle();
			this.errorBox = new ConnectionErrorBox();

//			databaseDestinationControl
			this.databaseDestinationControl.AllowChangeDatabase = true;
			this.databaseDestinationControl.AutoHeight = true;
			this.databaseDestinationControl.AllowEditConnections = true;
			this.databaseDestinationControl.Dock = DockStyle.Top;
			this.databaseDestinationControl.Font = new Font("Tahoma", 8.25F);
			this.databaseDestinationControl.Name = "databaseDestinationControl";
			this.databaseDestinationControl.ScaleControls = false;
			this.databaseDestinationControl.ShowConnectionButtons = false;
			this.databaseDestinationControl.ShowServerVersion = false;
			this.databaseDestinationControl.TabIndex = 1;
			this.databaseDestinationControl.PropertyChanged += new EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>>(databaseDestinationControl_PropertyChanged);

// errorBox
			errorBox.Name = "errorBox";
			errorBox.Location = new Point(8, 170);
			errorBox.Visible = false;

// waitControl
			this.waitControl.Active = true;
			this.waitControl.InnerCircleRadius = 7;
			this.waitControl.Location = new System.Drawing.Point(250, 172);
			this.waitControl.Name = "waitControl";
			this.waitControl.NumberSpoke = 12;
			this.waitControl.OuterCircleRadius = 12;
			this.waitControl.RotationSpeed = 60;
			this.waitControl.Size = new System.Drawing.Size(32, 32);
			this.waitControl.SpokeThickness = 2;
			this.waitControl.TabIndex = 1;
			this.waitControl.Visible = false;

//			icon
			icon.Name = "icon";
			icon.Location = new Point(8, 170);
			icon.Size = new Size(34, 34);
			icon.Visible = false;
//			errorMessage
			this.errorMessage.Name = "errorMessage";
			this.errorMessage.Location = new Point(48, 172);
			this.errorMessage.Visible = false;
			this.errorMessage.Size = new Size(490, 50);
			this.errorMessage.AutoSizeMode = LabelAutoSizeMode.None;

//			FrameworkCheckPage
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Controls.Add(databaseDestinationControl);
			this.Controls.Add(icon);
			this.Controls.Add(errorMessage);
			this.Controls.Add(waitControl);
			this.Controls.Add(errorBox);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}
}
