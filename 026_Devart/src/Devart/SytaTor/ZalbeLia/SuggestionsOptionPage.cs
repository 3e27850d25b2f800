/*
 * Binds the suggestion-provider settings (ignored databases, keeping the connection open,
 * automatic cache refresh) to DevExpress editors on an options page. LoadToControls opens an edit
 * session for the group id, keeps the returned group in optionCopy and fills the controls through
 * InitializeUI. ApplyChanges writes the controls back into optionCopy through SaveOptions and then
 * finishes the session with commit. DiscardChanges finishes it without commit. Two feature flags
 * from ServiceManager.Features decide which controls are enabled, which option ids the page
 * reports and which values are read or written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Repository;
using ToolTipController = DevExpress.Utils.ToolTipController;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a page that manages settings of suggestion provider
	/// </summary>
	public class SuggestionsOptionPage : BaseOptionsControl
	{
		/// <summary>
		/// Fixed at construction. It is passed to StartEditGroup and FinishEditGroup and returned
		/// by OptionGroupId.
		/// </summary>
		private readonly string optionGroupId;
		/// <summary>
		/// Holds the group returned by StartEditGroup. It stays null until LoadToControls runs, and
		/// SaveOptions writes into it, so LoadToControls must come before ApplyChanges.
		/// </summary>
		private ZalbeLiaOptionGroup optionCopy;
		/// <summary>
		/// Caches the GetOptionList result after the first read of PageOptions.
		/// </summary>
		private IEnumerable<string> options;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="SuggestionsOptionPage"/> class.
		/// </summary>
		/// <param name="id">Id of the option group.</param>
		public SuggestionsOptionPage(string id)
		{
			optionGroupId = id;
			// The designer builds the controls first, so the resource captions set below replace
			// the designer's default texts.
			InitializeComponent();
			ohGeneralSettings.Text = ZalbeLiaRes.SuggestionsOptionPage_ohGeneralSettings_Text;
			cbIgnoreDatabases.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbIgnoreDatabases_Properties_Caption;
			cbUseConnectionPool.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbUseConnectionPool_Properties_Caption;
			ohRefresh.Text = ZalbeLiaRes.SuggestionsOptionPage_ohRefresh_Text;
			cbAutorefresh.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbAutorefresh_Properties_Caption;
			lbRefreshPeriodMin.Text = ZalbeLiaRes.SuggestionsOptionPage_lbRefreshPeriodMin_Text;
			cbSmartRefresh.Properties.Caption = ZalbeLiaRes.SuggestionsOptionPage_cbSmartRefresh_Properties_Caption;
			lbIgnoreDatabasehNote.Text = ZalbeLiaRes.SuggestionsOptionPage_lbIgnoreDatabasehNote_Text;
			lbPleaseRestartAppliationNote.Text = ZalbeLiaRes.SuggestionsOptionPage_lbPleaseRestartAppliationNote_Text;
			// Stays hidden until InitializeUI shows it, which happens only when
			// IsDetectServerChangesSupported returns true.
			cbSmartRefresh.Visible = false;

			if (!ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				// Disabling the table panel also disables every refresh control placed inside it.
				tlpRefresh.Enabled = false;
			}

			if (!ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				// With the checkbox disabled, IgnoreDatabases_CheckedChanged no longer changes the
				// text box, so the text box keeps this disabled state.
				cbIgnoreDatabases.Enabled = false;
				teIgnoreDatabases.Enabled = false;
				lbIgnoreDatabasehNote.Enabled = false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the page can be reset to default values.
		/// </summary>
		public override bool CanResetPageDefaults
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the id of the option group that manage by current option page.
		/// </summary>
		public override string OptionGroupId
		{
			get { return optionGroupId; }
		}

		/// <summary>
		/// Gets the help keyword for this option page.
		/// </summary>
		public override string HelpKeyword
		{
			get { return HelpKeywords.OptionsZalbeLiaGeneral; }
		}

		/// <summary>
		/// Gets the options which are managed in this page.
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				// Filled once, so the feature availability seen on the first read decides the list
				// for the page's lifetime.
				if (options == null)
					options = GetOptionList();

				return options;
			}

		}

		/// <summary>
		/// Gets value indicating whether detect server changes is supported.
		/// </summary>
		protected virtual bool IsDetectServerChangesSupported { get { return false; } }

		/// <summary>
		/// Gets reason why detect server changes is not supported.
		/// </summary>
		protected virtual string DetectServerChangesRestriction { get { return string.Empty; } }

		/// <summary>
		/// Gets or sets a value indicating whether suggestiona for databases specified should not be loaded.
		/// </summary>
		/// <value>true if suggestiona for databases specified should not be cached; otherwise, false.</value>
		protected bool IgnoreDatabases
		{
			get { return cbIgnoreDatabases.Checked; }
			set { cbIgnoreDatabases.Checked = value; }
		}

		/// <summary>
		/// Gets or sets the list of databases separated by ';'.
		/// </summary>
		protected string IgnoreDatabaseList
		{
			get { return teIgnoreDatabases.Text; }
			set { teIgnoreDatabases.Text = value; }
		}

		/// <summary>
		/// Returns the list of options that are available in this option page.
		/// </summary>
		/// <returns>List of option ids.</returns>
		protected virtual IEnumerable<string> GetOptionList()
		{
			// Without the refresh feature the list holds two ids. With it, three more are added,
			// for five in total.
			List<String> result = new List<String>()
			{	"UseConnectionPool",
				"IgnoreDatabases" };

			if (ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				result.AddRange(new string[] {
					"SmartRefresh",
					"AutoRefresh",
					"AutoRefreshTriggerTime"});
			}

			return result;
		}

		/// <summary>
		/// Updates the controls from the specified option group.
		/// </summary>
		/// <param name="group">The option group.</param>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			// The group passed in must be a ZalbeLiaOptionGroup, or the cast throws.
			InitializeUI((ZalbeLiaOptionGroup) group);			
		}
		
		/// <summary>
		/// Loads the values from the settings to the controls.
		/// </summary>
		public override void LoadToControls()
		{
			// The group returned for this id is cast to ZalbeLiaOptionGroup, so a group of another
			// type throws InvalidCastException here.
			optionCopy = (ZalbeLiaOptionGroup) ServiceManager.Options.StartEditGroup(optionGroupId);
			InitializeUI(optionCopy);
		}

		/// <summary>
		/// Applies the control values to the settings.
		/// </summary>
		public override void ApplyChanges()
		{
			SaveOptions(optionCopy);
			// SaveOptions has to run first so the values are already in the edited copy when the
			// session is committed.
			ServiceManager.Options.FinishEditGroup(optionGroupId, true);
		}

		/// <summary>
		/// Discards the changes made on this page.
		/// </summary>
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(optionGroupId, false);
		}

		/// <summary>
		/// Resets option values in the specified group related with the current page to the default values.
		/// </summary>
		/// <param name="optionGroup">The option group to reset values in.</param>
		public override void ResetPageToDefault(IOptionGroup optionGroup)
		{
			// Writes each page option's default into the given group. The controls are not
			// refreshed here.
			foreach (string option in PageOptions)
			{
				optionGroup.SetValue(option, optionGroup.GetDefaultValue(option));
			}
		}

		/// <summary>
		/// Initializes UI according to options
		/// </summary>
		protected virtual void InitializeUI(ZalbeLiaOptionGroup options)
		{
			// The smart-refresh checkbox is shown only when a subclass reports that server change
			// detection is supported.
			cbSmartRefresh.Visible = IsDetectServerChangesSupported;

			lbRefreshNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbRefreshNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(22);
			lbRefreshNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			lbRefreshNote.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			lbRefreshNote.Text = DetectServerChangesRestriction;
			// The note shows only when there is restriction text. The base class returns an empty
			// string, so the note is hidden unless a subclass overrides
			// DetectServerChangesRestriction.
			lbRefreshNote.Visible = !string.IsNullOrEmpty(lbRefreshNote.Text);

			if (!ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				// When the feature is off, both checkboxes are cleared and the spin editor keeps
				// its current value.
				cbSmartRefresh.Checked = false;
				cbAutorefresh.Checked = false;
			}
			else
			{
				cbAutorefresh.Checked = options.AutoRefresh;
				// The spin editor accepts only whole values from 1 to 60, as set in
				// InitializeComponent.
				seRefreshPeriod.Value = options.AutoRefreshTriggerTime;
				// Both conditions must hold. For example, a stored SmartRefresh of true on a page
				// without support shows as unchecked.
				cbSmartRefresh.Checked = options.SmartRefresh && IsDetectServerChangesSupported;
			}

			cbUseConnectionPool.Checked = options.UseConnectionPool;

			cbIgnoreDatabases.Checked = options.IgnoreDatabases.Enabled;
			teIgnoreDatabases.Text = options.IgnoreDatabases.Databases;

			// Setting Checked raises CheckedChanged only when the value changes, so the enabled
			// state is synced explicitly here.
			seRefreshPeriod.Enabled = cbAutorefresh.Checked;
		}

        /// <summary>
        /// Saves options.
        /// </summary>
        protected virtual void SaveOptions(ZalbeLiaOptionGroup option)
		{
			// Each block writes only when its feature is available, so stored values for an
			// unavailable feature stay unchanged.
			if (ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				optionCopy.SmartRefresh = cbSmartRefresh.Checked;
				optionCopy.AutoRefresh = cbAutorefresh.Checked;
				// The spin editor holds a decimal with no fraction (IsFloatValue is false), so the
				// cast to int loses nothing for values from 1 to 60.
				optionCopy.AutoRefreshTriggerTime = (int) seRefreshPeriod.Value;
			}

			if (ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				optionCopy.IgnoreDatabases.Enabled = cbIgnoreDatabases.Checked;
				optionCopy.IgnoreDatabases.Databases = teIgnoreDatabases.Text;
			}
			
			optionCopy.UseConnectionPool = cbUseConnectionPool.Checked;
		}

		private void lcAutorefresh_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Wired to cbAutorefresh.CheckedChanged. The period can be edited only while auto
			// refresh is checked.
			seRefreshPeriod.Enabled = cbAutorefresh.Checked;
		}

		private void IgnoreDatabases_CheckedChanged(object sender, EventArgs e)
		{
			// When the feature is off, the checkbox is disabled, and this guard keeps the text box
			// disabled even if Checked changes from code.
			if (cbIgnoreDatabases.Enabled)
			{
				teIgnoreDatabases.Enabled = cbIgnoreDatabases.Checked;
			}
		}

		private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			// This controller is attached only to teIgnoreDatabases, so the selected control is
			// that text box.
			DevExpress.XtraEditors.TextEdit te = e.SelectedControl as DevExpress.XtraEditors.TextEdit;

			// The full text appears as a tooltip only when it is wider than the box. For example,
			// a best width of 300 in a box 200 wide shows the tooltip.
			if (te.CalcBestSize().Width > te.Width)
				e.Info = new DevExpress.Utils.ToolTipControlInfo(te, te.Text);
		}
		
		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the <see cref="T:System.ComponentModel.Component"/> is reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip controller created for teIgnoreDatabases in
			// InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
			this.tlpGeneralSettings = new System.Windows.Forms.TableLayoutPanel();
			this.cbIgnoreDatabases = new DevExpress.XtraEditors.CheckEdit();
			this.teIgnoreDatabases = new DevExpress.XtraEditors.TextEdit();
			this.cbUseConnectionPool = new DevExpress.XtraEditors.CheckEdit();
			this.ohRefresh = new DevExpress.XtraEditors.LabelControl();
			this.tlpRefresh = new System.Windows.Forms.TableLayoutPanel();
			this.cbAutorefresh = new DevExpress.XtraEditors.CheckEdit();
			this.seRefreshPeriod = new DevExpress.XtraEditors.SpinEdit();
			this.lbRefreshPeriodMin = new DevExpress.XtraEditors.LabelControl();
			this.cbSmartRefresh = new DevExpress.XtraEditors.CheckEdit();
			this.lbRefreshNote = new DevExpress.XtraEditors.LabelControl();
			this.lbIgnoreDatabasehNote = new DevExpress.XtraEditors.LabelControl();
			this.lbPleaseRestartAppliationNote = new DevExpress.XtraEditors.LabelControl();
			this.tableLayoutPanel.SuspendLayout();
			this.tlpGeneralSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbIgnoreDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbIgnoreDatabases.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teIgnoreDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teIgnoreDatabases.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseConnectionPool)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseConnectionPool.Properties)).BeginInit();
			this.tlpRefresh.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbAutorefresh)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAutorefresh.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSmartRefresh)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSmartRefresh.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.tlpGeneralSettings, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.ohRefresh, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.tlpRefresh, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.lbPleaseRestartAppliationNote, 0, 4);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 8);
			this.tableLayoutPanel.RowCount = 5;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(539, 406);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// ohGeneralSettings
			// 
			this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right));
			this.ohGeneralSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
			this.ohGeneralSettings.LineVisible = true;
			this.ohGeneralSettings.Location = new System.Drawing.Point(8, 0);
			this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.ohGeneralSettings.Name = "ohGeneralSettings";
			this.ohGeneralSettings.Size = new System.Drawing.Size(531, 13);
			this.ohGeneralSettings.TabIndex = 1;
			this.ohGeneralSettings.Text = "General";
			// 
			// tlpGeneralSettings
			// 
			this.tlpGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpGeneralSettings.AutoSize = true;
			this.tlpGeneralSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpGeneralSettings.ColumnCount = 1;
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGeneralSettings.Controls.Add(this.cbIgnoreDatabases, 0, 0);
			this.tlpGeneralSettings.Controls.Add(this.teIgnoreDatabases, 0, 1);
			this.tlpGeneralSettings.Controls.Add(this.lbIgnoreDatabasehNote, 0, 2);
			this.tlpGeneralSettings.Controls.Add(this.cbUseConnectionPool, 0, 3);
			this.tlpGeneralSettings.Location = new System.Drawing.Point(16, 21);
			this.tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.tlpGeneralSettings.Name = "tlpGeneralSettings";
			this.tlpGeneralSettings.RowCount = 3;
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.Size = new System.Drawing.Size(209, 158);
			this.tlpGeneralSettings.TabIndex = 2;
			// 
			// cbIgnoreDatabases
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbIgnoreDatabases, 2);
			this.cbIgnoreDatabases.Location = new System.Drawing.Point(0, 0);
			this.cbIgnoreDatabases.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.cbIgnoreDatabases.Name = "cbIgnoreDatabases";
			this.cbIgnoreDatabases.Properties.AutoWidth = true;
			this.cbIgnoreDatabases.Properties.Caption = "Do not load &suggestions for these databases: *";
			this.cbIgnoreDatabases.Size = new System.Drawing.Size(209, 19);
			this.cbIgnoreDatabases.TabIndex = 3;
			this.cbIgnoreDatabases.CheckedChanged += new System.EventHandler(this.IgnoreDatabases_CheckedChanged);
			// 
			// teIgnoreDatabases
			// 
			this.teIgnoreDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right));
			this.teIgnoreDatabases.Enabled = false;
			this.teIgnoreDatabases.Margin = new System.Windows.Forms.Padding(20, 0, 4, 0);
			this.teIgnoreDatabases.Name = "teIgnoreDatabases";
			this.teIgnoreDatabases.ToolTipController = new DevExpress.Utils.ToolTipController(this.components);
			this.teIgnoreDatabases.ToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
			this.teIgnoreDatabases.TabIndex = 4;
			// 
			// cbUseConnectionPool
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbUseConnectionPool, 2);
			this.cbUseConnectionPool.Location = new System.Drawing.Point(0, 0);
			this.cbUseConnectionPool.Margin = new System.Windows.Forms.Padding(0, 4, 0, 4);
			this.cbUseConnectionPool.Name = "cbUseConnectionPool";
			this.cbUseConnectionPool.Properties.AutoWidth = true;
			this.cbUseConnectionPool.Properties.Caption = "&Keep connection open *";
			this.cbUseConnectionPool.TabIndex = 6;
			// 
			// ohRefresh
			// 
			this.ohRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right));
			this.ohRefresh.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ohRefresh.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.ohRefresh.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
			this.ohRefresh.LineVisible = true;
			this.ohRefresh.Location = new System.Drawing.Point(8, 195);
			this.ohRefresh.Margin = new System.Windows.Forms.Padding(0, 16, 0, 8);
			this.ohRefresh.Name = "ohRefresh";
			this.ohRefresh.Size = new System.Drawing.Size(531, 13);
			this.ohRefresh.TabIndex = 11;
			this.ohRefresh.Text = "Refresh";
			// 
			// tlpRefresh
			// 
			this.tlpRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpRefresh.AutoSize = true;
			this.tlpRefresh.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpRefresh.ColumnCount = 3;
			this.tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpRefresh.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpRefresh.Controls.Add(this.cbAutorefresh, 0, 0);
			this.tlpRefresh.Controls.Add(this.seRefreshPeriod, 1, 0);
			this.tlpRefresh.Controls.Add(this.lbRefreshPeriodMin, 2, 0);
			this.tlpRefresh.Controls.Add(this.cbSmartRefresh, 0, 1);
			this.tlpRefresh.Controls.Add(this.lbRefreshNote, 0, 2);
			this.tlpRefresh.Location = new System.Drawing.Point(16, 216);
			this.tlpRefresh.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.tlpRefresh.Name = "tlpRefresh";
			this.tlpRefresh.RowCount = 3;
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.Size = new System.Drawing.Size(523, 68);
			this.tlpRefresh.TabIndex = 12;
			// 
			// cbAutorefresh
			// 
			this.cbAutorefresh.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cbAutorefresh.Location = new System.Drawing.Point(0, 0);
			this.cbAutorefresh.Margin = new System.Windows.Forms.Padding(0);
			this.cbAutorefresh.Name = "cbAutorefresh";
			this.cbAutorefresh.Properties.AutoWidth = true;
			this.cbAutorefresh.Properties.Caption = "Automatically &refresh local cache every";
			this.cbAutorefresh.Size = new System.Drawing.Size(246, 19);
			this.cbAutorefresh.TabIndex = 13;
			this.cbAutorefresh.CheckedChanged += new System.EventHandler(this.lcAutorefresh_SelectedIndexChanged);
			// 
			// seRefreshPeriod
			// 
			this.seRefreshPeriod.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.seRefreshPeriod.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.seRefreshPeriod.Location = new System.Drawing.Point(250, 0);
			this.seRefreshPeriod.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.seRefreshPeriod.Name = "seRefreshPeriod";
			this.seRefreshPeriod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.seRefreshPeriod.Properties.IsFloatValue = false;
			this.seRefreshPeriod.Properties.Mask.EditMask = "#0;";
			this.seRefreshPeriod.Properties.Mask.ShowPlaceHolders = false;
			this.seRefreshPeriod.Properties.MaxValue = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.seRefreshPeriod.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.seRefreshPeriod.Properties.ValidateOnEnterKey = true;
			this.seRefreshPeriod.Size = new System.Drawing.Size(45, 20);
			this.seRefreshPeriod.TabIndex = 14;
			// 
			// lbRefreshPeriodMin
			// 
			this.lbRefreshPeriodMin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbRefreshPeriodMin.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbRefreshPeriodMin.Location = new System.Drawing.Point(299, 3);
			this.lbRefreshPeriodMin.Margin = new System.Windows.Forms.Padding(0);
			this.lbRefreshPeriodMin.Name = "lbRefreshPeriodMin";
			this.lbRefreshPeriodMin.Size = new System.Drawing.Size(45, 13);
			this.lbRefreshPeriodMin.TabIndex = 15;
			this.lbRefreshPeriodMin.Text = "minute(s)";
			// 
			// cbSmartRefresh
			// 
			this.tlpRefresh.SetColumnSpan(this.cbSmartRefresh, 3);
			this.cbSmartRefresh.Location = new System.Drawing.Point(0, 24);
			this.cbSmartRefresh.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.cbSmartRefresh.Name = "cbSmartRefresh";
			this.cbSmartRefresh.Properties.AutoWidth = true;
			this.cbSmartRefresh.Properties.Caption = "&Detect changes on a server before refreshing local cache";
			this.cbSmartRefresh.Size = new System.Drawing.Size(333, 19);
			this.cbSmartRefresh.TabIndex = 15;
			// 
			// lbRefreshNote
			// 
			this.lbRefreshNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.tlpRefresh.SetColumnSpan(this.lbRefreshNote, 3);
			this.lbRefreshNote.Location = new System.Drawing.Point(0, 47);
			this.lbRefreshNote.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
			this.lbRefreshNote.Name = "lbRefreshNote";
			this.lbRefreshNote.Size = new System.Drawing.Size(0, 13);
			this.lbRefreshNote.TabIndex = 16;
			// 
			// lbIgnoreDatabasehNote
			// 
			this.lbIgnoreDatabasehNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.lbIgnoreDatabasehNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbIgnoreDatabasehNote.Margin = new System.Windows.Forms.Padding(20, 4, 0, 0);
			this.lbIgnoreDatabasehNote.Name = "lbIgnoreDatabasehNote";
			this.lbIgnoreDatabasehNote.TabIndex = 5;
			this.lbIgnoreDatabasehNote.Text = "Note: use ';' to specify multiple databases";
			this.lbIgnoreDatabasehNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			this.lbIgnoreDatabasehNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(22);
			this.lbIgnoreDatabasehNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			this.lbIgnoreDatabasehNote.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbPleaseRestartAppliationNote
			// 
			this.lbPleaseRestartAppliationNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbPleaseRestartAppliationNote.Location = new System.Drawing.Point(0, 47);
			this.lbPleaseRestartAppliationNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lbPleaseRestartAppliationNote.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
			this.lbPleaseRestartAppliationNote.Name = "lbPleaseRestartAppliationNote";
			this.lbPleaseRestartAppliationNote.Size = new System.Drawing.Size(0, 13);
			this.lbPleaseRestartAppliationNote.TabIndex = 16;
			this.lbPleaseRestartAppliationNote.Text = "* To apply these settings please restart application";
			// 
			// SuggestionsOptionPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "SuggestionsOptionPage";
			this.Size = new System.Drawing.Size(539, 406);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.tlpGeneralSettings.ResumeLayout(false);
			this.tlpGeneralSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbIgnoreDatabases)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbIgnoreDatabases.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teIgnoreDatabases)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teIgnoreDatabases.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseConnectionPool)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseConnectionPool.Properties)).EndInit();
			this.tlpRefresh.ResumeLayout(false);
			this.tlpRefresh.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbAutorefresh.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAutorefresh)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSmartRefresh.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSmartRefresh)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Controls created and laid out by InitializeComponent. The constructor and InitializeUI
		/// then set their captions, values and enabled state.
		/// </summary>
		private DevExpress.XtraEditors.LabelControl ohGeneralSettings;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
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
		private DevExpress.XtraEditors.LabelControl lbIgnoreDatabasehNote;
		private DevExpress.XtraEditors.LabelControl lbPleaseRestartAppliationNote;
	}
}
