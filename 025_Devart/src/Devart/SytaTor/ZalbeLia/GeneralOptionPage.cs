/*
 * An options page that shows and edits one option group, chosen by groupId, together with the
 * "CheckUpdatesOnStartup" value of the "Shell" group when not in studio mode, and the
 * "RestoreOpenDocuments" value of the "RestoreDocuments" group when the "DocumentHistory" feature
 * is registered. LoadToControls opens edit sessions and fills the controls through
 * UpdateFromGroup. ApplyChanges writes the controls back and commits the sessions. DiscardChanges
 * closes them without saving. The optionGroup and shellOptionGroup fields are set only by
 * LoadToControls, so it must run before ApplyChanges or ResetPageToDefault. Which controls are
 * shown, enabled and saved depends on isStudio, the IDE type, the UI language and which IFeature
 * names are registered.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using Devart.SytaTor.Properties;
using Devart.Shell;
using Devart.Shell.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Derived pages can override the two virtual properties to turn on the server-change detection
	/// option and its note.
	/// </summary>
	public class GeneralOptionPage : BaseOptionsControl
	{
		/// <summary>
		/// Key of the edited group. It is passed to StartEditGroup and FinishEditGroup, and
		/// returned by OptionGroupId.
		/// </summary>
		private readonly string groupId;
		/// <summary>
		/// Edit copy returned by StartEditGroup in LoadToControls. It is null before that call, and
		/// ApplyChanges dereferences it.
		/// </summary>
		private ZalbeLiaOptionGroup optionGroup;
		/// <summary>
		/// Assigned only when isStudio is false, so every use of it sits behind a !isStudio check.
		/// </summary>
		private IOptionGroup shellOptionGroup;
		private bool isStudio;
		/// <summary>
		/// Lazily filled cache behind PageOptions.
		/// </summary>
		private IEnumerable<string> options;
		private IContainer components;
		private LabelControl ohGeneralSettings;
		private TableLayoutPanel tlpGeneralSettings;
		private CheckEdit cbCheckUpdatesOnStartup;
		private CheckEdit cbEnableDocumentHistory;
		private CheckEdit cbEnableZalbeLia;
		private CheckEdit cbEnableAutoListMembers;
		private CheckEdit cbEnableAutoParamInfo;
		private CheckEdit cbEnableHighlight;
		private LabelControl lbTriggerSuggestion;
		private SpinEdit seTriggerSuggestion;
		private LabelControl lbTriggerSuggestionMs;
		private LabelControl ohRefresh;
		private TableLayoutPanel tlpRefresh;
		private CheckEdit cbAutorefresh;
		private SpinEdit seRefreshPeriod;
		private LabelControl lbRefreshPeriodMin;
		private CheckEdit cbSmartRefresh;
		private LabelControl lbRefreshNote;
		private TableLayoutPanel tlpTestOptions;
		private LabelControl ohTestOptions;
		private CheckEdit cbEnableMemberList;
		private CheckEdit cbEnableParamInfo;
		private CheckEdit cbEnableQuickInfo;
		private CheckEdit cbEnableSmartTag;
		private CheckEdit cbEnableSnippets;
		private CheckEdit cbEnableNavigation;
		/// <summary>
		/// InitializeStrings overwrites the designer texts with resource strings, and the studio
		/// branch then replaces the label InitializeStrings set, so this order matters.
		/// </summary>
		public GeneralOptionPage(string groupId, bool isStudio)
		{
			this.groupId = groupId;
			this.isStudio = isStudio;
			InitializeComponent();
			InitializeStrings();

			if (isStudio)
			{
				cbEnableZalbeLia.Text = Devart.SytaTor.ZalbeLiaSR.ZalbeLiaOptionPage_EnableCodeCompeltionText;
				cbCheckUpdatesOnStartup.Visible = false;
				cbEnableDocumentHistory.Visible = false;
			}

			// The checkbox stays visible but cannot be changed under this IDE type.
			if (ServiceManager.Shell.IdeType == IdeType.ProviderForVS)
				cbEnableDocumentHistory.Enabled = false;

			// Hidden by default; UpdateFromGroup shows it again when
			// IsDetectServerChangesSupported is true.
			cbSmartRefresh.Visible = false;

			// For a Russian UI, three right-column checkboxes are moved to fixed left offsets of
			// 230 and 330 pixels while layout is suspended.
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				tlpTestOptions.SuspendLayout();
				cbEnableSmartTag.Left = 230;
				cbEnableSnippets.Left = 330;
				cbEnableNavigation.Left = 230;
				tlpTestOptions.ResumeLayout();
			}

			// EnableDependentControls later recomputes this same condition, so it keeps the panel
			// disabled while the feature is missing.
			if (!ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache"))
				this.tlpRefresh.Enabled = false;

			// Chained assignment: Enabled becomes false, and that value is then assigned to
			// Checked.
			if (!ServiceManager.Container.IsRegistered<IFeature>("DocumentHistory"))
				cbEnableDocumentHistory.Checked = cbEnableDocumentHistory.Enabled = false;

			// The panel is always hidden, but its six checkboxes are still loaded, saved and
			// reset.
			this.tlpTestOptions.Visible = false;
		}

		/// <summary>
		/// Returns the 11 base keys, plus 3 refresh keys when "AutoRefreshSuggestionsCache" is
		/// registered, which gives 14.
		/// </summary>
		private IEnumerable<string> GetOptionList()
		{
			List<string> result = new List<string>() {
				"EnableZalbeLia",
				"EnableAutoListMembers",
				"EnableAutoParameterInfo",
				"EnableHighlightOccurences",
				"ListMembersTriggerTime",
				"EnableMemberList",
				"EnableParameterInfo",
				"EnableQuickInfo",
				"EnableSnippets",
				"EnableSmartTag",
				"EnableNavigation"};
			if (ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache"))
			{
				result.AddRange(new string[] {
					"SmartRefresh",
					"AutoRefresh",
					"AutoRefreshTriggerTime" });
			}
			return result;
		}

		/// <summary>
		/// When true, the smart-refresh checkbox is shown and may load as checked.
		/// </summary>
		protected virtual bool IsDetectServerChangesSupported
		{
			get { return false; }
		}

		/// <summary>
		/// An empty result hides lbRefreshNote.
		/// </summary>
		protected virtual string DetectServerChangesRestriction
		{
			get { return string.Empty; }
		}

		#region Overrides

		public override bool CanResetPageDefaults
		{
			get { return true; }
		}

		public override string HelpKeyword
		{
			get { return HelpKeywords.OptionsZalbeLiaGeneral; }
		}

		public override string OptionGroupId
		{
			get { return this.groupId; }
		}

		/// <summary>
		/// Built on first access and kept, so a later change in feature registration does not
		/// change the list.
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				if (this.options == null)
					this.options = GetOptionList();
				return this.options;
			}
		}

		public override bool CustomResetPageDefault
		{
			get { return true; }
		}
		#endregion

		/// <summary>
		/// LoadToControls calls this twice. The second call, with the ZalbeLia group, also re-reads
		/// the shell value, and it reads shellOptionGroup, which must already be set.
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			// The shell group is told apart from the ZalbeLia group by whether it supports this
			// key. LoadToControls passes the shell group first, and this branch returns before
			// anything else is read from it.
			if (group.IsOptionSupported("CheckUpdatesOnStartup"))
			{
				cbCheckUpdatesOnStartup.Checked = (bool)group.GetValue("CheckUpdatesOnStartup");
				return;
			}

			base.UpdateFromGroup(group);
			if (!isStudio)
				cbCheckUpdatesOnStartup.Checked = (bool)shellOptionGroup.GetValue("CheckUpdatesOnStartup");

			// Any group that reaches this point without the update key must be a
			// ZalbeLiaOptionGroup, or this cast throws.
			ZalbeLiaOptionGroup sqlOptionGroup = (ZalbeLiaOptionGroup)group;
			// EnableZalbeLia is static, so it is read from the class rather than from the group
			// instance being edited.
			cbEnableZalbeLia.Checked = ZalbeLiaOptionGroup.EnableZalbeLia;
			if (ServiceManager.Container.IsRegistered<IFeature>("DocumentHistory"))
				cbEnableDocumentHistory.Checked = ServiceManager.Options.GetOptionGroup("RestoreDocuments").GetValue<bool>("RestoreOpenDocuments");
			cbEnableAutoListMembers.Checked = sqlOptionGroup.EnableAutoListMembers;
			// The spin editor accepts 0 to 3000, so a stored value outside that range meets the
			// editor limits.
			seTriggerSuggestion.Value = (decimal)sqlOptionGroup.ListMembersTriggerTime;
			cbEnableAutoParamInfo.Checked = sqlOptionGroup.EnableAutoParameterInfo;

			// The note label shows only when a derived class returns non-empty restriction text.
			cbSmartRefresh.Visible = IsDetectServerChangesSupported;
			lbRefreshNote.Appearance.ImageList = ServiceManager.Images.ImageList;
			lbRefreshNote.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(22);
			lbRefreshNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			lbRefreshNote.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			lbRefreshNote.Text = this.DetectServerChangesRestriction;
			lbRefreshNote.Visible = !string.IsNullOrEmpty(lbRefreshNote.Text);

			// Without the feature, the three checkboxes are forced off, and seRefreshPeriod keeps
			// whatever value it had.
			if (ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache") == false)
			{
				cbEnableHighlight.Checked = false;
				cbSmartRefresh.Checked = false;
				cbAutorefresh.Checked = false;
			}
			else
			{
				cbEnableHighlight.Checked = sqlOptionGroup.EnableHighlightOccurences;
				cbAutorefresh.Checked = sqlOptionGroup.AutoRefresh;
				seRefreshPeriod.Value = (decimal)sqlOptionGroup.AutoRefreshTriggerTime;
				// Checked only when the stored value is true and detection is supported; for
				// example, true with the default false gives unchecked.
				cbSmartRefresh.Checked = sqlOptionGroup.SmartRefresh && this.IsDetectServerChangesSupported;
			}
			cbEnableMemberList.Checked = sqlOptionGroup.EnableMemberList;
			cbEnableParamInfo.Checked = sqlOptionGroup.EnableParameterInfo;
			cbEnableQuickInfo.Checked = sqlOptionGroup.EnableQuickInfo;
			cbEnableSmartTag.Checked = sqlOptionGroup.EnableSmartTag;
			cbEnableSnippets.Checked = sqlOptionGroup.EnableSnippets;
			cbEnableNavigation.Checked = sqlOptionGroup.EnableNavigation;
			// Runs after all values are set, because only cbEnableZalbeLia and cbAutorefresh raise
			// CheckedChanged into it.
			EnableDependentControls();
		}

		/// <summary>
		/// The shell group is loaded first, so its call takes the early-return branch of
		/// UpdateFromGroup.
		/// </summary>
		public override void LoadToControls()
		{
			// The cast throws if the group registered under groupId is not a ZalbeLiaOptionGroup.
			optionGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(this.groupId);
			if (!isStudio)
			{
				shellOptionGroup = ServiceManager.Options.StartEditGroup("Shell");
				UpdateFromGroup(shellOptionGroup);
			}
			UpdateFromGroup(optionGroup);
		}

		/// <summary>
		/// Copies control states into the edit copies. The decimal-to-int casts drop any fraction,
		/// though both spin editors are set to whole numbers.
		/// </summary>
		public override void ApplyChanges()
		{
			// Static property, so this write happens at once and outside the optionGroup edit
			// session.
			ZalbeLiaOptionGroup.EnableZalbeLia = cbEnableZalbeLia.Checked;
			optionGroup.EnableAutoListMembers = cbEnableAutoListMembers.Checked;
			optionGroup.ListMembersTriggerTime = (int)seTriggerSuggestion.Value;
			optionGroup.EnableAutoParameterInfo = cbEnableAutoParamInfo.Checked;
			// Highlighting is saved only when this feature and the auto-refresh feature, which
			// its loading depends on, are both registered.
			if (ServiceManager.Container.IsRegistered<IFeature>("HighlightOccurances")
				&& ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache"))
			{
				optionGroup.EnableHighlightOccurences = cbEnableHighlight.Checked;
			}
			// Without the feature, the group keeps its previously stored refresh values.
			if (ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache"))
			{
				optionGroup.SmartRefresh = cbSmartRefresh.Checked;
				optionGroup.AutoRefresh = cbAutorefresh.Checked;
				optionGroup.AutoRefreshTriggerTime = (int)seRefreshPeriod.Value;
			}
			optionGroup.EnableMemberList = cbEnableMemberList.Checked;
			optionGroup.EnableParameterInfo = cbEnableParamInfo.Checked;
			optionGroup.EnableQuickInfo = cbEnableQuickInfo.Checked;
			optionGroup.EnableSmartTag = cbEnableSmartTag.Checked;
			optionGroup.EnableSnippets = cbEnableSnippets.Checked;
			optionGroup.EnableNavigation = cbEnableNavigation.Checked;
			if (ServiceManager.Container.IsRegistered<IFeature>("DocumentHistory"))
				ServiceManager.Options.SetValue("RestoreDocuments", "RestoreOpenDocuments", cbEnableDocumentHistory.Checked);
			// The ZalbeLia group is committed before the shell group. Document restore is
			// written straight to its own group and needs no edit session here.
			ServiceManager.Options.FinishEditGroup(this.groupId, true);

			// The shell session exists only outside studio mode, so it is committed only then.
			if (!isStudio)
			{
				shellOptionGroup.SetValue("CheckUpdatesOnStartup", cbCheckUpdatesOnStartup.Checked);
				ServiceManager.Options.FinishEditGroup("Shell", true);
			}
		}

		/// <summary>
		/// Writes defaults into the group but does not refresh the controls. It resets every
		/// PageOptions key on the passed group, including "EnableZalbeLia", while the shell reset
		/// uses the field rather than the parameter.
		/// </summary>
		public override void ResetPageToDefault(IOptionGroup optionGroup)
		{
			foreach (string pageOption in this.PageOptions)
				optionGroup.SetValue(pageOption, optionGroup.GetDefaultValue(pageOption));
			if (!isStudio)
				shellOptionGroup.SetValue("CheckUpdatesOnStartup", (bool)shellOptionGroup.GetDefaultValue("CheckUpdatesOnStartup"));
			if (ServiceManager.Container.IsRegistered<IFeature>("DocumentHistory"))
			{
				// This group is fetched directly and written at once, with no edit session.
				IOptionGroup restoreDocumentsOptions = ServiceManager.Options.GetOptionGroup("RestoreDocuments");
				restoreDocumentsOptions.SetValue("RestoreOpenDocuments", restoreDocumentsOptions.GetDefaultValue<bool>("RestoreOpenDocuments"));
			}
		}

		/// <summary>
		/// Closes both sessions with false, so the edits are dropped. The shell session is closed
		/// only when one was opened.
		/// </summary>
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(this.groupId, false);
			if (!isStudio)
				ServiceManager.Options.FinishEditGroup("Shell", false);
		}

		/// <summary>
		/// Wired to CheckedChanged of cbEnableZalbeLia and cbAutorefresh.
		/// </summary>
		private void CheckedChangedHandler(object sender, EventArgs e)
		{
			EnableDependentControls();
		}

		/// <summary>
		/// Example: with cbEnableZalbeLia unchecked, the trigger delay, auto list, auto parameter
		/// info, highlight checkbox and refresh panel are all disabled. seRefreshPeriod still
		/// follows cbAutorefresh, but its parent panel is off.
		/// </summary>
		private void EnableDependentControls()
		{
			lbTriggerSuggestion.Enabled = lbTriggerSuggestionMs.Enabled = seTriggerSuggestion.Enabled =
				cbEnableAutoParamInfo.Enabled = cbEnableAutoListMembers.Enabled = cbEnableZalbeLia.Checked;
			seRefreshPeriod.Enabled = cbAutorefresh.Checked;
			tlpRefresh.Enabled = cbEnableHighlight.Enabled = ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache")
				&& cbEnableZalbeLia.Checked;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
			this.tlpGeneralSettings = new System.Windows.Forms.TableLayoutPanel();
			this.cbCheckUpdatesOnStartup = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableZalbeLia = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableAutoListMembers = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableAutoParamInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableHighlight = new DevExpress.XtraEditors.CheckEdit();
			this.lbTriggerSuggestion = new DevExpress.XtraEditors.LabelControl();
			this.seTriggerSuggestion = new DevExpress.XtraEditors.SpinEdit();
			this.lbTriggerSuggestionMs = new DevExpress.XtraEditors.LabelControl();
			this.ohRefresh = new DevExpress.XtraEditors.LabelControl();
			this.tlpRefresh = new System.Windows.Forms.TableLayoutPanel();
			this.cbSmartRefresh = new DevExpress.XtraEditors.CheckEdit();
			this.lbRefreshNote = new DevExpress.XtraEditors.LabelControl();
			this.cbAutorefresh = new DevExpress.XtraEditors.CheckEdit();
			this.seRefreshPeriod = new DevExpress.XtraEditors.SpinEdit();
			this.lbRefreshPeriodMin = new DevExpress.XtraEditors.LabelControl();
			this.tlpTestOptions = new System.Windows.Forms.TableLayoutPanel();
			this.ohTestOptions = new DevExpress.XtraEditors.LabelControl();
			this.cbEnableDocumentHistory = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableMemberList = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableParamInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableQuickInfo = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableSmartTag = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableSnippets = new DevExpress.XtraEditors.CheckEdit();
			this.cbEnableNavigation = new DevExpress.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.tlpGeneralSettings.SuspendLayout();
			this.tlpRefresh.SuspendLayout();
			this.tlpTestOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.tlpGeneralSettings, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.ohRefresh, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.tlpRefresh, 1, 3);
			this.tableLayoutPanel.Controls.Add(this.tlpTestOptions, 0, 4);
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
			this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGeneralSettings.Controls.Add(this.cbCheckUpdatesOnStartup, 0, 0);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableDocumentHistory, 0, 1);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableZalbeLia, 0, 2);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoListMembers, 0, 3);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoParamInfo, 0, 4);
			this.tlpGeneralSettings.Controls.Add(this.cbEnableHighlight, 0, 5);
			this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestion, 0, 6);
			this.tlpGeneralSettings.Controls.Add(this.seTriggerSuggestion, 1, 6);
			this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestionMs, 2, 6);
			this.tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(8, 2, 0, 0);
			this.tlpGeneralSettings.Name = "tlpGeneralSettings";
			this.tlpGeneralSettings.RowCount = 7;
			this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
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
			// cbEnableDocumentHistory
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableDocumentHistory, 3);
			this.cbEnableDocumentHistory.Name = "cbEnableDocumentHistory";
			this.cbEnableDocumentHistory.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.cbEnableDocumentHistory.Properties.AutoWidth = true;
			this.cbEnableDocumentHistory.TabIndex = 4;
			this.cbEnableDocumentHistory.Text = "Enable &documents restore";
			// 
			// cbEnableZalbeLia
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableZalbeLia, 3);
			this.cbEnableZalbeLia.Name = "cbEnableZalbeLia";
			this.cbEnableZalbeLia.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.cbEnableZalbeLia.Properties.AutoWidth = true;
			this.cbEnableZalbeLia.TabIndex = 5;
			this.cbEnableZalbeLia.Text = "&Enable ZalbeLia";
			this.cbEnableZalbeLia.CheckedChanged += new System.EventHandler(this.CheckedChangedHandler);
			// 
			// cbEnableAutoListMembers
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoListMembers, 3);
			this.cbEnableAutoListMembers.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.cbEnableAutoListMembers.Name = "cbEnableAutoListMembers";
			this.cbEnableAutoListMembers.Properties.AutoWidth = true;
			this.cbEnableAutoListMembers.TabIndex = 6;
			this.cbEnableAutoListMembers.Text = "Auto &List Members";
			// 
			// cbEnableAutoParamInfo
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoParamInfo, 3);
			this.cbEnableAutoParamInfo.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.cbEnableAutoParamInfo.Name = "cbEnableAutoParamInfo";
			this.cbEnableAutoParamInfo.Properties.AutoWidth = true;
			this.cbEnableAutoParamInfo.TabIndex = 7;
			this.cbEnableAutoParamInfo.Text = "Auto &Parameter Info";
			// 
			// cbEnableHighlight
			// 
			this.tlpGeneralSettings.SetColumnSpan(this.cbEnableHighlight, 3);
			this.cbEnableHighlight.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.cbEnableHighlight.Name = "cbEnableHighlight";
			this.cbEnableHighlight.Properties.AutoWidth = true;
			this.cbEnableHighlight.TabIndex = 8;
			this.cbEnableHighlight.Text = "&Highlight Occurrences";
			// 
			// lbTriggerSuggestion
			// 
			this.lbTriggerSuggestion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbTriggerSuggestion.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.lbTriggerSuggestion.Name = "lbTriggerSuggestion";
			this.lbTriggerSuggestion.TabIndex = 9;
			this.lbTriggerSuggestion.Text = "&Automatically trigger after";
			// 
			// seTriggerSuggestion
			// 
			this.seTriggerSuggestion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.seTriggerSuggestion.Name = "seTriggerSuggestion";
			this.seTriggerSuggestion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.seTriggerSuggestion.Properties.IsFloatValue = false;
			this.seTriggerSuggestion.Properties.Mask.EditMask = "###0;";
			this.seTriggerSuggestion.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.seTriggerSuggestion.Properties.Mask.ShowPlaceHolders = false;
			this.seTriggerSuggestion.Properties.MaxValue = new decimal(new int[] {
            3000,
            0,
            0,
            0});
			this.seTriggerSuggestion.Properties.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.seTriggerSuggestion.Properties.ValidateOnEnterKey = true;
			this.seTriggerSuggestion.Size = new System.Drawing.Size(55, 22);
			this.seTriggerSuggestion.TabIndex = 10;
			// 
			// lbTriggerSuggestionMs
			// 
			this.lbTriggerSuggestionMs.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbTriggerSuggestionMs.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.lbTriggerSuggestionMs.Name = "lbTriggerSuggestionMs";
			this.lbTriggerSuggestionMs.TabStop = false;
			this.lbTriggerSuggestionMs.Text = "ms";
			// 
			// ohRefresh
			// 
			this.tableLayoutPanel.SetColumnSpan(this.ohRefresh, 2);
			this.ohRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ohRefresh.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.ohRefresh.LineVisible = true;
			this.ohRefresh.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
			this.ohRefresh.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			this.ohRefresh.Name = "ohGeneralSettings";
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
			this.tlpRefresh.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.tlpRefresh.Name = "tlpRefresh";
			this.tlpRefresh.RowCount = 3;
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRefresh.TabIndex = 12;
			// 
			// cbAutorefresh
			// 
			this.cbAutorefresh.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cbAutorefresh.Name = "cbAutorefresh";
			this.cbAutorefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.cbAutorefresh.Properties.AutoWidth = true;
			this.cbAutorefresh.TabIndex = 13;
			this.cbAutorefresh.Text = "Automatically &refresh local cache every";
			this.cbAutorefresh.CheckedChanged += new System.EventHandler(this.CheckedChangedHandler);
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
			this.seRefreshPeriod.Properties.IsFloatValue = false;
			this.seRefreshPeriod.Properties.ValidateOnEnterKey = true;
			this.seRefreshPeriod.Size = new System.Drawing.Size(45, 22);
			this.seRefreshPeriod.TabIndex = 14;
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
			this.cbSmartRefresh.TabIndex = 15;
			this.cbSmartRefresh.Text = "&Detect changes on a server before refreshing local cache";
			// 
			// lbRefreshNote
			// 
			this.tlpRefresh.SetColumnSpan(this.lbRefreshNote, 3);
			this.lbRefreshNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbRefreshNote.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
			this.lbRefreshNote.Name = "lbRefreshNote";
			this.lbRefreshNote.TabIndex = 16;
			// 
			// tlpTestOptions
			// 
			this.tableLayoutPanel.SetColumnSpan(this.tlpTestOptions, 2);
			this.tlpTestOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tlpTestOptions.AutoSize = true;
			this.tlpTestOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpTestOptions.ColumnCount = 2;
			this.tlpTestOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpTestOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpTestOptions.Controls.Add(this.ohTestOptions, 0, 0);
			this.tlpTestOptions.Controls.Add(this.cbEnableMemberList, 0, 1);
			this.tlpTestOptions.Controls.Add(this.cbEnableParamInfo, 0, 2);
			this.tlpTestOptions.Controls.Add(this.cbEnableQuickInfo, 0, 3);
			this.tlpTestOptions.Controls.Add(this.cbEnableNavigation, 1, 1);
			this.tlpTestOptions.Controls.Add(this.cbEnableSnippets, 1, 2);
			this.tlpTestOptions.Controls.Add(this.cbEnableSmartTag, 1, 3);
			this.tlpTestOptions.Margin = new System.Windows.Forms.Padding(4, 0, 0, 8);
			this.tlpTestOptions.Name = "pnTestOptions";
			this.tlpTestOptions.RowCount = 4;
			this.tlpTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpTestOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpTestOptions.TabIndex = 17;
			// 
			// ohTestOptions
			// 
			this.tlpTestOptions.SetColumnSpan(this.ohTestOptions, 2);
			this.ohTestOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
			this.tlpTestOptions.ResumeLayout(false);
			this.tlpTestOptions.PerformLayout();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.seRefreshPeriod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

		/// <summary>
		/// Runs before the studio branch in the constructor, which replaces one of these texts.
		/// </summary>
		private void InitializeStrings()
		{
			cbCheckUpdatesOnStartup.Text = ZalbeLiaRes.GeneralOptionPage_cbCheckUpdatesOnStartup_Text;
			cbEnableZalbeLia.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableZalbeLia_Text;
			cbEnableAutoListMembers.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableAutoListMembers_Text;
			cbEnableAutoParamInfo.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableAutoParamInfo_Text;
			cbEnableHighlight.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableHighlight_Text;
			lbTriggerSuggestion.Text = ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestion_Text;
			lbTriggerSuggestionMs.Text = ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestionMs_Text;
			cbSmartRefresh.Text = ZalbeLiaRes.GeneralOptionPage_cbSmartRefresh_Text;
			cbAutorefresh.Text = ZalbeLiaRes.GeneralOptionPage_cbAutorefresh_Text;
			lbRefreshPeriodMin.Text = ZalbeLiaRes.GeneralOptionPage_lbRefreshPeriodMin_Text;
			cbEnableMemberList.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableMemberList_Text;
			cbEnableParamInfo.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableParamInfo_Text;
			cbEnableQuickInfo.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableQuickInfo_Text;
			cbEnableSmartTag.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableSmartTag_Text;
			cbEnableSnippets.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableSnippets_Text;
			cbEnableNavigation.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableNavigation_Text;
			ohGeneralSettings.Text = ZalbeLiaRes.GeneralOptionPage_ohGeneralSettings_Text;
			ohRefresh.Text = ZalbeLiaRes.GeneralOptionPage_ohRefresh_Text;
			ohTestOptions.Text = ZalbeLiaRes.GeneralOptionPage_ohTestOptions_Text;
			cbEnableDocumentHistory.Text = ZalbeLiaRes.GeneralOptionPage_cbEnableDocumentHistory_Text;
		}
	}
}
