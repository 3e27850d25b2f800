/*
 * Shows the ZalbeLia option group in editors and writes it back and, outside the studio, also
 * edits CheckUpdatesOnStartup in the "Shell" group. LoadToControls starts an edit of each group
 * through ServiceManager.Options and sends each group to UpdateFromGroup, which tells the two
 * apart by whether the group supports CheckUpdatesOnStartup. ApplyChanges copies the controls into
 * the edited groups and finishes them with true, and DiscardChanges finishes them with false. One
 * of these must follow LoadToControls. UpdateEnabled ties the dependent controls' Enabled state to
 * cbEnableZalbeLia and cbAutorefresh, and is rerun whenever either is toggled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Options page that edits the ZalbeLia option group and, outside the studio, the update
	/// check in the "Shell" group.
	/// </summary>
	public class GeneralOptionPage : BaseOptionsControl
	{
		#region IControlPage Members

		/// <summary>
		/// False here, so UpdateFromGroup hides cbDetectServerChanges and forces cbSmartRefresh
		/// off. A derived page returns true to show it and keep the stored SmartRefresh value.
		/// </summary>
		protected virtual bool IsDetectServerChangesSupported
		{
			get { return false; }
		}

		/// <summary>
		/// Text for lbServerRestrictionNote. UpdateFromGroup hides the note when this is null or
		/// empty, as it is here.
		/// </summary>
		protected virtual string DetectServerChangesRestriction
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets value indicating whether the page can reset page default settings
		/// </summary>
		public override bool CanResetPageDefaults
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets F1 keyword of the page
		/// </summary>
		public override string HelpKeyword
		{
			get
			{
				return ZalbeLiaHelpTopics.ZalbeLiaOptionKeys.GeneralOptionsKey;
			}
		}
		#endregion


		/// <summary>
		/// The group returned by StartEditGroup in LoadToControls. ApplyChanges writes into it
		/// without a null check, so LoadToControls must run first.
		/// </summary>
		private ZalbeLiaOptionGroup optionGroup;
		private readonly string optionsGroupId;
		/// <summary>
		/// Assigned only when isStudio is false. ApplyChanges uses it under the same test.
		/// </summary>
		private IOptionGroup shellOptionGroup;
		/// <summary>
		/// Decides whether the "Shell" group is edited at all and whether the update checkbox is
		/// shown.
		/// </summary>
		private bool isStudio;

		public GeneralOptionPage(string groupId, bool isStudio)
		{
			//
			// Required for Windows Form Designer support
			//
			this.optionsGroupId = groupId;
			this.isStudio = isStudio;
			// The designer texts are set first, InitializeStrings replaces them with resource
			// strings, and the studio branch below then replaces cbEnableZalbeLia's text again.
			// Reordering these calls changes which text wins.
			InitializeComponent();
			InitializeStrings();

			if (isStudio)
			{
				this.cbEnableZalbeLia.Text = ZalbeLiaSR.ZalbeLiaOptionPage_EnableCodeCompeltionText;
				// Hidden in the studio because LoadToControls does not load the "Shell" group
				// there, so this checkbox would have no value to show.
				this.cbCheckUpdatesOnStartup.Visible = false;
			}
			cbDetectServerChanges.Visible = false;

			// For a Russian UI language, the three checkboxes in the second column of the test
			// panel get fixed Left positions. Layout is suspended so the panel is laid out once,
			// not after each move.
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				this.pnTestOptions.SuspendLayout();
				cbEnableNavigation.Left = 230;
				cbEnableSmartTag.Left = 330;
				cbEnableSnippets.Left = 230;
				this.pnTestOptions.ResumeLayout();
			}
			// The test panel is always hidden. Its checkboxes are still filled by UpdateFromGroup
			// and saved by ApplyChanges, so their stored values pass through unchanged.
			pnTestOptions.Visible = false;
		}

		private IEnumerable<string> pageOptions;
		/// <summary>
		/// Gets option names enumerator relevant to the given page
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				// Built once. Each name must match an option of the ZalbeLia group.
				if (this.pageOptions == null)
					this.pageOptions = new List<string>()
					{
						"EnableZalbeLia",
						"EnableAutoListMembers",
						"EnableAutoParameterInfo",
						"EnableHighlightOccurences",
						"ListMembersTriggerTime",
						"SmartRefresh",
                        "AutoRefresh",
                        "AutoRefreshTriggerTime",
                        "EnableMemberList",
                        "EnableParameterInfo",
                        "EnableQuickInfo",
						"EnableSnippets",
						"EnableSmartTag",
						"EnableNavigation"
					};
				return this.pageOptions;
			}
		}

		/// <summary>
		/// Gets the option group id relevant to the page
		/// </summary>
		public override string OptionGroupId
		{
			get
			{
				return this.optionsGroupId;
			}
		}

		/// <summary>
		/// Updates the options control from the given group
		/// </summary>
		/// <param name="group">The option group to update from</param>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			// The same method loads two groups. A group that supports CheckUpdatesOnStartup (the
			// "Shell" group) only sets that checkbox and returns, so it is never cast to
			// ZalbeLiaOptionGroup below.
			if (group.IsOptionSupported("CheckUpdatesOnStartup"))
			{
				// The unboxing cast throws if the group holds anything other than a bool for this
				// option.
				this.cbCheckUpdatesOnStartup.Checked = (bool)group.GetValue("CheckUpdatesOnStartup");
				return;
			}

			base.UpdateFromGroup(group);
			// Any group that lacks CheckUpdatesOnStartup must be a ZalbeLiaOptionGroup, or this
			// cast throws InvalidCastException.
			ZalbeLiaOptionGroup sqlGroup = (ZalbeLiaOptionGroup)group;

			// EnableZalbeLia is a static member, not read from the passed group, so every
			// instance of this page shares it.
			this.cbEnableZalbeLia.Checked = ZalbeLiaOptionGroup.EnableZalbeLia;
			this.cbEnableAutoListMembers.Checked = sqlGroup.EnableAutoListMembers;
			// The spin editor accepts whole numbers from 0 to 3000.
			this.seListMembersTriggerTime.Value = sqlGroup.ListMembersTriggerTime;
			this.cbEnableAutoParamInfo.Checked = sqlGroup.EnableAutoParameterInfo;

			cbDetectServerChanges.Visible = IsDetectServerChangesSupported;

			// The warning icon comes from the shell's shared image list, looked up by index.
			lbServerRestrictionNote.Appearance.ImageList = ServiceManager.Images.ImageList;
            lbServerRestrictionNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(SysImageId.Warning_16x16);
			lbServerRestrictionNote.ImageAlignToText = ImageAlignToText.LeftCenter;
			lbServerRestrictionNote.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			lbServerRestrictionNote.Text = DetectServerChangesRestriction;
			lbServerRestrictionNote.Visible = !string.IsNullOrEmpty(lbServerRestrictionNote.Text);

			this.cbEnableHighlight.Checked = sqlGroup.EnableHighlightOccurences;

			this.cbAutorefresh.Checked = sqlGroup.AutoRefresh;
			this.seRefreshPeriod.Value = sqlGroup.AutoRefreshTriggerTime;

			// Example: a stored SmartRefresh of true with IsDetectServerChangesSupported false
			// leaves the box unchecked. ApplyChanges then saves SmartRefresh as false.
			this.cbSmartRefresh.Checked = sqlGroup.SmartRefresh && IsDetectServerChangesSupported;

			this.cbEnableMemberList.Checked = sqlGroup.EnableMemberList;
			this.cbEnableParamInfo.Checked = sqlGroup.EnableParameterInfo;
			this.cbEnableQuickInfo.Checked = sqlGroup.EnableQuickInfo;
			this.cbEnableSmartTag.Checked = sqlGroup.EnableSmartTag;
			this.cbEnableSnippets.Checked = sqlGroup.EnableSnippets;
			this.cbEnableNavigation.Checked = sqlGroup.EnableNavigation;

			// Called explicitly because setting Checked to the value it already has raises no
			// CheckedChanged, and then Enabled would not be refreshed.
			UpdateEnabled();
		}

		/// <summary>
		/// Loads options to the controls on the page
		/// </summary>
		public override void LoadToControls()
		{
			// Starts an edit of the group named by the constructor's groupId. The result must be a
			// ZalbeLiaOptionGroup or the cast throws.
			this.optionGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(this.optionsGroupId);
			this.UpdateFromGroup(this.optionGroup);

			// The Shell group is loaded after the ZalbeLia group, and only outside the studio.
			// The same isStudio test guards ApplyChanges and DiscardChanges, so every started edit
			// is finished exactly once.
			if (!isStudio)
			{
				shellOptionGroup = ServiceManager.Options.StartEditGroup("Shell");
				this.UpdateFromGroup(shellOptionGroup);
			}
		}

		/// <summary>
		/// Applies changes made on the page to Options
		/// </summary>
		public override void ApplyChanges()
		{
			// A static member, so this value is shared by every page and group instance.
			ZalbeLiaOptionGroup.EnableZalbeLia = this.cbEnableZalbeLia.Checked;
			this.optionGroup.EnableAutoListMembers = this.cbEnableAutoListMembers.Checked;
			// The decimal from the spin editor is truncated to int. IsFloatValue is false, so it
			// is already whole.
			this.optionGroup.ListMembersTriggerTime = (int)this.seListMembersTriggerTime.Value;
			this.optionGroup.EnableAutoParameterInfo = this.cbEnableAutoParamInfo.Checked;
			this.optionGroup.EnableHighlightOccurences = this.cbEnableHighlight.Checked;

			this.optionGroup.SmartRefresh = this.cbSmartRefresh.Checked;
			this.optionGroup.AutoRefresh = this.cbAutorefresh.Checked;
			this.optionGroup.AutoRefreshTriggerTime = (int)this.seRefreshPeriod.Value;

			this.optionGroup.EnableMemberList = this.cbEnableMemberList.Checked;
			this.optionGroup.EnableParameterInfo = this.cbEnableParamInfo.Checked;
			this.optionGroup.EnableQuickInfo = this.cbEnableQuickInfo.Checked;
			this.optionGroup.EnableSmartTag = this.cbEnableSmartTag.Checked;
			this.optionGroup.EnableSnippets = this.cbEnableSnippets.Checked;
			this.optionGroup.EnableNavigation = this.cbEnableNavigation.Checked;

			// The ZalbeLia group is committed before the "Shell" group. If this call throws, the
			// Shell edit stays open.
			ServiceManager.Options.FinishEditGroup(this.optionsGroupId, true);

			if (!isStudio)
			{
				// shellOptionGroup was set in LoadToControls under the same isStudio test.
				shellOptionGroup.SetValue("CheckUpdatesOnStartup", this.cbCheckUpdatesOnStartup.Checked);
				ServiceManager.Options.FinishEditGroup("Shell", true);
			}
		}

		/// <summary>
		/// Reverts changes made on the page
		/// </summary>
		public override void DiscardChanges()
		{
			// The base class reverts first, then each started edit is closed without saving,
			// matching the groups opened in LoadToControls.
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(this.optionsGroupId, false);
			if (!isStudio)
			{
				ServiceManager.Options.FinishEditGroup("Shell", false);
			}
		}

		/// <summary>
		/// Wired to both cbEnableZalbeLia and cbAutorefresh.
		/// </summary>
		private void EnabledChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		private void UpdateEnabled()
		{
			// A chained assignment: all five controls take cbEnableZalbeLia.Checked.
			cbEnableAutoListMembers.Enabled =
				lbTriggerSuggestion.Enabled =
					seListMembersTriggerTime.Enabled =
						lbTriggerSuggestionMs.Enabled =
							cbEnableAutoParamInfo.Enabled = cbEnableZalbeLia.Checked;

			// Depends only on cbAutorefresh. tlpRefresh contains it, though, and tlpRefresh is
			// disabled when ZalbeLia is off. In WinForms that also disables its child controls, so
			// the period can be edited only when both boxes are checked.
			seRefreshPeriod.Enabled =
				cbAutorefresh.Checked;

			cbEnableHighlight.Enabled =
				tlpRefresh.Enabled = cbEnableZalbeLia.Checked;
		}

		/// <summary>
		/// Disposes the designer components container, when one is present, before the base
		/// control.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}

			#region Designer generated code

			///<summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			///</summary>
			private void InitializeComponent()
			{
                this.ohGeneralSettings = new LabelControl();
                this.tlpGeneralSettings = new TableLayoutPanel();
                this.cbCheckUpdatesOnStartup = new CheckEdit();
                this.cbEnableZalbeLia = new CheckEdit();
                this.cbEnableAutoListMembers = new CheckEdit();
                this.cbEnableAutoParamInfo = new CheckEdit();
                this.cbEnableHighlight = new CheckEdit();
                this.lbTriggerSuggestion = new LabelControl();
                this.seListMembersTriggerTime = new SpinEdit();
                this.lbTriggerSuggestionMs = new LabelControl();
                this.ohRefresh = new LabelControl();
                this.tlpRefresh = new TableLayoutPanel();
                this.cbSmartRefresh = new CheckEdit();
                this.cbAutorefresh = new CheckEdit();
                this.seRefreshPeriod = new SpinEdit();
                this.lbRefreshPeriodMin = new LabelControl();
                this.lbServerRestrictionNote = new LabelControl();
                this.pnTestOptions = new TableLayoutPanel();
                this.ohTestOptions = new LabelControl();
                this.cbEnableMemberList = new CheckEdit();
                this.cbEnableParamInfo = new CheckEdit();
                this.cbEnableQuickInfo = new CheckEdit();
                this.cbEnableSmartTag = new CheckEdit();
                this.cbEnableSnippets = new CheckEdit();
                this.cbEnableNavigation = new CheckEdit();
				((System.ComponentModel.ISupportInitialize)(this.seListMembersTriggerTime)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).BeginInit();
				this.tableLayoutPanel.SuspendLayout();
				this.tlpGeneralSettings.SuspendLayout();
				this.tlpRefresh.SuspendLayout();
				this.pnTestOptions.SuspendLayout();
				this.SuspendLayout();
                // 
				// tableLayoutPanel
				// 
				this.tableLayoutPanel.ColumnCount = 1;
				this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
                this.tableLayoutPanel.Controls.Add(this.tlpGeneralSettings, 1, 1);
                this.tableLayoutPanel.Controls.Add(this.ohRefresh, 0, 2);
                this.tableLayoutPanel.Controls.Add(this.tlpRefresh, 1, 3);
                this.tableLayoutPanel.Controls.Add(this.pnTestOptions, 0, 4);
                this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
                this.tableLayoutPanel.Name = "tableLayoutPanel";
                this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 8);
                this.tableLayoutPanel.RowCount = 5;
                this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tableLayoutPanel.TabIndex = 0;
                // 
                // ohGeneralSettings
                // 
                this.tableLayoutPanel.SetColumnSpan(this.ohGeneralSettings, 2);
                this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right));
                this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                this.ohGeneralSettings.LineVisible = true;
                this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
                this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(2, 0, 0, 4);
                this.ohGeneralSettings.Name = "ohGeneralSettings";
                this.ohGeneralSettings.Text = "Settings";
                this.ohGeneralSettings.TabIndex = 1;
                // 
                // tlpGeneralSettings
                // 
                this.tlpGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                this.tlpGeneralSettings.AutoSize = true;
                this.tlpGeneralSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this.tlpGeneralSettings.ColumnCount = 3;
				this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tlpGeneralSettings.Controls.Add(this.cbCheckUpdatesOnStartup, 0, 0);
                this.tlpGeneralSettings.Controls.Add(this.cbEnableZalbeLia, 0, 1);
                this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoListMembers, 0, 2);
                this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoParamInfo, 0, 3);
                this.tlpGeneralSettings.Controls.Add(this.cbEnableHighlight, 0, 4);
                this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestion, 0, 5);
                this.tlpGeneralSettings.Controls.Add(this.seListMembersTriggerTime, 1, 5);
                this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestionMs, 2, 5);
                this.tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(8, 2, 0, 0);
                this.tlpGeneralSettings.Name = "tlpGeneralSettings";
                this.tlpGeneralSettings.RowCount = 6;
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpGeneralSettings.TabIndex = 2;
                // 
                // cbCheckUpdatesOnStartup
                // 
                this.tlpGeneralSettings.SetColumnSpan(this.cbCheckUpdatesOnStartup, 3);
                this.cbCheckUpdatesOnStartup.Name = "cbCheckUpdatesOnStartup";
                this.cbCheckUpdatesOnStartup.Margin = new System.Windows.Forms.Padding(0, 4, 0, 4);
                this.cbCheckUpdatesOnStartup.Properties.AutoWidth = true;
                this.cbCheckUpdatesOnStartup.TabIndex = 3;
                this.cbCheckUpdatesOnStartup.Text = "Check &updates on startup once a week";
                // 
                // cbEnableZalbeLia
                // 
                this.tlpGeneralSettings.SetColumnSpan(this.cbEnableZalbeLia, 3);
                this.cbEnableZalbeLia.Name = "cbEnableZalbeLia";
                this.cbEnableZalbeLia.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
                this.cbEnableZalbeLia.Properties.AutoWidth = true;
                this.cbEnableZalbeLia.TabIndex = 4;
                this.cbEnableZalbeLia.Text = "&Enable ZalbeLia";
                this.cbEnableZalbeLia.CheckedChanged += new EventHandler(EnabledChanged);
                // 
                // cbEnableAutoListMembers
                // 
                this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoListMembers, 3);
                this.cbEnableAutoListMembers.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
                this.cbEnableAutoListMembers.Name = "cbEnableAutoListMembers";
                this.cbEnableAutoListMembers.Properties.AutoWidth = true;
                this.cbEnableAutoListMembers.TabIndex = 5;
                this.cbEnableAutoListMembers.Text = "Auto &List Members";
                // 
                // cbEnableAutoParamInfo
                // 
                this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoParamInfo, 3);
                this.cbEnableAutoParamInfo.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
                this.cbEnableAutoParamInfo.Name = "cbEnableAutoParamInfo";
                this.cbEnableAutoParamInfo.Properties.AutoWidth = true;
                this.cbEnableAutoParamInfo.TabIndex = 6;
                this.cbEnableAutoParamInfo.Text = "Auto &Parameter Info";
                // 
                // cbEnableHighlight
                // 
                this.tlpGeneralSettings.SetColumnSpan(this.cbEnableHighlight, 3);
                this.cbEnableHighlight.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
                this.cbEnableHighlight.Name = "cbEnableHighlight";
                this.cbEnableHighlight.Properties.AutoWidth = true;
                this.cbEnableHighlight.TabIndex = 7;
                this.cbEnableHighlight.Text = "&Highlight Occurrences";
                // 
                // lbTriggerSuggestion
                // 
                this.lbTriggerSuggestion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
                this.lbTriggerSuggestion.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
                this.lbTriggerSuggestion.Name = "lbTriggerSuggestion";
                this.lbTriggerSuggestion.TabIndex = 8;
                this.lbTriggerSuggestion.Text = "&Automatically trigger after";
                // 
                // seListMembersTriggerTime
                // 
                this.seListMembersTriggerTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
                this.seListMembersTriggerTime.Name = "seTriggerSuggestion";
                this.seListMembersTriggerTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
                this.seListMembersTriggerTime.Properties.IsFloatValue = false;
                this.seListMembersTriggerTime.Properties.Mask.EditMask = "###0;";
                this.seListMembersTriggerTime.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                this.seListMembersTriggerTime.Properties.Mask.ShowPlaceHolders = false;
                this.seListMembersTriggerTime.Properties.MaxValue = new decimal(3000);
                this.seListMembersTriggerTime.Properties.MinValue = new decimal(0);
                this.seListMembersTriggerTime.Properties.ValidateOnEnterKey = true;
                this.seListMembersTriggerTime.Size = new System.Drawing.Size(55, 22);
                this.seListMembersTriggerTime.TabIndex = 9;
                // 
                // lbTriggerSuggestionMs
                // 
                this.lbTriggerSuggestionMs.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
                this.lbTriggerSuggestionMs.Margin = new System.Windows.Forms.Padding(0);
                this.lbTriggerSuggestionMs.Name = "lbTriggerSuggestionMs";
                this.lbTriggerSuggestionMs.TabStop = false;
                this.lbTriggerSuggestionMs.Text = "ms";
                // 
                // ohRefresh
                // 
                this.tableLayoutPanel.SetColumnSpan(this.ohRefresh, 2);
                this.ohRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right));
                this.ohRefresh.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                this.ohRefresh.LineVisible = true;
                this.ohRefresh.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
                this.ohRefresh.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
                this.ohRefresh.Name = "ohGeneralSettings";
                this.ohRefresh.TabIndex = 10;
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
				this.tlpRefresh.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				this.tlpRefresh.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				this.tlpRefresh.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tlpRefresh.Controls.Add(this.cbAutorefresh, 0, 0);
                this.tlpRefresh.Controls.Add(this.seRefreshPeriod, 1, 0);
                this.tlpRefresh.Controls.Add(this.lbRefreshPeriodMin, 2, 0);
                this.tlpRefresh.Controls.Add(this.cbSmartRefresh, 0, 1);
                this.tlpRefresh.Controls.Add(this.lbServerRestrictionNote, 0, 2);
                this.tlpRefresh.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
                this.tlpRefresh.Name = "tlpRefresh";
                this.tlpRefresh.RowCount = 3;
                this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.tlpRefresh.TabIndex = 11;
                // 
                // cbAutorefresh
                // 
                this.cbAutorefresh.Anchor = System.Windows.Forms.AnchorStyles.None;
                this.cbAutorefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
                this.cbAutorefresh.Name = "cbAutorefresh";
                this.cbAutorefresh.Properties.AutoWidth = true;
                this.cbAutorefresh.TabIndex = 12;
                this.cbAutorefresh.Text = "Automatically &refresh suggestions cache every";
                this.cbAutorefresh.CheckedChanged += new System.EventHandler(this.EnabledChanged);
                // 
                // seRefreshPeriod
                // 
                this.seRefreshPeriod.Margin = new System.Windows.Forms.Padding(4, 6, 0, 0);
                this.seRefreshPeriod.Name = "seRefreshPeriod";
                this.seRefreshPeriod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
                this.seRefreshPeriod.Properties.Mask.EditMask = "#0;";
                this.seRefreshPeriod.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                this.seRefreshPeriod.Properties.Mask.ShowPlaceHolders = false;
                this.seRefreshPeriod.Properties.MaxValue = new decimal(60);
                this.seRefreshPeriod.Properties.MinValue = new decimal(1);
                this.seRefreshPeriod.Properties.IsFloatValue = false;
                this.seRefreshPeriod.Properties.ValidateOnEnterKey = true;
                this.seRefreshPeriod.Size = new System.Drawing.Size(45, 22);
                this.seRefreshPeriod.TabIndex = 13;
                // 
                // lbRefreshPeriodMin
                // 
                this.lbRefreshPeriodMin.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
                this.lbRefreshPeriodMin.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
                this.lbRefreshPeriodMin.Name = "lbRefreshPeriodMin";
                this.lbRefreshPeriodMin.TabStop = false;
                this.lbRefreshPeriodMin.Text = "minute(s)";
                // 
                // cbSmartRefresh
                // 
                this.tlpRefresh.SetColumnSpan(this.cbSmartRefresh, 3);
                this.cbSmartRefresh.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
                this.cbSmartRefresh.Name = "cbSmartRefresh";
                this.cbSmartRefresh.Properties.AutoWidth = true;
                this.cbSmartRefresh.TabIndex = 14;
                this.cbSmartRefresh.Text = "&Detect changes on a server before refreshing suggestions cache";
                // 
                // lbServerRestrictionNote
                // 
                this.tlpRefresh.SetColumnSpan(this.lbServerRestrictionNote, 3);
                this.lbServerRestrictionNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
                this.lbServerRestrictionNote.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
                this.lbServerRestrictionNote.Name = "lbRefreshNote";
                this.lbServerRestrictionNote.TabIndex = 15;
                // 
                // ohTestOptions
                // 
                this.pnTestOptions.SetColumnSpan(this.ohTestOptions, 2);
                this.ohTestOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right));
                this.ohTestOptions.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                this.ohTestOptions.LineVisible = true;
                this.ohTestOptions.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
                this.ohTestOptions.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
                this.ohTestOptions.Name = "ohTestOptions";
                this.ohTestOptions.TabIndex = 0;
                this.ohTestOptions.Text = "Test Options";
                // 
                // cbEnableMemberList
                // 
                this.cbEnableMemberList.Margin = new System.Windows.Forms.Padding(4, 0, 8, 4);
                this.cbEnableMemberList.Name = "cbEnableMemberList";
                this.cbEnableMemberList.Properties.AutoWidth = true;
                this.cbEnableMemberList.TabIndex = 1;
                this.cbEnableMemberList.Text = "Enable Member List";
                // 
                // cbEnableParamInfo
                // 
                this.cbEnableParamInfo.Margin = new System.Windows.Forms.Padding(4, 0, 8, 4);
                this.cbEnableParamInfo.Name = "cbEnableParamInfo";
                this.cbEnableParamInfo.Properties.AutoWidth = true;
                this.cbEnableParamInfo.TabIndex = 2;
                this.cbEnableParamInfo.Text = "Auto &Parameter Info";
                // 
                // cbEnableQuickInfo
                // 
                this.cbEnableQuickInfo.Margin = new System.Windows.Forms.Padding(4, 0, 8, 4);
                this.cbEnableQuickInfo.Name = "cbEnableQuickInfo";
                this.cbEnableQuickInfo.Properties.AutoWidth = true;
                this.cbEnableQuickInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
                this.cbEnableQuickInfo.TabIndex = 3;
                this.cbEnableQuickInfo.Text = "Enable Quick Info";
                // 
                // cbEnableSmartTag
                // 
                this.cbEnableSmartTag.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
                this.cbEnableSmartTag.Name = "cbEnableSmartTag";
                this.cbEnableSmartTag.Properties.AutoWidth = true;
                this.cbEnableSmartTag.TabIndex = 4;
                this.cbEnableSmartTag.Text = "Enable Smart Tag";
                // 
                // cbEnableSnippets
                // 
                this.cbEnableSnippets.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
                this.cbEnableSnippets.Name = "cbEnableSnippets";
                this.cbEnableSnippets.Properties.AutoWidth = true;
                this.cbEnableSnippets.TabIndex = 5;
                this.cbEnableSnippets.Text = "Enable Snippets";
                // 
                // cbEnableNavigation
                // 
                this.cbEnableNavigation.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
                this.cbEnableNavigation.Name = "cbEnableNavigation";
                this.cbEnableNavigation.Properties.AutoWidth = true;
                this.cbEnableNavigation.RightToLeft = System.Windows.Forms.RightToLeft.No;
                this.cbEnableNavigation.TabIndex = 6;
                this.cbEnableNavigation.Text = "Enable Navigation";
                // 
                // pnTestOptions
                // 
                this.tableLayoutPanel.SetColumnSpan(this.pnTestOptions, 2);
                this.pnTestOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                this.pnTestOptions.AutoSize = true;
                this.pnTestOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this.pnTestOptions.ColumnCount = 2;
				this.pnTestOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
				this.pnTestOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                this.pnTestOptions.Controls.Add(this.ohTestOptions, 0, 0);
                this.pnTestOptions.Controls.Add(this.cbEnableMemberList, 0, 1);
                this.pnTestOptions.Controls.Add(this.cbEnableParamInfo, 0, 2);
                this.pnTestOptions.Controls.Add(this.cbEnableQuickInfo, 0, 3);
                this.pnTestOptions.Controls.Add(this.cbEnableNavigation, 1, 1);
                this.pnTestOptions.Controls.Add(this.cbEnableSnippets, 1, 2);
                this.pnTestOptions.Controls.Add(this.cbEnableSmartTag, 1, 3);
                this.pnTestOptions.Margin = new System.Windows.Forms.Padding(4, 0, 0, 8);
                this.pnTestOptions.Name = "pnTestOptions";
                this.pnTestOptions.RowCount = 4;
                this.pnTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.pnTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.pnTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.pnTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this.pnTestOptions.TabIndex = 16;
                //
				// ZalbeLiaOptionPage
				//
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.Controls.Add(this.tableLayoutPanel);
				this.Name = "ZalbeLiaOptionPage";
				this.Size = new System.Drawing.Size(539, 406);
				this.tlpRefresh.ResumeLayout(false);
				this.tlpRefresh.PerformLayout();
				this.tlpGeneralSettings.ResumeLayout(false);
				this.tlpGeneralSettings.PerformLayout();
				this.pnTestOptions.ResumeLayout(false);
				this.pnTestOptions.PerformLayout();
				this.tableLayoutPanel.ResumeLayout(false);
                this.tableLayoutPanel.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.seListMembersTriggerTime)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

			}

			#endregion

		/// <summary>
		/// Sets every caption from resources. Only cbEnableZalbeLia is changed afterwards, in the
		/// studio branch of the constructor.
		/// </summary>
		private void InitializeStrings()
			{
				this.cbCheckUpdatesOnStartup.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbCheckUpdatesOnStartup_Text;
				this.cbEnableZalbeLia.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableZalbeLia_Text;
				this.cbEnableAutoListMembers.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableAutoListMembers_Text;
				this.cbEnableAutoParamInfo.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableAutoParamInfo_Text;
				this.cbEnableHighlight.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableHighlight_Text;
				this.lbTriggerSuggestion.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestion_Text;
				this.lbTriggerSuggestionMs.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestionMs_Text;
				this.cbSmartRefresh.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbSmartRefresh_Text;
				this.cbAutorefresh.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbAutorefresh_Text;
				this.lbRefreshPeriodMin.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_lbRefreshPeriodMin_Text;
				this.cbEnableMemberList.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableMemberList_Text;
				this.cbEnableParamInfo.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableParamInfo_Text;
				this.cbEnableQuickInfo.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableQuickInfo_Text;
				this.cbEnableSmartTag.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableSmartTag_Text;
				this.cbEnableSnippets.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableSnippets_Text;
                this.cbEnableNavigation.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_cbEnableNavigation_Text;
				this.ohGeneralSettings.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_ohGeneralSettings_Text;
				this.ohRefresh.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_ohRefresh_Text;
				this.ohTestOptions.Text = SytaTor.ZalbeLiaRes.GeneralOptionPage_ohTestOptions_Text;
			}

		/// <summary>
		/// Checked in Dispose, and disposed only when it is not null.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Master switch: its CheckedChanged runs EnabledChanged, which enables or disables most of
		/// the page.
		/// </summary>
		private CheckEdit cbEnableZalbeLia;
        private TableLayoutPanel pnTestOptions;
        private CheckEdit cbEnableMemberList;
        private CheckEdit cbEnableParamInfo;
        private CheckEdit cbEnableQuickInfo;
        private CheckEdit cbEnableSmartTag;
        private CheckEdit cbEnableSnippets;
        private CheckEdit cbEnableNavigation;
        private LabelControl ohTestOptions;
        private CheckEdit cbEnableAutoListMembers;
        private CheckEdit cbEnableAutoParamInfo;
        private CheckEdit cbEnableHighlight;
        private LabelControl lbTriggerSuggestion;
        /// <summary>
        /// Delay in milliseconds, from 0 to 3000, stored as ListMembersTriggerTime.
        /// </summary>
        private SpinEdit seListMembersTriggerTime;
        private LabelControl lbTriggerSuggestionMs;
        private LabelControl ohRefresh;
        private TableLayoutPanel tlpGeneralSettings;
        private CheckEdit cbCheckUpdatesOnStartup;
        /// <summary>
        /// Its CheckedChanged also runs EnabledChanged, which enables seRefreshPeriod only while
        /// this box is checked.
        /// </summary>
        private CheckEdit cbAutorefresh;
        /// <summary>
        /// Refresh period in minutes, from 1 to 60, stored as AutoRefreshTriggerTime.
        /// </summary>
        private SpinEdit seRefreshPeriod;
        private LabelControl lbRefreshPeriodMin;
        private CheckEdit cbSmartRefresh;
        private TableLayoutPanel tlpRefresh;
        /// <summary>
        /// Shown only when DetectServerChangesRestriction returns text.
        /// </summary>
        private LabelControl lbServerRestrictionNote;
        private LabelControl ohGeneralSettings;
	}
}
