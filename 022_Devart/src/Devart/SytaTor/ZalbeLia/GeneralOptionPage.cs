/*
 * An options page that shows settings from an editable option group in check boxes and a spin
 * editor, and writes them back. LoadToControls opens the group named by the page's group id for
 * editing, plus the "Shell" group in add-in mode, and fills the controls through UpdateFromGroup.
 * ApplyChanges copies the control values into those groups and commits them. DiscardChanges closes
 * the same edits without committing. Feature checks through ServiceManager.Features decide which
 * controls are shown, enabled or saved, and the code-completion check box enables or disables the
 * controls that depend on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using Devart.Shell.Controls;


namespace Devart.SytaTor.ZalbeLia
{
    public class GeneralOptionPage : BaseOptionsControl
    {
        /// <summary>
        /// Id of the option group this page edits. Only the string constructor sets it, so a page
        /// built with the parameterless constructor keeps it null.
        /// </summary>
        readonly string optionGroupId;
        /// <summary>
        /// Group opened by LoadToControls and written by ApplyChanges, so LoadToControls must run
        /// before ApplyChanges.
        /// </summary>
        ZalbeLiaOptionGroup _optionsGroup;
        /// <summary>
        /// The "Shell" group, assigned only in add-in mode by LoadToControls. Every member that
        /// reads it checks IsAddIn first.
        /// </summary>
        IOptionGroup _otherOptionGroup;

        /// <summary>
        /// Builds the controls, then overwrites their designer captions with resource strings, then
        /// applies the add-in visibility rules.
        /// </summary>
        public GeneralOptionPage()
        {
            InitializeComponent();
            InitializeLocalization();

            if (ServiceManager.Features.IsAvailable("Analytics"))
            {
                // InitializeComponent creates cbEnableAnalytics but never places it in a panel, so
                // the box is part of the layout only when the "Analytics" feature exists. It goes
                // in row 7 and spans all three columns.
                tlpGeneralSettings.Controls.Add(cbEnableAnalytics, 0, 7);
                tlpGeneralSettings.SetColumnSpan(cbEnableAnalytics, 3);
            }
            UpdateAddInElements();
        }

        /// <summary>
        /// Chaining to this() runs the full control setup first, so UpdateAddInElements ends up
        /// running twice on this path.
        /// </summary>
        public GeneralOptionPage(string group) : this()
        {
            this.optionGroupId = group;

            if (!IsDocumentHistoryAvailable)
            {
                // The chained assignment sets Enabled to false and then Checked to false.
                // IsDocumentHistoryAvailable returns false in this class, so this branch runs
                // unless a derived page overrides it.
                cbEnableDocumentHistory.Checked = cbEnableDocumentHistory.Enabled = false;
            }

            if (!ServiceManager.Features.IsAvailable("Autotest"))
            {
                // Hides the test-options header and panel. UpdateFromGroup still fills these boxes
                // and ApplyChanges still saves them.
                ohTestOptions.Visible = false;
                tlpTestOptions.Visible = false;
            }
            UpdateAddInElements();
        }

        /// <summary>
        /// Outside add-in mode it swaps the code-completion text and hides the update,
        /// document-restore and analytics boxes. In add-in mode it only makes the document-restore
        /// box visible.
        /// </summary>
        private void UpdateAddInElements()
        {
            if (IsAddIn)
            {
                cbEnableDocumentHistory.Visible = true;
            }
            else
            {
                cbEnableZalbeLia.Text = ZalbeLiaSR.ZalbeLiaOptionPage_EnableCodeCompeltionText;
                cbCheckUpdatesOnStartup.Visible = false;
                cbEnableDocumentHistory.Visible = false;
                cbEnableAnalytics.Visible = false;
            }
        }

        /// <summary>
        /// Lazily filled cache for PageOptions.
        /// </summary>
        private IEnumerable<string> _pageOptions;

        public override bool HasRestrictions
        {
            get
            {
                // if HighlightOccurances feature is not supported, then we show the checkbox for Highlight Occurances but disable it
                return !ServiceManager.Features.IsAvailable("HighlightOccurances");
            }
        }


        /// <summary>
        /// Queried fresh on every access rather than stored.
        /// </summary>
        protected bool IsAddIn
        {
            get
            {
                return ServiceManager.Features.IsAvailable("ZalbeLiaAddin");
            }
        }

        /// <summary>
        /// False here; a derived page overrides it to load, save and reset the
        /// "RestoreOpenDocuments" option.
        /// </summary>
        protected virtual bool IsDocumentHistoryAvailable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the option names that ResetPageToDefault resets, eleven in all.
        /// "EnableHighlightOccurences" is an option key and is spelled differently from the
        /// "HighlightOccurances" feature key used elsewhere.
        /// </summary>
        private IEnumerable<string> GetPageOptions()
        {
            var options = new List<string>()
            {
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
                "EnableNavigation"
            };
            return options;
        }

        /// <summary>
        /// Defaults for derived pages: false here and an empty string below.
        /// </summary>
        protected virtual bool IsDetectServerChangesSupported
        {
            get
            {
                return false;
            }
        }

        protected virtual string DetectServerChangesRestriction
        {
            get
            {
                return String.Empty;
            }
        }

        public override bool CanResetPageDefaults => true;

        public override string HelpKeyword => U3FA.OptionsPageKeys.General;

        public override string OptionGroupId
        {
            get { return optionGroupId; }
        }

        public override IEnumerable<string> PageOptions
        {
            get
            {
                // Builds the list on first access and returns the same instance afterwards.
                if (_pageOptions != null)
                    return _pageOptions;
                else
                    return _pageOptions = GetPageOptions();
            }
        }

        public override bool CustomResetPageDefault
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// When called with the "Shell" group (it supports CheckUpdatesOnStartup) only that
        /// checkbox is set and the method returns early; every other group is treated as the
        /// completion group and cast to ZalbeLiaOptionGroup, so a different group would throw
        /// here.
        /// </summary>
        public override void UpdateFromGroup(IOptionGroup group)
        {
            // Only the Shell group supports "CheckUpdatesOnStartup", so this test tells it apart
            // from the completion group.
            if (group.IsOptionSupported("CheckUpdatesOnStartup"))
            {
                cbCheckUpdatesOnStartup.Checked = (bool)group.GetValue("CheckUpdatesOnStartup");
                return;
            }

            base.UpdateFromGroup(group);

            // In add-in mode LoadToControls has already assigned _otherOptionGroup before this
            // call, so the read is valid as long as that order holds.
            if (IsAddIn)
            {
                cbCheckUpdatesOnStartup.Checked = (bool)_otherOptionGroup.GetValue("CheckUpdatesOnStartup");
                if (_otherOptionGroup.IsOptionSupported("AnalyticsEnabled"))
                {
                    cbEnableAnalytics.Checked = (bool)_otherOptionGroup.GetValue("AnalyticsEnabled");
                }
            }

            // Throws InvalidCastException for any group that is neither the Shell group nor a
            // ZalbeLiaOptionGroup.
            ZalbeLiaOptionGroup codeCompletionGroup = (ZalbeLiaOptionGroup)group;

            // EnableZalbeLia is a static member, so this setting is shared by every instance
            // rather than stored in the group being edited.
            cbEnableZalbeLia.Checked = ZalbeLiaOptionGroup.EnableZalbeLia;
            if (IsDocumentHistoryAvailable)
            {
                cbEnableDocumentHistory.Checked = ServiceManager.Options.GetOptionGroup("RestoreDocuments").GetValue<bool>("RestoreOpenDocuments");
            }
            cbEnableAutoListMembers.Checked = codeCompletionGroup.EnableAutoListMembers;
            seTriggerSuggestion.Value = codeCompletionGroup.ListMembersTriggerTime;
            cbEnableAutoParamInfo.Checked = codeCompletionGroup.EnableAutoParameterInfo;
            // Without the feature, the box shows unchecked whatever is stored. ApplyChanges then
            // skips writing it, so the stored value survives.
            if (!ServiceManager.Features.IsAvailable("HighlightOccurances"))
            {
                cbEnableHighlight.Checked = false;
            }
            else
            {
                cbEnableHighlight.Checked = codeCompletionGroup.EnableHighlightOccurences;
            }
            cbEnableMemberList.Checked = codeCompletionGroup.EnableMemberList;
            cbEnableParamInfo.Checked = codeCompletionGroup.EnableParameterInfo;
            cbEnableQuickInfo.Checked = codeCompletionGroup.EnableQuickInfo;
            cbEnableSmartTag.Checked = codeCompletionGroup.EnableSmartTag;
            cbEnableSnippets.Checked = codeCompletionGroup.EnableSnippets;
            cbEnableNavigation.Checked = codeCompletionGroup.EnableNavigation;

            // Setting Checked to an unchanged value raises no CheckedChanged event, so dependent
            // enabled states are refreshed explicitly here.
            OnEnableZalbeLiaCheckedChanged();
        }


        /// <summary>
        /// The Shell group is loaded first because UpdateFromGroup on the completion group reads
        /// _otherOptionGroup in add-in mode. In the reverse order it would be null.
        /// </summary>
        public override void LoadToControls()
        {
            // The cast fails if the id names a group that is not a ZalbeLiaOptionGroup.
            _optionsGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(optionGroupId);
            if (IsAddIn)
            {
                _otherOptionGroup = ServiceManager.Options.StartEditGroup("Shell");
                this.UpdateFromGroup(_otherOptionGroup);
            }
            this.UpdateFromGroup(_optionsGroup);
        }

        public override void ApplyChanges()
        {
            // Static, so the value applies across all instances rather than only to _optionsGroup.
            ZalbeLiaOptionGroup.EnableZalbeLia = cbEnableZalbeLia.Checked;
            _optionsGroup.EnableAutoListMembers = cbEnableAutoListMembers.Checked;
            // The spin editor holds a decimal. Its integer mask and 3000 maximum keep the int cast
            // in range; for example, 250 is stored as 250.
            _optionsGroup.ListMembersTriggerTime = (int)seTriggerSuggestion.Value;
            _optionsGroup.EnableAutoParameterInfo = cbEnableAutoParamInfo.Checked;
            // Skips the write when the feature is missing, since the box was forced unchecked on
            // load.
            if (ServiceManager.Features.IsAvailable("HighlightOccurances"))
            {
                _optionsGroup.EnableHighlightOccurences = cbEnableHighlight.Checked;
            }

            _optionsGroup.EnableMemberList = cbEnableMemberList.Checked;
            _optionsGroup.EnableParameterInfo = cbEnableParamInfo.Checked;
            _optionsGroup.EnableQuickInfo = cbEnableQuickInfo.Checked;
            _optionsGroup.EnableSmartTag = cbEnableSmartTag.Checked;
            _optionsGroup.EnableSnippets = cbEnableSnippets.Checked;
            _optionsGroup.EnableNavigation = cbEnableNavigation.Checked;

            if (IsDocumentHistoryAvailable)
            {
                ServiceManager.Options.SetValue("RestoreDocuments", "RestoreOpenDocuments", cbEnableDocumentHistory.Checked);
            }

            // Commits the completion group first. In add-in mode the Shell group is committed
            // after its own values are set.
            ServiceManager.Options.FinishEditGroup(optionGroupId, true);

            if (IsAddIn)
            {
                if (_otherOptionGroup.IsOptionSupported("AnalyticsEnabled"))
                {
                    _otherOptionGroup.SetValue("AnalyticsEnabled", cbEnableAnalytics.Checked);
                }
                _otherOptionGroup.SetValue("CheckUpdatesOnStartup", cbCheckUpdatesOnStartup.Checked);
                ServiceManager.Options.FinishEditGroup("Shell", true);
            }
        }

        /// <summary>
        /// Writes defaults into the given group and the related groups, not into the controls. In
        /// add-in mode the Shell defaults go to _otherOptionGroup, so LoadToControls must have run
        /// first.
        /// </summary>
        public override void ResetPageToDefault(IOptionGroup optionGroup)
        {
            foreach (string optionName in this.PageOptions)
            {
                // Each option name from PageOptions is set to that group's own default value.
                optionGroup.SetValue(optionName, optionGroup.GetDefaultValue(optionName));
            }

            if (IsAddIn)
            {
                _otherOptionGroup.SetValue("CheckUpdatesOnStartup", (bool)_otherOptionGroup.GetDefaultValue("CheckUpdatesOnStartup"));
                if (_otherOptionGroup.IsOptionSupported("AnalyticsEnabled"))
                {
                    _otherOptionGroup.SetValue("AnalyticsEnabled", (bool)_otherOptionGroup.GetDefaultValue("AnalyticsEnabled"));
                }
            }

            if (IsDocumentHistoryAvailable)
            {
                IOptionGroup documentGroup = ServiceManager.Options.GetOptionGroup("RestoreDocuments");
                documentGroup.SetValue("RestoreOpenDocuments", documentGroup.GetDefaultValue<bool>("RestoreOpenDocuments"));
            }
        }

        /// <summary>
        /// Closes the same edits that LoadToControls opened, passing false so nothing is committed.
        /// </summary>
        public override void DiscardChanges()
        {
            base.DiscardChanges();

            ServiceManager.Options.FinishEditGroup(optionGroupId, false);
            if (IsAddIn)
            {
                ServiceManager.Options.FinishEditGroup("Shell", false);
            }
        }

        /// <summary>
        /// CheckedChanged handler for cbEnableZalbeLia; it forwards to the overload that takes no
        /// arguments.
        /// </summary>
        private void OnEnableZalbeLiaCheckedChanged(object sender, EventArgs e)
        {
            OnEnableZalbeLiaCheckedChanged();
        }

        /// <summary>
        /// Unchecking code completion disables auto list members, the trigger label, spin editor
        /// and "ms" label, and auto parameter info. Highlight stays enabled only when the feature
        /// exists and the box is checked.
        /// </summary>
        private void OnEnableZalbeLiaCheckedChanged()
        {
            cbEnableAutoListMembers.Enabled = lbTriggerSuggestion.Enabled = seTriggerSuggestion.Enabled = lbTriggerSuggestionMs.Enabled = cbEnableAutoParamInfo.Enabled = cbEnableZalbeLia.Checked;

            cbEnableHighlight.Enabled = ServiceManager.Features.IsAvailable("HighlightOccurances") && cbEnableZalbeLia.Checked;
        }

        /// <summary>
        /// components is never assigned in this class, so the null check lets disposal go straight
        /// to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer layout. An outer one-column table stacks the general header, the general panel,
        /// the test header and the test panel. The general panel has three columns, and row 6 holds
        /// the trigger label, the spin editor (0–3000, integer mask) and the "ms" label.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.ohGeneralSettings = new LabelControl();
            this.tlpGeneralSettings = new TableLayoutPanel();
            this.cbCheckUpdatesOnStartup = new CheckEdit();
            this.cbEnableDocumentHistory = new CheckEdit();
            this.cbEnableAnalytics = new CheckEdit();
            this.cbEnableZalbeLia = new CheckEdit();
            this.cbEnableAutoListMembers = new CheckEdit();
            this.cbEnableAutoParamInfo = new CheckEdit();
            this.cbEnableHighlight = new CheckEdit();
            this.lbTriggerSuggestion = new LabelControl();
            this.seTriggerSuggestion = new SpinEdit();
            this.lbTriggerSuggestionMs = new LabelControl();
            this.ohTestOptions = new LabelControl();
            this.tlpTestOptions = new TableLayoutPanel();
            this.cbEnableMemberList = new CheckEdit();
            this.cbEnableParamInfo = new CheckEdit();
            this.cbEnableQuickInfo = new CheckEdit();
            this.cbEnableNavigation = new CheckEdit();
            this.cbEnableSnippets = new CheckEdit();
            this.cbEnableSmartTag = new CheckEdit();
            this.tableLayoutPanel.SuspendLayout();
            this.tlpGeneralSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbCheckUpdatesOnStartup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableDocumentHistory.Properties)).BeginInit();
            ((ISupportInitialize)this.cbEnableAnalytics.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableZalbeLia.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoListMembers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoParamInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableHighlight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion.Properties)).BeginInit();
            this.tlpTestOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableMemberList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableParamInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableQuickInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNavigation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSnippets.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSmartTag.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tlpGeneralSettings, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.ohTestOptions, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.tlpTestOptions, 0, 3);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new Padding(0, 0, 0, 8);
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(539, 406);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // ohGeneralSettings
            // 
            this.ohGeneralSettings.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.ohGeneralSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ohGeneralSettings.Appearance.Options.UseFont = true;
            this.ohGeneralSettings.AutoSizeMode = LabelAutoSizeMode.None;
            this.ohGeneralSettings.LineLocation = LineLocation.Right;
            this.ohGeneralSettings.LineVisible = true;
            this.ohGeneralSettings.Location = new System.Drawing.Point(0, 0);
            this.ohGeneralSettings.Margin = new Padding(0, 0, 0, 6);
            this.ohGeneralSettings.Name = "ohGeneralSettings";
            this.ohGeneralSettings.Size = new System.Drawing.Size(539, 13);
            this.ohGeneralSettings.TabIndex = 1;
            this.ohGeneralSettings.Text = "General";
            // 
            // tlpGeneralSettings
            // 
            this.tlpGeneralSettings.AutoSize = true;
            this.tlpGeneralSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpGeneralSettings.ColumnCount = 3;
            this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle());
            this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle());
            this.tlpGeneralSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpGeneralSettings.Controls.Add(this.cbCheckUpdatesOnStartup, 0, 0);
            this.tlpGeneralSettings.Controls.Add(this.cbEnableDocumentHistory, 0, 1);
            this.tlpGeneralSettings.Controls.Add(this.cbEnableZalbeLia, 0, 2);
            this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoListMembers, 0, 3);
            this.tlpGeneralSettings.Controls.Add(this.cbEnableAutoParamInfo, 0, 4);
            this.tlpGeneralSettings.Controls.Add(this.cbEnableHighlight, 0, 5);
            this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestion, 0, 6);
            this.tlpGeneralSettings.Controls.Add(this.seTriggerSuggestion, 1, 6);
            this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestionMs, 2, 6);
            this.tlpGeneralSettings.Location = new System.Drawing.Point(8, 19);
            this.tlpGeneralSettings.Margin = new Padding(8, 0, 0, 0);
            this.tlpGeneralSettings.Name = "tlpGeneralSettings";
            this.tlpGeneralSettings.RowCount = 8;
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new RowStyle());
            this.tlpGeneralSettings.Size = new System.Drawing.Size(209, 182);
            this.tlpGeneralSettings.TabIndex = 2;
            // 
            // cbCheckUpdatesOnStartup
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbCheckUpdatesOnStartup, 3);
            this.cbCheckUpdatesOnStartup.Location = new System.Drawing.Point(0, 0);
            this.cbCheckUpdatesOnStartup.Margin = new Padding(0, 0, 0, 8);
            this.cbCheckUpdatesOnStartup.Name = "cbCheckUpdatesOnStartup";
            this.cbCheckUpdatesOnStartup.Properties.AutoWidth = true;
            this.cbCheckUpdatesOnStartup.Properties.Caption = "Check for &updates at startup once a week";
            this.cbCheckUpdatesOnStartup.Size = new System.Drawing.Size(209, 19);
            this.cbCheckUpdatesOnStartup.TabIndex = 3;
            // 
            // cbEnableDocumentHistory
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableDocumentHistory, 3);
            this.cbEnableDocumentHistory.Location = new System.Drawing.Point(0, 27);
            this.cbEnableDocumentHistory.Margin = new Padding(0, 0, 0, 8);
            this.cbEnableDocumentHistory.Name = "cbEnableDocumentHistory";
            this.cbEnableDocumentHistory.Properties.AutoWidth = true;
            this.cbEnableDocumentHistory.Properties.Caption = "Enable &document restoring";
            this.cbEnableDocumentHistory.Size = new System.Drawing.Size(147, 19);
            this.cbEnableDocumentHistory.TabIndex = 4;
            // 
            // cbEnableZalbeLia
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableZalbeLia, 3);
            this.cbEnableZalbeLia.Location = new System.Drawing.Point(0, 54);
            this.cbEnableZalbeLia.Margin = new Padding(0, 0, 0, 8);
            this.cbEnableZalbeLia.Name = "cbEnableZalbeLia";
            this.cbEnableZalbeLia.Properties.AutoWidth = true;
            this.cbEnableZalbeLia.Properties.Caption = "&Enable code completion";
            this.cbEnableZalbeLia.Size = new System.Drawing.Size(126, 19);
            this.cbEnableZalbeLia.TabIndex = 5;
            this.cbEnableZalbeLia.CheckedChanged += new EventHandler(this.OnEnableZalbeLiaCheckedChanged);
            // 
            // cbEnableAutoListMembers
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoListMembers, 3);
            this.cbEnableAutoListMembers.Location = new System.Drawing.Point(16, 81);
            this.cbEnableAutoListMembers.Margin = new Padding(16, 0, 0, 8);
            this.cbEnableAutoListMembers.Name = "cbEnableAutoListMembers";
            this.cbEnableAutoListMembers.Properties.AutoWidth = true;
            this.cbEnableAutoListMembers.Properties.Caption = "Auto &List Members";
            this.cbEnableAutoListMembers.Size = new System.Drawing.Size(110, 19);
            this.cbEnableAutoListMembers.TabIndex = 6;
            // 
            // cbEnableAutoParamInfo
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableAutoParamInfo, 3);
            this.cbEnableAutoParamInfo.Location = new System.Drawing.Point(16, 108);
            this.cbEnableAutoParamInfo.Margin = new Padding(16, 0, 0, 8);
            this.cbEnableAutoParamInfo.Name = "cbEnableAutoParamInfo";
            this.cbEnableAutoParamInfo.Properties.AutoWidth = true;
            this.cbEnableAutoParamInfo.Properties.Caption = "Auto &Parameter Info";
            this.cbEnableAutoParamInfo.Size = new System.Drawing.Size(121, 19);
            this.cbEnableAutoParamInfo.TabIndex = 7;
            // 
            // cbEnableHighlight
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableHighlight, 3);
            this.cbEnableHighlight.Location = new System.Drawing.Point(16, 135);
            this.cbEnableHighlight.Margin = new Padding(16, 0, 0, 8);
            this.cbEnableHighlight.Name = "cbEnableHighlight";
            this.cbEnableHighlight.Properties.AutoWidth = true;
            this.cbEnableHighlight.Properties.Caption = "&Highlight Occurrences";
            this.cbEnableHighlight.Size = new System.Drawing.Size(126, 19);
            this.cbEnableHighlight.TabIndex = 8;
            // 
            // lbTriggerSuggestion
            // 
            this.lbTriggerSuggestion.Anchor = ((AnchorStyles)((AnchorStyles.Left)));
            this.lbTriggerSuggestion.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbTriggerSuggestion.Location = new System.Drawing.Point(0, 165);
            this.lbTriggerSuggestion.Margin = new Padding(0);
            this.lbTriggerSuggestion.Name = "lbTriggerSuggestion";
            this.lbTriggerSuggestion.Size = new System.Drawing.Size(126, 13);
            this.lbTriggerSuggestion.TabIndex = 9;
            this.lbTriggerSuggestion.Text = "&Automatically trigger after";
            // 
            // seTriggerSuggestion
            // 
            this.seTriggerSuggestion.EditValue = new decimal(new int[] { 0, 0, 0, 0});
            this.seTriggerSuggestion.Location = new System.Drawing.Point(130, 162);
            this.seTriggerSuggestion.Margin = new Padding(4, 0, 4, 0);
            this.seTriggerSuggestion.Name = "seTriggerSuggestion";
            this.seTriggerSuggestion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton()});
            this.seTriggerSuggestion.Properties.IsFloatValue = false;
            this.seTriggerSuggestion.Properties.Mask.EditMask = "###0;";
            this.seTriggerSuggestion.Properties.Mask.ShowPlaceHolders = false;
            this.seTriggerSuggestion.Properties.MaxValue = 3000M;
            this.seTriggerSuggestion.Properties.ValidateOnEnterKey = true;
            this.seTriggerSuggestion.Size = new System.Drawing.Size(55, 20);
            this.seTriggerSuggestion.TabIndex = 10;
            // 
            // lbTriggerSuggestionMs
            // 
            this.lbTriggerSuggestionMs.Anchor = ((AnchorStyles)((AnchorStyles.Left)));
            this.lbTriggerSuggestionMs.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbTriggerSuggestionMs.Location = new System.Drawing.Point(189, 165);
            this.lbTriggerSuggestionMs.Margin = new Padding(0);
            this.lbTriggerSuggestionMs.Name = "lbTriggerSuggestionMs";
            this.lbTriggerSuggestionMs.Size = new System.Drawing.Size(13, 13);
            this.lbTriggerSuggestionMs.TabIndex = 11;
            this.lbTriggerSuggestionMs.Text = "ms";
            // 
            // cbEnableAnalytics
            // 
            this.cbEnableAnalytics.Location = new System.Drawing.Point(0, 295);
            this.cbEnableAnalytics.Margin = new Padding(0, 8, 0, 8);
            this.cbEnableAnalytics.Name = "cbEnableAnalytics";
            this.cbEnableAnalytics.Properties.AutoWidth = true;
            this.cbEnableAnalytics.Properties.Caption = "&Allow sending anonymous usage statistics. It helps us improve the product";
            this.cbEnableAnalytics.Size = new System.Drawing.Size(352, 19);
            this.cbEnableAnalytics.TabIndex = 11;
            // 
            // ohTestOptions
            // 
            this.ohTestOptions.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.ohTestOptions.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ohTestOptions.Appearance.Options.UseFont = true;
            this.ohTestOptions.AutoSizeMode = LabelAutoSizeMode.None;
            this.ohTestOptions.LineLocation = LineLocation.Right;
            this.ohTestOptions.LineVisible = true;
            this.ohTestOptions.Location = new System.Drawing.Point(0, 217);
            this.ohTestOptions.Margin = new Padding(0, 16, 0, 8);
            this.ohTestOptions.Name = "ohTestOptions";
            this.ohTestOptions.Size = new System.Drawing.Size(539, 13);
            this.ohTestOptions.TabIndex = 0;
            this.ohTestOptions.Text = "Test Options";
            // 
            // tlpTestOptions
            // 
            this.tlpTestOptions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tlpTestOptions.AutoSize = true;
            this.tlpTestOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpTestOptions.ColumnCount = 2;
            this.tlpTestOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpTestOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpTestOptions.Controls.Add(this.cbEnableMemberList, 0, 0);
            this.tlpTestOptions.Controls.Add(this.cbEnableParamInfo, 0, 1);
            this.tlpTestOptions.Controls.Add(this.cbEnableQuickInfo, 0, 2);
            this.tlpTestOptions.Controls.Add(this.cbEnableNavigation, 1, 0);
            this.tlpTestOptions.Controls.Add(this.cbEnableSnippets, 1, 1);
            this.tlpTestOptions.Controls.Add(this.cbEnableSmartTag, 1, 2);
            this.tlpTestOptions.Location = new System.Drawing.Point(8, 238);
            this.tlpTestOptions.Margin = new Padding(8, 0, 0, 0);
            this.tlpTestOptions.Name = "tlpTestOptions";
            this.tlpTestOptions.RowCount = 3;
            this.tlpTestOptions.RowStyles.Add(new RowStyle());
            this.tlpTestOptions.RowStyles.Add(new RowStyle());
            this.tlpTestOptions.RowStyles.Add(new RowStyle());
            this.tlpTestOptions.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tlpTestOptions.Size = new System.Drawing.Size(531, 160);
            this.tlpTestOptions.TabIndex = 17;
            // 
            // cbEnableMemberList
            // 
            this.cbEnableMemberList.Location = new System.Drawing.Point(0, 0);
            this.cbEnableMemberList.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableMemberList.Name = "cbEnableMemberList";
            this.cbEnableMemberList.Properties.AutoWidth = true;
            this.cbEnableMemberList.Properties.Caption = "Enable Member List";
            this.cbEnableMemberList.Size = new System.Drawing.Size(114, 19);
            this.cbEnableMemberList.TabIndex = 1;
            // 
            // cbEnableParamInfo
            // 
            this.cbEnableParamInfo.Location = new System.Drawing.Point(0, 27);
            this.cbEnableParamInfo.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableParamInfo.Name = "cbEnableParamInfo";
            this.cbEnableParamInfo.Properties.AutoWidth = true;
            this.cbEnableParamInfo.Properties.Caption = "Auto &Parameter Info";
            this.cbEnableParamInfo.Size = new System.Drawing.Size(121, 19);
            this.cbEnableParamInfo.TabIndex = 2;
            // 
            // cbEnableQuickInfo
            // 
            this.cbEnableQuickInfo.Location = new System.Drawing.Point(0, 54);
            this.cbEnableQuickInfo.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableQuickInfo.Name = "cbEnableQuickInfo";
            this.cbEnableQuickInfo.Properties.AutoWidth = true;
            this.cbEnableQuickInfo.Properties.Caption = "Enable Quick Info";
            this.cbEnableQuickInfo.RightToLeft = RightToLeft.No;
            this.cbEnableQuickInfo.Size = new System.Drawing.Size(106, 19);
            this.cbEnableQuickInfo.TabIndex = 3;
            // 
            // cbEnableNavigation
            // 
            this.cbEnableNavigation.Location = new System.Drawing.Point(265, 0);
            this.cbEnableNavigation.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableNavigation.Name = "cbEnableNavigation";
            this.cbEnableNavigation.Properties.AutoWidth = true;
            this.cbEnableNavigation.Properties.Caption = "Enable Navigation";
            this.cbEnableNavigation.RightToLeft = RightToLeft.No;
            this.cbEnableNavigation.Size = new System.Drawing.Size(108, 19);
            this.cbEnableNavigation.TabIndex = 6;
            // 
            // cbEnableSnippets
            // 
            this.cbEnableSnippets.Location = new System.Drawing.Point(265, 27);
            this.cbEnableSnippets.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableSnippets.Name = "cbEnableSnippets";
            this.cbEnableSnippets.Properties.AutoWidth = true;
            this.cbEnableSnippets.Properties.Caption = "Enable Snippets";
            this.cbEnableSnippets.Size = new System.Drawing.Size(98, 19);
            this.cbEnableSnippets.TabIndex = 5;
            // 
            // cbEnableSmartTag
            // 
            this.cbEnableSmartTag.Location = new System.Drawing.Point(265, 54);
            this.cbEnableSmartTag.Margin = new Padding(0, 0, 8, 8);
            this.cbEnableSmartTag.Name = "cbEnableSmartTag";
            this.cbEnableSmartTag.Properties.AutoWidth = true;
            this.cbEnableSmartTag.Properties.Caption = "Enable Smart Tag";
            this.cbEnableSmartTag.Size = new System.Drawing.Size(106, 19);
            this.cbEnableSmartTag.TabIndex = 4;
            // 
            // GeneralOptionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "GeneralOptionPage";
            this.Size = new System.Drawing.Size(539, 406);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.tlpGeneralSettings.ResumeLayout(false);
            this.tlpGeneralSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbCheckUpdatesOnStartup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableDocumentHistory.Properties)).EndInit();
            ((ISupportInitialize)this.cbEnableAnalytics.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableZalbeLia.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoListMembers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoParamInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableHighlight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seTriggerSuggestion.Properties)).EndInit();
            this.tlpTestOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableMemberList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableParamInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableQuickInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNavigation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSnippets.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSmartTag.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs after InitializeComponent and replaces its hard-coded texts and captions with
        /// resource strings. cbEnableAnalytics gets a caption here whether or not it is ever placed
        /// in the layout.
        /// </summary>
        private void InitializeLocalization()
        {
            this.lbTriggerSuggestion.Text = ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestion_Text;
            this.lbTriggerSuggestionMs.Text = ZalbeLiaRes.GeneralOptionPage_lbTriggerSuggestionMs_Text;
            this.ohGeneralSettings.Text = ZalbeLiaRes.GeneralOptionPage_ohGeneralSettings_Text;
            this.ohTestOptions.Text = ZalbeLiaRes.GeneralOptionPage_ohTestOptions_Text;
            this.cbCheckUpdatesOnStartup.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbCheckUpdatesOnStartup_Properties_Caption;
            this.cbEnableDocumentHistory.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableDocumentHistory_Properties_Caption;
            this.cbEnableZalbeLia.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableZalbeLia_Properties_Caption;
            this.cbEnableAutoListMembers.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableAutoListMembers_Properties_Caption;
            this.cbEnableAutoParamInfo.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableAutoParamInfo_Properties_Caption;
            this.cbEnableHighlight.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableHighlight_Properties_Caption;
            this.cbEnableMemberList.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableMemberList_Properties_Caption;
            this.cbEnableParamInfo.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableParamInfo_Properties_Caption;
            this.cbEnableQuickInfo.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableQuickInfo_Properties_Caption;
            this.cbEnableNavigation.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableNavigation_Properties_Caption;
            this.cbEnableSnippets.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableSnippets_Properties_Caption;
            this.cbEnableSmartTag.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableSmartTag_Properties_Caption;
            this.cbEnableAnalytics.Properties.Caption = ZalbeLiaRes.GeneralOptionPage_cbEnableAnalytics_Properties_Caption;
        }
        

        /// <summary>
        /// Designer container, never assigned in this class and left null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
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
        private CheckEdit cbEnableAnalytics;
        private LabelControl ohTestOptions;
        private TableLayoutPanel tlpTestOptions;
        private CheckEdit cbEnableMemberList;
        private CheckEdit cbEnableParamInfo;
        private CheckEdit cbEnableQuickInfo;
        private CheckEdit cbEnableNavigation;
        private CheckEdit cbEnableSnippets;
        private CheckEdit cbEnableSmartTag;
    }
}
