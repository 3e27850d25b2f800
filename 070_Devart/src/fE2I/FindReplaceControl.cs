using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils.Win;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Wintellect.PowerCollections;

namespace fE2I {
	/// <summary>
	///	Represents the control for FindReplace tool window.
	/// </summary>
	[ToolWindow(Id = "6B756468-B215-4468-8EEC-53A50F1E4FED", ImageId = 11, Name = "FindReplaceCaption", Resource = typeof(ShellSR), Feature = "FindReplace")]
	internal partial class FindReplaceControl : ToolWindowControl
	{
		private const int WM_KEYDOWN = 0x0100;

		/// <summary>
		///	Marks pattern items that wrap the selected text instead of replacing it.
		/// </summary>
		private const int WrapSelectionFlag = 0x8000;

		private string findText;

		private string replaceText;

		private bool ignoreParameterChanges;

		private IFindReplaceParameters parameters;

		private event EventHandler<EventArgs<HEWd?>> ExecuteCommand;

		/// <summary>
		///	Initializes a new instance of the FindReplaceControl class.
		/// </summary>
		public FindReplaceControl()
		{
			InitializeComponent();
			ApplyLocalizedStrings();
			InitializePatternTags();
			btnPatternListFind.Font = VisualStyleConstants.FontMonotype;
			btnPatternListReplace.Font = VisualStyleConstants.FontMonotype;
			// The option panels are moved into their expandable sections inside one layout pass,
			// docked to the top so they stretch with the section.
			SuspendLayout();
			pnFindOptions.Dock = DockStyle.Top;
			exFindOptions.Controls.Add(pnFindOptions);
			pnResultOptions.Dock = DockStyle.Top;
			exResultOptions.Controls.Add(pnResultOptions);
			pnMain.Dock = DockStyle.Top;
			ResumeLayout();
			// Regular comes first, so index 0 selects regular expressions by default.
			cbUse.Properties.Items.Add(new PatternItem(FindReplacePattern.Regular));
			cbUse.Properties.Items.Add(new PatternItem(FindReplacePattern.Wildcards));
			cbUse.SelectedIndex = 0;
			findReplaceBarManager.Images = ServiceManager.Images.ImageList;
			biFind.ImageIndex = ServiceManager.Images.GetImageIndex(11);
			biFindInFiles.ImageIndex = ServiceManager.Images.GetImageIndex(13);
			biSwitchReplace.ImageIndex = ServiceManager.Images.GetImageIndex(12);
			biReplace.ImageIndex = ServiceManager.Images.GetImageIndex(12);
			biReplaceInFiles.ImageIndex = ServiceManager.Images.GetImageIndex(14);
			ServiceManager.Windows.WindowDeactivated += new WindowEventHandler(window_Deactivated);
			((yECK)IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container)).sEm3(this);
			UpdateView();
		}

		/// <summary>
		///	 Gets a default size of the floating window.
		/// </summary>
		public override System.Drawing.Size FloatingSize
		{
			get
			{
				var i = Window as uQUk;
				if (i == null)
				{
					return base.FloatingSize;
				}
				else
				{
					var s = i.DockPanel.Size;
					// The floating height covers only the main panel, so the option panels below
					// it are cut off unless it is resized.
					s.Height = pnMain.Top + pnMain.Height;
					return s;
				}
			}
		}

		/// <summary>
		///	 Gets parameters used for search.
		/// </summary>
		public IFindReplaceParameters mEHY()
		{
			return parameters;
		}

		/// <summary>
		///	 Sets parameters used for search.
		/// </summary>
		public void bEHx(IFindReplaceParameters value)
		{
			// The same instance is ignored so the Changed handler is not attached twice.
			if (parameters == value)
			{
				return;
			}
			if (parameters != null)
			{
				// The handler is detached from the old parameters before replacing them, so stale
				// changes don't refresh this view.
				mEHY().Changed -= parameters_Changed;
			}
			parameters = value;
			mEHY().Changed += parameters_Changed;
		}

		/// <summary>
		///	Subscribes a handler to the command requested by the control buttons.
		/// </summary>
		public void hEHg(EventHandler<EventArgs<HEWd?>> handler)
		{
			ExecuteCommand += handler;
		}

		/// <summary>
		///	Unsubscribes a handler from the command requested by the control buttons.
		/// </summary>
		public void CEHZ(EventHandler<EventArgs<HEWd?>> handler)
		{
			ExecuteCommand -= handler;
		}

		/// <summary>
		///	Releases the unmanaged resources used by the control and optionally releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ServiceManager.Windows.WindowDeactivated -= new WindowEventHandler(window_Deactivated);
				IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container).ContextChanged -= findReplaceController_ContextChanged;
				if (findReplaceBarManager != null)
				{
					findReplaceBarManager.Dispose();
					findReplaceBarManager = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		///	Raises the Load event.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The context subscription is made on load, not in the constructor, so button states
			// follow the controller only once the control is shown.
			IocContainerExtentions.Resolve<IFindReplaceController>(ServiceManager.Container).ContextChanged += findReplaceController_ContextChanged;
		}

		/// <summary>
		///	Preprocesses keyboard or input messages within the message loop before they are dispatched.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			// While a combo drop-down is open, keys go to the popup so Enter and Escape close it
			// instead of running a search or hiding the window.
			if ((cbFind.IsPopupOpen) || (cbReplace.IsPopupOpen) || (cbLookIn.IsPopupOpen))
			{
				return false;
			}
			if (m.Msg == WM_KEYDOWN)
			{
				// Escape hides the window only when it is floating; when docked the key falls
				// through to the base handling.
				if ((Window.IsFloating) && ((int)m.WParam == (int)Keys.Escape))
				{
					((IWindow)Window).Visible = false;
					return true;
				}
				else if ((int)m.WParam == (int)Keys.Enter)
				{
					// Focus moves to cbFind before the command, so the find text is committed
					// first.
					cbFind.Select();
					// In Find in Files, Enter runs Find All; in the other modes it runs Find Next
					// if that is enabled.
					if ((btnFindAll.Enabled) && (mEHY().CurrentMode == FindReplaceMode.FindInFiles))
					{
						RaiseExecuteCommand(btnFindAll);
					}
					else if (btnFind.Enabled)
					{
						RaiseExecuteCommand(btnFind);
					}
				}
			}
			return base.ProcessKeyPreview(ref m);
		}

		/// <summary>
		///	Raises the VisibleChanged event.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnFloatingSizeChanged();
			base.OnVisibleChanged(e);
		}

		/// <summary>
		///	Gets a LookInPlace of selected item.
		/// </summary>
		private LookInPlace SelectedLookInPlace
		{
			get
			{
				var i = cbLookIn.SelectedItem as LookInItem;
				if (i == null)
				{
					return LookInPlace.CustomFolders;
				}
				else
				{
					return i.LookIn;
				}
			}
		}

		/// <summary>
		///	Gets a value indicating whether the cbFind and cbLookIn comboboxes have text.
		/// </summary>
		private bool HasSearchText
		{
			get
			{
				return (!string.IsNullOrEmpty(cbFind.Text)) && (!string.IsNullOrEmpty(cbLookIn.Text));
			}
		}

		/// <summary>
		///	Localizes texts and captions of the controls.
		/// </summary>
		private void ApplyLocalizedStrings()
		{
			this.btnFindAll.Text = ShellRes.FindReplaceControl_btnFindAll_Text;
			this.btnFind.Text = ShellRes.FindReplaceControl_btnFind_Text;
			this.btnMark.Text = ShellRes.FindReplaceControl_btnMark_Text;
			this.btnReplaceAll.Text = ShellRes.FindReplaceControl_btnReplaceAll_Text;
			this.btnReplace.Text = ShellRes.FindReplaceControl_btnReplace_Text;
			this.btnPatternListFind.ToolTip = ShellRes.FindReplaceControl_btnPatternListFind_ToolTip;
			this.btnPatternListReplace.ToolTip = ShellRes.FindReplaceControl_btnPatternListReplace_ToolTip;
			this.btnChooseFolder.ToolTip = ShellRes.FindReplaceControl_btnChooseFolder_ToolTip;
			this.chkIncludeSubFolders.Properties.Caption = ShellRes.FindReplaceControl_chkIncludeSubFolders_Properties_Caption;
			this.chkCase.Properties.Caption = ShellRes.FindReplaceControl_chkCase_Properties_Caption;
			this.chkWord.Properties.Caption = ShellRes.FindReplaceControl_chkWord_Properties_Caption;
			this.chkSearchUp.Properties.Caption = ShellRes.FindReplaceControl_chkSearchUp_Properties_Caption;
			this.chkSearchHidden.Properties.Caption = ShellRes.FindReplaceControl_chkSearchHidden_Properties_Caption;
			this.chkUse.Properties.Caption = ShellRes.FindReplaceControl_chkUse_Properties_Caption;
			this.chkFileNamesOnly.Properties.Caption = ShellRes.FindReplaceControl_chkFileNamesOnly_Properties_Caption;
			this.chkKeepOpen.Properties.Caption = ShellRes.FindReplaceControl_chkKeepOpen_Properties_Caption;
			this.exFindOptions.Text = ShellRes.FindReplaceControl_exFindOptions_Text;
			this.exResultOptions.Text = ShellRes.FindReplaceControl_exResultOptions_Text;
			this.lbFind.Text = ShellRes.FindReplaceControl_lbFind_Text;
			this.lbReplace.Text = ShellRes.FindReplaceControl_lbReplace_Text;
			this.lbFileTypes.Text = ShellRes.FindReplaceControl_lbFileTypes_Text;
			this.lbLookIn.Text = ShellRes.FindReplaceControl_lbLookIn_Text;
			this.biFind.Caption = ShellRes.FindReplaceControl_biFind_Caption;
			this.biFind.Description = ShellRes.FindReplaceControl_biFind_Description;
			this.biFindInFiles.Caption = ShellRes.FindReplaceControl_biFindInFiles_Caption;
			this.biFindInFiles.Description = ShellRes.FindReplaceControl_biFindInFiles_Description;
			this.biReplace.Caption = ShellRes.FindReplaceControl_biReplace_Caption;
			this.biReplace.Description = ShellRes.FindReplaceControl_biReplace_Description;
			this.biReplaceInFiles.Caption = ShellRes.FindReplaceControl_biReplaceInFiles_Caption;
			this.biReplaceInFiles.Description = ShellRes.FindReplaceControl_biReplaceInFiles_Description;
			this.biRegex_AnySingleCharacter.Caption = ShellRes.FindReplaceControl_biRegexAnySingleCharacter_Caption;
			this.biRegex_ZeroOrMore.Caption = ShellRes.FindReplaceControl_biRegexZeroOrMore_Caption;
			this.biRegex_OneOrMore.Caption = ShellRes.FindReplaceControl_biRegexOneOrMore_Caption;
			this.biRegex_BeginningOfLine.Caption = ShellRes.FindReplaceControl_biRegexBeginningOfLine_Caption;
			this.biRegex_EndOfLine.Caption = ShellRes.FindReplaceControl_biRegexEndOfLine_Caption;
			this.biRegex_BeginningOfWord.Caption = ShellRes.FindReplaceControl_biRegexBeginningOfWord_Caption;
			this.biRegex_EndOfWord.Caption = ShellRes.FindReplaceControl_biRegexEndOfWord_Caption;
			this.biRegex_LineBreak.Caption = ShellRes.FindReplaceControl_biRegexLineBreak_Caption;
			this.biRegex_AnyOneCharacterInTheSet.Caption = ShellRes.FindReplaceControl_biRegexAnyOneCharacterInTheSet_Caption;
			this.biRegex_AnyOneCharacterNotInTheSet.Caption = ShellRes.FindReplaceControl_biRegexAnyOneCharacterNotInTheSet_Caption;
			this.biRegex_Or.Caption = ShellRes.FindReplaceControl_biRegexOr_Caption;
			this.biRegex_ESC.Caption = ShellRes.FindReplaceControl_biRegexESC_Caption;
			this.biRegex_TagExpression.Caption = ShellRes.FindReplaceControl_biRegexTagExpression_Caption;
			this.biRegex_Identifier.Caption = ShellRes.FindReplaceControl_biRegexIdentifier_Caption;
			this.biRegex_QuotedString.Caption = ShellRes.FindReplaceControl_biRegexQuotedString_Caption;
			this.biRegex_SpaceOrTab.Caption = ShellRes.FindReplaceControl_biRegexSpaceOrTab_Caption;
			this.biRegex_Integer.Caption = ShellRes.FindReplaceControl_biRegexInteger_Caption;
			this.biWC_AnyCharacter.Caption = ShellRes.FindReplaceControl_biWCAnyCharacter_Caption;
			this.biWC_AnySingleCharacter.Caption = ShellRes.FindReplaceControl_biWCAnySingleCharacter_Caption;
			this.biWC_AnySingleDigit.Caption = ShellRes.FindReplaceControl_biWCAnySingleDigit_Caption;
			this.biWC_AnyOneCharacterInTheSet.Caption = ShellRes.FindReplaceControl_biWCAnyOneCharacterInTheSet_Caption;
			this.biWC_AnyOneCharacterNotInTheSet.Caption = ShellRes.FindReplaceControl_biWCAnyOneCharacterNotInTheSet_Caption;
			this.biWC_ESC.Caption = ShellRes.FindReplaceControl_biWCESC_Caption;
			this.biRegexReplace_FindWhat.Caption = ShellRes.FindReplaceControl_biRegexReplaceFindWhat_Caption;
			this.biRegexReplace_TE1.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE1_Caption;
			this.biRegexReplace_TE2.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE2_Caption;
			this.biRegexReplace_TE3.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE3_Caption;
			this.biRegexReplace_TE4.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE4_Caption;
			this.biRegexReplace_TE5.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE5_Caption;
			this.biRegexReplace_TE6.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE6_Caption;
			this.biRegexReplace_TE7.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE7_Caption;
			this.biRegexReplace_TE8.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE8_Caption;
			this.biRegexReplace_TE9.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE9_Caption;
			this.biSwitchFind.Caption = ShellRes.FindReplaceControl_biSwitchFind_Caption;
			this.biSwitchReplace.Caption = ShellRes.FindReplaceControl_biSwitchReplace_Caption;
		}

		/// <summary>
		///	Adds the recent folder sets to the cbLookIn combobox and returns the first of them.
		/// </summary>
		private LookInItem AddRecentFolders()
		{
			LookInItem d = null;
			foreach (FolderSet i in mEHY().RecentFolders)
			{
				LookInItem e = new LookInItem(i);
				cbLookIn.Properties.Items.Add(e);
				if (d == null)
				{
					d = e;
				}
			}
			return d;
		}

		/// <summary>
		///	Indicates whether bookmarking is available for the specified LookInPlace.
		/// </summary>
		private bool IsBookmarkAvailable(LookInPlace mode)
		{
			return (mode == LookInPlace.OpenDocuments) || (mode == LookInPlace.Solution);
		}

		/// <summary>
		///	Builds the search options from the state of the check boxes.
		/// </summary>
		private FindReplaceOptions GetOptions()
		{
			FindReplaceOptions options = FindReplaceOptions.None;
			if (chkCase.Checked)
			{
				options = options | FindReplaceOptions.MatchCase;
			}
			if (chkFileNamesOnly.Checked)
			{
				options = options | FindReplaceOptions.FileNamesOnly;
			}
			if (chkIncludeSubFolders.Checked)
			{
				options = options | FindReplaceOptions.RecurseSubfolders;
			}
			if (chkKeepOpen.Checked)
			{
				options = options | FindReplaceOptions.KeepFilesOpen;
			}
			if (chkSearchHidden.Checked)
			{
				options = options | FindReplaceOptions.HiddenText;
			}
			if (chkSearchUp.Checked)
			{
				options = options | FindReplaceOptions.Up;
			}
			// Only the regular expression pattern adds RegexSearch; wildcards are passed through
			// PatternType in StoreParameters.
			if (chkUse.Checked && ((cbUse.SelectedItem as PatternItem).Pattern == FindReplacePattern.Regular))
			{
				options = options | FindReplaceOptions.RegexSearch;
			}
			if (chkWord.Checked)
			{
				options = options | FindReplaceOptions.WholeWord;
			}
			return options;
		}

		/// <summary>
		///	Sets the index of the pattern string as Tag of every pattern BarItem.
		/// </summary>
		private void InitializePatternTags()
		{
			this.biRegex_AnySingleCharacter.Tag = 1;
			// WrapSelectionFlag is 0x8000, above every index used here (at most 24), so the flag
			// and the index never overlap in the tag.
			this.biRegex_ZeroOrMore.Tag = WrapSelectionFlag | 24;
			this.biRegex_OneOrMore.Tag = WrapSelectionFlag | 15;
			this.biRegex_BeginningOfLine.Tag = 4;
			this.biRegex_EndOfLine.Tag = 9;
			this.biRegex_BeginningOfWord.Tag = 5;
			this.biRegex_EndOfWord.Tag = 10;
			this.biRegex_LineBreak.Tag = 14;
			this.biRegex_AnyOneCharacterInTheSet.Tag = WrapSelectionFlag | 16;
			this.biRegex_AnyOneCharacterNotInTheSet.Tag = WrapSelectionFlag | 17;
			this.biRegex_Or.Tag = 21;
			this.biRegex_ESC.Tag = 11;
			this.biRegex_TagExpression.Tag = WrapSelectionFlag | 20;
			this.biRegex_Identifier.Tag = 12;
			this.biRegex_QuotedString.Tag = 22;
			this.biRegex_SpaceOrTab.Tag = 23;
			this.biRegex_Integer.Tag = 13;

			this.biWC_AnyCharacter.Tag = 0;
			this.biWC_AnySingleCharacter.Tag = 2;
			this.biWC_AnySingleDigit.Tag = 3;
			this.biWC_AnyOneCharacterInTheSet.Tag = WrapSelectionFlag | 16;
			this.biWC_AnyOneCharacterNotInTheSet.Tag = WrapSelectionFlag | 18;
			this.biWC_ESC.Tag = 11;
		}

		/// <summary>
		///	Updates the state of the form controls from the parameters.
		/// </summary>
		private void UpdateControls()
		{
			UpdatePatterns();
			UpdateLookInCombo();
			UpdateFileMasks();
			chkIncludeSubFolders.Enabled = (mEHY().CurrentLookIn == LookInPlace.CustomFolders);
			chkIncludeSubFolders.Checked = (mEHY().Options & FindReplaceOptions.RecurseSubfolders) == FindReplaceOptions.RecurseSubfolders;
			chkCase.Checked = (mEHY().Options & FindReplaceOptions.MatchCase) == FindReplaceOptions.MatchCase;
			chkWord.Checked = (mEHY().Options & FindReplaceOptions.WholeWord) == FindReplaceOptions.WholeWord;
			chkSearchUp.Checked = (mEHY().Options & FindReplaceOptions.Up) == FindReplaceOptions.Up;
			chkSearchHidden.Checked = (mEHY().Options & FindReplaceOptions.HiddenText) == FindReplaceOptions.HiddenText;
			// A pattern type other than Text turns on the "Use" check box and enables its combo
			// and both expression builder buttons.
			chkUse.Checked = cbUse.Enabled = btnPatternListFind.Enabled = btnPatternListReplace.Enabled = (mEHY().PatternType != FindReplacePattern.Text);
			cbFileTypes.Enabled = (mEHY().CurrentLookIn == LookInPlace.Others) || (mEHY().CurrentLookIn == LookInPlace.CustomFolders);
			pnButtons.Enabled = HasSearchText;
			btnMark.Enabled = IsBookmarkAvailable(mEHY().CurrentLookIn);
		}

		/// <summary>
		///	Fills the cbLookIn combobox with the available search places and selects the current one.
		/// </summary>
		private void UpdateLookInCombo()
		{
			this.cbLookIn.Properties.BeginInit();

			try
			{
				this.cbLookIn.Properties.Items.Clear();
				LookInItem i = null;
				foreach (LookInPlace mode in mEHY().AvailableLookInPlaces)
				{
					LookInItem item = null;
					if (mode == LookInPlace.CustomFolders)
					{
						item = AddRecentFolders();
					}
					else
					{
						item = new LookInItem(mode);
						this.cbLookIn.Properties.Items.Add(item);
					}
					// For CustomFolders, the item is the first recent folder set, or null when
					// there are none, which leaves nothing selected.
					if (mode == mEHY().CurrentLookIn)
					{
						i = item;
					}
				}
				this.cbLookIn.SelectedItem = i;
				// Free text folders can be typed only in the in-files modes; other modes show a
				// plain list.
				this.cbLookIn.Properties.TextEditStyle = mEHY().CurrentMode == FindReplaceMode.FindInFiles || mEHY().CurrentMode == FindReplaceMode.ReplaceInFiles ? TextEditStyles.Standard : TextEditStyles.HideTextEditor;
			}
			finally
			{
				this.cbLookIn.Properties.EndInit();
			}
		}

		/// <summary>
		///	Updates user interface.
		/// </summary>
		private void UpdateView()
		{
			UpdateSwitchButtons();
			UpdateLayoutForMode();
			UpdateControls();
			UpdateButtons();
			UpdateHelpKeyword();
		}

		/// <summary>
		///	Raises the command for the pressed button: "Find Next", "Find All", "Replace", "Replace All" or "Bookmark All".
		/// </summary>
		private void RaiseExecuteCommand(object sender)
		{
			if (ExecuteCommand != null)
			{
				StoreParameters(true);
				ExecuteCommand(this, new EventArgs<HEWd?>((sender as SimpleButton).Tag as HEWd?));
				UpdateButtons();
			}
		}

		/// <summary>
		///	Stores the state of the controls into the parameters.
		/// </summary>
		private void StoreParameters(bool rebuild)
		{
			// The flag stops parameters_Changed from calling UpdateView while the controls are
			// being written back, which would overwrite them with half-updated values.
			ignoreParameterChanges = true;
			mEHY().BeginUpdate();
			try
			{
				mEHY().FileMask = cbFileTypes.Text;
				mEHY().Options = GetOptions();
				mEHY().Pattern = cbFind.Text;
				mEHY().PatternType = chkUse.Checked ? (cbUse.SelectedItem as PatternItem).Pattern : FindReplacePattern.Text;
				mEHY().ReplacePattern = cbReplace.Text;
				var lookIn = cbLookIn.SelectedItem as LookInItem;
				// Text typed into cbLookIn that matches no item is stored as an unnamed custom
				// folder set.
				if (lookIn == null)
				{
					lookIn = new LookInItem(cbLookIn.Text);
				}
				mEHY().CurrentLookIn = lookIn.LookIn;
				if (lookIn.LookIn == LookInPlace.CustomFolders)
				{
					mEHY().CurrentFolderSet = lookIn.FolderSet;
				}
				// Recent lists are rebuilt only when a command is executed; mode switches and
				// deactivation store the values without adding them to history.
				if (rebuild)
				{
					mEHY().UpdateRecentItems();
				}
			}
			finally
			{
				mEHY().EndUpdate();
				ignoreParameterChanges = false;
			}
			// UpdatePatterns runs after EndUpdate so the combos show the recent lists just rebuilt
			// by UpdateRecentItems.
			if (rebuild)
			{
				UpdatePatterns();
			}
		}

		/// <summary>
		///	Enables the command buttons according to the operations supported by the search target.
		/// </summary>
		private void UpdateButtons()
		{
			var searchable = yECK.OEmJ(SelectedLookInPlace);
			// While the button panel is disabled the individual states are left alone; they are
			// recalculated once the panel is enabled again.
			if ((searchable == null) || (!pnButtons.Enabled))
			{
				return;
			}
			var op = searchable.SupportedOperations;
			btnFind.Enabled = (op.HasFlag(FindReplaceOperations.FindNext)) && (HasSearchText);
			btnFindAll.Enabled = (op.HasFlag(FindReplaceOperations.FindAll)) && (HasSearchText);
			btnMark.Enabled = (op.HasFlag(FindReplaceOperations.Bookmark));
			btnReplace.Enabled = (op.HasFlag(FindReplaceOperations.Replace)) && (HasSearchText);
			// Replace All needs both Replace and FindAll support from the search target.
			btnReplaceAll.Enabled = (op.HasFlag(FindReplaceOperations.Replace)) && (op.HasFlag(FindReplaceOperations.FindAll)) && (HasSearchText);
		}

		/// <summary>
		///	Updates visible state of the user interface controls.
		/// </summary>
		private void UpdateLayoutForMode()
		{
			FindReplaceMode mode = mEHY().CurrentMode;
			bool replace = (mode == FindReplaceMode.Replace || mode == FindReplaceMode.ReplaceInFiles);
			bool searchInFiles = (mode == FindReplaceMode.FindInFiles || mode == FindReplaceMode.ReplaceInFiles);
			SuspendLayout();
			try
			{
				lbReplace.Visible = cbReplace.Visible = btnPatternListReplace.Visible = replace;
				btnChooseFolder.Visible = chkIncludeSubFolders.Visible = searchInFiles;
				btnReplace.Visible = btnReplaceAll.Visible = replace;
				btnMark.Visible = mode == FindReplaceMode.Find;
				// The look-in combo spans both columns when the folder button is hidden, so it
				// fills the width.
				pnMain.SetColumnSpan(cbLookIn, searchInFiles ? 1 : 2);
				btnFindAll.Visible = mode == FindReplaceMode.FindInFiles;
				// Option visibility is set only while the section is expanded; when collapsed
				// these controls keep their previous visibility.
				if (exFindOptions.IsExpanded)
				{
					exFindOptions.BeginUpdateLayout();
					try
					{
						lbFileTypes.Visible = cbFileTypes.Visible = searchInFiles;
						chkSearchUp.Visible = chkSearchHidden.Visible = !searchInFiles;
					}
					finally
					{
						exFindOptions.EndUpdateLayout();
					}
				}
				exResultOptions.Visible = searchInFiles;
				if (searchInFiles && exResultOptions.IsExpanded)
				{
					exResultOptions.BeginUpdateLayout();
					try
					{
						chkKeepOpen.Visible = mode == FindReplaceMode.ReplaceInFiles;
					}
					finally
					{
						exResultOptions.EndUpdateLayout();
					}
				}
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		/// <summary>
		///	Fills the find and replace comboboxes with the recent patterns.
		/// </summary>
		private void UpdatePatterns()
		{
			cbFind.Properties.Items.Clear();
			foreach (string item in mEHY().RecentPatterns)
			{
				cbFind.Properties.Items.Add(item);
			}
			cbFind.Text = findText ?? mEHY().Pattern;
			cbReplace.Properties.Items.Clear();
			foreach (string item in mEHY().RecentReplacePatterns)
			{
				cbReplace.Properties.Items.Add(item);
			}
			cbReplace.Text = replaceText ?? mEHY().ReplacePattern;
		}

		/// <summary>
		///	Fills the cbFileTypes combobox with the recent file masks and selects the current one.
		/// </summary>
		private void UpdateFileMasks()
		{
			this.cbFileTypes.Properties.Items.Clear();
			// Masks are added in reverse order of RecentFileMasks, so the last stored mask appears
			// first in the list.
			for (int i2 = mEHY().RecentFileMasks.Count - 1; i2 >= 0; i2--)
			{
				this.cbFileTypes.Properties.Items.Add(mEHY().RecentFileMasks[i2]);
			}
			this.cbFileTypes.SelectedItem = mEHY().FileMask;
		}

		/// <summary>
		///	Sets the help keyword for the control.
		/// </summary>
		private void UpdateHelpKeyword()
		{
			base.HelpKeyword = mEHY().CurrentMode == FindReplaceMode.FindInFiles || mEHY().CurrentMode == FindReplaceMode.ReplaceInFiles ? CommonHelpKeywords.FindReplaceInFiles : CommonHelpKeywords.FindReplaceForm;
		}

		/// <summary>
		///	Replaces the folder items at the end of the cbLookIn list with the recent folder sets.
		/// </summary>
		private void RefreshRecentFolders()
		{
			cbLookIn.Properties.BeginInit();
			try
			{
				// Folder items sit at the end of the list, so removal walks backwards and stops at
				// the first item that has no FolderSet, leaving the fixed places in place.
				for (int i = cbLookIn.Properties.Items.Count - 1; i >= 0; i--)
				{
					LookInItem j = cbLookIn.Properties.Items[i] as LookInItem;
					if (j == null || j.FolderSet == null)
					{
						break;
					}
					cbLookIn.Properties.Items.RemoveAt(i);
				}
				AddRecentFolders();
			}
			finally
			{
				cbLookIn.Properties.EndInit();
			}
		}

		/// <summary>
		///	Updates the switch buttons of the toolbar for the current mode.
		/// </summary>
		private void UpdateSwitchButtons()
		{
			FindReplaceMode mode = mEHY().CurrentMode;
			if (mode == FindReplaceMode.Find || mode == FindReplaceMode.Replace)
			{
				biSwitchFind.Caption = ShellRes.FindReplaceControl_biFind_Caption;
				biSwitchFind.ImageIndex = biFind.ImageIndex;
				biSwitchReplace.Caption = ShellRes.FindReplaceControl_biReplace_Caption;
				biSwitchReplace.ImageIndex = biReplace.ImageIndex;
				biSwitchFind.Tag = FindReplaceMode.Find;
				biSwitchReplace.Tag = FindReplaceMode.Replace;
			}
			else if (mode == FindReplaceMode.FindInFiles || mode == FindReplaceMode.ReplaceInFiles)
			{
				biSwitchFind.Caption = ShellRes.FindReplaceControl_biFindInFiles_Caption;
				biSwitchFind.ImageIndex = biFindInFiles.ImageIndex;
				biSwitchReplace.Caption = ShellRes.FindReplaceControl_biReplaceInFiles_Caption;
				biSwitchReplace.ImageIndex = biReplaceInFiles.ImageIndex;
				biSwitchFind.Tag = FindReplaceMode.FindInFiles;
				biSwitchReplace.Tag = FindReplaceMode.ReplaceInFiles;
			}
			biSwitchFind.Down = (mode == FindReplaceMode.Find) || (mode == FindReplaceMode.FindInFiles);
			biSwitchReplace.Down = (mode == FindReplaceMode.Replace) || (mode == FindReplaceMode.ReplaceInFiles);
		}

		/// <summary>
		///	Called when the cbFileTypes combobox is about to show its pop-up.
		/// </summary>
		private void cbFileTypes_QueryPopUp(object sender, CancelEventArgs e)
		{
			cbFileTypes.AutoSearchText = string.Empty;
		}

		/// <summary>
		///	Inserts a tagged expression reference at the caret of the cbReplace combobox.
		/// </summary>
		private void replaceRegexItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			// The caret is read before the text is reassigned, because setting Text resets the
			// selection.
			int index = cbReplace.SelectionStart;
			StringBuilder temp = new StringBuilder(cbReplace.Text);
			// The link position in replaceRegexPopup becomes the group number: the first item
			// gives "$0" for the whole match, the tenth gives "$9". Reordering the popup links
			// changes the inserted reference.
			string s = string.Format(CultureInfo.CurrentCulture, "${0}", replaceRegexPopup.ItemLinks.IndexOf(e.Link));
			if (cbReplace.SelectionLength != 0)
			{
				temp.Remove(cbReplace.SelectionStart, cbReplace.SelectionLength);
			}
			temp.Insert(cbReplace.SelectionStart, s);
			index += s.Length;
			cbReplace.Text = temp.ToString();
			cbReplace.Focus();
			// The length is cleared before the start is set, so the caret lands after the inserted
			// reference with nothing selected.
			cbReplace.SelectionLength = 0;
			cbReplace.SelectionStart = index;
		}

		/// <summary>
		///	Inserts the pattern selected in the popup menu into the cbFind control.
		/// </summary>
		private void patternItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			BarItem item = e.Item;
			StringBuilder pattern = new StringBuilder(cbFind.Text);
			int regexStringIndex = (int)item.Tag;
			int i = cbFind.SelectionStart;
			bool hasSelection = true;
			// Items without WrapSelectionFlag replace the current selection with one pattern
			// string and put the caret right after it.
			if ((regexStringIndex & WrapSelectionFlag) == 0)
			{
				string s = PatternBuilder.RegexStrings[regexStringIndex];
				if (cbFind.SelectionLength != 0)
				{
					pattern.Remove(cbFind.SelectionStart, cbFind.SelectionLength);
				}
				pattern.Insert(cbFind.SelectionStart, s);
				i += s.Length;
			}
			else
			{
				// Clearing the flag leaves the plain index into PatternBuilder.RegexStrings, for
				// example WrapSelectionFlag | 16 (0x8010) becomes 16; the switch below relies on
				// the bare index, so the mask must come off first.
				regexStringIndex &= ~WrapSelectionFlag;
				string before, after;
				switch (regexStringIndex)
				{
					// Quantifier items wrap a non-empty selection with indexes 19 and 6 around it
					// and the quantifier after; with an empty selection only the quantifier is
					// appended at the caret.
					case 15:
					case 24:
						if (cbFind.SelectionLength > 0)
						{
							before = PatternBuilder.RegexStrings[19];
							after = PatternBuilder.RegexStrings[6] + PatternBuilder.RegexStrings[regexStringIndex];
						}
						else
						{
							hasSelection = false;
							before = string.Empty;
							after = PatternBuilder.RegexStrings[regexStringIndex];
						}
						break;
					// Set items open with their own string and close with index 7; the wildcard
					// "not in set" uses index 18 while the regex one uses 17, both sharing the
					// same closing text.
					case 16:
					case 17:
					case 18:
						before = PatternBuilder.RegexStrings[regexStringIndex];
						after = PatternBuilder.RegexStrings[7];
						break;
					// Any other flagged index, such as the tag expression, wraps the selection
					// between index 20 and index 8.
					default:
						before = PatternBuilder.RegexStrings[20];
						after = PatternBuilder.RegexStrings[8];
						break;
				}
				// The text after the selection is inserted before the text in front of it, so the
				// selection start stays valid; inserting "before" first would shift the end
				// position by before.Length.
				pattern.Insert(cbFind.SelectionStart + cbFind.SelectionLength, after);
				pattern.Insert(cbFind.SelectionStart, before);
				i += before.Length;
				if (!hasSelection)
				{
					// With no selection the caret jumps past the appended quantifier, so the user
					// keeps typing after it; with a selection it stays just inside the opening
					// text.
					i += cbFind.SelectionLength + after.Length;
				}
			}
			cbFind.Text = pattern.ToString();
			cbFind.Focus();
			cbFind.SelectionLength = 0;
			cbFind.SelectionStart = i;
		}

		/// <summary>
		///	Called when the user clicks the "btnPatternListFind" button.
		/// </summary>
		private void btnPatternListFind_Click(object sender, EventArgs e)
		{
			if ((cbUse.SelectedItem as PatternItem).Pattern == FindReplacePattern.Regular)
			{
				regexPopup.ShowPopup(btnPatternListFind.Parent.PointToScreen(new System.Drawing.Point(btnPatternListFind.Right, btnPatternListFind.Top)));
			}
			else
			{
				wildcardPopup.ShowPopup(btnPatternListFind.Parent.PointToScreen(new System.Drawing.Point(btnPatternListFind.Right, btnPatternListFind.Top)));
			}
		}

		/// <summary>
		///	Called when the user clicks the "btnPatternListReplace" button.
		/// </summary>
		private void btnPatternListReplace_Click(object sender, EventArgs e)
		{
			replaceRegexPopup.ShowPopup(btnPatternListReplace.Parent.PointToScreen(new System.Drawing.Point(btnPatternListReplace.Right, btnPatternListReplace.Top)));
		}

		/// <summary>
		///	Called when the user clicks the "btnChooseFolder" button.
		/// </summary>
		private void btnChooseFolder_Click(object sender, EventArgs e)
		{
			object folders = cbLookIn.Text;
			LookInItem current = cbLookIn.SelectedItem as LookInItem;
			if (current != null)
			{
				folders = current.FolderSet;
			}
			using (iE24 i = new iE24(mEHY(), folders))
			{
				DialogResult dId = i.ShowDialog(this);
				// The recent folder list is refreshed whatever the dialog result, because the
				// dialog can change the recent sets even when it is cancelled.
				RefreshRecentFolders();
				if (dId == DialogResult.OK)
				{
					var folderSet = i.bEC3();
					// A named set is selected through its list item matched by reference, so the
					// item must come from the list refreshed just above; an unnamed set is shown
					// as plain folder text.
					if (folderSet.IsNamed)
					{
						LookInItem item = Algorithms.FindFirstWhere(Algorithms.TypedAs<LookInItem>(cbLookIn.Properties.Items), item2 => ReferenceEquals(item2.FolderSet, folderSet));
						cbLookIn.SelectedItem = item;
					}
					else
					{
						cbLookIn.Text = folderSet.Folders;
					}
				}
			}
		}

		/// <summary>
		///	Called when the user changes the checkbox "chkUse" state.
		/// </summary>
		private void chkUse_CheckedChanged(object sender, EventArgs e)
		{
			cbUse.Enabled = btnPatternListFind.Enabled = btnPatternListReplace.Enabled = chkUse.Checked;
		}

		/// <summary>
		///	Called when the user changes the text of the cbFind field.
		/// </summary>
		private void cbFind_EditValueChanged(object sender, EventArgs e)
		{
			pnButtons.Enabled = HasSearchText;
			// An empty box is stored as null so UpdatePatterns falls back to the stored pattern
			// instead of keeping an empty string.
			findText = string.IsNullOrEmpty(cbFind.Text) ? null : cbFind.Text;
		}

		/// <summary>
		///	Called when the user changes the text of the cbReplace field.
		/// </summary>
		private void cbReplace_EditValueChanged(object sender, EventArgs e)
		{
			replaceText = string.IsNullOrEmpty(cbReplace.Text) ? null : cbReplace.Text;
		}

		/// <summary>
		///	Called when the user clicks one of the mode switching items.
		/// </summary>
		private void switchItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			StoreParameters(false);
			switch ((FindReplaceMode)e.Item.Tag)
			{
				case FindReplaceMode.Find:
					ServiceManager.Commands.InvokeCommand("Find", "Standard", null);
					break;
				case FindReplaceMode.FindInFiles:
					ServiceManager.Commands.InvokeCommand("FindInFiles", "Standard", null);
					break;
				case FindReplaceMode.Replace:
					ServiceManager.Commands.InvokeCommand("Replace", "Standard", null);
					break;
				case FindReplaceMode.ReplaceInFiles:
					ServiceManager.Commands.InvokeCommand("ReplaceInFiles", "Standard", null);
					break;
			}
		}

		/// <summary>
		///	Called when one of the command buttons is clicked.
		/// </summary>
		private void commandButton_Click(object sender, EventArgs e)
		{
			RaiseExecuteCommand(sender);
		}

		/// <summary>
		///	Called when the text of the cbLookIn combobox changes.
		/// </summary>
		private void cbLookIn_TextChanged(object sender, EventArgs e)
		{
			LookInItem lookIn = cbLookIn.SelectedItem as LookInItem;
			chkIncludeSubFolders.Enabled = (lookIn == null) || (lookIn.LookIn == LookInPlace.CustomFolders);
			// When lookIn is null the first operand is true and the right side is skipped, so the
			// null reference is never dereferenced.
			cbFileTypes.Enabled = chkIncludeSubFolders.Enabled || lookIn.LookIn == LookInPlace.Others;
			btnMark.Enabled = (lookIn != null) && (IsBookmarkAvailable(lookIn.LookIn));
			pnButtons.Enabled = HasSearchText;
			// Only CurrentLookIn changes here, so the Changed event is suppressed to avoid a full
			// UpdateView that would refill this combo while its text is changing.
			ignoreParameterChanges = true;
			try
			{
				// Text that matches no item is reported as custom folders here, as
				// StoreParameters treats the same text.
				mEHY().CurrentLookIn = (lookIn != null) ? lookIn.LookIn : LookInPlace.CustomFolders;
			}
			finally
			{
				ignoreParameterChanges = false;
			}
			UpdateButtons();
		}

		/// <summary>
		///	Called when the bound parameters have changed.
		/// </summary>
		private void parameters_Changed(object sender, EventArgs e)
		{
			if (!ignoreParameterChanges)
			{
				UpdateView();
			}
		}

		/// <summary>
		///	Called when the size of the main panel changes.
		/// </summary>
		private void pnMain_SizeChanged(object sender, EventArgs e)
		{
			base.OnFloatingSizeChanged();
		}

		/// <summary>
		///	Called when the size of the control changes.
		/// </summary>
		private void control_SizeChanged(object sender, EventArgs e)
		{
			// Scrolling is used only when docked and not tabbed; when floating or tabbed it is
			// turned off.
			if ((Window != null) && (!Window.IsFloating) && (!Window.Tabbed))
			{
				AutoScroll = true;
			}
			else if (AutoScroll)
			{
				AutoScroll = false;
			}
		}

		/// <summary>
		///	Called when the context of the find/replace controller changes.
		/// </summary>
		private void findReplaceController_ContextChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				UpdateButtons();
			}
		}

		/// <summary>
		///	Called every time a window is deactivated.
		/// </summary>
		private void window_Deactivated(IWindow i)
		{
			var ccl = i as IToolWindow;
			if ((ccl != null) && (ccl.HostedControl == this))
			{
				StoreParameters(false);
				// Clearing the unsaved texts after storing makes the next UpdatePatterns show the
				// parameter values rather than stale edits.
				findText = null;
				replaceText = null;
			}
		}

		/// <summary>
		///	Called when a pop-up of a combobox is closed.
		/// </summary>
		private void popup_CloseUp(object sender, EventArgs e)
		{
			((IPopupControl)sender).PopupWindow.Size = System.Drawing.Size.Empty;
		}

		/// <summary>
		///	Represents a search place in the cbLookIn combobox.
		/// </summary>
		private class LookInItem
		{
			/// <summary>
			///	Initializes a new instance of the LookInItem class with the specified LookInPlace.
			/// </summary>
			public LookInItem(LookInPlace lookIn)
			{
				// Folder items must carry a FolderSet, so this overload refuses CustomFolders;
				// ToString would otherwise read a null FolderSet.
				if (lookIn == LookInPlace.CustomFolders)
				{
					throw new ArgumentException("Use .ctor with System.String parameter to create folder item.");
				}
				LookIn = lookIn;
			}

			/// <summary>
			///	Initializes a new instance of the LookInItem class with the specified folders.
			/// </summary>
			public LookInItem(string folders) : this(new FolderSet(null, folders))
			{
			}

			/// <summary>
			///	Initializes a new instance of the LookInItem class with the specified FolderSet.
			/// </summary>
			public LookInItem(FolderSet folderSet)
			{
				LookIn = LookInPlace.CustomFolders;
				FolderSet = folderSet;
			}

			/// <summary>
			///	Gets or sets the folders to search in.
			/// </summary>
			public FolderSet FolderSet { get; set; }

			/// <summary>
			///	Gets the search place.
			/// </summary>
			public LookInPlace LookIn { get; private set; }

			/// <summary>
			///	Shows a string that matches this item.
			/// </summary>
			public override string ToString()
			{
				if (LookIn != LookInPlace.CustomFolders)
				{
					return UEOo.hEOp(LookIn);
				}
				return FolderSet.ToString();
			}
		}

		/// <summary>
		///	Represents a pattern type in the cbUse combobox.
		/// </summary>
		private class PatternItem
		{
			/// <summary>
			///	Initializes a new instance of the PatternItem class with the specified FindReplacePattern.
			/// </summary>
			public PatternItem(FindReplacePattern pattern)
			{
				Pattern = pattern;
			}

			/// <summary>
			///	Gets the pattern type.
			/// </summary>
			public FindReplacePattern Pattern { get; private set; }

			/// <summary>
			///	Shows a string that matches this FindReplacePattern.
			/// </summary>
			public override string ToString()
			{
				return UEOo.iEOE(Pattern);
			}
		}

		/// <summary>
		///	Represents the drop-down toolbar item that switches the mode.
		/// </summary>
		private class SwitchButtonItem : BarButtonItem
		{
			/// <summary>
			///	Initializes a new instance of the SwitchButtonItem class.
			/// </summary>
			public SwitchButtonItem()
			{
				ButtonStyle = BarButtonStyle.DropDown;
				PaintStyle = BarItemPaintStyle.CaptionGlyph;
			}

			/// <summary>
			///	 Gets a value indicating whether the item can be pressed down.
			/// </summary>
			public override bool CanDown
			{
				get
				{
					return true;
				}
			}
		}
	}
}
