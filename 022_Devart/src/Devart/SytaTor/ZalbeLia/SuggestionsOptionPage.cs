/*
 * Builds the options page for suggestion settings: ignoring listed databases and periodically
 * refreshing the suggestions cache. LoadToControls starts an edit session on the option group,
 * records the initial ignore state and fills the controls. ApplyChanges clears suggestions when
 * that state changed, writes the controls back and commits, while DiscardChanges ends the session
 * without committing. Each setting is shown, saved and listed only when its feature is available,
 * and subclasses can extend the panes, the option list, the UI fill and the saving through virtual
 * members.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Drawing;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Drawing;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell.UI.XtraEditors;
using DLabelControl = Devart.Windows.Forms.XtraEditors.DLabelControl;

namespace Devart.SytaTor.ZalbeLia
{
	public class SuggestionsOptionPage : OptionPage
	{
		/// <summary>
		/// The group being edited; it is set by LoadToControls and used by ApplyChanges,
		/// SaveOptions and ClearSuggestions, so it is null until the page has been loaded.
		/// </summary>
		protected ZalbeLiaOptionGroup optionGroup;

		private IEnumerable<string> m_pageOptions;

		/// <summary>
		/// The ignore-databases state as loaded; ApplyChanges compares the checkbox against it to
		/// decide whether cached suggestions must be cleared.
		/// </summary>
		private bool databasesIgnored;

		private DCheckEdit chkIgnoreDatabases;

		private DTextEdit edIgnoreDatabases;

		private DLabelControl lbIgnoreDatabase;

		private DCheckEdit chkAutorefresh;

		private DSpinEdit edRefreshInterval;

		private readonly string groupId;

		/// <summary>
		/// Names of controls that option search skips; subclasses can add their own.
		/// </summary>
		protected List<string> searchExclusions = new List<string>();

		public SuggestionsOptionPage(string id)
		{
			Name = "SuggestionsOptionPage";

			groupId = id;
			// Five rows: a separator, the suggestions settings, a separator, the refresh settings,
			// and a last row that fills the remaining height so the content stays at the top.
			DTableLayoutPanel page = new DTableLayoutPanel { Name = "tlpPage", RowCount = 5, ColumnCount = 1, Padding = new Padding(4, 0, 0, 0) };
			page.SuspendLayout();
			page.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			// Every row except the last is sized to its content; the last takes the rest as 100
			// percent.
			for (int i = 0; i < page.RowCount - 1; i++)
				page.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			page.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

			page.Controls.Add(new DSeparator(ZalbeLiaRes.SuggestionsOptionPage_ohGeneralSettings_Text, HorzAlignment.Default) { Name = "lbSuggestions" }, 0, 0);

			DTableLayoutPanel settingsPane = new DTableLayoutPanel { Name = "tlpSuggestions", RowCount = 3, ColumnCount = 1 };
			settingsPane.SuspendLayout();
			FillSuggestionsPane(settingsPane);
			settingsPane.ResumeLayout();
			page.Controls.Add(settingsPane.Indent(AnchorStyles.Left, 1), 0, 1);

			page.Controls.Add(new DSeparator(ZalbeLiaRes.SuggestionsOptionPage_ohRefresh_Text, HorzAlignment.Default) { Name = "lbRefresh"}.Indent(AnchorStyles.Top, 1), 0, 2);

			DTableLayoutPanel refreshSettingsPane = new DTableLayoutPanel { Name = "tlpRefresh", RowCount = 1, ColumnCount = 3 };
			refreshSettingsPane.SuspendLayout();
			FillRefreshPane(refreshSettingsPane);
			// Without the auto-refresh feature the whole refresh pane is still shown but disabled.
			refreshSettingsPane.Enabled = ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache");
			refreshSettingsPane.ResumeLayout();
			page.Controls.Add(refreshSettingsPane.Indent(AnchorStyles.Left, 1), 0, 3);

			page.ResumeLayout();
			Controls.Add(page);

			// The default tooltip controller is shared and outlives this page, which is why
			// Dispose removes this handler; otherwise the controller would keep a reference to the
			// page.
			ToolTipController.DefaultController.GetActiveObjectInfo += HandleToolTipControllerGetActiveObjectInfo;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				ToolTipController.DefaultController.GetActiveObjectInfo -= HandleToolTipControllerGetActiveObjectInfo;
			}
		}

		public override IEnumerable<string> SearchExclusions
		{
			get { return searchExclusions; }
		}

		protected virtual void FillSuggestionsPane(DTableLayoutPanel pane)
		{
			pane.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			for (int j = 0; j < pane.RowStyles.Count; j++)
				pane.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			// Without the feature the checkbox is disabled, and the change handler then keeps the
			// text box and the note disabled as well.
			chkIgnoreDatabases = new DCheckEdit { Name = "chkIgnoreDatabases", Text = ZalbeLiaRes.SuggestionsOptionPage_cbIgnoreDatabases_Properties_Caption, Enabled = ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions") };
			pane.Controls.Add(chkIgnoreDatabases, 0, 0);

			edIgnoreDatabases = new DTextEdit { Name = "edIgnoreDatabases", Enabled = false };
			pane.Controls.Add(edIgnoreDatabases.Stick(AnchorStyles.Top).Indent(AnchorStyles.Left, 2), 0, 1);

			lbIgnoreDatabase = new DLabelControl { Name = "lbIgnoreDatabase", Text = ZalbeLiaRes.SuggestionsOptionPage_lbNoteIgnoreDatabase_Text, Enabled = false };
			// Only the note label is excluded from option search.
			searchExclusions.Add("lbIgnoreDatabase");
			lbIgnoreDatabase.Image = ((ImageResource)new ImageDescriptor(22)).GetBitmap(Devart.Shell.Common.Utils.WinUtils.Scale, Devart.Shell.Common.Utils.WinUtils.Scale);
			pane.Controls.Add(lbIgnoreDatabase.Stick(AnchorStyles.Top).Indent(AnchorStyles.Left, 2), 0, 2);

			chkIgnoreDatabases.CheckedChanged += HandleChkIgnoreDatabasesCheckedChanged;
		}

		protected virtual void FillRefreshPane(DTableLayoutPanel pane)
		{
			pane.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			pane.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			pane.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			for (int j = 0; j < pane.RowStyles.Count; j++)
				pane.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			chkAutorefresh = new DCheckEdit { Name = "chkAutorefresh", Text = ZalbeLiaRes.SuggestionsOptionPage_cbAutorefresh_Properties_Caption };
			pane.Controls.Add(chkAutorefresh, 0, 0);

			// Accepts whole numbers from 1 to 60; it stays disabled until the auto-refresh box is
			// checked.
			edRefreshInterval = new DSpinEdit { Name = "edRefreshInterval", Width = 50, Enabled = false };
			edRefreshInterval.Properties.IsFloatValue = false;
			edRefreshInterval.Properties.Mask.EditMask = "#0;";
			edRefreshInterval.Properties.Mask.ShowPlaceHolders = false;
			edRefreshInterval.Properties.MinValue = 1;
			edRefreshInterval.Properties.MaxValue = 60;
			edRefreshInterval.Properties.ValidateOnEnterKey = true;
			pane.Controls.Add(edRefreshInterval.Stick(AnchorStyles.Left | AnchorStyles.Right), 1, 0);
			pane.Controls.Add(new DLabelControl { Name = "lbMinutes", Text = ZalbeLiaRes.SuggestionsOptionPage_lbRefreshPeriodMin_Text }, 2, 0);

			chkAutorefresh.CheckedChanged += chkAutorefresh_CheckedChanged;
		}

		public override bool HasRestrictions
		{
			// True when either feature is missing, which marks the page as restricted.
			get { return !ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache") || !ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"); }
		}

		public override bool CanResetPageDefaults
		{
			get { return true; }
		}

		public override bool CustomResetPageDefault
		{
			get { return true; }
		}

		public override string OptionGroupId
		{
			get { return groupId; }
		}

		public override string HelpKeyword
		{
			get { return U3FA.OptionsPageKeys.General; }
		}

		public override IEnumerable<string> PageOptions
		{
			// Built on first use and cached, so later changes in feature availability do not alter
			// the list.
			get { return m_pageOptions ?? (m_pageOptions = GetOptionList()); }
		}

		protected IEnumerable<string> GetOptionList()
		{
			List<string> options = new List<string>();
			FillOptionsList(options);
			return options;
		}

		protected virtual void FillOptionsList(List<string> buffer)
		{
			// Only options of available features are listed, so ResetPageToDefault never touches
			// the others.
			if (ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
				buffer.Add("IgnoreDatabases");

			if (ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
				buffer.AddRange(new[] {"AutoRefresh", "AutoRefreshTriggerTime" });
		}

		protected virtual void InitializeUI(ZalbeLiaOptionGroup options)
		{
			// Stays unchecked when the feature is unavailable, even if the stored option is true.
			// Assigning Checked raises CheckedChanged when the value changes, which updates which
			// controls are enabled.
			chkAutorefresh.Checked = options.AutoRefresh && ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache");
			edRefreshInterval.Value = options.AutoRefreshTriggerTime;
			chkIgnoreDatabases.Checked = options.IgnoreDatabases.Enabled && ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions");
			edIgnoreDatabases.Text = options.IgnoreDatabases.Databases;
		}

		protected virtual void SaveOptions(ZalbeLiaOptionGroup option)
		{
			// Options whose feature is unavailable keep their stored values.
			if (ServiceManager.Features.IsAvailable("AutoRefreshSuggestionsCache"))
			{
				optionGroup.AutoRefresh = chkAutorefresh.Checked;
				optionGroup.AutoRefreshTriggerTime = (int)edRefreshInterval.Value;
			}

			if (ServiceManager.Features.IsAvailable("IgnoreDatabaseSuggesions"))
			{
				optionGroup.IgnoreDatabases.Enabled = chkIgnoreDatabases.Checked;
				optionGroup.IgnoreDatabases.Databases = edIgnoreDatabases.Text;
			}
		}

		/// <summary>
		/// Refreshes the controls from the given group without starting or ending an edit session.
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			InitializeUI((ZalbeLiaOptionGroup)group);
		}

		/// <summary>
		/// Sealed to keep this order: start the edit session, record the initial states that
		/// ApplyChanges compares against, then fill the controls.
		/// </summary>
		public sealed override void LoadToControls()
		{
			optionGroup = (ZalbeLiaOptionGroup)ServiceManager.Options.StartEditGroup(OptionGroupId);

			FillInitialSates();

			InitializeUI(optionGroup);
		}

		protected virtual void FillInitialSates()
		{
			databasesIgnored = optionGroup.IgnoreDatabases.Enabled;
		}

		public sealed override void ApplyChanges()
		{
			// For example, the page loads with ignoring off and the user checks the box; the
			// states differ, so suggestions are cleared before the new options are saved.
			if (chkIgnoreDatabases.Checked != databasesIgnored)
			{
				ClearSuggestions();
			}

			SaveOptions(optionGroup);

			// Passing true commits the edited group.
			ServiceManager.Options.FinishEditGroup(OptionGroupId, true);
		}

		public sealed override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(OptionGroupId, false);
		}

		/// <summary>
		/// Resets only this page's listed options on the group passed in; the controls are not
		/// touched here.
		/// </summary>
		public override void ResetPageToDefault(IOptionGroup optionGroup)
		{
			foreach (string option in PageOptions)
				optionGroup.SetValue(option, optionGroup.GetDefaultValue(option));
		}

		private void HandleToolTipControllerGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl == edIgnoreDatabases)
			{
				// A tooltip with the full text appears only when the text is wider than the box.
				if (edIgnoreDatabases.CalcBestSize().Width > edIgnoreDatabases.Width)
					e.Info = new ToolTipControlInfo(edIgnoreDatabases, edIgnoreDatabases.Text);
			}
		}

		private void ClearSuggestions()
		{
			ServiceManager.Commands.InvokeCommand("ClearSuggestions", "ZalbeLia", optionGroup);
		}

		private void HandleChkIgnoreDatabasesCheckedChanged(object sender, System.EventArgs e)
		{
			// The text box and the note are enabled only when the checkbox is both enabled and
			// checked.
			edIgnoreDatabases.Enabled = lbIgnoreDatabase.Enabled = chkIgnoreDatabases.Enabled && chkIgnoreDatabases.Checked;
		}

		private void chkAutorefresh_CheckedChanged(object sender, System.EventArgs e)
		{
			edRefreshInterval.Enabled = chkAutorefresh.Checked;
		}
	}
}
