/*
 * A wizard page where the user picks how errors are handled (prompt, ignore or abort, as three
 * check edits in one radio group) and whether a report is written to a log file. Its state lives
 * in an option group read from the wizard's "OptionGroup" property: SaveState writes it, and
 * LoadStateInternal reads it back only when reload is true. When loading, a bare log file name is
 * joined with the wizard's "DefaultDirectory" if supported, and any path still not rooted is
 * placed in the application documents folder. The log file label and editor are enabled only while
 * the write-log box is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.UI;
using Devart.Shell.Wizards;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.Wizards
{
	public class ErrorOptionsPage : WizardPage
	{
		#region Properties

		/// <summary>
		/// The getter falls back to ErrorAbort when neither other option is checked; the setter
		/// likewise maps any value other than Prompt or Ignore to Abort.
		/// </summary>
		protected ErrorHandlingMode ErrorHandling
		{
			get
			{
				if (this.rbErrorPromt.Checked)
					return ErrorHandlingMode.ErrorPrompt;
				if (this.rbErrorIgnore.Checked)
					return ErrorHandlingMode.ErrorIgnore;
				return ErrorHandlingMode.ErrorAbort;
			}
			set
			{
				if (value == ErrorHandlingMode.ErrorPrompt)
					this.rbErrorPromt.Checked = true;
				else if (value == ErrorHandlingMode.ErrorIgnore)
					this.rbErrorIgnore.Checked = true;
				else
					this.rbErrorAbort.Checked = true;
			}
		}

		protected bool IsWriteLogToFile
		{
			get { return this.chkWriteLog.Checked; }
			set { this.chkWriteLog.Checked = value; }
		}

		protected string LogFilePath
		{
			get { return this.edLogFile.Text; }
			set { this.edLogFile.Text = value; }
		}
		
		#endregion

		#region Methods

		public override void SaveState()
		{
			base.SaveState();
			this.SaveOptions();
		}

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);

			if (reload)
				this.LoadOptions();
		}

		protected virtual void SaveOptions()
		{
			// The keys written here must match those read in LoadOptions; the cast requires the
			// wizard to expose an IOptionGroup under "OptionGroup".
			IOptionGroup options = (IOptionGroup)Wizard.GetProperty("OptionGroup");
			
			options.SetValue("WriteLog", this.chkWriteLog.Checked);
			options.SetValue("ErrorHandlingMode", this.ErrorHandling);
			options.SetValue("LogFileName", this.edLogFile.Text);
		}

		protected virtual void LoadOptions()
		{
			IOptionGroup options = (IOptionGroup)Wizard.GetProperty("OptionGroup");

			// These casts need the stored values to be a bool, a string and an ErrorHandlingMode;
			// other types throw InvalidCastException.
			this.chkWriteLog.Checked = (bool)options.GetValue("WriteLog");
			string logFilename = (string)options.GetValue("LogFileName");
			
			string defaultDir = string.Empty;
			
			// GetDirectoryName can throw on malformed paths; the error is only traced and
			// defaultDir stays empty, which leads to the default-directory fallback.
			try
			{
				defaultDir = Path.GetDirectoryName(logFilename);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}

			// Example: stored "log.txt" has no directory part, so with DefaultDirectory "out" it
			// becomes "out\log.txt"; that is still not rooted, so the documents folder is
			// prepended below.
			if (string.IsNullOrEmpty(defaultDir) && Wizard.IsPropertySupported("DefaultDirectory"))
			{
				defaultDir = (string)Wizard.GetProperty("DefaultDirectory");
				try
				{
					logFilename = Path.Combine(defaultDir, logFilename);
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}
			}


			// An empty stored name leaves the editor text as the constructor set it.
			if (!string.IsNullOrEmpty(logFilename))
			{
				if (Path.IsPathRooted(logFilename))
					this.edLogFile.Text = logFilename;
				else
					this.edLogFile.Text = Path.Combine(RegUtils.GetApplicationDocumentsDirectory(true),
						logFilename);
			}

			this.ErrorHandling = (ErrorHandlingMode)options.GetValue("ErrorHandlingMode");
		}
		#endregion

		#region Constructors

		public ErrorOptionsPage(IWizard wizard)
			: base(wizard)
		{
			this.InitializeComponent();
			this.LocalizeComponent();

			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0) // to fix controls' locations if runtime language is Russian 
			{
				this.edLogFile.Location = new Point(57, 2);
			}

			// Prefills the editor only when the shell service is loaded; Path.Combine returns the
			// stored name unchanged when it is already rooted.
			if (ServiceManager.IsServiceLoaded<IShell>() && Wizard.IsPropertySupported("OptionGroup"))
			{
				this.edLogFile.Text = Path.Combine(RegUtils.GetApplicationDocumentsDirectory(true),
					(string)((IOptionGroup)Wizard.GetProperty("OptionGroup")).GetValue("LogFileName"));
			}
			// Called once by hand so the enabled state matches the initial check state, since no
			// change event has fired yet.
			this.chkWriteLog_CheckedChanged(this.chkWriteLog, EventArgs.Empty);
		}
		
		#endregion

		private System.Windows.Forms.TableLayoutPanel tlpLayout;
		private DevExpress.XtraEditors.CheckEdit rbErrorPromt;
		private DevExpress.XtraEditors.CheckEdit rbErrorIgnore;
		private DevExpress.XtraEditors.CheckEdit rbErrorAbort;
		private DevExpress.XtraEditors.CheckEdit chkWriteLog;
		private DevExpress.XtraEditors.LabelControl lbLogFile;
		private DevExpress.XtraEditors.ButtonEdit edLogFile;
		private DevExpress.XtraEditors.LabelControl lbErrorsHandling;
		private DevExpress.XtraEditors.LabelControl lbLogSettings;
		/// <summary>
		/// Holds the folder of the last file chosen in the dialog; null until the first OK.
		/// </summary>
		string logFilterSavedName;

		private void InitializeComponent()
		{
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.lbErrorsHandling = new DevExpress.XtraEditors.LabelControl();
			this.rbErrorPromt = new DevExpress.XtraEditors.CheckEdit();
			this.rbErrorIgnore = new DevExpress.XtraEditors.CheckEdit();
			this.rbErrorAbort = new DevExpress.XtraEditors.CheckEdit();
			this.lbLogSettings = new DevExpress.XtraEditors.LabelControl();
			this.chkWriteLog = new DevExpress.XtraEditors.CheckEdit();
			this.lbLogFile = new DevExpress.XtraEditors.LabelControl();
			this.edLogFile = new DevExpress.XtraEditors.ButtonEdit();
			this.tlpLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorPromt)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorPromt.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorIgnore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorIgnore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorAbort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorAbort.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWriteLog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWriteLog.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFile.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Controls.Add(this.lbErrorsHandling, 0, 0);
			this.tlpLayout.Controls.Add(this.rbErrorPromt, 0, 1);
			this.tlpLayout.Controls.Add(this.rbErrorIgnore, 0, 2);
			this.tlpLayout.Controls.Add(this.rbErrorAbort, 0, 3);
			this.tlpLayout.Controls.Add(this.lbLogSettings, 0, 4);
			this.tlpLayout.Controls.Add(this.chkWriteLog, 0, 5);
			this.tlpLayout.Controls.Add(this.lbLogFile, 0, 6);
			this.tlpLayout.Controls.Add(this.edLogFile, 1, 6);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(0, 0);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.Padding = new System.Windows.Forms.Padding(8);
			this.tlpLayout.RowCount = 8;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Size = new System.Drawing.Size(488, 270);
			this.tlpLayout.TabIndex = 0;
			// 
			// lbErrorsHandling
			// 
			this.lbErrorsHandling.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lbErrorsHandling.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.tlpLayout.SetColumnSpan(this.lbErrorsHandling, 2);
			this.lbErrorsHandling.LineVisible = true;
			this.lbErrorsHandling.Location = new System.Drawing.Point(8, 8);
			this.lbErrorsHandling.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.lbErrorsHandling.Name = "lbErrorsHandling";
			this.lbErrorsHandling.Size = new System.Drawing.Size(472, 14);
			this.lbErrorsHandling.TabIndex = 8;
			this.lbErrorsHandling.Text = "Errors handling";
			// 
			// rbErrorPromt
			// 
			this.tlpLayout.SetColumnSpan(this.rbErrorPromt, 2);
			this.rbErrorPromt.Location = new System.Drawing.Point(24, 30);
			this.rbErrorPromt.Margin = new System.Windows.Forms.Padding(16, 0, 0, 8);
			this.rbErrorPromt.Name = "rbErrorPromt";
			this.rbErrorPromt.Properties.AutoWidth = true;
			this.rbErrorPromt.Properties.Caption = "&Prompt a user for an action";
			this.rbErrorPromt.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbErrorPromt.Properties.RadioGroupIndex = 0;
			this.rbErrorPromt.Size = new System.Drawing.Size(153, 19);
			this.rbErrorPromt.TabIndex = 0;
			this.rbErrorPromt.TabStop = false;
			// 
			// rbErrorIgnore
			// 
			this.tlpLayout.SetColumnSpan(this.rbErrorIgnore, 2);
			this.rbErrorIgnore.Location = new System.Drawing.Point(24, 57);
			this.rbErrorIgnore.Margin = new System.Windows.Forms.Padding(16, 0, 0, 8);
			this.rbErrorIgnore.Name = "rbErrorIgnore";
			this.rbErrorIgnore.Properties.AutoWidth = true;
			this.rbErrorIgnore.Properties.Caption = "&Ignore all errors";
			this.rbErrorIgnore.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbErrorIgnore.Properties.RadioGroupIndex = 0;
			this.rbErrorIgnore.Size = new System.Drawing.Size(99, 19);
			this.rbErrorIgnore.TabIndex = 1;
			this.rbErrorIgnore.TabStop = false;
			// 
			// rbErrorAbort
			// 
			this.tlpLayout.SetColumnSpan(this.rbErrorAbort, 2);
			this.rbErrorAbort.Location = new System.Drawing.Point(24, 84);
			this.rbErrorAbort.Margin = new System.Windows.Forms.Padding(16, 0, 0, 8);
			this.rbErrorAbort.Name = "rbErrorAbort";
			this.rbErrorAbort.Properties.AutoWidth = true;
			this.rbErrorAbort.Properties.Caption = "&Abort at the first error";
			this.rbErrorAbort.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbErrorAbort.Properties.RadioGroupIndex = 0;
			this.rbErrorAbort.Size = new System.Drawing.Size(130, 19);
			this.rbErrorAbort.TabIndex = 2;
			this.rbErrorAbort.TabStop = false;
			// 
			// lbLogSettings
			// 
			this.lbLogSettings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lbLogSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.tlpLayout.SetColumnSpan(this.lbLogSettings, 2);
			this.lbLogSettings.LineVisible = true;
			this.lbLogSettings.Location = new System.Drawing.Point(8, 111);
			this.lbLogSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.lbLogSettings.Name = "lbLogSettings";
			this.lbLogSettings.Size = new System.Drawing.Size(472, 14);
			this.lbLogSettings.TabIndex = 10;
			this.lbLogSettings.Text = "Log settings";
			// 
			// chkWriteLog
			// 
			this.tlpLayout.SetColumnSpan(this.chkWriteLog, 2);
			this.chkWriteLog.Location = new System.Drawing.Point(24, 133);
			this.chkWriteLog.Margin = new System.Windows.Forms.Padding(16, 0, 0, 8);
			this.chkWriteLog.Name = "chkWriteLog";
			this.chkWriteLog.Properties.AutoWidth = true;
			this.chkWriteLog.Properties.Caption = "&Write a report to a log file";
			this.chkWriteLog.Size = new System.Drawing.Size(146, 19);
			this.chkWriteLog.TabIndex = 3;
			this.chkWriteLog.CheckedChanged += new System.EventHandler(this.chkWriteLog_CheckedChanged);
			// 
			// lbLogFile
			// 
			this.lbLogFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbLogFile.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbLogFile.Location = new System.Drawing.Point(40, 163);
			this.lbLogFile.Margin = new System.Windows.Forms.Padding(32, 0, 4, 8);
			this.lbLogFile.Name = "lbLogFile";
			this.lbLogFile.Size = new System.Drawing.Size(38, 13);
			this.lbLogFile.TabIndex = 4;
			this.lbLogFile.Text = "&Log file:";
			// 
			// edLogFile
			// 
			this.edLogFile.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edLogFile.Location = new System.Drawing.Point(82, 160);
			this.edLogFile.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.edLogFile.Name = "edLogFile";
			this.edLogFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edLogFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edLogFile_ButtonClick);
			this.edLogFile.Size = new System.Drawing.Size(398, 20);
			this.edLogFile.TabIndex = 5;
			// 
			// ErrorOptionsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tlpLayout);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "ErrorOptionsPage";
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorPromt.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorPromt)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorIgnore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorIgnore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorAbort.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbErrorAbort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWriteLog.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWriteLog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFile.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFile)).EndInit();
			this.ResumeLayout(false);

		}

		private void LocalizeComponent()
		{
			this.lbLogFile.Text = SchemaToolsRes.ErrorOptionsPage_lbLogFile_Text;
			this.lbErrorsHandling.Text = SchemaToolsRes.ErrorOptionsPage_lbErrorsHandling_Text;
			this.lbLogSettings.Text = SchemaToolsRes.ErrorOptionsPage_lbLogSettings_Text;
			this.rbErrorPromt.Properties.Caption = SchemaToolsRes.ErrorOptionsPage_rbErrorPromt_Properties_Caption;
			this.rbErrorIgnore.Properties.Caption = SchemaToolsRes.ErrorOptionsPage_rbErrorIgnore_Properties_Caption;
			this.rbErrorAbort.Properties.Caption = SchemaToolsRes.ErrorOptionsPage_rbErrorAbort_Properties_Caption;
			this.chkWriteLog.Properties.Caption = SchemaToolsRes.ErrorOptionsPage_chkWriteLog_Properties_Caption;
		}

		private void chkWriteLog_CheckedChanged(object sender, EventArgs e)
		{
			// The label and editor are enabled or disabled together with the checkbox.
			this.lbLogFile.Enabled = this.edLogFile.Enabled = this.chkWriteLog.Checked;
		}

		private void edLogFile_ButtonClick(object sender, EventArgs e)
		{
			SaveFileDialog sfdLogFile = new SaveFileDialog();
			string logFilePath = null, logFileName = null;
			FileUtils.DecomposePath(this.edLogFile.Text, ref logFilePath, ref logFileName);

			// The dialog opens in the folder of the current text when that folder exists and
			// differs from the last chosen one; otherwise it uses the saved folder, which is null
			// before the first choice.
			if (logFilterSavedName != logFilePath && Directory.Exists(logFilePath))
				sfdLogFile.InitialDirectory = logFilePath;
			else
				sfdLogFile.InitialDirectory = logFilterSavedName;

			sfdLogFile.FileName = logFileName;
			sfdLogFile.Filter = GlossaryRes.LogFileFilter;
			sfdLogFile.FilterIndex = 0;
			// Picking an existing file raises no overwrite warning.
			sfdLogFile.OverwritePrompt = false;
			
			if (sfdLogFile.ShowDialog() == DialogResult.OK)
			{
				this.edLogFile.Text = sfdLogFile.FileName;
				logFilterSavedName = Path.GetDirectoryName(sfdLogFile.FileName);
			}
		}
	}
}
