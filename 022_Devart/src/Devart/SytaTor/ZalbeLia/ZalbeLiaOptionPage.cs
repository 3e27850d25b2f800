/*
 * A settings page that shows one option group's values in check boxes and spin editors and writes
 * them back. LoadToControls starts an edit of the group named by the id passed in, and also of the
 * "Shell" group unless the page was built with isStudio true. UpdateFromGroup copies values into
 * the controls. ApplyChanges writes them back and finishes each edit with true, while
 * DiscardChanges finishes each with false. cbCheckChanged enables or disables dependent controls
 * from the state of two check boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using SD = System.Drawing;

using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Option page for ZalbeLia component
	/// </summary>
	public class ZalbeLiaOptionPage : BaseOptionsControl
	{
		/// <summary>
		/// Set only by LoadToControls, so LoadToControls must run before ApplyChanges reads or
		/// writes it.
		/// </summary>
		private ZalbeLiaOptionGroup	_group;
		/// <summary>
		/// Assigned only when _hasCheckUpdates is false, the same condition under which
		/// ApplyChanges and DiscardChanges use it.
		/// </summary>
		private IOptionGroup			_shellGroup;
		private string					_groupId;
		/// <summary>
		/// Copied from isStudio; when true, the Shell group is never opened and its check box is
		/// hidden.
		/// </summary>
		private bool					_hasCheckUpdates;
		/// <summary>
		/// Filled on the first read of PageOptions and reused afterwards.
		/// </summary>
		private IEnumerable<string>		_optionsList;

		public ZalbeLiaOptionPage(string groupId, bool isStudio)
		{
			_groupId = groupId;
			_hasCheckUpdates = isStudio;
			InitializeComponent();
			BaseInitializeComponent();
			// This runs after BaseInitializeComponent, so the studio label replaces the resource
			// text set there.
			if (isStudio)
			{
				cbEnableZalbeLia.Text = ZalbeLiaSR.ZalbeLiaOptionPage_EnableCodeCompeltionText;
				cbCheckUpdatesOnStartup.Visible = false;
			}
			cbSmartRefresh.Visible = false;
			string localLocale = ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName;
			// The comparison ignores case, so "RU" also matches; the right-hand test check boxes
			// then move from x = 263 to x = 330.
			if (string.Compare(localLocale, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				pnTestOptions.SuspendLayout(); // freeze panel because for some reason after method execution it moves to the left side for 1 pixel

				cbEnableSmartTag.Left = 330;
				cbEnableSnippets.Left = 330;
				cbEnableNavigation.Left = 330;

				pnTestOptions.ResumeLayout();
			}
			// The test panel starts hidden, yet ApplyChanges still writes its six check boxes back
			// to the group.
			pnTestOptions.Visible = false;
		}

		#region Private method

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		}

		private System.Windows.Forms.TableLayoutPanel tblMainPanel;

		private System.Windows.Forms.TableLayoutPanel tlpGeneralSettings;
		private OptionsHeader ohGeneralSettings;
		private DevExpress.XtraEditors.CheckEdit cbCheckUpdatesOnStartup;
		private DevExpress.XtraEditors.CheckEdit cbEnableZalbeLia;
		private DevExpress.XtraEditors.CheckEdit cbEnableAutoListMembers;
		private DevExpress.XtraEditors.CheckEdit cbEnableAutoParamInfo;
		private DevExpress.XtraEditors.CheckEdit cbEnableHighlight;
		private DevExpress.XtraEditors.LabelControl lbTriggerSuggestion;
		private DevExpress.XtraEditors.SpinEdit seTriggerSuggestion;
		private DevExpress.XtraEditors.LabelControl lbTriggerSuggestionMs;

		private System.Windows.Forms.TableLayoutPanel tlpRefresh;
		private OptionsHeader ohRefresh;
		private DevExpress.XtraEditors.CheckEdit cbSmartRefresh;
		private DevExpress.XtraEditors.LabelControl lbRefreshNote;
		private DevExpress.XtraEditors.CheckEdit cbAutorefresh;
		private DevExpress.XtraEditors.SpinEdit seRefreshPeriod;
		private DevExpress.XtraEditors.LabelControl lbRefreshPeriodMin;

		private System.Windows.Forms.Panel pnTestOptions;
		private OptionsHeader ohTestOptions;
		private DevExpress.XtraEditors.CheckEdit cbEnableMemberList;
		private DevExpress.XtraEditors.CheckEdit cbEnableParamInfo;
		private DevExpress.XtraEditors.CheckEdit cbEnableQuickInfo;
		private DevExpress.XtraEditors.CheckEdit cbEnableSmartTag;
		private DevExpress.XtraEditors.CheckEdit cbEnableSnippets;
		private DevExpress.XtraEditors.CheckEdit cbEnableNavigation;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds three stacked sections in a three-column table with 8-pixel side gutters. The
		/// trigger spin accepts whole numbers 0..3000 and the refresh spin 1..60. The Enable and
		/// auto-refresh check boxes both share the cbCheckChanged handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.tblMainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.tlpGeneralSettings = new System.Windows.Forms.TableLayoutPanel();
			this.ohGeneralSettings = new OptionsHeader();
			this.cbCheckUpdatesOnStartup = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableZalbeLia = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableAutoListMembers = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableAutoParamInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableHighlight = new DevExpress.XtraEditors.CheckEdit();
			this.lbTriggerSuggestion = new DevExpress.XtraEditors.LabelControl();
			this.seTriggerSuggestion = new DevExpress.XtraEditors.SpinEdit();
			this.lbTriggerSuggestionMs = new DevExpress.XtraEditors.LabelControl();
			this.tlpRefresh = new System.Windows.Forms.TableLayoutPanel();
			this.ohRefresh = new OptionsHeader();
			this.cbSmartRefresh = new DevExpress.XtraEditors.CheckEdit();
			this.lbRefreshNote = new DevExpress.XtraEditors.LabelControl();
			this.cbAutorefresh = new DevExpress.XtraEditors.CheckEdit();
			this.seRefreshPeriod = new DevExpress.XtraEditors.SpinEdit();
			this.lbRefreshPeriodMin = new DevExpress.XtraEditors.LabelControl();
			this.pnTestOptions = new System.Windows.Forms.Panel();
			this.ohTestOptions = new OptionsHeader();
			this.cbEnableMemberList = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableParamInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableQuickInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableSmartTag = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableSnippets = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableNavigation = new DevExpress.XtraEditors.CheckEdit();

			((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).BeginInit();
			this.tblMainPanel.SuspendLayout();
			this.tlpGeneralSettings.SuspendLayout();
			this.tlpRefresh.SuspendLayout();
			this.pnTestOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// tblMainPanel
			// 
			this.tblMainPanel.ColumnCount = 3;
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tblMainPanel.Controls.Add(this.tlpGeneralSettings, 1, 0);
			this.tblMainPanel.Controls.Add(this.tlpRefresh, 1, 1);
			this.tblMainPanel.Controls.Add(this.pnTestOptions, 1, 2);
			this.tblMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tblMainPanel.Name = "tblMainPanel";
			this.tblMainPanel.RowCount = 3;
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMainPanel.Size = new System.Drawing.Size(539, 406);
			this.tblMainPanel.TabIndex = 0;
			// 
			// tlpGeneralSettings
			// 
			this.tlpGeneralSettings.AutoSize = true;
			this.tlpGeneralSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpGeneralSettings.ColumnCount = 6;
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 12F));
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGeneralSettings.Controls.Add(this.ohGeneralSettings, 0, 0);
			this.tlpGeneralSettings.Controls.Add(this.cbCheckUpdatesOnStartup, 1, 1);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableZalbeLia, 1, 2);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoListMembers, 2, 3);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoParamInfo, 2, 4);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableHighlight, 2, 5);
			this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestion, 2, 6);
			this.tlpGeneralSettings.Controls.Add(this.seTriggerSuggestion, 3, 6);
			this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestionMs, 4, 6);
			this.tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(0);
			this.tlpGeneralSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tlpGeneralSettings.Location = new System.Drawing.Point(0, 0);
			this.tlpGeneralSettings.Name = "tlpGeneralSettings";
			this.tlpGeneralSettings.RowCount = 7;
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGeneralSettings.Size = new System.Drawing.Size(395, 158);
			this.tlpGeneralSettings.TabIndex = 0;
			// 
			// ohGeneralSettings
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.ohGeneralSettings, 6);
			this.ohGeneralSettings.Text = "Settings";
			this.ohGeneralSettings.Name = "ohGeneralSettings";
			this.ohGeneralSettings.Location = new SD.Point(0, 0);
			this.ohGeneralSettings.Size = new SD.Size(500, 30);
			this.ohGeneralSettings.AutoSize = true;
			this.ohGeneralSettings.Dock = System.Windows.Forms.DockStyle.Top;
			this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.ohGeneralSettings.TabIndex = 0;
			// 
			// cbCheckUpdatesOnStartup
			// 
			this.cbCheckUpdatesOnStartup.AutoSize = true;
			this.cbCheckUpdatesOnStartup.Properties.AutoWidth = true;
			this.tlpGeneralSettings.SetColumnSpan(this.cbCheckUpdatesOnStartup, 4);
			this.cbCheckUpdatesOnStartup.Location = new System.Drawing.Point(18, 16);
			this.cbCheckUpdatesOnStartup.Name = "cbCheckUpdatesOnStartup";
			this.cbCheckUpdatesOnStartup.Margin = new Padding(0, 0, 0, 4);
			this.cbCheckUpdatesOnStartup.Size = new System.Drawing.Size(134, 18);
			this.cbCheckUpdatesOnStartup.TabIndex = 1;
			this.cbCheckUpdatesOnStartup.Text = "Check &updates on startup once a week";
			// 
			// cbEnableZalbeLia
			// 
			this.cbEnableZalbeLia.AutoSize = true;
			this.cbEnableZalbeLia.Properties.AutoWidth = true;
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableZalbeLia, 4);
			this.cbEnableZalbeLia.Location = new System.Drawing.Point(16, 0);
			this.cbEnableZalbeLia.Name = "cbEnableZalbeLia";
			this.cbEnableZalbeLia.Margin = new Padding(0, 0, 0, 4);
			this.cbEnableZalbeLia.Size = new System.Drawing.Size(134, 18);
			this.cbEnableZalbeLia.TabIndex = 2;
			this.cbEnableZalbeLia.Text = "&Enable ZalbeLia";
			this.cbEnableZalbeLia.CheckedChanged += new System.EventHandler(this.cbCheckChanged);
			// 
			// cbEnableAutoListMembers
			// 
			this.cbEnableAutoListMembers.AutoSize = true;
			this.cbEnableAutoListMembers.Properties.AutoWidth = true;
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoListMembers, 3);
			this.cbEnableAutoListMembers.Location = new System.Drawing.Point(32, 24);
			this.cbEnableAutoListMembers.Margin = new Padding(0, 0, 0, 4);
			this.cbEnableAutoListMembers.Name = "cbEnableAutoListMembers";
			this.cbEnableAutoListMembers.Size = new System.Drawing.Size(114, 17);
			this.cbEnableAutoListMembers.TabIndex = 3;
			this.cbEnableAutoListMembers.Text = "Auto &List Members";
			// 
			// cbEnableAutoParamInfo
			// 
			this.cbEnableAutoParamInfo.AutoSize = true;
			this.cbEnableAutoParamInfo.Properties.AutoWidth = true;
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoParamInfo, 3);
			this.cbEnableAutoParamInfo.Location = new System.Drawing.Point(32, 45);
			this.cbEnableAutoParamInfo.Margin = new Padding(0, 0, 0, 4);
			this.cbEnableAutoParamInfo.Name = "cbEnableAutoParamInfo";
			this.cbEnableAutoParamInfo.Size = new System.Drawing.Size(125, 17);
			this.cbEnableAutoParamInfo.TabIndex = 4;
			this.cbEnableAutoParamInfo.Text = "Auto &Parameter Info";
			// 
			// cbEnableHighlight
			// 
			this.cbEnableHighlight.AutoSize = true;
			this.cbEnableHighlight.Properties.AutoWidth = true;
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableHighlight, 3);
			this.cbEnableHighlight.Location = new System.Drawing.Point(32, 66);
			this.cbEnableHighlight.Margin = new Padding(0, 0, 0, 4);
			this.cbEnableHighlight.Name = "cbEnableHighlight";
			this.cbEnableHighlight.Size = new System.Drawing.Size(170, 17);
			this.cbEnableHighlight.TabIndex = 5;
			this.cbEnableHighlight.Text = "&Highlight Occurrences";
			// 
			// lbTriggerSuggestion
			// 
			this.lbTriggerSuggestion.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lbTriggerSuggestion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbTriggerSuggestion.Location = new System.Drawing.Point(29, 85);
			this.lbTriggerSuggestion.Name = "lbTriggerSuggestion";
			this.lbTriggerSuggestion.Size = new System.Drawing.Size(373, 13);
			this.lbTriggerSuggestion.TabIndex = 6;
			this.lbTriggerSuggestion.Text = "&Automatically trigger after";
			this.lbTriggerSuggestion.Margin = new Padding(0, 0, 0, 0);
			// 
			// seTriggerSuggestion
			// 
			this.seTriggerSuggestion.Location = new System.Drawing.Point(165, 83);
			this.seTriggerSuggestion.Name = "seTriggerSuggestion";
			this.seTriggerSuggestion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.seTriggerSuggestion.Properties.MinValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.seTriggerSuggestion.Properties.MaxValue = new decimal(new int[] {
			3000,
			0,
			0,
			0});
			this.seTriggerSuggestion.Properties.IsFloatValue = false;
			this.seTriggerSuggestion.Properties.Mask.EditMask = "###0;";
			this.seTriggerSuggestion.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.seTriggerSuggestion.Properties.Mask.ShowPlaceHolders = false;
			this.seTriggerSuggestion.Properties.ValidateOnEnterKey = true;
			this.seTriggerSuggestion.Size = new System.Drawing.Size(55, 22);
			this.seTriggerSuggestion.Margin = new Padding(4, 0, 4, 0);
			this.seTriggerSuggestion.TabIndex = 7;
			// 
			// lbTriggerSuggestionMs
			// 
			this.lbTriggerSuggestionMs.Anchor = AnchorStyles.None;
			this.lbTriggerSuggestionMs.Dock = DockStyle.Left;
			this.lbTriggerSuggestionMs.AutoSize = true;
			this.lbTriggerSuggestionMs.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbTriggerSuggestionMs.Location = new System.Drawing.Point(217, 85);
			this.lbTriggerSuggestionMs.Name = "lbTriggerSuggestionMs";
			this.lbTriggerSuggestionMs.Size = new System.Drawing.Size(39, 13);
			this.lbTriggerSuggestionMs.TabIndex = 8;
			this.lbTriggerSuggestionMs.Text = "ms";
			this.lbTriggerSuggestionMs.Margin = new System.Windows.Forms.Padding(4);
			
			// 
			// tlpRefresh
			// 
			this.tlpRefresh.AutoSize = true;
			this.tlpRefresh.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpRefresh.ColumnCount = 4;
			this.tlpRefresh.ColumnStyles.Add(new ColumnStyle());
			this.tlpRefresh.ColumnStyles.Add(new ColumnStyle());
			this.tlpRefresh.ColumnStyles.Add(new ColumnStyle());
			this.tlpRefresh.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100));
			this.tlpRefresh.Controls.Add(this.ohRefresh, 0, 0);
			this.tlpRefresh.Controls.Add(this.cbAutorefresh, 0, 1);
			this.tlpRefresh.Controls.Add(this.seRefreshPeriod, 1, 1);
			this.tlpRefresh.Controls.Add(this.lbRefreshPeriodMin, 2, 1);
			this.tlpRefresh.Controls.Add(this.cbSmartRefresh, 0, 2);
			this.tlpRefresh.Controls.Add(this.lbRefreshNote, 0, 3);
			this.tlpRefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.tlpRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tlpRefresh.Name = "tlpRefresh";
			this.tlpRefresh.RowCount = 4;
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.Size = new System.Drawing.Size(395, 158);
			this.tlpRefresh.TabIndex = 1;
			// 
			// ohRefresh
			// 
			this.tlpRefresh.SetColumnSpan(this.ohRefresh, 4);
			this.ohRefresh.Text = "Refresh";
			this.ohRefresh.Name = "ohGeneralSettings";
			this.ohRefresh.Location = new SD.Point(0, 0);
			this.ohRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.ohRefresh.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.ohRefresh.TabIndex = 0;
			// 
			// cbAutorefresh
			// 
			this.cbAutorefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.cbAutorefresh.AutoSize = true;
			this.cbAutorefresh.Properties.AutoWidth = true;
			this.cbAutorefresh.Name = "cbAutorefresh";
			this.cbAutorefresh.TabIndex = 2;
			this.cbAutorefresh.Margin = new Padding(12, 0, 0, 4);
			this.cbAutorefresh.Text = "Automatically &refresh suggestions cache every";
			this.cbAutorefresh.CheckedChanged += new System.EventHandler(this.cbCheckChanged);
			// 
			// seRefreshPeriod
			// 
			this.seRefreshPeriod.Name = "seRefreshPeriod";
			this.seRefreshPeriod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
					 new DevExpress.XtraEditors.Controls.EditorButton()});
			this.seRefreshPeriod.Properties.MinValue = new decimal(new int[] {
			1, 0, 0, 0});
			this.seRefreshPeriod.Properties.MaxValue = new decimal(new int[] {
			60, 0, 0, 0});
			this.seRefreshPeriod.Properties.IsFloatValue = false;
			this.seRefreshPeriod.Properties.Mask.EditMask = "#0;";
			this.seRefreshPeriod.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.seRefreshPeriod.Properties.Mask.ShowPlaceHolders = false;
			this.seRefreshPeriod.Properties.ValidateOnEnterKey = true;
			this.seRefreshPeriod.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.seRefreshPeriod.Size = new System.Drawing.Size(45, 22);
			this.seRefreshPeriod.Margin = new Padding(4, 0, 4, 0);
			this.seRefreshPeriod.TabIndex = 3;
			// 
			// lbRefreshPeriodMin
			// 
			this.lbRefreshPeriodMin.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.lbRefreshPeriodMin.AutoSize = true;
			this.lbRefreshPeriodMin.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbRefreshPeriodMin.Name = "lbRefreshPeriodMin";
			this.lbRefreshPeriodMin.TabIndex = 4;
			this.lbRefreshPeriodMin.Text = "minute(s)";
			// 
			// cbSmartRefresh
			// 
			this.tlpRefresh.SetColumnSpan(this.cbSmartRefresh, 4);
			this.cbSmartRefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.cbSmartRefresh.AutoSize = true;
			this.cbSmartRefresh.Properties.AutoWidth = true;
			this.cbSmartRefresh.Name = "cbSmartRefresh";
			this.cbSmartRefresh.Margin = new Padding(12, 0, 0, 4);
			this.cbSmartRefresh.Size = new Size(265, 17);
			this.cbSmartRefresh.TabIndex = 1;
			this.cbSmartRefresh.Text = "&Detect changes on a server before refreshing suggestions cache";
			// 
			// lbRefreshNote
			// 
			this.tlpRefresh.SetColumnSpan(this.lbRefreshNote, 4);
			this.lbRefreshNote.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.lbRefreshNote.AutoSize = true;
			this.lbRefreshNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbRefreshNote.Name = "lbRefreshNote";
			this.lbRefreshNote.Margin = new Padding(12, 0, 0, 4);
			this.lbRefreshNote.TabIndex = 4;
			// 
			// pnTestOptions
			// 
			this.pnTestOptions.AutoSize = true;
			this.pnTestOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnTestOptions.Controls.Add(this.ohTestOptions);
			this.pnTestOptions.Controls.Add(this.cbEnableNavigation);
			this.pnTestOptions.Controls.Add(this.cbEnableSnippets);
			this.pnTestOptions.Controls.Add(this.cbEnableSmartTag);
			this.pnTestOptions.Controls.Add(this.cbEnableQuickInfo);
			this.pnTestOptions.Controls.Add(this.cbEnableParamInfo);
			this.pnTestOptions.Controls.Add(this.cbEnableMemberList);
			this.pnTestOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pnTestOptions.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.pnTestOptions.Name = "pnTestOptions";
			this.pnTestOptions.Size = new System.Drawing.Size(539, 143);
			this.pnTestOptions.TabIndex = 2;
			// 
			// ohTestOptions
			// 
			this.ohTestOptions.Text = "Test Options";
			this.ohTestOptions.Name = "ohTestOptions";
			this.ohTestOptions.Dock = System.Windows.Forms.DockStyle.Top;
			this.ohTestOptions.TabIndex = 0;
			// 
			// cbEnableMemberList
			// 
			this.cbEnableMemberList.AutoSize = true;
			this.cbEnableMemberList.Properties.AutoWidth = true;
			this.cbEnableMemberList.Location = new System.Drawing.Point(16, 26);
			this.cbEnableMemberList.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableMemberList.Name = "cbEnableMemberList";
			this.cbEnableMemberList.Size = new System.Drawing.Size(155, 17);
			this.cbEnableMemberList.TabIndex = 1;
			this.cbEnableMemberList.Text = "Enable Member List";
			// 
			// cbEnableParamInfo
			// 
			this.cbEnableParamInfo.AutoSize = true;
			this.cbEnableParamInfo.Properties.AutoWidth = true;
			this.cbEnableParamInfo.Location = new System.Drawing.Point(16, 53);
			this.cbEnableParamInfo.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableParamInfo.Name = "cbEnableParamInfo";
			this.cbEnableParamInfo.Size = new System.Drawing.Size(171, 17);
			this.cbEnableParamInfo.TabIndex = 2;
			this.cbEnableParamInfo.Text = "Auto &Parameter Info";
			// 
			// cbEnableQuickInfo
			// 
			this.cbEnableQuickInfo.AutoSize = true;
			this.cbEnableQuickInfo.Properties.AutoWidth = true;
			this.cbEnableQuickInfo.Location = new System.Drawing.Point(16, 81);
			this.cbEnableQuickInfo.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableQuickInfo.Name = "cbEnableQuickInfo";
			this.cbEnableQuickInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbEnableQuickInfo.Size = new System.Drawing.Size(141, 17);
			this.cbEnableQuickInfo.TabIndex = 3;
			this.cbEnableQuickInfo.Text = "Enable Quick Info";
			// 
			// cbEnableSmartTag
			// 
			this.cbEnableSmartTag.AutoSize = true;
			this.cbEnableSmartTag.Properties.AutoWidth = true;
			this.cbEnableSmartTag.Location = new System.Drawing.Point(263, 26);
			this.cbEnableSmartTag.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableSmartTag.Name = "cbEnableSmartTag";
			this.cbEnableSmartTag.Size = new System.Drawing.Size(144, 17);
			this.cbEnableSmartTag.TabIndex = 4;
			this.cbEnableSmartTag.Text = "Enable Smart Tag";
			// 
			// cbEnableSnippets
			// 
			this.cbEnableSnippets.AutoSize = true;
			this.cbEnableSnippets.Properties.AutoWidth = true;
			this.cbEnableSnippets.Location = new System.Drawing.Point(263, 53);
			this.cbEnableSnippets.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableSnippets.Name = "cbEnableSnippets";
			this.cbEnableSnippets.Size = new System.Drawing.Size(133, 17);
			this.cbEnableSnippets.TabIndex = 5;
			this.cbEnableSnippets.Text = "Enable Snippets";
			// 
			// cbEnableNavigation
			// 
			this.cbEnableNavigation.AutoSize = true;
			this.cbEnableNavigation.Properties.AutoWidth = true;
			this.cbEnableNavigation.Location = new System.Drawing.Point(263, 81);
			this.cbEnableNavigation.Margin = new Padding(16, 3, 3, 3);
			this.cbEnableNavigation.Name = "cbEnableNavigation";
			this.cbEnableNavigation.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbEnableNavigation.Size = new System.Drawing.Size(145, 17);
			this.cbEnableNavigation.TabIndex = 6;
			this.cbEnableNavigation.Text = "Enable Navigation";
			// 
			// ZalbeLiaOptionPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tblMainPanel);
			this.Name = "ZalbeLiaOptionPage";
			this.Size = new System.Drawing.Size(539, 406);
			this.tblMainPanel.ResumeLayout(false);
			this.tblMainPanel.PerformLayout();
			this.tlpGeneralSettings.ResumeLayout(false);
			this.tlpGeneralSettings.PerformLayout();
			this.tlpRefresh.ResumeLayout(false);
			this.tlpRefresh.PerformLayout();
			this.pnTestOptions.ResumeLayout(false);
			this.pnTestOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Replaces the designer's literal texts with resource strings, so it must run after
		/// InitializeComponent.
		/// </summary>
		private void BaseInitializeComponent()
		{
			this.cbCheckUpdatesOnStartup.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbCheckUpdatesOnStartup_Text;

			this.cbEnableZalbeLia.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableZalbeLia_Text;

			this.cbEnableAutoListMembers.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableAutoListMembers_Text;
			this.cbEnableAutoParamInfo.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableAutoParamInfo_Text;
			this.cbEnableHighlight.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableHighlight_Text;
			this.lbTriggerSuggestion.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_lbTriggerSuggestion_Text;
			this.lbTriggerSuggestionMs.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_lbTriggerSuggestionMs_Text;

			this.cbSmartRefresh.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbSmartRefresh_Text;
			this.cbAutorefresh.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbAutorefresh_Text;
			this.lbRefreshPeriodMin.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_lbRefreshPeriodMin_Text;

			this.cbEnableMemberList.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableMemberList_Text;
			this.cbEnableParamInfo.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableParamInfo_Text;
			this.cbEnableQuickInfo.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableQuickInfo_Text;
			this.cbEnableSmartTag.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableSmartTag_Text;
			this.cbEnableSnippets.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableSnippets_Text;
			this.cbEnableNavigation.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_cbEnableNavigation_Text;

			this.ohGeneralSettings.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_ohGeneralSettings_Text;
			this.ohRefresh.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_ohRefresh_Text;
			this.ohTestOptions.Text = Devart.SytaTor.ZalbeLiaRes.ZalbeLiaOptionPage_ohTestOptions_Text;
		}
		#endregion

		#region BaseOptionsPage overrides

		public override bool CanResetPageDefaults
		{
			get
			{
				return true;
			}
		}

		public override string HelpKeyword
		{
			get
			{
				return  @"options_sqlcompletion_sqlcompletionsettings.htm";
			}
		}

		public override string OptionGroupId
		{
			get
			{
				return _groupId;
			}
		}

		/// <summary>
		/// Lazily builds the option-name list once per page instance.
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				if (_optionsList == null)
					_optionsList = GetOptionsList();
				return _optionsList;
			}
		}

		/// <summary>
		/// Updates control state from the group options.
		/// </summary>
		/// <param name="group">The group which contains options for current page.</param>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			// There is a special case for ZalbeLia Preferences in the SqlStudio project.
			if (group.IsOptionSupported("CheckUpdatesOnStartup"))
			{
				// A group that has this option is treated as the Shell group: only this box is
				// read, and the method returns before the cast below.
				cbCheckUpdatesOnStartup.Checked = (bool)group.GetValue("CheckUpdatesOnStartup");
				return;
			}
			base.UpdateFromGroup(group);
			
			// Any other group must be a ZalbeLiaOptionGroup, or the cast throws
			// InvalidCastException.
			ZalbeLiaOptionGroup zalbeLiaGroup = (ZalbeLiaOptionGroup)group;
			// Reads the static type member, not a value of the passed group instance.
			cbEnableZalbeLia.Checked = ZalbeLiaOptionGroup.EnableZalbeLia;

			cbEnableAutoListMembers.Checked = zalbeLiaGroup.EnableAutoListMembers;
			seTriggerSuggestion.Value = zalbeLiaGroup.ListMembersTriggerTime;
			cbEnableAutoParamInfo.Checked = zalbeLiaGroup.EnableAutoParameterInfo;

			// When server-change detection is unsupported, the box is hidden and also forced
			// unchecked further down.
			cbSmartRefresh.Visible = zalbeLiaGroup.IsDetectServerChangesSupported;
			lbRefreshNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbRefreshNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(Devart.Shell.ImageIndex.InformationTriangle2Messages);
			lbRefreshNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			lbRefreshNote.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lbRefreshNote.Text = zalbeLiaGroup.DetectServerChangesRestriction;
			// The note label shows only when the group returns non-empty restriction text.
			lbRefreshNote.Visible = !string.IsNullOrEmpty(lbRefreshNote.Text);

			cbEnableHighlight.Checked = zalbeLiaGroup.EnableHighlightOccurences;
			
			cbAutorefresh.Checked = zalbeLiaGroup.AutoRefresh;
			seRefreshPeriod.Value = zalbeLiaGroup.AutoRefreshTriggerTime;
			cbSmartRefresh.Checked = zalbeLiaGroup.SmartRefresh && zalbeLiaGroup.IsDetectServerChangesSupported;

			cbEnableMemberList.Checked = zalbeLiaGroup.EnableMemberList;
			cbEnableParamInfo.Checked = zalbeLiaGroup.EnableParameterInfo;
			cbEnableQuickInfo.Checked = zalbeLiaGroup.EnableQuickInfo;
			cbEnableSmartTag.Checked = zalbeLiaGroup.EnableSmartTag;
			cbEnableSnippets.Checked = zalbeLiaGroup.EnableSnippets;
			cbEnableNavigation.Checked = zalbeLiaGroup.EnableNavigation;

			// Recomputes enabled states once after every value is loaded, whatever change events
			// fired while the values were set.
			cbCheckChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// Loads options to controls on page.
		/// </summary>
		public override void LoadToControls()
		{
			// The own group is loaded first; the Shell group is loaded second and, through the
			// early return above, only sets cbCheckUpdatesOnStartup.
			_group = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(_groupId);
			UpdateFromGroup(_group);

			if (!_hasCheckUpdates)
			{
				_shellGroup = ServiceManager.Options.StartEditGroup("Shell");
				UpdateFromGroup(_shellGroup);
			}
		}

		/// <summary>
		/// Applies changes from the page controls to options.
		/// </summary>
		public override void ApplyChanges()
		{
			// EnableZalbeLia is a static member of the group type, so it is written outside the
			// edited group instance and is not rolled back by FinishEditGroup with false.
			ZalbeLiaOptionGroup.EnableZalbeLia = cbEnableZalbeLia.Checked;

			_group.EnableAutoListMembers = cbEnableAutoListMembers.Checked;
			// The spin is limited to whole numbers, so the decimal-to-int cast drops nothing; for
			// example, 500 becomes 500.
			_group.ListMembersTriggerTime = (int)seTriggerSuggestion.Value;
			_group.EnableAutoParameterInfo = cbEnableAutoParamInfo.Checked;
			_group.EnableHighlightOccurences = cbEnableHighlight.Checked;

			_group.SmartRefresh = cbSmartRefresh.Checked;
			_group.AutoRefresh = cbAutorefresh.Checked;
			_group.AutoRefreshTriggerTime = (int)seRefreshPeriod.Value;

			_group.EnableMemberList = cbEnableMemberList.Checked;
			_group.EnableParameterInfo = cbEnableParamInfo.Checked;
			_group.EnableQuickInfo = cbEnableQuickInfo.Checked;
			_group.EnableSmartTag = cbEnableSmartTag.Checked;
			_group.EnableSnippets = cbEnableSnippets.Checked;
			_group.EnableNavigation = cbEnableNavigation.Checked;

			// The ZalbeLia group is committed before the shell group; each edit started in
			// LoadToControls must be finished with true on apply or false on discard.
			ServiceManager.Options.FinishEditGroup(_groupId, true);
			// Only the check-updates value goes into the Shell group, and it is committed after
			// the page's own group.
			if (!_hasCheckUpdates)
			{
				_shellGroup.SetValue("CheckUpdatesOnStartup", cbCheckUpdatesOnStartup.Checked);
				ServiceManager.Options.FinishEditGroup("Shell", true);
			}

		}

		/// <summary>
		/// Reverts changes on page controls to original option values.
		/// </summary>
		public override void DiscardChanges()
		{
			// The base work runs first, then both edit sessions opened in LoadToControls are
			// closed without saving.
			base.DiscardChanges();

			ServiceManager.Options.FinishEditGroup(_groupId, false);
			if (!_hasCheckUpdates)
			{
				ServiceManager.Options.FinishEditGroup("Shell", false);
			}
		}

		#endregion

		/// <summary>
		/// With Enable unchecked, auto list, trigger delay, parameter info, highlight and the whole
		/// refresh table turn off, and disabling the table also disables the period spin inside it.
		/// With Enable checked and auto-refresh unchecked, only the period spin is disabled.
		/// </summary>
		private void cbCheckChanged(object sender, EventArgs e)
		{
			cbEnableAutoListMembers.Enabled = lbTriggerSuggestion.Enabled 
				= seTriggerSuggestion.Enabled = lbTriggerSuggestionMs.Enabled 
				= cbEnableAutoParamInfo.Enabled = cbEnableZalbeLia.Checked;

			seRefreshPeriod.Enabled = cbAutorefresh.Checked;

			tlpRefresh.Enabled =  cbEnableHighlight.Enabled = cbEnableZalbeLia.Checked;
		}

		/// <summary>
		/// Returns 14 option names; CheckUpdatesOnStartup is not among them because it belongs to
		/// the Shell group.
		/// </summary>
		private IEnumerable<string> GetOptionsList()
		{
			List<string> result = new List<string>();
			result.Add("EnableZalbeLia");

			result.Add("EnableAutoListMembers");
			result.Add("EnableAutoParameterInfo");
			result.Add("EnableHighlightOccurences");
			result.Add("ListMembersTriggerTime");

			result.Add("SmartRefresh");
			result.Add("AutoRefresh");
			result.Add("AutoRefreshTriggerTime");

			result.Add("EnableMemberList");
			result.Add("EnableParameterInfo");
			result.Add("EnableQuickInfo");
			result.Add("EnableSnippets");
			result.Add("EnableSmartTag");
			result.Add("EnableNavigation");

			return result;
		}
	}
}
