/*
 * Shows and edits the SQL Server restore options kept in the wizard's Settings object: overwrite,
 * replication, restricted access, recovery state with its standby file, tail-log backup and
 * closing connections. Data moves both ways: UpdateControls copies Settings into the controls, and
 * the change handlers copy the controls back into Settings and then call UpdateControls so that
 * enabled states follow. The check box, combo and text handlers do nothing while base.IsLoading is
 * true. LoadStateInternal refreshes the controls once the base class has loaded its state. File
 * paths can be typed in or picked in a folder browser built on the page's connection support.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class OptionsRestorePage : RestoreBaseWizardPage
	{
		private GroupControl gbRestoreOptions;

		private CheckEdit cbWithReplace;

		private CheckEdit cbWithReplication;

		private CheckEdit cbWithRestrictedUser;

		private LabelControl lbRecoveryState;

		/// <summary>
		/// Holds exactly the three strings added in the constructor, and HideTextEditor stops free
		/// typing, so ParseRecoveryState and FormatRecoveryState must use the same literal text.
		/// </summary>
		private DevExpress.XtraEditors.ComboBox cbRecoveryState;

		private LabelControl lbStandbyFile;

		/// <summary>
		/// Enabled only while the recovery state is StandBy, together with its label.
		/// </summary>
		private ButtonEdit tbStandbyFile;

		private GroupControl gbTailLog;

		private CheckEdit cbTakeTailLog;

		private CheckEdit chkWithNorecovery;

		private LabelControl lbBackupFile;

		private ButtonEdit tbTailLogFile;

		private CheckEdit cbCloseConnections;

		/// <summary>
		/// Visible only while Settings.CloseConnections is true.
		/// </summary>
		private Panel pnSingleModeNotification;

		private PictureBox pbSingleModeNotification;

		private LabelControl lbSingleModeNotification;

		private TableLayoutPanel tlpLayout;

		private TableLayoutPanel tlpTailLog;

		private TableLayoutPanel tlpRestoreOptions;
		public OptionsRestorePage(IWizard parent) : base(parent)
		{
			// Creates every control field, so it has to run before ApplyResources and the combo
			// item adds, which would otherwise dereference null fields.
			InitializeComponent();
			// Overwrites the literal designer captions with resource strings.
			ApplyResources();
			((ComboBoxEdit)cbRecoveryState).Properties.Items.Add((object)"RESTORE WITH RECOVERY");
			((ComboBoxEdit)cbRecoveryState).Properties.Items.Add((object)"RESTORE WITH NORECOVERY");
			((ComboBoxEdit)cbRecoveryState).Properties.Items.Add((object)"RESTORE WITH STANDBY");
			((Control)pbSingleModeNotification).BackgroundImage = ServiceManager.Images.GetImage(22);
		}

		private void UpdateControls()
		{
			// Push the stored options into the controls. Checking the tail-log boxes only when
			// CanTakeTailLog() allows it keeps a stored true from showing while the option is unavailable.
			Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
			((BaseCheckEdit)cbWithReplace).Checked = options.Replace;
			((BaseCheckEdit)cbWithReplication).Checked = options.KeepReplication;
			((BaseCheckEdit)cbWithRestrictedUser).Checked = options.RestrictedUser;
			((BaseEdit)cbRecoveryState).EditValue = (object)FormatRecoveryState(options.RecoveryState);
			((Control)lbStandbyFile).Enabled = (((Control)tbStandbyFile).Enabled = options.RecoveryState == Devart.SytaTor.Wizards.SqlServer.RecoveryState.StandBy);
			((Control)cbWithReplication).Enabled = options.RecoveryState != Devart.SytaTor.Wizards.SqlServer.RecoveryState.NoRecovery;
			((Control)tbStandbyFile).Text = options.StandByFile;
			((Control)pnSingleModeNotification).Visible = options.CloseConnections;
			((Control)cbTakeTailLog).Enabled = CanTakeTailLog();
			((BaseCheckEdit)cbTakeTailLog).Checked = options.TakeTailLog && ((Control)cbTakeTailLog).Enabled;
			((BaseCheckEdit)chkWithNorecovery).Checked = options.NoRecoveryTailLog && ((Control)cbTakeTailLog).Enabled;
			((Control)tbTailLogFile).Text = options.TailLogFile;
			((Control)chkWithNorecovery).Enabled = (((Control)lbBackupFile).Enabled = (((Control)tbTailLogFile).Enabled = ((BaseCheckEdit)cbTakeTailLog).Checked));
			UpdateButtons();
		}

		/// <summary>
		/// Maps the combo text back to the enum with exact, case-sensitive comparisons. Any other
		/// value, including null, gives Recovery. Example: "RESTORE WITH STANDBY" gives StandBy,
		/// while "restore with standby" gives Recovery.
		/// </summary>
		private Devart.SytaTor.Wizards.SqlServer.RecoveryState ParseRecoveryState(string value)
		{
			Devart.SytaTor.Wizards.SqlServer.RecoveryState result = Devart.SytaTor.Wizards.SqlServer.RecoveryState.Recovery;
			if (value == "RESTORE WITH NORECOVERY")
			{
				result = Devart.SytaTor.Wizards.SqlServer.RecoveryState.NoRecovery;
			}
			else if (value == "RESTORE WITH STANDBY")
			{
				result = Devart.SytaTor.Wizards.SqlServer.RecoveryState.StandBy;
			}
			return result;
		}

		/// <summary>
		/// Inverse of ParseRecoveryState. Any Devart.SytaTor.Wizards.SqlServer.RecoveryState value other than NoRecovery and Standby is shown
		/// as RESTORE WITH RECOVERY.
		/// </summary>
		private string FormatRecoveryState(Devart.SytaTor.Wizards.SqlServer.RecoveryState value)
		{
			string result = "RESTORE WITH RECOVERY";
			if (value == Devart.SytaTor.Wizards.SqlServer.RecoveryState.NoRecovery)
			{
				result = "RESTORE WITH NORECOVERY";
			}
			else if (value == Devart.SytaTor.Wizards.SqlServer.RecoveryState.StandBy)
			{
				result = "RESTORE WITH STANDBY";
			}
			return result;
		}

		/// <summary>
		/// The base load runs first, so the controls then show the settings it has just loaded.
		/// </summary>
		protected override void LoadStateInternal(bool blLoadIncludeExclude)
		{
			base.LoadStateInternal(blLoadIncludeExclude);
			UpdateControls();
		}

		/// <summary>
		/// All five check boxes share this handler. It ignores the sender and rebuilds every
		/// boolean setting from all the boxes at once.
		/// </summary>
		private void OnOptionChanged(object sender, EventArgs e)
		{
			if (!base.IsLoading)
			{
				Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
				options.Replace = ((BaseCheckEdit)cbWithReplace).Checked;
				options.KeepReplication = ((BaseCheckEdit)cbWithReplication).Checked;
				options.RestrictedUser = ((BaseCheckEdit)cbWithRestrictedUser).Checked;
				options.CloseConnections = ((BaseCheckEdit)cbCloseConnections).Checked;
				// Default the tail-log NORECOVERY flag to on the first time tail-log is ticked,
				// since TakeTailLog still holds the old value here. Keep the box's state when tail-log
				// was already on, and clear it whenever tail-log is off. Example: TakeTailLog false, box
				// unticked, tail-log ticked gives true.
				options.NoRecoveryTailLog = (((BaseCheckEdit)chkWithNorecovery).Checked || !options.TakeTailLog) && ((BaseCheckEdit)cbTakeTailLog).Checked;
				// Must come after the NoRecoveryTailLog line, which reads the previous TakeTailLog to tell a fresh
				// enable from a toggle of the NORECOVERY box.
				options.TakeTailLog = ((BaseCheckEdit)cbTakeTailLog).Checked;
				// Re-derives enabled states. For example, unticking tail-log disables the
				// NORECOVERY box, its label and the file box.
				UpdateControls();
			}
		}

		private void OnRecoveryStateChanged(object sender, EventArgs e)
		{
			if (!base.IsLoading)
			{
				Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
				// A null EditValue casts to a null string, and the parser then turns it into
				// Recovery.
				options.RecoveryState = ParseRecoveryState((string)((BaseEdit)cbRecoveryState).EditValue);
				UpdateControls();
			}
		}

		/// <summary>
		/// Returns filePath unchanged when the dialog is cancelled. Example: "D:\Backup\tail.trn"
		/// opens the browser in "D:\Backup" with "tail.trn" preselected, and OK joins the chosen
		/// folder and file again.
		/// </summary>
		private string BrowseFile(string filePath, string title)
		{
			// Folder listing comes through a provider built from the page's ConnectionSupport
			// instead of the local file system.
			Devart.SytaTor.SqlServer.SqlFolderBrowserProvider dbEntityServerView=new Devart.SytaTor.SqlServer.SqlFolderBrowserProvider(base.ConnectionSupport);
			string directoryName=System.IO.Path.GetDirectoryName(filePath);
			string fileName=System.IO.Path.GetFileName(filePath);
			// The using block disposes the form after ShowDialog returns, whatever the result.
			using (FolderBrowserForm folderBrowserForm = new FolderBrowserForm((IFileSystemBrowserProvider)dbEntityServerView, directoryName))
			{
				folderBrowserForm.TrackSelectedPath=true;
				folderBrowserForm.ShowFiles=true;
				folderBrowserForm.Multiselect=false;
				folderBrowserForm.AllowCreate=true;
				folderBrowserForm.SelectedFile=fileName;
				folderBrowserForm.Filter="All files (*.*)|*.*";
				((Control)folderBrowserForm).Text=title;
				if (((Form)folderBrowserForm).ShowDialog()==DialogResult.OK)
				{
					filePath=System.IO.Path.Combine(folderBrowserForm.SelectedPath, folderBrowserForm.SelectedFile);
				}
			}
			return filePath;
		}

		/// <summary>
		/// Not guarded by IsLoading, because it only runs on a user click. The browse result is
		/// stored even when it is unchanged.
		/// </summary>
		private void OnStandbyFileButtonClick(object sender, ButtonPressedEventArgs e)
		{
			Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
			options.StandByFile = BrowseFile(options.StandByFile, MsSqlSR.OptionsRestorePage_CreateRollbackFile);
			UpdateControls();
		}

		private void OnStandbyFileChanged(object sender, EventArgs e)
		{
			// Skips the update while loading, or when the new edit value is the same object as the
			// old one.
			if (!base.IsLoading && (object)((BaseEdit)tbStandbyFile).OldEditValue!=((BaseEdit)tbStandbyFile).EditValue)
			{
				Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
				options.StandByFile = ((Control)tbStandbyFile).Text;
				UpdateControls();
			}
		}

		/// <summary>
		/// Same flow as the standby browse, writing to TailLogFile instead.
		/// </summary>
		private void OnTailLogFileButtonClick(object sender, ButtonPressedEventArgs e)
		{
			Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
			options.TailLogFile = BrowseFile(options.TailLogFile, "Create tail-log backup file");
			UpdateControls();
		}

		private void OnTailLogFileChanged(object sender, EventArgs e)
		{
			if (!base.IsLoading && (object)((BaseEdit)tbTailLogFile).OldEditValue!=((BaseEdit)tbTailLogFile).EditValue)
			{
				Devart.SytaTor.Wizards.SqlServer.SqlRestoreSettings options = Settings;
				options.TailLogFile = ((Control)tbTailLogFile).Text;
				UpdateControls();
			}
		}

		/// <summary>
		/// Lays out four rows in tlpLayout: the restore options group, the tail-log group, the
		/// close-connections box and the notification panel. Every check box raises
		/// OnOptionChanged, the combo raises OnRecoveryStateChanged, and the two button edits open
		/// BrowseFile.
		/// </summary>
		private void InitializeComponent()
		{
			gbRestoreOptions = new GroupControl();
			tlpRestoreOptions = new TableLayoutPanel();
			cbWithReplace = new CheckEdit();
			tbStandbyFile = new ButtonEdit();
			cbWithReplication = new CheckEdit();
			lbStandbyFile = new LabelControl();
			cbWithRestrictedUser = new CheckEdit();
			cbRecoveryState = new DevExpress.XtraEditors.ComboBox();
			lbRecoveryState = new LabelControl();
			gbTailLog = new GroupControl();
			tlpTailLog = new TableLayoutPanel();
			tbTailLogFile = new ButtonEdit();
			lbBackupFile = new LabelControl();
			chkWithNorecovery = new CheckEdit();
			cbTakeTailLog = new CheckEdit();
			cbCloseConnections = new CheckEdit();
			pnSingleModeNotification = new Panel();
			lbSingleModeNotification = new LabelControl();
			pbSingleModeNotification = new PictureBox();
			tlpLayout = new TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)gbRestoreOptions).BeginInit();
			((Control)gbRestoreOptions).SuspendLayout();
			tlpRestoreOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)cbWithReplace).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplace.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)tbStandbyFile).BeginInit();
			((System.ComponentModel.ISupportInitialize)tbStandbyFile.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplication).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplication.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbWithRestrictedUser).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbWithRestrictedUser.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbRecoveryState).BeginInit();
			((System.ComponentModel.ISupportInitialize)((ComboBoxEdit)cbRecoveryState).Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)gbTailLog).BeginInit();
			((Control)gbTailLog).SuspendLayout();
			tlpTailLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)tbTailLogFile).BeginInit();
			((System.ComponentModel.ISupportInitialize)tbTailLogFile.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkWithNorecovery).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkWithNorecovery.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbTakeTailLog).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbTakeTailLog.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbCloseConnections).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbCloseConnections.Properties).BeginInit();
			pnSingleModeNotification.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pbSingleModeNotification).BeginInit();
			tlpLayout.SuspendLayout();
			((Control)this).SuspendLayout();
			((Control)gbRestoreOptions).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)gbRestoreOptions).AutoSize = true;
			((Control)gbRestoreOptions).Controls.Add((Control)tlpRestoreOptions);
			((Control)gbRestoreOptions).Location = new Point(0, 0);
			((Control)gbRestoreOptions).Margin = new Padding(0, 0, 0, 8);
			((Control)gbRestoreOptions).Name = "gbRestoreOptions";
			((Control)gbRestoreOptions).Padding = new Padding(8);
			((Control)gbRestoreOptions).Size = new Size(609, 202);
			((Control)gbRestoreOptions).TabIndex = 0;
			((Control)gbRestoreOptions).Text = "Restore options";
			tlpRestoreOptions.AutoSize = true;
			tlpRestoreOptions.ColumnCount = 1;
			tlpRestoreOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpRestoreOptions.Controls.Add((Control)cbWithReplace, 0, 0);
			tlpRestoreOptions.Controls.Add((Control)tbStandbyFile, 0, 6);
			tlpRestoreOptions.Controls.Add((Control)cbWithReplication, 0, 1);
			tlpRestoreOptions.Controls.Add((Control)lbStandbyFile, 0, 5);
			tlpRestoreOptions.Controls.Add((Control)cbWithRestrictedUser, 0, 2);
			tlpRestoreOptions.Controls.Add((Control)cbRecoveryState, 0, 4);
			tlpRestoreOptions.Controls.Add((Control)lbRecoveryState, 0, 3);
			tlpRestoreOptions.Dock = DockStyle.Top;
			tlpRestoreOptions.Location = new Point(10, 29);
			tlpRestoreOptions.Name = "tlpRestoreOptions";
			tlpRestoreOptions.RowCount = 7;
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.RowStyles.Add(new RowStyle());
			tlpRestoreOptions.Size = new Size(589, 163);
			tlpRestoreOptions.TabIndex = 7;
			((Control)cbWithReplace).Location = new Point(0, 0);
			((Control)cbWithReplace).Margin = new Padding(0, 0, 0, 8);
			((Control)cbWithReplace).Name = "cbWithReplace";
			cbWithReplace.Properties.AutoWidth = true;
			cbWithReplace.Properties.Caption = "&Overwrite the existing databases (WITH REPLACE)";
			((Control)cbWithReplace).Size = new Size(267, 19);
			((Control)cbWithReplace).TabIndex = 0;
			((BaseCheckEdit)cbWithReplace).CheckedChanged += OnOptionChanged;
			((Control)tbStandbyFile).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)tbStandbyFile).Location = new Point(2, 143);
			((Control)tbStandbyFile).Margin = new Padding(2, 0, 0, 0);
			((Control)tbStandbyFile).Name = "tbStandbyFile";
			tbStandbyFile.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			((Control)tbStandbyFile).Size = new Size(587, 20);
			((Control)tbStandbyFile).TabIndex = 6;
			tbStandbyFile.ButtonClick += OnStandbyFileButtonClick;
			((Control)cbWithReplication).Location = new Point(0, 27);
			((Control)cbWithReplication).Margin = new Padding(0, 0, 0, 8);
			((Control)cbWithReplication).Name = "cbWithReplication";
			cbWithReplication.Properties.AutoWidth = true;
			cbWithReplication.Properties.Caption = "Preser&ve the replication settings (WITH KEEP_REPLICATION)";
			((Control)cbWithReplication).Size = new Size(315, 19);
			((Control)cbWithReplication).TabIndex = 1;
			((BaseCheckEdit)cbWithReplication).CheckedChanged += OnOptionChanged;
			((Control)lbStandbyFile).Location = new Point(3, 126);
			((Control)lbStandbyFile).Margin = new Padding(3, 0, 0, 4);
			((Control)lbStandbyFile).Name = "lbStandbyFile";
			((Control)lbStandbyFile).Size = new Size(61, 13);
			((Control)lbStandbyFile).TabIndex = 5;
			((Control)lbStandbyFile).Text = "&Standby file:";
			((Control)cbWithRestrictedUser).Location = new Point(0, 54);
			((Control)cbWithRestrictedUser).Margin = new Padding(0, 0, 0, 8);
			((Control)cbWithRestrictedUser).Name = "cbWithRestrictedUser";
			cbWithRestrictedUser.Properties.AutoWidth = true;
			cbWithRestrictedUser.Properties.Caption = "Restrict &access to the restored database (WITH RESTRICTED_USER)";
			((Control)cbWithRestrictedUser).Size = new Size(353, 19);
			((Control)cbWithRestrictedUser).TabIndex = 2;
			((BaseCheckEdit)cbWithRestrictedUser).CheckedChanged += OnOptionChanged;
			((Control)cbRecoveryState).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)cbRecoveryState).Location = new Point(2, 98);
			((Control)cbRecoveryState).Margin = new Padding(2, 0, 0, 8);
			((Control)cbRecoveryState).Name = "cbRecoveryState";
			((ComboBoxEdit)cbRecoveryState).Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			((ComboBoxEdit)cbRecoveryState).Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			((Control)cbRecoveryState).Size = new Size(587, 20);
			((Control)cbRecoveryState).TabIndex = 4;
			((BaseEdit)cbRecoveryState).EditValueChanged += OnRecoveryStateChanged;
			((Control)lbRecoveryState).Location = new Point(3, 81);
			((Control)lbRecoveryState).Margin = new Padding(3, 0, 0, 4);
			((Control)lbRecoveryState).Name = "lbRecoveryState";
			((Control)lbRecoveryState).Size = new Size(78, 13);
			((Control)lbRecoveryState).TabIndex = 3;
			((Control)lbRecoveryState).Text = "R&ecovery state:";
			((Control)gbTailLog).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)gbTailLog).AutoSize = true;
			((Control)gbTailLog).Controls.Add((Control)tlpTailLog);
			((Control)gbTailLog).Location = new Point(0, 210);
			((Control)gbTailLog).Margin = new Padding(0, 0, 0, 8);
			((Control)gbTailLog).Name = "gbTailLog";
			((Control)gbTailLog).Padding = new Padding(8);
			((Control)gbTailLog).Size = new Size(609, 126);
			((Control)gbTailLog).TabIndex = 1;
			((Control)gbTailLog).Text = "Tail-Log backup";
			tlpTailLog.AutoSize = true;
			tlpTailLog.ColumnCount = 1;
			tlpTailLog.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpTailLog.Controls.Add((Control)tbTailLogFile, 0, 3);
			tlpTailLog.Controls.Add((Control)lbBackupFile, 0, 2);
			tlpTailLog.Controls.Add((Control)chkWithNorecovery, 0, 1);
			tlpTailLog.Controls.Add((Control)cbTakeTailLog, 0, 0);
			tlpTailLog.Dock = DockStyle.Top;
			tlpTailLog.Location = new Point(10, 29);
			tlpTailLog.Name = "tlpTailLog";
			tlpTailLog.RowCount = 4;
			tlpTailLog.RowStyles.Add(new RowStyle());
			tlpTailLog.RowStyles.Add(new RowStyle());
			tlpTailLog.RowStyles.Add(new RowStyle());
			tlpTailLog.RowStyles.Add(new RowStyle());
			tlpTailLog.Size = new Size(589, 87);
			tlpTailLog.TabIndex = 2;
			((Control)tbTailLogFile).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)tbTailLogFile).Location = new Point(20, 67);
			((Control)tbTailLogFile).Margin = new Padding(20, 0, 0, 0);
			((Control)tbTailLogFile).Name = "tbTailLogFile";
			tbTailLogFile.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			((Control)tbTailLogFile).Size = new Size(569, 20);
			((Control)tbTailLogFile).TabIndex = 4;
			tbTailLogFile.ButtonClick += OnTailLogFileButtonClick;
			((Control)lbBackupFile).Location = new Point(20, 50);
			((Control)lbBackupFile).Margin = new Padding(20, 0, 0, 4);
			((Control)lbBackupFile).Name = "lbBackupFile";
			((Control)lbBackupFile).Size = new Size(55, 13);
			((Control)lbBackupFile).TabIndex = 3;
			((Control)lbBackupFile).Text = "&Backup file:";
			((Control)chkWithNorecovery).Location = new Point(16, 27);
			((Control)chkWithNorecovery).Margin = new Padding(16, 0, 0, 4);
			((Control)chkWithNorecovery).Name = "chkWithNorecovery";
			chkWithNorecovery.Properties.AutoWidth = true;
			chkWithNorecovery.Properties.Caption = "&Leave source database in the restoring state (WITH NORECOVERY)";
			((Control)chkWithNorecovery).Size = new Size(347, 19);
			((Control)chkWithNorecovery).TabIndex = 2;
			((BaseCheckEdit)chkWithNorecovery).CheckedChanged += OnOptionChanged;
			((Control)cbTakeTailLog).Location = new Point(0, 0);
			((Control)cbTakeTailLog).Margin = new Padding(0, 0, 0, 8);
			((Control)cbTakeTailLog).Name = "cbTakeTailLog";
			cbTakeTailLog.Properties.AutoWidth = true;
			cbTakeTailLog.Properties.Caption = "&Take tail-log backup before restore";
			((Control)cbTakeTailLog).Size = new Size(190, 19);
			((Control)cbTakeTailLog).TabIndex = 0;
			((BaseCheckEdit)cbTakeTailLog).CheckedChanged += OnOptionChanged;
			((Control)cbCloseConnections).Location = new Point(8, 344);
			((Control)cbCloseConnections).Margin = new Padding(8, 0, 0, 4);
			((Control)cbCloseConnections).Name = "cbCloseConnections";
			cbCloseConnections.Properties.Caption = "&Close existing connections to destination database";
			((Control)cbCloseConnections).Size = new Size(348, 19);
			((Control)cbCloseConnections).TabIndex = 2;
			((BaseCheckEdit)cbCloseConnections).CheckedChanged += OnOptionChanged;
			((Control)pnSingleModeNotification).Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			((Control)pnSingleModeNotification).Controls.Add((Control)lbSingleModeNotification);
			((Control)pnSingleModeNotification).Controls.Add((Control)pbSingleModeNotification);
			((Control)pnSingleModeNotification).Location = new Point(28, 367);
			((Control)pnSingleModeNotification).Margin = new Padding(28, 0, 0, 0);
			((Control)pnSingleModeNotification).Name = "pnSingleModeNotification";
			((Control)pnSingleModeNotification).Size = new Size(581, 22);
			((Control)pnSingleModeNotification).TabIndex = 3;
			lbSingleModeNotification.AutoSizeMode = LabelAutoSizeMode.None;
			((Control)lbSingleModeNotification).Dock = DockStyle.Fill;
			((Control)lbSingleModeNotification).Location = new Point(22, 0);
			((Control)lbSingleModeNotification).Name = "lbSingleModeNotification";
			((Control)lbSingleModeNotification).Padding = new Padding(4, 0, 0, 0);
			((Control)lbSingleModeNotification).Size = new Size(559, 22);
			((Control)lbSingleModeNotification).TabIndex = 1;
			((Control)lbSingleModeNotification).Text = "This may leave the destination database in single-user mode";
			((Control)pbSingleModeNotification).BackgroundImageLayout = ImageLayout.Center;
			((Control)pbSingleModeNotification).Dock = DockStyle.Left;
			((Control)pbSingleModeNotification).Location = new Point(0, 0);
			((Control)pbSingleModeNotification).Name = "pbSingleModeNofication";
			((Control)pbSingleModeNotification).Size = new Size(22, 22);
			((Control)pbSingleModeNotification).TabIndex = 0;
			pbSingleModeNotification.TabStop = false;
			tlpLayout.ColumnCount = 1;
			tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpLayout.Controls.Add((Control)gbRestoreOptions, 0, 0);
			tlpLayout.Controls.Add((Control)pnSingleModeNotification, 0, 3);
			tlpLayout.Controls.Add((Control)gbTailLog, 0, 1);
			tlpLayout.Controls.Add((Control)cbCloseConnections, 0, 2);
			tlpLayout.Dock = DockStyle.Fill;
			tlpLayout.Location = new Point(8, 8);
			tlpLayout.Name = "tlpLayout";
			tlpLayout.RowCount = 4;
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.Size = new Size(609, 433);
			tlpLayout.TabIndex = 4;
			((Control)this).Controls.Add((Control)tlpLayout);
			((Control)this).Location = new Point(0, 0);
			((Control)this).Name = "OptionsRestorePage";
			((Control)this).Padding = new Padding(8);
			((Control)this).Size = new Size(625, 449);
			((System.ComponentModel.ISupportInitialize)gbRestoreOptions).EndInit();
			((Control)gbRestoreOptions).ResumeLayout(false);
			((Control)gbRestoreOptions).PerformLayout();
			tlpRestoreOptions.ResumeLayout(false);
			tlpRestoreOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)cbWithReplace.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplace).EndInit();
			((System.ComponentModel.ISupportInitialize)tbStandbyFile.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)tbStandbyFile).EndInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplication.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbWithReplication).EndInit();
			((System.ComponentModel.ISupportInitialize)cbWithRestrictedUser.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbWithRestrictedUser).EndInit();
			((System.ComponentModel.ISupportInitialize)((ComboBoxEdit)cbRecoveryState).Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbRecoveryState).EndInit();
			((System.ComponentModel.ISupportInitialize)gbTailLog).EndInit();
			((Control)gbTailLog).ResumeLayout(false);
			((Control)gbTailLog).PerformLayout();
			tlpTailLog.ResumeLayout(false);
			tlpTailLog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)tbTailLogFile.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)tbTailLogFile).EndInit();
			((System.ComponentModel.ISupportInitialize)chkWithNorecovery.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)chkWithNorecovery).EndInit();
			((System.ComponentModel.ISupportInitialize)cbTakeTailLog.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbTakeTailLog).EndInit();
			((System.ComponentModel.ISupportInitialize)cbCloseConnections.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbCloseConnections).EndInit();
			((Control)pnSingleModeNotification).ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)pbSingleModeNotification).EndInit();
			tlpLayout.ResumeLayout(false);
			tlpLayout.PerformLayout();
			((Control)this).ResumeLayout(false);
		}

		/// <summary>
		/// Only texts are replaced here. Layout, sizes and event wiring stay as InitializeComponent
		/// set them.
		/// </summary>
		private void ApplyResources()
		{
			((Control)gbRestoreOptions).Text = MsSqlRes.OptionsRestorePage_gbRestoreOptions_Text;
			((Control)lbRecoveryState).Text = MsSqlRes.OptionsRestorePage_lbRecoveryState_Text;
			((Control)lbStandbyFile).Text = MsSqlRes.OptionsRestorePage_lbStandbyFile_Text;
			((Control)lbSingleModeNotification).Text = MsSqlRes.OptionsRestorePage_lbSingleModeNotification_Text;
			((Control)gbTailLog).Text = MsSqlRes.OptionsRestorePage_gbTailLog_Text;
			((Control)lbBackupFile).Text = MsSqlRes.OptionsRestorePage_lbBackupFile_Text;
			// Check boxes show their text through Properties.Caption, so the captions are set
			// there rather than through Text.
			cbWithReplace.Properties.Caption = MsSqlRes.OptionsRestorePage_cbWithReplace_Properties_Caption;
			cbWithReplication.Properties.Caption = MsSqlRes.OptionsRestorePage_cbWithReplication_Properties_Caption;
			cbWithRestrictedUser.Properties.Caption = MsSqlRes.OptionsRestorePage_cbWithRestrictedUser_Properties_Caption;
			chkWithNorecovery.Properties.Caption = MsSqlRes.OptionsRestorePage_chkWithNorecovery_Properties_Caption;
			cbTakeTailLog.Properties.Caption = MsSqlRes.OptionsRestorePage_cbTakeTailLog_Properties_Caption;
			cbCloseConnections.Properties.Caption = MsSqlRes.OptionsRestorePage_cbCloseConnections_Properties_Caption;
		}
	}
}
