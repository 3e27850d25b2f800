/*
 * Binds the completion-list settings of a ZalbeLiaOptionGroup to the checkboxes and text box of an
 * options page. LoadToControls opens an edit session with StartEditGroup and copies the group's
 * values into the controls through UpdateFromGroup. ApplyChanges writes the control values back
 * and commits the session, while DiscardChanges closes it without saving. LoadToControls must
 * therefore run before either of those calls. The auto-commit checkbox also controls whether the
 * commit-characters text box is enabled.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DBStructure;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using ZalbeLiaHelpTopics;

namespace Devart.SytaTor.ZalbeLia
{
	public partial class ListMembersOptionsPage : BaseOptionsControl
	{
		/// <summary>
		/// Group id received from the constructor; it names the group both when the edit session is
		/// opened and when it is finished.
		/// </summary>
		private string m_OptionGroupId;
		/// <summary>
		/// Assigned only by LoadToControls and null until then, so ApplyChanges depends on
		/// LoadToControls having run first.
		/// </summary>
		private ZalbeLiaOptionGroup generalOptions;

		#region Constructors

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ListMembersOptionsPage(string groupId)
		{
			m_OptionGroupId = groupId;
			InitializeComponent();
			// The resource captions can only be applied after InitializeComponent, because the
			// control fields are still null before it runs.
			InitDevExpressResources();
		}

		#endregion

		#region Protected members

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IEnumerable<string> GetOptionList()
		{
			// These names match the ZalbeLiaOptionGroup properties this page reads and writes.
			return new List<string>
			       	{
			       		"SortKeywordsByRelevance",
			       		"AllowCircularList",
			       		"FilterOptions",
			       		"EnableAutoCommit",
			       		"SelectItemsWhenUserInputExpected",
			       		"CommitByCharacters",
			       		"CommitByTab",
			       		"CommitByWhitespace",
			       		"BreakOnCommitFullyTypedWord",
						"ImmidiateCommitSnippet",
			       	};
		}

		#endregion

		#region Public Properties

		public override string HelpKeyword
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ZalbeLiaOptionKeys.ListMembersOptionsKey; }
		}

		public override bool CanResetPageDefaults
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}

		public override string OptionGroupId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_OptionGroupId; }
		}

		/// <summary>
		/// Filled lazily, so the virtual GetOptionList runs at most once per page instance.
		/// </summary>
		private IEnumerable<string> pageOptions;
		public override IEnumerable<string> PageOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (pageOptions == null)
				{
					pageOptions = GetOptionList();
				}
				return pageOptions;
			}
		}

		#endregion

		#region Public methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			// The cast throws InvalidCastException if the group is not a ZalbeLiaOptionGroup;
			// the page only supports that group type.
			ZalbeLiaOptionGroup loGroup = (ZalbeLiaOptionGroup)group;

			cbSortByRelevance.Checked = loGroup.SortKeywordsByRelevance;

			cbAllowCircular.Checked = loGroup.AllowCircularList;

			// Match is checked only when every AnyEntry bit is set, whereas Camel Case is checked
			// when any CapitalLetters bit is set.
			cbMatch.Checked = (loGroup.FilterOptions & FilterOptions.AnyEntry) == FilterOptions.AnyEntry;
			cbCamelCase.Checked = (loGroup.FilterOptions & FilterOptions.CapitalLetters) != 0;

			cbEnableAutoCommit.Checked = loGroup.EnableAutoCommit;
			// Called directly because assigning Checked a value it already holds raises no
			// CheckedChanged event, which would leave the text box in a stale enabled state.
			DisableCharacters(cbEnableAutoCommit.Checked);

			cbAutoSelectItems.Checked = loGroup.SelectItemsWhenUserInputExpected;

			tbSuggestionTriggerCharacters.Text = loGroup.CommitByCharacters;
			cbUseTab.Checked = loGroup.CommitByTab;
			cbUseWhitespace.Checked = loGroup.CommitByWhitespace;
			cbBreakOnCommit.Checked = loGroup.BreakOnCommitFullyTypedWord;
			cbImmidiateCommitSnippet.Checked = loGroup.ImmidiateCommitSnippet;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DisableCharacters(bool disable)
		{
			// A true argument enables the text box and false disables it.
			tbSuggestionTriggerCharacters.Enabled = disable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void LoadToControls()
		{
			// Opens the edit session that ApplyChanges or DiscardChanges later closes; the cast
			// throws if the returned group is not a ZalbeLiaOptionGroup.
			generalOptions = (ZalbeLiaOptionGroup) ServiceManager.Options.StartEditGroup(m_OptionGroupId);
			UpdateFromGroup(generalOptions);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ApplyChanges()
		{
			generalOptions.SortKeywordsByRelevance = cbSortByRelevance.Checked;

			generalOptions.AllowCircularList = cbAllowCircular.Checked;
			// FilterOptions is updated bit by bit, so flags this page does not show are kept. When
			// Match is unchecked, AnyEntry is cleared and StartEntry is set; when it is checked,
			// AnyEntry is added and StartEntry is left as it was.
			if (cbMatch.Checked)
				generalOptions.FilterOptions |= FilterOptions.AnyEntry;
			else
			{
				generalOptions.FilterOptions &= ~FilterOptions.AnyEntry;
				generalOptions.FilterOptions |= FilterOptions.StartEntry;
			}

			if (cbCamelCase.Checked)
				generalOptions.FilterOptions |= FilterOptions.CapitalLetters;
			else
				generalOptions.FilterOptions &= ~FilterOptions.CapitalLetters;

			generalOptions.EnableAutoCommit = cbEnableAutoCommit.Checked;

			generalOptions.SelectItemsWhenUserInputExpected = cbAutoSelectItems.Checked;

			// Stored even while auto-commit is off and the text box is disabled, so the characters
			// survive a later re-enable.
			generalOptions.CommitByCharacters = tbSuggestionTriggerCharacters.Text;
			generalOptions.CommitByTab = cbUseTab.Checked;
			generalOptions.CommitByWhitespace = cbUseWhitespace.Checked;
			generalOptions.BreakOnCommitFullyTypedWord = cbBreakOnCommit.Checked;
			generalOptions.ImmidiateCommitSnippet = cbImmidiateCommitSnippet.Checked;

			// Passing true commits the edited group.
			ServiceManager.Options.FinishEditGroup(m_OptionGroupId, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Passing false ends the session opened in LoadToControls without keeping the edits.
			ServiceManager.Options.FinishEditGroup(m_OptionGroupId, false);
		}

		#endregion
        
		#region Private Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitDevExpressResources()
		{
			// Overwrites the designer's literal captions with resource strings once, at
			// construction.
			cbSortByRelevance.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbSortByRelevance_Properties_Caption;
			cbMatch.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbMatch_Properties_Caption;
			cbCamelCase.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbCamelCase_Properties_Caption;
			cbUseTab.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbUseTab_Properties_Caption;
			cbUseWhitespace.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbUseWhitespace_Properties_Caption;
			cbEnableAutoCommit.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbEnableAutoCommit_Properties_Caption;
			cbBreakOnCommit.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbBreakOnCommit_Properties_Caption;
			cbAutoSelectItems.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbAutoSelectItems_Properties_Caption;
			cbAllowCircular.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbAllowCircular_Properties_Caption;
			ohGeneralSettings.Text = ZalbeLiaRes.ListMembersOptionsPage_ohGeneralSettings_Text;
			ohFilteringSettings.Text = ZalbeLiaRes.ListMembersOptionsPage_ohFilteringSettings_Text;
			ohCommitSettings.Text = ZalbeLiaRes.ListMembersOptionsPage_ohCommitSettings_Text;
			cbImmidiateCommitSnippet.Properties.Caption = ZalbeLiaRes.ListMembersOptionsPage_cbImmediateCommitSnippet_Properties_Caption;
		}

		#endregion

		#region Event Handlers

		[MethodImpl(MethodImplOptions.NoInlining)]
		void cbEnableAutoCommit_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps the commit-characters box usable only while auto-commit is checked.
			DisableCharacters(cbEnableAutoCommit.Checked);
		}

		#endregion
	}
}
