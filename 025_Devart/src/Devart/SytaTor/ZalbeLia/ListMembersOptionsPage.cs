/*
 * Shows one option group's list-member settings as check boxes and a text box, and writes them
 * back. LoadToControls opens an edit session on the group named by groupId through
 * ServiceManager.Options and fills the controls through UpdateFromGroup. ApplyChanges copies the
 * controls into that same group object and finishes the session with true, while DiscardChanges
 * finishes it with false. Two check boxes depend on registered features, and the FilterOptions
 * flags are mapped to and from two check boxes bit by bit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// ListMembers options page.
	/// </summary>
	public class ListMembersOptionsPage : BaseOptionsControl
	{
		#region Private fields
		private DevExpress.XtraEditors.LabelControl ohGeneralSettings;
		private DevExpress.XtraEditors.CheckEdit cbSortByRelevance;
		private DevExpress.XtraEditors.CheckEdit cbAllowCircular;
		private DevExpress.XtraEditors.LabelControl ohFilteringSettings;
		private DevExpress.XtraEditors.CheckEdit cbMatch;
		private DevExpress.XtraEditors.CheckEdit cbCamelCase;
		private DevExpress.XtraEditors.LabelControl ohCommitSettings;
		private DevExpress.XtraEditors.CheckEdit cbUseTab;
		private DevExpress.XtraEditors.CheckEdit cbUseWhitespace;
		private DevExpress.XtraEditors.CheckEdit cbEnableAutoCommit;
		private DevExpress.XtraEditors.TextEdit tbSuggestionTriggerCharacters;
		private DevExpress.XtraEditors.CheckEdit cbBreakOnCommit;
		private DevExpress.XtraEditors.CheckEdit cbAutoSelectItems;
		private DevExpress.XtraEditors.CheckEdit cbImmediateCommitSnippet;
		
		/// <summary>
		/// Names the option group in every StartEditGroup and FinishEditGroup call, and is also
		/// returned as OptionGroupId.
		/// </summary>
		private string groupId;
		/// <summary>
		/// Assigned only in LoadToControls, and ApplyChanges writes into it, so ApplyChanges relies
		/// on LoadToControls having run first.
		/// </summary>
		private ZalbeLiaOptionGroup optionGroup;
		/// <summary>
		/// Filled on the first read of PageOptions and kept for the life of the page.
		/// </summary>
		private IEnumerable<string> options;

		private System.ComponentModel.IContainer components = null;
		#endregion

		#region .ctor
		/// <summary>
		/// Initializes new instance of <see cref="ListMembersOptionsPage"/> class.
		/// </summary>
		/// <param name="groupId">Option group.</param>
		public ListMembersOptionsPage(string groupId)
		{
			this.groupId = groupId;
			this.InitializeComponent();
			// Runs after InitializeComponent because it replaces the designer captions of controls
			// created there with resource strings.
			this.InitializeStrings();

			// Without the relevance sorting feature the check box stays visible but disabled; its
			// value is still loaded and saved.
			if (!ServiceManager.Container.IsRegistered<IFeature>("RelevantKeywordSorting"))
			{
				cbSortByRelevance.Enabled = false;
			}

			// Without the snippet feature this check box is hidden rather than disabled.
			if (!ServiceManager.Container.IsRegistered<IFeature>("CodeSnippets"))
			{
				cbImmediateCommitSnippet.Visible = false;
			}
		}
		#endregion

		#region Private
		/// <summary>
		/// Gets the list of supported options.
		/// </summary>
		/// <returns><see cref="IEnumerable&lt;string&gt;"/></returns>
		protected virtual IEnumerable<string> GetOptionList()
		{
			// Each name matches an option group property read in UpdateFromGroup and written in
			// ApplyChanges; an override can return a different list.
			return new List<string> {
				"SortKeywordsByRelevance",
				"AllowCircularList",
				"FilterOptions",
				"EnableAutoCommit",
				"SelectItemsWhenUserInputExpected",
				"CommitByCharacters",
				"CommitByTab",
				"CommitByWhitespace",
				"BreakOnCommitFullyTypedWord",
				"ImmidiateCommitSnippet"
			};
		}
		#endregion

		#region Base Members
		/// <summary>
		/// Gets context defined string which is used for unified handling of Help keyword resolving.
		/// </summary>
		public override string HelpKeyword
		{
			get { return HelpKeywords.OptionsZalbeLiaListMembers; }
		}

		/// <summary>
		/// Gets a value indicating whether the page can reset its options to default values.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the page can reset its options to default values; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanResetPageDefaults
		{
			get { return true; }
		}

		/// <summary>
		/// Gets <see cref="IOptionGroup"/> which holds this page.
		/// </summary>
		/// <value>The option group id.</value>
		public override string OptionGroupId
		{
			get { return this.groupId; }
		}

		/// <summary>
		/// Gets options (as strings) supported by this page.
		/// </summary>
		/// <value>The option types.</value>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				// GetOptionList is called at most once per page, and later reads return the same
				// collection.
				if(this.options == null)
				{
					this.options = GetOptionList();
				}
				return this.options;
			}
		}

		/// <summary>
		/// Updates control(s) on this page from option group options.
		/// </summary>
		/// <param name="group">Option group to be updated from.</param>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			// A direct cast, so a group that is not a ZalbeLiaOptionGroup throws
			// InvalidCastException here.
			ZalbeLiaOptionGroup sqlGroup = (ZalbeLiaOptionGroup)group;

            this.cbSortByRelevance.Checked = sqlGroup.SortKeywordsByRelevance;
			this.cbAllowCircular.Checked = sqlGroup.AllowCircularList;
			// This box is checked only when every bit of AnyEntry is set, while the camel case box
			// below is checked when any CapitalLetters bit is set.
			this.cbMatch.Checked = (sqlGroup.FilterOptions & FilterOptions.AnyEntry) == FilterOptions.AnyEntry;
			this.cbCamelCase.Checked = ((sqlGroup.FilterOptions & FilterOptions.CapitalLetters) != 0);
			this.cbEnableAutoCommit.Checked = sqlGroup.EnableAutoCommit;
			// Called directly because CheckedChanged fires only when the value actually changes.
			// If the box already held the loaded value, the handler would not run and the text box
			// could keep a stale enabled state.
			this.EnableDependentAutoCommitControls(this.cbEnableAutoCommit.Checked);
            this.cbAutoSelectItems.Checked = sqlGroup.SelectItemsWhenUserInputExpected;
            this.tbSuggestionTriggerCharacters.Text = sqlGroup.CommitByCharacters;
            this.cbUseTab.Checked = sqlGroup.CommitByTab;
            this.cbUseWhitespace.Checked = sqlGroup.CommitByWhitespace;
            this.cbBreakOnCommit.Checked = sqlGroup.BreakOnCommitFullyTypedWord;
            this.cbImmediateCommitSnippet.Checked = sqlGroup.ImmidiateCommitSnippet;
		}

		/// <summary>
		/// Only the trigger character box follows the auto-commit check box, and ApplyChanges still
		/// saves its text while it is disabled.
		/// </summary>
		private void EnableDependentAutoCommitControls(bool enable)
		{
			tbSuggestionTriggerCharacters.Enabled = enable;
		}

		/// <summary>
		/// Loads option group options to controls on this page.
		/// </summary>
		public override void LoadToControls()
		{
			// Opens the edit session that ApplyChanges or DiscardChanges later closes, and keeps
			// the returned group for ApplyChanges.
			this.optionGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(groupId);
			this.UpdateFromGroup(optionGroup);
		}

		/// <summary>
		/// Updates option group options from controls on this page.
		/// </summary>
		public override void ApplyChanges()
		{
            this.optionGroup.SortKeywordsByRelevance = cbSortByRelevance.Checked;
            this.optionGroup.AllowCircularList = cbAllowCircular.Checked;
            // Checking adds the AnyEntry bits and leaves the other bits as they were. Unchecking
            // clears the AnyEntry bits and then sets StartEntry, so StartEntry is always set on
            // that path.
            if(cbMatch.Checked)
            {
              this.optionGroup.FilterOptions |= FilterOptions.AnyEntry;
            } else
            {
              this.optionGroup.FilterOptions &= ~FilterOptions.AnyEntry;
              this.optionGroup.FilterOptions |= FilterOptions.StartEntry;
            }
            // Only the CapitalLetters bits change here; every other filter bit is kept.
            if(this.cbCamelCase.Checked)
            {
              this.optionGroup.FilterOptions |= FilterOptions.CapitalLetters;
            } else
            {
              this.optionGroup.FilterOptions &= ~FilterOptions.CapitalLetters;
            }
            
            this.optionGroup.EnableAutoCommit = this.cbEnableAutoCommit.Checked;
            this.optionGroup.SelectItemsWhenUserInputExpected = this.cbAutoSelectItems.Checked;
            this.optionGroup.CommitByCharacters = this.tbSuggestionTriggerCharacters.Text;
            this.optionGroup.CommitByTab = this.cbUseTab.Checked;
            this.optionGroup.CommitByWhitespace = this.cbUseWhitespace.Checked;
            this.optionGroup.BreakOnCommitFullyTypedWord = this.cbBreakOnCommit.Checked;
            this.optionGroup.ImmidiateCommitSnippet = this.cbImmediateCommitSnippet.Checked;

			// Passing true commits the edited group; this argument is the only difference from the
			// call in DiscardChanges.
			ServiceManager.Options.FinishEditGroup(groupId, true);
		}

		/// <summary>
		/// Clears all unsaved changes.
		/// </summary>
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Closes the edit session with false, the counterpart of the true passed in
			// ApplyChanges.
			ServiceManager.Options.FinishEditGroup(groupId, false);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.UserControl"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
		  this.cbSortByRelevance = new DevExpress.XtraEditors.CheckEdit();
		  this.cbAllowCircular = new DevExpress.XtraEditors.CheckEdit();
		  this.ohFilteringSettings = new DevExpress.XtraEditors.LabelControl();
		  this.cbMatch = new DevExpress.XtraEditors.CheckEdit();
		  this.cbCamelCase = new DevExpress.XtraEditors.CheckEdit();
		  this.ohCommitSettings = new DevExpress.XtraEditors.LabelControl();
		  this.cbUseTab = new DevExpress.XtraEditors.CheckEdit();
		  this.cbUseWhitespace = new DevExpress.XtraEditors.CheckEdit();
		  this.cbEnableAutoCommit = new DevExpress.XtraEditors.CheckEdit();
		  this.tbSuggestionTriggerCharacters = new DevExpress.XtraEditors.TextEdit();
		  this.cbBreakOnCommit = new DevExpress.XtraEditors.CheckEdit();
		  this.cbAutoSelectItems = new DevExpress.XtraEditors.CheckEdit();
		  this.cbImmediateCommitSnippet = new DevExpress.XtraEditors.CheckEdit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbSortByRelevance.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbAllowCircular.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbMatch.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbCamelCase.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbBreakOnCommit.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbUseTab.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbUseWhitespace.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbEnableAutoCommit.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbAutoSelectItems.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbImmediateCommitSnippet.Properties)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize) (this.tbSuggestionTriggerCharacters.Properties)).BeginInit();
		  this.tableLayoutPanel.SuspendLayout();
		  this.SuspendLayout();
		  // 
		  // tableLayoutPanel
		  // 
		  this.tableLayoutPanel.ColumnCount = 1;
		  this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		  this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
		  this.tableLayoutPanel.Controls.Add(this.cbSortByRelevance, 0, 1);
		  this.tableLayoutPanel.Controls.Add(this.cbAllowCircular, 0, 2);
		  this.tableLayoutPanel.Controls.Add(this.ohFilteringSettings, 0, 3);
		  this.tableLayoutPanel.Controls.Add(this.cbMatch, 0, 4);
		  this.tableLayoutPanel.Controls.Add(this.cbCamelCase, 0, 5);
		  this.tableLayoutPanel.Controls.Add(this.ohCommitSettings, 0, 6);
		  this.tableLayoutPanel.Controls.Add(this.cbUseTab, 0, 7);
		  this.tableLayoutPanel.Controls.Add(this.cbUseWhitespace, 0, 8);
		  this.tableLayoutPanel.Controls.Add(this.cbEnableAutoCommit, 0, 9);
		  this.tableLayoutPanel.Controls.Add(this.tbSuggestionTriggerCharacters, 0, 10);
		  this.tableLayoutPanel.Controls.Add(this.cbBreakOnCommit, 0, 11);
		  this.tableLayoutPanel.Controls.Add(this.cbAutoSelectItems, 0, 12);
		  this.tableLayoutPanel.Controls.Add(this.cbImmediateCommitSnippet, 0, 13);
		  this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
		  this.tableLayoutPanel.Name = "tableLayoutPanel";
		  this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 8);
		  this.tableLayoutPanel.RowCount = 13;
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		  this.tableLayoutPanel.TabIndex = 0;
		  // 
		  // ohGeneralSettings
		  // 
		  this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right)));
		  this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		  this.ohGeneralSettings.LineVisible = true;
		  this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
		  this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(2, 0, 0, 4);
		  this.ohGeneralSettings.Name = "ohGeneralSettings";
		  this.ohGeneralSettings.TabIndex = 1;
		  this.ohGeneralSettings.Text = "Settings";
		  // 
		  // cbSortByRelevance
		  // 
		  this.cbSortByRelevance.Margin = new System.Windows.Forms.Padding(8, 2, 0, 8);
		  this.cbSortByRelevance.Name = "cbSortByRelevance";
		  this.cbSortByRelevance.Properties.AutoWidth = true;
		  this.cbSortByRelevance.Properties.Caption = "&Sort keywords by relevance";
		  this.cbSortByRelevance.TabIndex = 2;
		  // 
		  // cbAllowCircular
		  // 
		  this.cbAllowCircular.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbAllowCircular.Name = "cbAllowCircular";
		  this.cbAllowCircular.Properties.AutoWidth = true;
		  this.cbAllowCircular.Properties.Caption = "C&yclic movement through the suggestion list";
		  this.cbAllowCircular.TabIndex = 3;
		  // 
		  // ohFilteringSettings
		  // 
		  this.ohFilteringSettings.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right)));
		  this.ohFilteringSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		  this.ohFilteringSettings.LineVisible = true;
		  this.ohFilteringSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
		  this.ohFilteringSettings.Margin = new System.Windows.Forms.Padding(2, 4, 0, 8);
		  this.ohFilteringSettings.Name = "ohFilteringSettings";
		  this.ohFilteringSettings.TabIndex = 4;
		  this.ohFilteringSettings.Text = "Filtering Rule";
		  // 
		  // cbMatch
		  // 
		  this.cbMatch.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbMatch.Name = "cbMatch";
		  this.cbMatch.Properties.AutoWidth = true;
		  this.cbMatch.Properties.Caption = "By &Matching";
		  this.cbMatch.TabIndex = 5;
		  // 
		  // cbCamelCase
		  // 
		  this.cbCamelCase.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbCamelCase.Name = "cbCamelCase";
		  this.cbCamelCase.Properties.AutoWidth = true;
		  this.cbCamelCase.Properties.Caption = "&Camel Case";
		  this.cbCamelCase.TabIndex = 6;
		  // 
		  // ohCommitSettings
		  // 
		  this.ohCommitSettings.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right)));
		  this.ohCommitSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		  this.ohCommitSettings.LineVisible = true;
		  this.ohCommitSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
		  this.ohCommitSettings.Margin = new System.Windows.Forms.Padding(2, 4, 0, 8);
		  this.ohCommitSettings.Name = "ohCommitSettings";
		  this.ohCommitSettings.TabIndex = 7;
		  this.ohCommitSettings.Text = "Commit selection in completion list by typing";
		  // 
		  // cbUseTab
		  // 
		  this.cbUseTab.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbUseTab.Name = "cbUseTab";
		  this.cbUseTab.Properties.AutoWidth = true;
		  this.cbUseTab.Properties.Caption = "&Tab";
		  this.cbUseTab.TabIndex = 8;
		  // 
		  // cbUseWhitespace
		  // 
		  this.cbUseWhitespace.Name = "cbUseWhitespace";
		  this.cbUseWhitespace.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbUseWhitespace.Properties.AutoWidth = true;
		  this.cbUseWhitespace.Properties.Caption = "&Whitespace";
		  this.cbUseWhitespace.TabIndex = 9;
		  // 
		  // cbEnableAutoCommit
		  // 
		  this.cbEnableAutoCommit.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbEnableAutoCommit.Name = "cbEnableAutoCommit";
		  this.cbEnableAutoCommit.Properties.AutoWidth = true;
		  this.cbEnableAutoCommit.Properties.Caption = "&Following characters:";
		  this.cbEnableAutoCommit.TabIndex = 10;
		  this.cbEnableAutoCommit.CheckedChanged += new System.EventHandler(this.cbEnableAutoCommit_CheckedChanged);
		  // 
		  // tbSuggestionTriggerCharacters
		  // 
		  this.tbSuggestionTriggerCharacters.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
					| System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right)));
		  this.tbSuggestionTriggerCharacters.Margin = new System.Windows.Forms.Padding(24, 0, 0, 8);
		  this.tbSuggestionTriggerCharacters.Name = "tbSuggestionTriggerCharacters";
		  this.tbSuggestionTriggerCharacters.TabIndex = 11;
		  // 
		  // cbBreakOnCommit
		  // 
		  this.cbBreakOnCommit.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbBreakOnCommit.Name = "cbBreakOnCommit";
		  this.cbBreakOnCommit.Properties.AutoWidth = true;
		  this.cbBreakOnCommit.Properties.Caption = "&Add new line on enter at end of fully typed word";
		  this.cbBreakOnCommit.TabIndex = 12;
		  // 
		  // cbAutoSelectItems
		  // 
		  this.cbAutoSelectItems.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbAutoSelectItems.Name = "cbAutoSelectItems";
		  this.cbAutoSelectItems.Properties.AutoWidth = true;
		  this.cbAutoSelectItems.Properties.Caption = "Select items in the list even if a &user input is expected";
		  this.cbAutoSelectItems.TabIndex = 13;
		  // 
		  // cbImmediateCommitSnippet
		  // 
		  this.cbImmediateCommitSnippet.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
		  this.cbImmediateCommitSnippet.Name = "cbImmidiateCommitSnippet";
		  this.cbImmediateCommitSnippet.Properties.AutoWidth = true;
		  this.cbImmediateCommitSnippet.Properties.Caption = "Commit snippets immediately";
		  this.cbImmediateCommitSnippet.TabIndex = 13;
		  // 
		  // ListMembersOptionsPage
		  // 
		  this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		  this.Controls.Add(this.tableLayoutPanel);
		  this.Name = "ListMembersOptionsPage";
		  this.Size = new System.Drawing.Size(416, 306);
		  ((System.ComponentModel.ISupportInitialize) (this.cbSortByRelevance.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbAllowCircular.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbMatch.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbCamelCase.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbBreakOnCommit.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbUseTab.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbUseWhitespace.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbEnableAutoCommit.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbImmediateCommitSnippet.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.cbAutoSelectItems.Properties)).EndInit();
		  ((System.ComponentModel.ISupportInitialize) (this.tbSuggestionTriggerCharacters.Properties)).EndInit();
		  this.tableLayoutPanel.ResumeLayout(false);
		  this.tableLayoutPanel.PerformLayout();
		  this.ResumeLayout(false);
		  this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Captions from ZalbeLiaRes replace the literal captions set by the designer code.
		/// </summary>
		private void InitializeStrings()
		{
			this.cbSortByRelevance.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbSortByRelevance_Properties_Caption;
			this.cbMatch.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbMatch_Properties_Caption;
			this.cbCamelCase.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbCamelCase_Properties_Caption;
			this.cbUseTab.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbUseTab_Properties_Caption;
			this.cbUseWhitespace.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbUseWhitespace_Properties_Caption;
			this.cbEnableAutoCommit.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbEnableAutoCommit_Properties_Caption;
			this.cbBreakOnCommit.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbBreakOnCommit_Properties_Caption;
			this.cbAutoSelectItems.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbAutoSelectItems_Properties_Caption;
			this.cbAllowCircular.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbAllowCircular_Properties_Caption;
			this.ohGeneralSettings.Text = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_ohGeneralSettings_Text;
			this.ohFilteringSettings.Text = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_ohFilteringSettings_Text;
			this.ohCommitSettings.Text = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_ohCommitSettings_Text;
			this.cbImmediateCommitSnippet.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.ListMembersOptionsPage_cbImmediateCommitSnippet_Properties_Caption;
		}

		/// <summary>
		/// Keeps the trigger character box enabled exactly while auto-commit is checked as the user
		/// toggles it.
		/// </summary>
		private void cbEnableAutoCommit_CheckedChanged(object sender, EventArgs e)
		{
			EnableDependentAutoCommitControls(this.cbEnableAutoCommit.Checked);
		}
		#endregion
	}
}
