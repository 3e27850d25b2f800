/*
 * Provides the options page for suggestion settings, copying an option group's values into
 * checkboxes, a text box and a spin editor and writing them back. LoadToControls opens an edit
 * session on the group, records the loaded ignore-databases and keep-connection values as
 * baselines, and fills the controls. ApplyChanges compares against those baselines, saves, and
 * finishes the session with commit, while DiscardChanges finishes it without commit. Feature
 * checks disable the refresh and ignore-database parts in the UI and skip them on save. Virtual
 * members let subclasses show the keep-connection and change-detection options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Each instance edits the option group named by the id passed to its constructor; the
	/// parameterless constructor leaves that id null.
	/// </summary>
	public class SuggestionsOptionPage: BaseOptionsControl
	{
		private readonly string optionGroupId;
		/// <summary>
		/// Group returned by StartEditGroup in LoadToControls; ApplyChanges and SaveOptions use it,
		/// so LoadToControls must run first.
		/// </summary>
		private ZalbeLiaOptionGroup options;
		private IEnumerable<string> options_list;
		/// <summary>
		/// Ignore-databases value as loaded, used by ApplyChanges to decide whether the suggestion
		/// cache must be cleared.
		/// </summary>
		private bool ignoreDatabaseFlag;
		/// <summary>
		/// Keep-connection value as loaded; the restart warning is shown whenever the checkbox
		/// differs from it.
		/// </summary>
		private bool keepConnectionOpen;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private DevExpress.XtraEditors.LabelControl ohGeneralSettings;
		private System.Windows.Forms.TableLayoutPanel tlpGeneralSettings;
		private DevExpress.XtraEditors.CheckEdit cbIgnoreDatabases;
		private DevExpress.XtraEditors.TextEdit teIgnoreDatabases;
		private DevExpress.XtraEditors.CheckEdit cbUseConnectionPool;
		private DevExpress.XtraEditors.LabelControl ohRefresh;
		private System.Windows.Forms.TableLayoutPanel tlpRefresh;
		private DevExpress.XtraEditors.CheckEdit cbAutorefresh;
		private DevExpress.XtraEditors.SpinEdit seRefreshPeriod;
		private DevExpress.XtraEditors.LabelControl lbRefreshPeriodMin;
		private DevExpress.XtraEditors.CheckEdit cbSmartRefresh;
		private DevExpress.XtraEditors.LabelControl lbRefreshNote;
		private DevExpress.XtraEditors.LabelControl lbIgnoreDatabaseNote;
		private DevExpress.XtraEditors.LabelControl lbKeepConnectionWarning;
		private System.Windows.Forms.FlowLayoutPanel flpSuggestion;
		private System.Windows.Forms.FlowLayoutPanel flpKeepConnection;
		private DevExpress.Utils.ToolTipController toolTipController;

		public SuggestionsOptionPage()
		{
			InitializeComponent();
			InitializeLocalization();
			// The base property returns an empty string, so InitializeUI hides this note unless a
			// subclass supplies text.
			lbRefreshNote.Text = DetectServerChangesRestriction;
		}

		public SuggestionsOptionPage(string id): this()
		{
			optionGroupId = id;
			cbSmartRefresh.Visible = false;
			// Without this feature the whole refresh block is disabled, and InitializeUI also
			// unchecks its checkboxes.
			if(!ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				tlpRefresh.Enabled = false;
			}
			if(!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				cbIgnoreDatabases.Enabled = false;
				teIgnoreDatabases.Enabled = false;
				lbIgnoreDatabaseNote.Enabled = false;
			}

			cbUseConnectionPool.Visible = AllowKeepConnectioOpen;
			cbSmartRefresh.Visible = IsDetectServerChangesSupported;
			lbIgnoreDatabaseNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbIgnoreDatabaseNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(22);
			lbKeepConnectionWarning.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbKeepConnectionWarning.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(21);

		}

		public virtual bool AllowKeepConnectioOpen
		{
			get { return false; }
		}

		protected virtual bool IsDetectServerChangesSupported { get { return false; } }
		protected virtual string DetectServerChangesRestriction { get { return string.Empty; } }
		public override bool CanResetPageDefaults { get { return true; } }
		public override bool CustomResetPageDefault { get { return true; } }
		public override string OptionGroupId { get { return optionGroupId; } }
		public override string HelpKeyword { get { return HelpKeywords.SuggestionsPage; } }

		public override IEnumerable<string> PageOptions
		{
			// Built once on first access and cached for the life of the page.
			get {  return options_list ?? (options_list = GetOptionList()); }
		}

		protected bool IgnoreDatabases
		{
			get { return cbIgnoreDatabases.Checked; }
			set { cbIgnoreDatabases.Checked = value; }
		}

		protected string IgnoreDatabaseList
		{
			get { return teIgnoreDatabases.Text; }
			set { teIgnoreDatabases.Text = value; }
		}

		/// <summary>
		/// Two names always; with the auto-refresh feature three more are added, giving five, and
		/// ResetPageToDefault resets exactly these.
		/// </summary>
		protected virtual IEnumerable<string> GetOptionList()
		{
			var list = new List<string>
						   {
							   "UseConnectionPool",
							   "IgnoreDatabases"
						   };
			if(ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				list.AddRange(new [] { "SmartRefresh", "AutoRefresh", "AutoRefreshTriggerTime" });
			}
			return list;
		}

		protected virtual void InitializeUI(ZalbeLiaOptionGroup options)
		{
			lbRefreshNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbRefreshNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(22);
			lbRefreshNote.ImageAlignToText = ImageAlignToText.LeftCenter;
			lbRefreshNote.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lbRefreshNote.Visible = !string.IsNullOrEmpty(lbRefreshNote.Text);

			if (!ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				cbSmartRefresh.Checked = false;
				cbAutorefresh.Checked = false;
			}
			else
			{
				cbAutorefresh.Checked = options.AutoRefresh;
				seRefreshPeriod.Value = options.AutoRefreshTriggerTime;
				// Smart refresh is shown checked only when the subclass supports change detection,
				// even if the stored value is true.
				cbSmartRefresh.Checked = options.SmartRefresh && IsDetectServerChangesSupported;
			}
			cbUseConnectionPool.Checked = options.UseConnectionPool;
			cbIgnoreDatabases.Checked = options.IgnoreDatabases.Enabled;
			teIgnoreDatabases.Text = options.IgnoreDatabases.Databases;
			// Set here as well because CheckedChanged does not fire when the checkbox value stays
			// the same.
			seRefreshPeriod.Enabled = cbAutorefresh.Checked;
			// Example: loaded true and the group now gives false, so the warning appears; the
			// baseline is not updated by UpdateFromGroup.
			lbKeepConnectionWarning.Visible = cbUseConnectionPool.Checked != keepConnectionOpen;
		}

		protected virtual void SaveOptions(ZalbeLiaOptionGroup option)
		{
				if(ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
				{
					options.SmartRefresh = cbSmartRefresh.Checked;
					options.AutoRefresh = cbAutorefresh.Checked;
					options.AutoRefreshTriggerTime = (int)seRefreshPeriod.Value;
				}
				if(ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
				{
					options.IgnoreDatabases.Enabled = cbIgnoreDatabases.Checked;
					options.IgnoreDatabases.Databases = teIgnoreDatabases.Text;
				}
				options.UseConnectionPool = cbUseConnectionPool.Checked;
				// FinishEditGroup is called by ApplyChanges right after this method returns.
		}

		/// <summary>
		/// Refreshes the controls from another group, such as after a reset, without touching the
		/// loaded baselines.
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			InitializeUI((ZalbeLiaOptionGroup)group);
		}

		public override void LoadToControls()
		{
			options = (ZalbeLiaOptionGroup) ServiceManager.Options.StartEditGroup(optionGroupId);
			ignoreDatabaseFlag = options.IgnoreDatabases.Enabled;
			keepConnectionOpen = options.UseConnectionPool;
			InitializeUI(options);
		}

		public override void ApplyChanges()
		{
			// Example: loaded unchecked and now checked, so cached declarations are cleared before
			// the new setting is saved.
			if(cbIgnoreDatabases.Checked!= ignoreDatabaseFlag)
			{
				ClearSuggestions();					
			}
			SaveOptions(options);
			// Commits the edit session opened in LoadToControls.
			ServiceManager.Options.FinishEditGroup(optionGroupId, true);
		}

		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Passing false ends the edit session without keeping its changes.
			ServiceManager.Options.FinishEditGroup(optionGroupId, false);
		}

		public override void ResetPageToDefault(IOptionGroup optionGroup)
		{
			// Writes defaults into the given group only; the controls change when UpdateFromGroup
			// is later called with it.
			foreach(var option in PageOptions)
			{
				optionGroup.SetValue(option, optionGroup.GetDefaultValue(option));
			}
		}

		private void cbAutorefresh_CheckedChanged(object sender, EventArgs e)
		{
			seRefreshPeriod.Enabled = cbAutorefresh.Checked;
		}

		private void cbIgnoreDatabases_CheckedChanged(object sender, EventArgs e)
		{
			// When the feature is unavailable the checkbox is disabled, and the text box and note
			// stay disabled as the constructor set them.
			if (cbIgnoreDatabases.Enabled)
			{
				lbIgnoreDatabaseNote.Enabled =
				teIgnoreDatabases.Enabled = cbIgnoreDatabases.Checked;
			}
		}

		private void cbUseConnectionPool_CheckedChanged(object sender, EventArgs e)
		{
			lbKeepConnectionWarning.Visible = cbUseConnectionPool.Checked != keepConnectionOpen;
		}

		private void teIgnoreDatabases_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			TextEdit edit = e.SelectedControl as TextEdit;
			// A tooltip with the full list is given only when the text is wider than the box.
			if (edit.CalcBestSize().Width > edit.Width)
			{
				e.Info = new ToolTipControlInfo(edit, edit.Text);
			}
		}

		private void ClearSuggestions()
		{
			// Empties the declaration cache, then asks the service to rebuild it through the
			// Refresh command when the service is enabled.
			var repository = ServiceManager.GetService<IDeclarationRepository>();
			repository.Clear();
			if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
			{
				ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout; the refresh period spin editor accepts whole numbers from 1 to 60.
		/// </summary>
		private void InitializeComponent()
		{
			tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
			tlpGeneralSettings = new System.Windows.Forms.TableLayoutPanel();
			flpSuggestion = new System.Windows.Forms.FlowLayoutPanel();
			cbIgnoreDatabases = new DevExpress.XtraEditors.CheckEdit();
			teIgnoreDatabases = new DevExpress.XtraEditors.TextEdit();
			toolTipController = new DevExpress.Utils.ToolTipController();
			lbIgnoreDatabaseNote = new DevExpress.XtraEditors.LabelControl();
			flpKeepConnection = new System.Windows.Forms.FlowLayoutPanel();
			cbUseConnectionPool = new DevExpress.XtraEditors.CheckEdit();
			lbKeepConnectionWarning = new DevExpress.XtraEditors.LabelControl();
			ohRefresh = new DevExpress.XtraEditors.LabelControl();
			tlpRefresh = new System.Windows.Forms.TableLayoutPanel();
			cbAutorefresh = new DevExpress.XtraEditors.CheckEdit();
			seRefreshPeriod = new DevExpress.XtraEditors.SpinEdit();
			lbRefreshPeriodMin = new DevExpress.XtraEditors.LabelControl();
			cbSmartRefresh = new DevExpress.XtraEditors.CheckEdit();
			lbRefreshNote = new DevExpress.XtraEditors.LabelControl();
			tableLayoutPanel.SuspendLayout();
			tlpGeneralSettings.SuspendLayout();
			flpSuggestion.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(cbIgnoreDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cbIgnoreDatabases.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(teIgnoreDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(teIgnoreDatabases.Properties)).BeginInit();
			flpKeepConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(cbUseConnectionPool)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cbUseConnectionPool.Properties)).BeginInit();
			tlpRefresh.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(cbAutorefresh)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cbAutorefresh.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(seRefreshPeriod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(seRefreshPeriod.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cbSmartRefresh)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cbSmartRefresh.Properties)).BeginInit();
			SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(ohGeneralSettings, 0, 0);
			tableLayoutPanel.Controls.Add(tlpGeneralSettings, 0, 1);
			tableLayoutPanel.Controls.Add(ohRefresh, 0, 2);
			tableLayoutPanel.Controls.Add(tlpRefresh, 0, 3);
			tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
			tableLayoutPanel.RowCount = 5;
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.Size = new System.Drawing.Size(539, 406);
			tableLayoutPanel.TabIndex = 0;
			// 
			// ohGeneralSettings
			// 
			ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			ohGeneralSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			ohGeneralSettings.Appearance.Options.UseFont = true;
			ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Center;
			ohGeneralSettings.LineVisible = true;
			ohGeneralSettings.Location = new System.Drawing.Point(0, 0);
			ohGeneralSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			ohGeneralSettings.Name = "ohGeneralSettings";
			ohGeneralSettings.Size = new System.Drawing.Size(539, 13);
			ohGeneralSettings.TabIndex = 1;
			ohGeneralSettings.Text = "Suggestions";
			// 
			// tlpGeneralSettings
			// 
			tlpGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			tlpGeneralSettings.AutoSize = true;
			tlpGeneralSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpGeneralSettings.ColumnCount = 1;
			tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpGeneralSettings.Controls.Add(flpSuggestion, 0, 0);
			tlpGeneralSettings.Controls.Add(teIgnoreDatabases, 0, 1);
			tlpGeneralSettings.Controls.Add(lbIgnoreDatabaseNote, 0, 2);
			tlpGeneralSettings.Controls.Add(flpKeepConnection, 0, 3);
			tlpGeneralSettings.Location = new System.Drawing.Point(8, 21);
			tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			tlpGeneralSettings.Name = "tlpGeneralSettings";
			tlpGeneralSettings.RowCount = 4;
			tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpGeneralSettings.Size = new System.Drawing.Size(531, 88);
			tlpGeneralSettings.TabIndex = 2;
			// 
			// flpSuggestion
			// 
			flpSuggestion.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			flpSuggestion.AutoSize = true;
			flpSuggestion.Controls.Add(cbIgnoreDatabases);
			flpSuggestion.Location = new System.Drawing.Point(0, 0);
			flpSuggestion.Margin = new System.Windows.Forms.Padding(0);
			flpSuggestion.Name = "flpSuggestion";
			flpSuggestion.Size = new System.Drawing.Size(531, 20);
			flpSuggestion.TabIndex = 0;
			// 
			// cbIgnoreDatabases
			// 
			cbIgnoreDatabases.Location = new System.Drawing.Point(0, 0);
			cbIgnoreDatabases.Margin = new System.Windows.Forms.Padding(0);
			cbIgnoreDatabases.Name = "cbIgnoreDatabases";
			cbIgnoreDatabases.Properties.AutoWidth = true;
			cbIgnoreDatabases.Properties.Caption = "Do not load &suggestions for the following databases:";
			cbIgnoreDatabases.Size = new System.Drawing.Size(241, 19);
			cbIgnoreDatabases.TabIndex = 3;
			cbIgnoreDatabases.CheckedChanged += new System.EventHandler(cbIgnoreDatabases_CheckedChanged);
			// 
			// teIgnoreDatabases
			// 
			teIgnoreDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			teIgnoreDatabases.Enabled = false;
			teIgnoreDatabases.Location = new System.Drawing.Point(16, 24);
			teIgnoreDatabases.Margin = new System.Windows.Forms.Padding(16, 4, 4, 0);
			teIgnoreDatabases.Name = "teIgnoreDatabases";
			teIgnoreDatabases.Size = new System.Drawing.Size(430, 20);
			teIgnoreDatabases.TabIndex = 4;
			teIgnoreDatabases.ToolTipController = toolTipController;
			// 
			// toolTipController
			// 
			toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(teIgnoreDatabases_GetActiveObjectInfo);
			// 
			// lbIgnoreDatabaseNote
			// 
			lbIgnoreDatabaseNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			lbIgnoreDatabaseNote.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lbIgnoreDatabaseNote.Appearance.Options.UseImageAlign = true;
			lbIgnoreDatabaseNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbIgnoreDatabaseNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			lbIgnoreDatabaseNote.Location = new System.Drawing.Point(16, 48);
			lbIgnoreDatabaseNote.Margin = new System.Windows.Forms.Padding(16, 4, 0, 0);
			lbIgnoreDatabaseNote.Name = "lbIgnoreDatabaseNote";
			lbIgnoreDatabaseNote.Size = new System.Drawing.Size(200, 13);
			lbIgnoreDatabaseNote.TabIndex = 5;
			lbIgnoreDatabaseNote.Text = "Note: use \';\' to specify multiple databases";
			// 
			// flpKeepConnection
			// 
			flpKeepConnection.AutoSize = true;
			flpKeepConnection.Controls.Add(cbUseConnectionPool);
			flpKeepConnection.Controls.Add(lbKeepConnectionWarning);
			flpKeepConnection.Location = new System.Drawing.Point(0, 69);
			flpKeepConnection.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			flpKeepConnection.Name = "flpKeepConnection";
			flpKeepConnection.Size = new System.Drawing.Size(128, 19);
			flpKeepConnection.TabIndex = 6;
			// 
			// cbUseConnectionPool
			// 
			cbUseConnectionPool.Location = new System.Drawing.Point(0, 0);
			cbUseConnectionPool.Margin = new System.Windows.Forms.Padding(0);
			cbUseConnectionPool.Name = "cbUseConnectionPool";
			cbUseConnectionPool.Properties.AutoWidth = true;
			cbUseConnectionPool.Properties.Caption = "&Keep connection open";
			cbUseConnectionPool.Size = new System.Drawing.Size(128, 19);
			cbUseConnectionPool.TabIndex = 6;
			cbUseConnectionPool.CheckedChanged += new System.EventHandler(cbUseConnectionPool_CheckedChanged);
			// 
			// lbKeepConnectionWarning
			// 
			lbKeepConnectionWarning.Anchor = System.Windows.Forms.AnchorStyles.Left;
			lbKeepConnectionWarning.Location = new System.Drawing.Point(128, 3);
			lbKeepConnectionWarning.Margin = new System.Windows.Forms.Padding(0);
			lbKeepConnectionWarning.Name = "lbKeepConnectionWarning";
			lbKeepConnectionWarning.Size = new System.Drawing.Size(0, 13);
			lbKeepConnectionWarning.TabIndex = 16;
			lbKeepConnectionWarning.ToolTip = "To apply these settings please restart application";
			lbKeepConnectionWarning.Visible = false;
			// 
			// ohRefresh
			// 
			ohRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			ohRefresh.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			ohRefresh.Appearance.Options.UseFont = true;
			ohRefresh.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			ohRefresh.LineLocation = DevExpress.XtraEditors.LineLocation.Center;
			ohRefresh.LineVisible = true;
			ohRefresh.Location = new System.Drawing.Point(0, 125);
			ohRefresh.Margin = new System.Windows.Forms.Padding(0, 16, 0, 8);
			ohRefresh.Name = "ohRefresh";
			ohRefresh.Size = new System.Drawing.Size(539, 13);
			ohRefresh.TabIndex = 11;
			ohRefresh.Text = "Refresh";
			// 
			// tlpRefresh
			// 
			tlpRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			tlpRefresh.AutoSize = true;
			tlpRefresh.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpRefresh.ColumnCount = 3;
			tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpRefresh.Controls.Add(cbAutorefresh, 0, 0);
			tlpRefresh.Controls.Add(seRefreshPeriod, 1, 0);
			tlpRefresh.Controls.Add(lbRefreshPeriodMin, 2, 0);
			tlpRefresh.Controls.Add(cbSmartRefresh, 0, 1);
			tlpRefresh.Controls.Add(lbRefreshNote, 0, 2);
			tlpRefresh.Location = new System.Drawing.Point(8, 146);
			tlpRefresh.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			tlpRefresh.Name = "tlpRefresh";
			tlpRefresh.RowCount = 3;
			tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpRefresh.Size = new System.Drawing.Size(531, 76);
			tlpRefresh.TabIndex = 12;
			// 
			// cbAutorefresh
			// 
			cbAutorefresh.Anchor = System.Windows.Forms.AnchorStyles.None;
			cbAutorefresh.Location = new System.Drawing.Point(0, 0);
			cbAutorefresh.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			cbAutorefresh.Name = "cbAutorefresh";
			cbAutorefresh.Properties.AutoWidth = true;
			cbAutorefresh.Properties.Caption = "A&utomatically refresh local cache every";
			cbAutorefresh.Size = new System.Drawing.Size(210, 19);
			cbAutorefresh.TabIndex = 13;
			cbAutorefresh.CheckedChanged += new System.EventHandler(cbAutorefresh_CheckedChanged);
			// 
			// seRefreshPeriod
			// 
			seRefreshPeriod.Anchor = System.Windows.Forms.AnchorStyles.Left;
			seRefreshPeriod.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			seRefreshPeriod.Location = new System.Drawing.Point(214, 0);
			seRefreshPeriod.Margin = new System.Windows.Forms.Padding(4, 0, 4, 8);
			seRefreshPeriod.Name = "seRefreshPeriod";
			seRefreshPeriod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			seRefreshPeriod.Properties.IsFloatValue = false;
			seRefreshPeriod.Properties.Mask.EditMask = "#0;";
			seRefreshPeriod.Properties.Mask.ShowPlaceHolders = false;
			seRefreshPeriod.Properties.MaxValue = new decimal(new int[] {
			60,
			0,
			0,
			0});
			seRefreshPeriod.Properties.MinValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			seRefreshPeriod.Properties.ValidateOnEnterKey = true;
			seRefreshPeriod.Size = new System.Drawing.Size(45, 20);
			seRefreshPeriod.TabIndex = 14;
			// 
			// lbRefreshPeriodMin
			// 
			lbRefreshPeriodMin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			lbRefreshPeriodMin.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbRefreshPeriodMin.Location = new System.Drawing.Point(263, 3);
			lbRefreshPeriodMin.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			lbRefreshPeriodMin.Name = "lbRefreshPeriodMin";
			lbRefreshPeriodMin.Size = new System.Drawing.Size(45, 13);
			lbRefreshPeriodMin.TabIndex = 15;
			lbRefreshPeriodMin.Text = "minute(s)";
			// 
			// cbSmartRefresh
			// 
			tlpRefresh.SetColumnSpan(cbSmartRefresh, 3);
			cbSmartRefresh.Location = new System.Drawing.Point(0, 28);
			cbSmartRefresh.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			cbSmartRefresh.Name = "cbSmartRefresh";
			cbSmartRefresh.Properties.AutoWidth = true;
			cbSmartRefresh.Properties.Caption = "&Detect changes on a server before refreshing local cache";
			cbSmartRefresh.Size = new System.Drawing.Size(297, 19);
			cbSmartRefresh.TabIndex = 15;
			// 
			// lbRefreshNote
			// 
			lbRefreshNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			tlpRefresh.SetColumnSpan(lbRefreshNote, 3);
			lbRefreshNote.Location = new System.Drawing.Point(0, 55);
			lbRefreshNote.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			lbRefreshNote.Name = "lbRefreshNote";
			lbRefreshNote.Size = new System.Drawing.Size(0, 13);
			lbRefreshNote.TabIndex = 16;
			// 
			// SuggestionsOptionPage
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel);
			Name = "SuggestionsOptionPage";
			Size = new System.Drawing.Size(539, 406);
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			tlpGeneralSettings.ResumeLayout(false);
			tlpGeneralSettings.PerformLayout();
			flpSuggestion.ResumeLayout(false);
			flpSuggestion.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(cbIgnoreDatabases.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cbIgnoreDatabases)).EndInit();
			((System.ComponentModel.ISupportInitialize)(teIgnoreDatabases.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(teIgnoreDatabases)).EndInit();
			flpKeepConnection.ResumeLayout(false);
			flpKeepConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(cbUseConnectionPool.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cbUseConnectionPool)).EndInit();
			tlpRefresh.ResumeLayout(false);
			tlpRefresh.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(cbAutorefresh.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cbAutorefresh)).EndInit();
			((System.ComponentModel.ISupportInitialize)(seRefreshPeriod.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(seRefreshPeriod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cbSmartRefresh.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cbSmartRefresh)).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Runs after InitializeComponent so resource strings replace the designer's default
		/// captions.
		/// </summary>
		private void InitializeLocalization()
		{
			ohGeneralSettings.Text = ZalbeLiaRes.SuggestionsOptionPage_ohGeneralSettings_Text;
			cbIgnoreDatabases.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbIgnoreDatabases_Properties_Caption;
			cbUseConnectionPool.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbUseConnectionPool_Properties_Caption;
			ohRefresh.Text = ZalbeLiaRes.SuggestionsOptionPage_ohRefresh_Text;
			cbAutorefresh.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbAutorefresh_Properties_Caption;
			lbRefreshPeriodMin.Text = ZalbeLiaRes.SuggestionsOptionPage_lbRefreshPeriodMin_Text;
			cbSmartRefresh.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbSmartRefresh_Properties_Caption;
			lbIgnoreDatabaseNote.Text = ZalbeLiaRes.SuggestionsOptionPage_lbIgnoreDatabaseNote_Text;
			lbKeepConnectionWarning.ToolTip = ZalbeLiaRes.SuggestionsOptionPage_lbKeepConnectionWarning_ToolTip;
		}
	}
}
