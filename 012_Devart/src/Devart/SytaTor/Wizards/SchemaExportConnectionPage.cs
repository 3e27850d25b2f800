/*
 * Collects where and how a schema export is written: the connection and database, the output
 * folder and file name, an optional timestamp suffix, ZIP compression settings and limits for
 * deleting old files automatically. LoadStateInternal copies the wizard's state into the controls
 * on a reload, and SaveState copies the controls back. Event handlers keep the derived values in
 * step: picking a database sets the wizard caption and regenerates the file name unless the user
 * edited it, and the timestamp and compression checkboxes recompute the extension label. The
 * autoChanging flag marks file-name writes made by code, so that nameChanged records only typing
 * by the user.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Ionic.Zlib;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.Wizards
{
	public partial class SchemaExportConnectionPage : SchemaConnectionPage
	{
		private TableLayoutPanel tlpBottomPanel;

		private LabelControl lbPath;
		private TextEdit edPath;
		private LabelControl lbExtension;

		private CheckGroupControl gbAutodelete;
		private LabelControl lbDays;
		private LabelControl lbQuantityMore;
		private LabelControl lbFilesOlder;
		private SpinEdit edQuantityMore;
		private SpinEdit edOlderThan;

		private CheckGroupControl gbCompression;
		private LabelControl lbCompressionLevel;
		private MemoPopupEdit edCompressionComment;
		private LabelControl lbCompressionComment;
		private ComboBoxEdit cbCompressionLevel;

		private CheckEdit chkAppendTimestamp;

		private Devart.SytaTor.Controls.LoadProjectControl loadProjectControl;

		/// <summary>
		/// The wizard passed to the constructor, cast once there; SaveState and LoadStateInternal
		/// also cast Wizard into a local of the same name.
		/// </summary>
		private SchemaExportWizard wiz;
		/// <summary>
		/// The caption as it was at construction, used as the base for "caption - database" in
		/// OnDatabaseChanged.
		/// </summary>
		private string WizardCaption;

        /// <summary>
        /// Parallel to the combo items by index, so both lists must keep the same order; index 3 is
        /// Default in both.
        /// </summary>
        private CompressionLevel[] compressionLevels;

		private readonly int DefaultLevel;

		protected string exportFolderBrowseDescription;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaExportConnectionPage(IWizard wizard)
			: base(wizard)
		{
            ArrayList arrayList = new ArrayList(Controls);

            InitializeComponent();
            // Runs after InitializeComponent because it writes into the controls created there,
            // replacing the designer texts with resource strings.
            InitResources();

            // Changes the panel's z-order, which WinForms uses to decide the docking order among
            // the controls docked to the top.
            tlpBottomPanel.BringToFront();
            // The checkbox is shown only when the wizard supports the property and it is true; the
            // && skips GetProperty when the property is unsupported.
            chkAppendTimestamp.Visible = wizard.IsPropertySupported("WizardPropertyAllowAppendTimestamp")
                                         && (bool)wizard.GetProperty("WizardPropertyAllowAppendTimestamp");
            ConnectionControl.TabIndex = 2;
            DatabaseControl.TabIndex = 4;
            DatabaseControl.SelectedIndexChanged += DatabaseControl_SelectedIndexChanged;

            cbCompressionLevel.Properties.Items.AddRange(new object[]
			                                             	{
			                                             		SR.CompressionLevelNone,
			                                             		SR.CompressionLevelBestSpeed,
			                                             		SR.CompressionLevelFast,
			                                             		SR.CompressionLevelDefault,
			                                             		SR.CompressionLevelGood,
			                                             		SR.CompressionLevelMaximum
			                                             	});

			// Index 3 is Default, matching compressionLevels[3] and the fallback in
			// GetCompressionLevelIndex.
			cbCompressionLevel.SelectedIndex = 3;

			compressionLevels = new[]
			                    {
			                    	CompressionLevel.None,
			                    	CompressionLevel.BestSpeed,
			                    	CompressionLevel.Level3,
			                    	CompressionLevel.Default,
			                    	CompressionLevel.Level7,
			                    	CompressionLevel.BestCompression
			                    };

			lbExtension.Text = ".sql";

			wiz = (SchemaExportWizard) wizard;
			lbDatabase.Text = wiz.GetSchemaLabelText();

			btBrowse.Text = "...";

			// Removed again in Dispose, so the wizard keeps no reference to a disposed page
			// through this handler.
			wiz.TemplateSaved += SchemaExportWizard_Template_Saved;
			loadProjectControl.LoadTemplate += wiz.LoadTemplate;
			loadProjectControl.SelectTemplate += loadProjectControl_SelectTemplate;

			exportFolderBrowseDescription = Devart.SytaTor.ProviderSR.SchemaExportFolderBrowseDescription;
			// Captured before any database suffix is appended to the caption.
			WizardCaption = wiz.Caption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				wiz.TemplateSaved -= SchemaExportWizard_Template_Saved;
			}
			base.Dispose(disposing);
		}

		protected override FileDialog FileDialog
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
                // A new dialog is created on each read, filtered to SQL files.
                FileDialog dlg = new SaveFileDialog();
				dlg.Filter = DbStringsRes.SqlFileFilter;
				return dlg;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SaveState()
		{
			SchemaExportWizard wiz = Wizard as SchemaExportWizard;
			if (nameChanged)
			{
				wiz.AutoName = false;
			}
			// When IsWindowsCheckFile is set, file-name checking is switched off; otherwise it is
			// switched back on if the typed name differs from the one the wizard stored.
			if (IsWindowsCheckFile)
			{
				wiz.CheckFileName = false;
			}
			else if (!wiz.CheckFileName && wiz.FileName != edFileName.Text) wiz.CheckFileName = true;

			wiz.AppendTimestamp = chkAppendTimestamp.Checked;

			Devart.Shell.Common.Utils.RegUtils.SetDirectoryToRegistry(wiz.ExportFolder, "DbExportFolder");

			base.SaveState();

			// Compared before the assignment below, so an edited folder turns checking on,
			// following the same rule as for the file name.
			if (!this.wiz.CheckFileName && this.wiz.ExportFolder != this.edPath.Text)
			{
				this.wiz.CheckFileName = true;
			}
			this.wiz.ExportFolder = this.edPath.Text;
			this.wiz.FileNameSuffix = this.lbExtension.Text;

			this.wiz.Compression.Compress = this.gbCompression.Checked;
			this.wiz.Compression.ArchiveComment = (string)this.edCompressionComment.EditValue;
			// SelectedIndex indexes compressionLevels directly; the combo cannot be typed into,
			// and both the constructor and LoadStateInternal set an index from 0 to 5.
			this.wiz.Compression.CompressionLevel = this.compressionLevels[this.cbCompressionLevel.SelectedIndex];

			// The group is enabled only while the timestamp box is checked. For example, with the
			// timestamp off, both limits are saved as 0 even if the spins show 30, and
			// LoadStateInternal reads two zeros back as an unchecked group.
			if (gbAutodelete.Checked && gbAutodelete.Enabled)
			{
				this.wiz.MaxDays = (int)edOlderThan.Value;
				this.wiz.MaxFilesCount = (int)edQuantityMore.Value;
			}
			else
			{
				this.wiz.MaxDays = 0;
				this.wiz.MaxFilesCount = 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLoad(EventArgs e)
		{
			// Any changes made to the spin editors' properties while base.OnLoad runs are
			// bracketed by BeginInit and EndInit.
			edQuantityMore.Properties.BeginInit();
			edOlderThan.Properties.BeginInit();

			base.OnLoad(e);

			edQuantityMore.Properties.EndInit();
			edOlderThan.Properties.EndInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnFileNameChanged()
		{
			// Only edits that are neither made by code (autoChanging) nor made during loading
			// count as the user renaming the file.
			if (!autoChanging && !IsLoading)
				nameChanged = true;
			base.OnFileNameChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadStateInternal(bool reload)
		{
			// Returns early unless a full reload was requested; loadProjectControl_SelectTemplate
			// requests one with NextTimeReload.
			if (!reload)
				return;

			SchemaExportWizard wiz = Wizard as SchemaExportWizard;

			// With no connection chosen yet, the explorer's current connection is taken if the
			// combo lists it; without that service, the second combo entry (index 1) is taken,
			// which needs at least two entries.
			if (wiz.ConnectionSupport == null)
			{
				if (ServiceManager.Container.IsRegistered<IExplorerService>())
				{
					IExplorerService explService = ServiceManager.Container.Resolve<IExplorerService>();
					if (explService.CurrentConnection != null && ConnectionControl.Properties.Items.Contains(explService.CurrentConnection.Name))
						wiz.ConnectionName = explService.CurrentConnection.Name;
				}
				else
				{
					if (ConnectionControl.Properties.Items.Count > 1)
						wiz.ConnectionName = ConnectionControl.Properties.Items[1].ToString();
				}
			}

			initialDirectory = wiz.GetDirFromRegistry();

			if (wiz.DatabaseName == string.Empty)
				wiz.DatabaseName = GetConnectionDatabase();

			chkAppendTimestamp.Checked = wiz.AppendTimestamp;

			// While IsLoading, this returns the wizard's stored name if it is non-empty; otherwise
			// it returns the sanitized database name, or "database".
			wiz.FileName = GenerateFileName(initialDirectory, wiz.DatabaseName);

			base.LoadStateInternal(reload);

			// Overwrites whatever base.LoadStateInternal put into the box with the wizard's file
			// name.
			edFileName.Text = wiz.FileName;

			CanContinue = true;

			this.edPath.Text = this.wiz.ExportFolder;

			OnDatabaseChanged(DatabaseName);

			this.loadProjectControl.LoadTemplateList(this.wiz.CustomTemplates.ItemList);

			this.gbCompression.Checked = this.wiz.Compression.Compress;
			this.edCompressionComment.EditValue = this.wiz.Compression.ArchiveComment;
			this.cbCompressionLevel.SelectedIndex = GetCompressionLevelIndex(this.wiz.Compression.CompressionLevel);

			this.edOlderThan.Value = this.wiz.MaxDays;
			this.edQuantityMore.Value = this.wiz.MaxFilesCount;
			// Checked when either limit is positive; for example MaxDays 0 with MaxFilesCount 5
			// gives a checked group.
			this.gbAutodelete.Checked = this.edOlderThan.Value > 0 || this.edQuantityMore.Value > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnAppendTimestampCheckedChanged()
		{
			// Auto-delete is available only when a timestamp is appended.
			this.gbAutodelete.Enabled = this.chkAppendTimestamp.Checked;
			this.UpdateExtension(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GenerateFileName(string directory, string databaseName)
		{
			// During loading, a file name the wizard already holds wins over a generated one.
			if (IsLoading)
			{
				string fileName = this.wiz.FileName;
				if (!string.IsNullOrEmpty(fileName))
				{
					return fileName;
				}
			}

			// Refreshes the extension label as a side effect of every generation outside that
			// early return.
			UpdateExtension(false);

			if (!string.IsNullOrEmpty(databaseName))
			{
				return FileUtils.ValidateDocumentName(databaseName);
			}
			else
			{
				return "database";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override DialogResult OnBrowse()
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				// Expands variables such as %TEMP% typed into the folder box, so the dialog opens
				// in the real folder.
				dlg.InitialDirectory = System.Environment.ExpandEnvironmentVariables(this.edPath.Text);
				dlg.Filter = DbStringsRes.SqlFileFilter + "|" + GlossaryRes.AnyFileFilter;
				dlg.FileName = edFileName.Text + lbExtension.Text;
				DialogResult result = dlg.ShowDialog(this);
				if (result == DialogResult.OK)
				{
					string fileName = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
					// Detects a name ending in a space, 8 digits, a space, 4 digits and .sql.
					// Setting Checked raises CheckedChanged, which updates the auto-delete group
					// and the extension.
					this.chkAppendTimestamp.Checked = Regex.IsMatch(dlg.FileName, @"^.* \d{8} \d{4}.sql$");
					if (this.chkAppendTimestamp.Checked)
					{
						// Strips that 14-character suffix; "sales DDDDDDDD DDDD" (19 characters)
						// becomes "sales" (5).
						fileName = fileName.Substring(0, fileName.Length - 14);
					}
					edFileName.Text = fileName;
					string dir = System.IO.Path.GetDirectoryName(dlg.FileName);
					// The folder box is rewritten only when the chosen folder differs, ignoring
					// case, from the expanded starting folder, so an unexpanded %VAR% form
					// survives picking the same folder.
					if (!string.Equals(dlg.InitialDirectory, dir, StringComparison.InvariantCultureIgnoreCase))
					{
						this.edPath.Text = dir;
					}
					UpdateButtons();
				}
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ICollection GetCustomDatabases(bool force)
		{
			return ((SchemaExportWizard) Wizard).GetDatabases(force);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void loadProjectControl_SelectTemplate(string templateText)
		{
			// Forces LoadState to take its full-reload path, then sets the template text once that
			// reload has run.
			NextTimeReload();
			LoadState();
			loadProjectControl.TemplateText = templateText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateFileName()
		{
			nameChanged = false;
			string fileName = null;
			// Guards the write below so that OnFileNameChanged does not record it as a user
			// rename.
			autoChanging = true;
			try
			{
				string path = edFileName.Text;
				if (chkAppendTimestamp.Checked && nameChanged)
				{
					string fileDir = System.IO.Path.GetDirectoryName(path);
					string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(path);
					string extension = System.IO.Path.GetExtension(path);
					// Builds "name yyyyMMdd HHmm.ext" in invariant culture from local time, the
					// same 14-character suffix shape that OnBrowse strips.
					fileName = System.IO.Path.Combine(fileDir,
							string.Format(CultureInfo.InvariantCulture, "{0} {1}{2}",
							fileNameOnly, DateTime.Now.ToString("yyyyMMdd' 'HHmm", CultureInfo.InvariantCulture), extension));
				}
				else
				{
					fileName = GenerateFileName(initialDirectory, DatabaseControl.Text.ToLower());
				}
				this.edFileName.Text = fileName;
			}
			finally
			{
				autoChanging = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateExtension(bool compress)
		{
			// The compress argument is true only from the compression checkbox handler; the
			// current label is passed in so that Backup.GenerateExtension can work from it.
			this.lbExtension.Text = Devart.SytaTor.Backup.GenerateExtension(compress, gbCompression.Checked, chkAppendTimestamp.Checked, this.lbExtension.Text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetCompressionLevelIndex(CompressionLevel compressionLevel)
		{
			for (int i = 0; i < compressionLevels.Length; i++)
			{
				if (compressionLevels[i] == compressionLevel) return i;
			}
			// A level not in the table maps to index 3, the Default entry.
			return 3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDatabaseChanged(string databaseName)
		{
			if (string.IsNullOrEmpty(databaseName))
			{
				// An empty name restores the plain caption; otherwise "Export" and "sales" give
				// "Export - sales".
				wiz.Caption = WizardCaption;
				return;
			}
			wiz.Caption = WizardCaption + " - " + databaseName;
		}

		/// <summary>
		/// Besides building its own controls, this moves the base page's file-name label and box
		/// from tlpSelectFilePanel into tlpBottomPanel and puts the path label and box in their
		/// place. The auto-delete group starts disabled, the age spin starts at 30, and both spins
		/// accept up to four digits, with a maximum of 9999.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.tlpBottomPanel = new System.Windows.Forms.TableLayoutPanel();
			this.loadProjectControl = new Devart.SytaTor.Controls.LoadProjectControl();
			this.chkAppendTimestamp = new DevExpress.XtraEditors.CheckEdit();
			this.lbPath = new DevExpress.XtraEditors.LabelControl();
			this.lbExtension = new DevExpress.XtraEditors.LabelControl();
			this.edPath = new DevExpress.XtraEditors.TextEdit();
			this.gbAutodelete = new Devart.Shell.Controls.CheckGroupControl();
			this.lbDays = new DevExpress.XtraEditors.LabelControl();
			this.lbQuantityMore = new DevExpress.XtraEditors.LabelControl();
			this.lbFilesOlder = new DevExpress.XtraEditors.LabelControl();
			this.edQuantityMore = new DevExpress.XtraEditors.SpinEdit();
			this.edOlderThan = new DevExpress.XtraEditors.SpinEdit();
			this.gbCompression = new Devart.Shell.Controls.CheckGroupControl();
			this.lbCompressionLevel = new DevExpress.XtraEditors.LabelControl();
			this.edCompressionComment = new Devart.Shell.Controls.MemoPopupEdit();
			this.lbCompressionComment = new DevExpress.XtraEditors.LabelControl();
			this.cbCompressionLevel = new DevExpress.XtraEditors.ComboBoxEdit();
			this.gbAutodelete.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edQuantityMore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edOlderThan)).BeginInit();
			this.gbCompression.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkAppendTimestamp
			// 
			this.chkAppendTimestamp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkAppendTimestamp.Enabled = true;
			this.chkAppendTimestamp.Name = "chkAppendTimestamp";
			this.chkAppendTimestamp.Properties.AutoWidth = true;
			this.chkAppendTimestamp.TabIndex = 11;
			this.chkAppendTimestamp.Text = "&Append timestamp to the file name";
			this.chkAppendTimestamp.CheckedChanged += ChkAppendTimestamp_CheckedChanged;
			// 
			// lbPath
			// 
			this.lbPath.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbPath.Location = new System.Drawing.Point(20, 110);
			this.lbPath.Name = "lbPath";
			this.lbPath.TabIndex = 5;
			this.lbPath.Text = "Pat&h:";
			// 
			// edPath
			// 
			this.edPath.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edPath.Name = "edPath";
			this.edPath.TabIndex = 6;
			this.edPath.Text = "";
			this.edPath.TextChanged += new System.EventHandler(this.edPath_TextChanged);
			// 
			// lbExtension
			// 
			this.lbExtension.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbExtension.Name = "lbExtension";
			this.lbExtension.TabIndex = 10;
			this.lbExtension.Text = "";
			// 
			// lbConnection
			// 
			this.lbConnection.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbConnection.TabIndex = 1;
			// 
			// lbDatabase
			// 
			this.lbDatabase.TabIndex = 3;
			// 
			// lbFileName
			// 
			this.lbFileName.Text = "Output file nam&e:";
			this.lbFileName.TabIndex = 8;
			// 
			// edFileName
			// 
			this.edFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.edFileName.TabIndex = 9;
			// 
			// btBrowse
			// 
			this.btBrowse.TabIndex = 7;
			this.btBrowse.Size = new System.Drawing.Size(23, 23);
			// 
			// gbAutodelete
			// 
			this.gbAutodelete.AutoSize = true;
			this.gbAutodelete.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbAutodelete.Enabled = false;
			this.gbAutodelete.Name = "gbAutodelete";
			this.gbAutodelete.TabIndex = 21;
			this.gbAutodelete.TabStop = false;
			this.gbAutodelete.Text = "Auto delete old &files";
			this.gbAutodelete.Controls.Add(this.lbDays);
			this.gbAutodelete.Controls.Add(this.lbQuantityMore);
			this.gbAutodelete.Controls.Add(this.lbFilesOlder);
			this.gbAutodelete.Controls.Add(this.edQuantityMore);
			this.gbAutodelete.Controls.Add(this.edOlderThan);
			// 
			// lbDays
			// 
			this.lbDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDays.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbDays.Location = new System.Drawing.Point(54, 46);
			this.lbDays.Name = "lbDays";
			this.lbDays.TabIndex = 2;
			this.lbDays.Text = "days";
			// 
			// lbQuantityMore
			// 
			this.lbQuantityMore.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbQuantityMore.Location = new System.Drawing.Point(8, 90);
			this.lbQuantityMore.Name = "lbQuantityMore";
			this.lbQuantityMore.TabIndex = 3;
			this.lbQuantityMore.Text = "&Quantity more than";
			// 
			// lbFilesOlder
			// 
			this.lbFilesOlder.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbFilesOlder.Location = new System.Drawing.Point(8, 46);
			this.lbFilesOlder.Name = "lbFilesOlder";
			this.lbFilesOlder.TabIndex = 0;
			this.lbFilesOlder.Text = "Files older &than";
			// 
			// edQuantityMore
			// 
			this.edQuantityMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.edQuantityMore.Location = new System.Drawing.Point(2, 87);
			this.edQuantityMore.Name = "edQuantityMore";
			this.edQuantityMore.Size = new System.Drawing.Size(49, 20);
			this.edQuantityMore.TabIndex = 4;
			this.edQuantityMore.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edQuantityMore.Properties.IsFloatValue = false;
			this.edQuantityMore.Properties.Mask.EditMask = "\\d{0,4}";
			this.edQuantityMore.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.edQuantityMore.Properties.MaxValue = new decimal(new int[] {
			9999,
			0,
			0,
			0});
			// 
			// edOlderThan
			// 
			this.edOlderThan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.edOlderThan.EditValue = new decimal(new int[] {
			30,
			0,
			0,
			0});
			this.edOlderThan.Location = new System.Drawing.Point(2, 43);
			this.edOlderThan.Name = "edOlderThan";
			this.edOlderThan.Size = new System.Drawing.Size(49, 20);
			this.edOlderThan.TabIndex = 1;
			this.edOlderThan.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edOlderThan.Properties.IsFloatValue = false;
			this.edOlderThan.Properties.Mask.EditMask = "\\d{0,4}";
			this.edOlderThan.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.edOlderThan.Properties.MaxValue = new decimal(new int[] {
			9999,
			0,
			0,
			0});
			// 
			// gbCompression
			// 
			this.gbCompression.AutoSize = true;
			this.gbCompression.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbCompression.Name = "gbCompression";
			this.gbCompression.TabIndex = 23;
			this.gbCompression.TabStop = false;
			this.gbCompression.Text = "Use compression (&ZIP)";
			this.gbCompression.Controls.Add(this.lbCompressionLevel);
			this.gbCompression.Controls.Add(this.edCompressionComment);
			this.gbCompression.Controls.Add(this.lbCompressionComment);
			this.gbCompression.Controls.Add(this.cbCompressionLevel);
			this.gbCompression.CheckedChanged += new System.EventHandler(this.gbCompression_CheckedChanged);
			// 
			// lbCompressionLevel
			// 
			this.lbCompressionLevel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbCompressionLevel.Location = new System.Drawing.Point(10, 27);
			this.lbCompressionLevel.Name = "lbCompressionLevel";
			this.lbCompressionLevel.TabIndex = 0;
			this.lbCompressionLevel.Text = "Le&vel:";
			// 
			// edCompressionComment
			// 
			this.edCompressionComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.edCompressionComment.Location = new System.Drawing.Point(10, 87);
			this.edCompressionComment.Name = "edCompressionComment";
			this.edCompressionComment.Size = new System.Drawing.Size(67, 20);
			this.edCompressionComment.TabIndex = 3;
			// 
			// lbCompressionComment
			// 
			this.lbCompressionComment.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbCompressionComment.Location = new System.Drawing.Point(10, 71);
			this.lbCompressionComment.Name = "lbCompressionComment";
			this.lbCompressionComment.TabIndex = 2;
			this.lbCompressionComment.Text = "Co&mment:";
			// 
			// cbCompressionLevel
			// 
			this.cbCompressionLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cbCompressionLevel.Location = new System.Drawing.Point(10, 43);
			this.cbCompressionLevel.Name = "cbCompressionLevel";
			this.cbCompressionLevel.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbCompressionLevel.Size = new System.Drawing.Size(67, 21);
			this.cbCompressionLevel.TabIndex = 1;
			// 
			// loadProjectControl
			// 
			this.loadProjectControl.AutoSize = true;
			this.loadProjectControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.loadProjectControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.loadProjectControl.Name = "loadProjectControl";
			this.loadProjectControl.Padding = new System.Windows.Forms.Padding(12, 12, 12, 0);
			// 
			// tlpBottomPanel
			// 
			this.tlpBottomPanel.AutoSize = true;
			this.tlpBottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpBottomPanel.ColumnCount = 2;
			this.tlpBottomPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpBottomPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpBottomPanel.Controls.Add(this.lbFileName, 0, 0);
			this.tlpBottomPanel.Controls.Add(this.edFileName, 0, 1);
			this.tlpBottomPanel.Controls.Add(this.lbExtension, 1, 1);
			this.tlpBottomPanel.Controls.Add(this.chkAppendTimestamp, 0, 2);
			this.tlpBottomPanel.Controls.Add(this.gbAutodelete, 0, 3);
			this.tlpBottomPanel.Controls.Add(this.gbCompression, 1, 3);
			this.tlpBottomPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpBottomPanel.Name = "tlpBottomPanel";
			this.tlpBottomPanel.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
			this.tlpBottomPanel.RowCount = 4;
			this.tlpBottomPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpBottomPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpBottomPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpBottomPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpSelectFilePanel.Controls.Remove(this.lbFileName);
			this.tlpSelectFilePanel.Controls.Remove(this.edFileName);
			this.tlpSelectFilePanel.Controls.Add(this.lbPath, 0, 0);
			this.tlpSelectFilePanel.Controls.Add(this.edPath, 0, 1);
			// 
			// SchemaExportConnectionPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.loadProjectControl,
            this.tlpBottomPanel});
			this.Location = new System.Drawing.Point(0, 72);
			this.Name = "SchemaExportConnectionPage";
			this.Size = new System.Drawing.Size(510, 475);
			this.gbAutodelete.ResumeLayout(false);
			this.gbAutodelete.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edQuantityMore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edOlderThan)).EndInit();
			this.gbCompression.ResumeLayout(false);
			this.gbCompression.PerformLayout();
			this.ResumeLayout(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitResources()
		{
			this.chkAppendTimestamp.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_chkAppendTimestamp_Text;

			this.lbPath.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbPath_Text;
			this.lbFileName.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbFileName_Text;
			this.lbDays.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbDays_Text;
			this.lbQuantityMore.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbQuantityMore_Text;
			this.lbFilesOlder.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbFilesOlder_Text;

			this.lbCompressionLevel.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbCompressionLevel_Text;
			this.lbCompressionComment.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_lbCompressionComment_Text;

			this.gbAutodelete.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_gbAutodelete_Text;
			this.gbCompression.Text = Devart.SytaTor.ProviderRes.SchemaExportConnectionPage_gbCompression_Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DatabaseControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Selection changes made while state is loading are ignored; LoadStateInternal sets
			// the caption itself.
			if (IsLoading) return;

            ((Devart.Shell.Wizards.Wizard)Wizard).ChangeSequence();
            UpdateButtons();

            // No selection clears the database suffix from the caption and leaves the file name
            // untouched.
            if (DatabaseControl.SelectedIndex == -1)
            {
                OnDatabaseChanged(string.Empty);
                return;
            }

            string databaseName = DatabaseControl.Text;
            OnDatabaseChanged(databaseName);

            // A name the user has typed is kept; otherwise it is regenerated from the lower-cased
            // database name under the autoChanging guard.
            if (!nameChanged)
            {
                autoChanging = true;
                try
                {
                    edFileName.Text = GenerateFileName(initialDirectory, databaseName.ToLower());
                }
                finally
                {
                    autoChanging = false;
                }
            }
        }

		/// <summary>
		/// wiz is assigned only after InitializeComponent has already wired this handler, hence the
		/// null check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void edPath_TextChanged(object sender, EventArgs e)
		{
			// A folder typed into the box is checked again when the page is left (as SaveState does).
			if (wiz != null && wiz.ExportFolder != edPath.Text)
				wiz.CheckFileName = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChkAppendTimestamp_CheckedChanged(object sender, EventArgs e)
		{
			OnAppendTimestampCheckedChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void gbCompression_CheckedChanged(object sender, EventArgs e)
		{
			// The only caller that passes true.
			UpdateExtension(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SchemaExportWizard_Template_Saved(object sender, EventArgs e)
		{
			UISequenceSteps sequence = this.wiz.Steps;
			// A template save is ignored when the wizard's steps include AddObjects or
			// AfterExport; otherwise the template list is reloaded and the page reloads its state
			// with an empty template text.
			if ((sequence & UISequenceSteps.AddObjects) == UISequenceSteps.AddObjects ||
				(sequence & UISequenceSteps.AfterExport) == UISequenceSteps.AfterExport)
			{
				return;
			}
			loadProjectControl.LoadTemplateList(this.wiz.CustomTemplates.ItemList);
			loadProjectControl_SelectTemplate(string.Empty);
		}
	}
}
