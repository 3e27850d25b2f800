/*
 * Shows completion-list settings from one option group as check boxes and a text box, and writes
 * them back. LoadToControls starts an edit session on the group whose id the constructor received,
 * keeps that group in a field and fills the controls through UpdateFromGroup. ApplyChanges copies
 * the control state into that same kept group and finishes the session with true, while
 * DiscardChanges finishes it with false. ApplyChanges therefore relies on LoadToControls having
 * run first. Two check boxes map to bits of the FilterOptions flags rather than to plain booleans.
 */
#region Using
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Collections.Generic;

#endregion

using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace Devart.SytaTor.ZalbeLia
{
	public class ZalbeLiaListMembersOptionsPage : BaseOptionsControl
	{
	    #region Fields

	    private IContainer components;
		private LabelControl lbSettings;
		private LineControl lbSettingsPan;
		private LabelControl lbFilteringRule;
		private LineControl lbFilteringRulePan;
		private LabelControl lbCommitSelection;
		private LineControl lbCommitSelectionPan;
		private CheckEdit cbSortByRelevance;
		private CheckEdit cbMatch;
		private CheckEdit cbCamelCase;
		private CheckEdit cbEnableAutoCommit;
		private CheckEdit cbUseTab;
		private CheckEdit cbUseWhitespace;
		private CheckEdit cbBreakOnCommit;
		private CheckEdit cbAutoSelectItems;
		private TextEdit tbSuggestionTriggerCharacters;
		/// <summary>
		/// Used both to start the edit session and to finish it, so load, apply and discard all
		/// address the same group.
		/// </summary>
		private string optionGroupId;
		/// <summary>
		/// Stays null until LoadToControls runs; ApplyChanges writes every value through it.
		/// </summary>
		private ZalbeLiaOptionGroup group;
	    /// <summary>
	    /// Filled on first read of PageOptions and reused afterwards.
	    /// </summary>
	    private IEnumerable<string> pageOptions;

	    #endregion

	    #region Constructors

        /// <summary>
        /// The id is stored before the controls are built, and LocalizeStrings runs after
        /// InitializeComponent so the resource texts replace the designer captions.
        /// </summary>
        public ZalbeLiaListMembersOptionsPage(string groupId)
        {
            optionGroupId = groupId;
            InitializeComponent();
            LocalizeStrings();
        }

        #endregion

        #region Methods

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
            this.lbSettings = new DevExpress.XtraEditors.LabelControl();
            this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
            this.lbFilteringRule = new DevExpress.XtraEditors.LabelControl();
            this.lbFilteringRulePan = new Devart.Shell.Controls.LineControl();
            this.lbCommitSelection = new DevExpress.XtraEditors.LabelControl();
            this.lbCommitSelectionPan = new Devart.Shell.Controls.LineControl();
            this.cbSortByRelevance = new DevExpress.XtraEditors.CheckEdit();
            this.cbMatch = new DevExpress.XtraEditors.CheckEdit();
            this.cbCamelCase = new DevExpress.XtraEditors.CheckEdit();
            this.cbUseTab = new DevExpress.XtraEditors.CheckEdit();
            this.cbUseWhitespace = new DevExpress.XtraEditors.CheckEdit();
            this.cbEnableAutoCommit = new DevExpress.XtraEditors.CheckEdit();
            this.tbSuggestionTriggerCharacters = new DevExpress.XtraEditors.TextEdit();
            this.cbBreakOnCommit = new DevExpress.XtraEditors.CheckEdit();
            this.cbAutoSelectItems = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSortByRelevance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCamelCase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBreakOnCommit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseTab.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseWhitespace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoCommit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAutoSelectItems.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSuggestionTriggerCharacters.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lbSettings
            // 
            this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.SelfOwnerBounds;
            this.lbSettings.Location = new System.Drawing.Point(8, 0);
            this.lbSettings.Name = "lbSettings";
            this.lbSettings.Size = new System.Drawing.Size(45, 13);
            this.lbSettings.TabIndex = 0;
            this.lbSettings.Text = "Settings";
            // 
            // lbSettingsPan
            // 
            this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
            this.lbSettingsPan.Name = "lbSettingsPan";
            this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
            this.lbSettingsPan.TabIndex = 1;
            // 
            // lbFilteringRule
            // 
            this.lbFilteringRule.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.SelfOwnerBounds;
            this.lbFilteringRule.Location = new System.Drawing.Point(8, 40);
            this.lbFilteringRule.Name = "lbFilteringRule";
            this.lbFilteringRule.Size = new System.Drawing.Size(71, 13);
            this.lbFilteringRule.TabIndex = 3;
            this.lbFilteringRule.Text = "Filtering Rule";
            // 
            // lbFilteringRulePan
            // 
            this.lbFilteringRulePan.Location = new System.Drawing.Point(52, 46);
            this.lbFilteringRulePan.Name = "lbFilteringRulePan";
            this.lbFilteringRulePan.Size = new System.Drawing.Size(419, 2);
            this.lbFilteringRulePan.TabIndex = 4;
            // 
            // lbCommitSelection
            // 
            this.lbCommitSelection.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.SelfOwnerBounds;
            this.lbCommitSelection.Location = new System.Drawing.Point(8, 99);
            this.lbCommitSelection.Name = "lbCommitSelection";
            this.lbCommitSelection.Size = new System.Drawing.Size(214, 13);
            this.lbCommitSelection.TabIndex = 7;
            this.lbCommitSelection.Text = "Commit selection in completion list by typing";
            // 
            // lbCommitSelectionPan
            // 
            this.lbCommitSelectionPan.Location = new System.Drawing.Point(52, 105);
            this.lbCommitSelectionPan.Name = "lbCommitSelectionPan";
            this.lbCommitSelectionPan.Size = new System.Drawing.Size(419, 2);
            this.lbCommitSelectionPan.TabIndex = 8;
            // 
            // cbSortByRelevance
            // 
            this.cbSortByRelevance.Location = new System.Drawing.Point(16, 16);
            this.cbSortByRelevance.Name = "cbSortByRelevance";
            this.cbSortByRelevance.Properties.Caption = "&Sort keywords by relevance";
            this.cbSortByRelevance.Size = new System.Drawing.Size(388, 19);
            this.cbSortByRelevance.TabIndex = 2;
            // 
            // cbMatch
            // 
            this.cbMatch.Location = new System.Drawing.Point(16, 56);
            this.cbMatch.Name = "cbMatch";
            this.cbMatch.Properties.Caption = "By &Matching";
            this.cbMatch.Size = new System.Drawing.Size(388, 19);
            this.cbMatch.TabIndex = 5;
            // 
            // cbCamelCase
            // 
            this.cbCamelCase.Location = new System.Drawing.Point(16, 78);
            this.cbCamelCase.Name = "cbCamelCase";
            this.cbCamelCase.Properties.Caption = "&Camel Case";
            this.cbCamelCase.Size = new System.Drawing.Size(388, 19);
            this.cbCamelCase.TabIndex = 6;
            // 
            // cbUseTab
            // 
            this.cbUseTab.Location = new System.Drawing.Point(16, 115);
            this.cbUseTab.Name = "cbUseTab";
            this.cbUseTab.Properties.Caption = "&Tab";
            this.cbUseTab.Size = new System.Drawing.Size(388, 19);
            this.cbUseTab.TabIndex = 9;
            // 
            // cbUseWhitespace
            // 
            this.cbUseWhitespace.Location = new System.Drawing.Point(16, 137);
            this.cbUseWhitespace.Name = "cbUseWhitespace";
            this.cbUseWhitespace.Properties.Caption = "&Whitespace";
            this.cbUseWhitespace.Size = new System.Drawing.Size(388, 19);
            this.cbUseWhitespace.TabIndex = 10;
            // 
            // cbEnableAutoCommit
            // 
            this.cbEnableAutoCommit.Location = new System.Drawing.Point(16, 159);
            this.cbEnableAutoCommit.Name = "cbEnableAutoCommit";
            this.cbEnableAutoCommit.Properties.Caption = "&Following characters:";
            this.cbEnableAutoCommit.Size = new System.Drawing.Size(388, 19);
            this.cbEnableAutoCommit.TabIndex = 11;
            this.cbEnableAutoCommit.CheckedChanged += new System.EventHandler(this.OnEnableAutoCommitCheckedChanged);
            // 
            // tbSuggestionTriggerCharacters
            // 
            this.tbSuggestionTriggerCharacters.Location = new System.Drawing.Point(35, 184);
            this.tbSuggestionTriggerCharacters.Name = "tbSuggestionTriggerCharacters";
            this.tbSuggestionTriggerCharacters.Size = new System.Drawing.Size(436, 20);
            this.tbSuggestionTriggerCharacters.TabIndex = 12;
            // 
            // cbBreakOnCommit
            // 
            this.cbBreakOnCommit.Location = new System.Drawing.Point(16, 212);
            this.cbBreakOnCommit.Name = "cbBreakOnCommit";
            this.cbBreakOnCommit.Properties.AutoWidth = true;
            this.cbBreakOnCommit.Properties.Caption = "&Add new line on enter at end of fully typed word";
            this.cbBreakOnCommit.Size = new System.Drawing.Size(388, 19);
            this.cbBreakOnCommit.TabIndex = 13;
            // 
            // cbAutoSelectItems
            // 
            this.cbAutoSelectItems.Location = new System.Drawing.Point(16, 234);
            this.cbAutoSelectItems.Name = "cbAutoSelectItems";
            this.cbAutoSelectItems.Properties.Caption = "Select items in the list even if a &user input is expected";
            this.cbAutoSelectItems.Size = new System.Drawing.Size(388, 19);
            this.cbAutoSelectItems.TabIndex = 14;
            // 
            // ListMembersOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbSuggestionTriggerCharacters);
            this.Controls.Add(this.cbEnableAutoCommit);
            this.Controls.Add(this.cbAutoSelectItems);
            this.Controls.Add(this.cbUseWhitespace);
            this.Controls.Add(this.cbUseTab);
            this.Controls.Add(this.cbBreakOnCommit);
            this.Controls.Add(this.cbCamelCase);
            this.Controls.Add(this.cbMatch);
            this.Controls.Add(this.cbSortByRelevance);
            this.Controls.Add(this.lbSettings);
            this.Controls.Add(this.lbSettingsPan);
            this.Controls.Add(this.lbFilteringRule);
            this.Controls.Add(this.lbFilteringRulePan);
            this.Controls.Add(this.lbCommitSelection);
            this.Controls.Add(this.lbCommitSelectionPan);
            this.Name = "ListMembersOptionsPage";
            this.Size = new System.Drawing.Size(416, 306);
            ((System.ComponentModel.ISupportInitialize)(this.cbSortByRelevance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCamelCase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBreakOnCommit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseTab.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseWhitespace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoCommit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAutoSelectItems.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSuggestionTriggerCharacters.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void LocalizeStrings()
        {
            lbSettings.Text = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_lbSettings_Text;
            lbFilteringRule.Text = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_lbFilteringRule_Text;
            lbCommitSelection.Text = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_lbCommitSelection_Text;
            cbSortByRelevance.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbSortByRelevance_Properties_Caption;
            cbMatch.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbMatch_Properties_Caption;
            cbCamelCase.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbCamelCase_Properties_Caption;
            cbUseTab.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbUseTab_Properties_Caption;
            cbUseWhitespace.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbUseWhitespace_Properties_Caption;
            cbEnableAutoCommit.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbEnableAutoCommit_Properties_Caption;
            cbBreakOnCommit.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbBreakOnCommit_Properties_Caption;
            cbAutoSelectItems.Properties.Caption = ZalbeLiaRes.ZalbeLiaListMembersOptionsPage_cbAutoSelectItems_Properties_Caption;
        }
        
        #region Events handling
        
        /// <summary>
        /// Keeps the trigger-characters text box usable only while auto commit is checked.
        /// </summary>
        private void OnEnableAutoCommitCheckedChanged(object sender, EventArgs e)
		{
			EnablePage(cbEnableAutoCommit.Checked);
		}
		
		#endregion

		protected override void AdjustControls()
		{
			// Runs only under the Visual Studio shell and shrinks the text box when it would
			// extend past the client area, leaving a 5 pixel margin. Example: X 35 and width 436
			// end at 471; with a client width of 416 the new width is 416 - 35 - 5 = 376.
			if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
			{
				Point suggestionPointControlLocation = tbSuggestionTriggerCharacters.Location;
				if ((suggestionPointControlLocation.X + tbSuggestionTriggerCharacters.Width) > ClientSize.Width)
				{
					tbSuggestionTriggerCharacters.Width = ClientSize.Width - tbSuggestionTriggerCharacters.Location.X - 5;
				}
			}
		}
	
		#endregion

	    #region Properties
        
        public override string HelpKeyword
	    {
	        get { return U3FA.OptionsPageKeys.ListMembers; }
	    }

        public override bool CanResetPageDefaults
        {
            get { return true; }
        }

        public override string OptionGroupId
        {
            get { return optionGroupId; }
        }

	    public override IEnumerable<string> PageOptions
	    {
	        get 
            {
                // Built once through the virtual GetOptionList, so a subclass override is used
                // here.
                if (this.pageOptions == null)
                {
                    this.pageOptions = GetOptionList();
                }
                return this.pageOptions;
	        }
	    }

        #endregion

        #region BaseOptionsPage Members

        public override void UpdateFromGroup(IOptionGroup group)
        {
            base.UpdateFromGroup(group);
            // The cast assumes a ZalbeLiaOptionGroup; any other group type throws
            // InvalidCastException.
            ZalbeLiaOptionGroup scGroup = (ZalbeLiaOptionGroup)group;			
			cbSortByRelevance.Checked = scGroup.SortKeywordsByRelevance;
			// Matching counts as on only when all bits of AnyEntry are set, while camel case
			// counts as on when any CapitalLetters bit is set.
			cbMatch.Checked = (scGroup.FilterOptions & FilterOptions.AnyEntry) == FilterOptions.AnyEntry;
            cbCamelCase.Checked = (scGroup.FilterOptions & FilterOptions.CapitalLetters) != 0;
			cbEnableAutoCommit.Checked = scGroup.EnableAutoCommit;
			// Called directly because assigning an unchanged Checked value may raise no
			// CheckedChanged, which would leave the text box state stale.
			EnablePage(cbEnableAutoCommit.Checked);
			cbAutoSelectItems.Checked = scGroup.SelectItemsWhenUserInputExpected;
			tbSuggestionTriggerCharacters.Text = scGroup.CommitByCharacters;
			cbUseTab.Checked = scGroup.CommitByTab;
			cbUseWhitespace.Checked = scGroup.CommitByWhitespace;
			cbBreakOnCommit.Checked = scGroup.BreakOnCommitFullyTypedWord;			
        }
        
        private void EnablePage(bool val)
        {
            tbSuggestionTriggerCharacters.Enabled = val;
        }

        public override void LoadToControls()
        {
            group = (ZalbeLiaOptionGroup) ServiceManager.Options.StartEditGroup(optionGroupId);

            UpdateFromGroup(group);
        }

        public override void ApplyChanges()
        {
            group.SortKeywordsByRelevance = cbSortByRelevance.Checked;
            // Checking sets AnyEntry and leaves StartEntry as it was; unchecking clears AnyEntry
            // and sets StartEntry, so one of the two entry modes stays set.
            if (cbMatch.Checked)
                group.FilterOptions |= FilterOptions.AnyEntry;
            else
            {
                group.FilterOptions &= ~FilterOptions.AnyEntry;
                group.FilterOptions |= FilterOptions.StartEntry;
            }
            // CapitalLetters is toggled on its own, independent of the entry-mode bits above.
            if (cbCamelCase.Checked)
                group.FilterOptions |= FilterOptions.CapitalLetters;
            else
                group.FilterOptions &= ~FilterOptions.CapitalLetters;
			group.EnableAutoCommit = cbEnableAutoCommit.Checked;
			group.SelectItemsWhenUserInputExpected = cbAutoSelectItems.Checked;
			group.CommitByCharacters = tbSuggestionTriggerCharacters.Text;
			group.CommitByTab = cbUseTab.Checked;
			group.CommitByWhitespace = cbUseWhitespace.Checked;
			group.BreakOnCommitFullyTypedWord = cbBreakOnCommit.Checked;
            // Passing true commits the edited values held in the group.
            ServiceManager.Options.FinishEditGroup(optionGroupId, true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // Passing false ends the session started in LoadToControls without keeping the edits.
            ServiceManager.Options.FinishEditGroup(optionGroupId, false);
        }

        protected virtual IEnumerable<string> GetOptionList()
        {
            // The strings equal the group property names that ApplyChanges writes, with
            // FilterOptions standing for both the matching and camel case boxes.
            List<string> list = new List<string>();
            list.Add("SortKeywordsByRelevance");
            list.Add("FilterOptions");
            list.Add("EnableAutoCommit");
            list.Add("SelectItemsWhenUserInputExpected");
            list.Add("CommitByCharacters");
            list.Add("CommitByTab");
            list.Add("CommitByWhitespace");
            list.Add("BreakOnCommitFullyTypedWord");

            return list;
        }

	    #endregion
	}
}
