using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Runtime;
using DevExpress.XtraBars;
using Devart.Shell.Common;
using Devart.Shell.Common.Text;
using Devart.Shell.Common.Document;
using Devart.Shell.Controls;
using System.Windows.Forms;
using Devart.Shell.ErrorList;
using Devart.Shell.LanguageService;
using Devart.Shell.UI.XtraBars;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell
{
	[ToolWindow(Id = "EE938E4B-A05F-41CE-AA85-35B9636AD8C5", Feature = WellKnownFeatures.FindReplace,
		Name = "FindResultsCaption", Resource = typeof(ShellSR), ImageId = CommandImages.Results)]
	class FindResultsControl : ToolWindowControlWithToolbar, IClipboardUser, ITextSearchProvider
	{
		#region fields

		/// <summary>
		/// Context menu built in CreateMenu and released in Dispose; it is the only place the Copy
		/// item appears, since the toolbar links omit it.
		/// </summary>
		private PopupMenu _popupMenu;

		private DBarButtonItem _copyAllToolbarItem;
		private DBarButtonItem _goToCurrentToolbarItem;
		private DBarButtonItem _goPrevToolbarItem;
		private DBarButtonItem _goNextToolbarItem;
		private DBarButtonItem _clearToolbarItem;

		/// <summary>
		/// 	Parameters of last Find operation
		/// </summary>
		private IFindReplaceParameters _lastFindParameters;

		/// <summary>
		/// Results of last find operation
		/// </summary>
		private SearchResults results;

		/// <summary>
		/// Created by InitControl; every navigation, button-state and clipboard member reads it, so
		/// it must exist before CreateMenu or UpdateButtons run.
		/// </summary>
		private ITextEditorEx _textEditor;

		/// <summary>
		/// Highlight on the result line last navigated to; its TextSpan.Top is the starting line
		/// for next/previous, and null means no line has been visited since the last reset.
		/// </summary>
		ITextMarker markerResult;

		#endregion fields

		private void InitializeComponent()
		{
			this._copyAllToolbarItem = new Devart.Shell.UI.XtraBars.DBarButtonItem();
			this._goToCurrentToolbarItem = new Devart.Shell.UI.XtraBars.DBarButtonItem();
			this._goPrevToolbarItem = new Devart.Shell.UI.XtraBars.DBarButtonItem();
			this._goNextToolbarItem = new Devart.Shell.UI.XtraBars.DBarButtonItem();
			this._clearToolbarItem = new Devart.Shell.UI.XtraBars.DBarButtonItem();
			this.BarManager.BeginUpdate();
			this.SuspendLayout();
			// 
			// BarManager
			// 
			this.BarManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this._copyAllToolbarItem,
            this._goToCurrentToolbarItem,
            this._goPrevToolbarItem,
            this._goNextToolbarItem,
            this._clearToolbarItem});
			// 
			// ToolBar
			// 
			this.ToolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this._goToCurrentToolbarItem),
			new DevExpress.XtraBars.LinkPersistInfo(this._goPrevToolbarItem, true),  
			new DevExpress.XtraBars.LinkPersistInfo(this._goNextToolbarItem),
			new DevExpress.XtraBars.LinkPersistInfo(this._clearToolbarItem, true)});
			// 
			// biCopy
			// 
			this._copyAllToolbarItem.Id = 0;
			this._copyAllToolbarItem.Name = "biGotoCurrent";
			this._copyAllToolbarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CopySearchResults);
			this._copyAllToolbarItem.Caption = "&Copy";
			// 
			// biGotoCurrent
			// 
			this._goToCurrentToolbarItem.Id = 1;
			this._goToCurrentToolbarItem.Caption = "&Go To Location";
			this._goToCurrentToolbarItem.Hint = "Go to the location on the current line";
			this._goToCurrentToolbarItem.Name = "biGotoCurrent";
			this._goToCurrentToolbarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnClickToolbarButton);
			// 
			// biGotoPrev
			// 
			this._goPrevToolbarItem.Id = 2;
			this._goPrevToolbarItem.Caption = "Go To &Previous Location";
			this._goPrevToolbarItem.Hint = "Go to the previous location in the list";
			this._goPrevToolbarItem.Name = "biGotoPrev";
			this._goPrevToolbarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.GotoPreviousLocation);
			// 
			// biGotoNext
			// 
			this._goNextToolbarItem.Id = 3;
			this._goNextToolbarItem.Caption = "Go To &Next Location";
			this._goNextToolbarItem.Hint = "Go to the next location in the list";
			this._goNextToolbarItem.Name = "biGotoNext";
			this._goNextToolbarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.GotoNextLocation);
			// 
			// biClear
			// 
			this._clearToolbarItem.Id = 4;
			this._clearToolbarItem.Caption = "C&lear All";
			this._clearToolbarItem.Hint = "Clear All";
			this._clearToolbarItem.Name = "biClear";
			this._clearToolbarItem.ItemClick += new ItemClickEventHandler(this.OnClickClearAll);
			// 
			// FindResultsControl
			//
			this.Name = "FindResultsControl";
			this.Size = new System.Drawing.Size(272, 360);
			this.BarManager.EndUpdate();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Overwrites the hard-coded captions and hints set in InitializeComponent with localized
		/// strings, so it must run after the items are created.
		/// </summary>
		void InitResources()
		{
			this._copyAllToolbarItem.Caption = ShellRes.FindResultsControl_biCopy_Caption;
			this._goToCurrentToolbarItem.Caption = ShellRes.FindResultsControl_biGotoCurrent_Caption;
			this._goToCurrentToolbarItem.Hint = ShellRes.FindResultsControl_biGotoCurrent_Hint;
			this._goPrevToolbarItem.Caption = ShellRes.FindResultsControl_biGotoPrev_Caption;
			this._goPrevToolbarItem.Hint = ShellRes.FindResultsControl_biGotoPrev_Hint;
			this._goNextToolbarItem.Caption = ShellRes.FindResultsControl_biGotoNext_Caption;
			this._goNextToolbarItem.Hint = ShellRes.FindResultsControl_biGotoNext_Hint;
			this._clearToolbarItem.Caption = ShellRes.FindResultsControl_biClear_Caption;
			this._clearToolbarItem.Hint = ShellRes.FindResultsControl_biClear_Hint;
		}

		public FindResultsControl()
		{
			// Order matters: the bar items must exist before InitResources, and InitControl must
			// create the editor before CreateMenu attaches the popup and UpdateButtons reads caret
			// and line count.
			this.InitializeComponent();
			this.InitResources();

			this.InitControl();

			_copyAllToolbarItem.ImageIndex = ServiceManager.Images.GetImageIndex(CommandImages.CommandsCollectionForEditor);
			_goToCurrentToolbarItem.ImageIndex = ServiceManager.Images.GetImageIndex(CommandImages.GotoFirstRowInForm_15x15);
			_goPrevToolbarItem.ImageIndex = ServiceManager.Images.GetImageIndex(CommandImages.GotoPreviousRecordInForm_15x15);
			_goNextToolbarItem.ImageIndex = ServiceManager.Images.GetImageIndex(CommandImages.GotoNextRecordInForm_15x15);
			_clearToolbarItem.ImageIndex = ServiceManager.Images.GetImageIndex(CommandImages.Delete_15x15);

			this.CreateMenu();
			this.UpdateButtons();
			this.HelpKeyword = CommonHelpKeywords.FindTextResults;
			((IFindResultsListener)ServiceManager.Container.Resolve<IFindReplaceController>()).RegisterListener(this);
		}

		protected override void Dispose(bool disposing)
		{
			// Results are cleared on both the disposing and finalizing paths; only the popup menu
			// disposal is limited to disposing.
			if (results != null)
				results.Clear();
			if (disposing)
			{
				if (_popupMenu != null)
				{
					_popupMenu.Dispose();
					_popupMenu = null;
				}
			}
			base.Dispose(disposing);
		}

		#region find results

		public void OpenResults(ISearchable target)
		{
			// Yields nothing, so the target is left untouched, when there are no results, no
			// target, or the target has no moniker.
			var res = results != null && target != null && !string.IsNullOrEmpty(target.Moniker) ? results.GetResults(target.Moniker) : null;
			if (res != null)
			{
				target.TrackResults(res);
			}
		}

		/// <summary>
		/// 	Prepare find results window test area for new search.
		/// </summary>
		/// <remarks>
		///		This method should be called every time new 'Find In Files' operation is started
		/// </remarks>
		public void PrepareResults(IFindReplaceParameters parameters)
		{
			_lastFindParameters = parameters;
			SetTextToResultsWindow(parameters.ToString());
		}

		public void InitResults(ISearchResultSet results)
		{
			this.results = results as SearchResults;
			AppendResults(this.results.AsEnumerable());
		}

		public void FinishResults()
		{
			UpdateButtons();
			_textEditor.CaretPosition = new Point(0, 1);
			// Only when the options request a separate document are the opened documents refilled
			// from their temporary files.
			if (results != null && (_lastFindParameters.Options & FindOptions.ShowResultsInSeparateDocument) != 0)
			{
				UpdateResults();
			}
		}

		#endregion find results

		/// <summary>
		/// Drops the previous results and highlight, then replaces the whole editor text with a
		/// single line inside one compound action. Both a new search (header text) and Clear All
		/// (empty string) use it.
		/// </summary>
		private void SetTextToResultsWindow(string text)
		{
			if (results != null)
				results.Clear();
			results = null;
			if (markerResult != null)
				markerResult.Delete();
			markerResult = null;
			CustomTextStrings lines = (CustomTextStrings)_textEditor.Lines;
			_textEditor.StartCompoundAction(string.Empty);
			lines.BeginUpdate();
			try
			{
				lines.Clear();
				lines[0] = text;
			}
			finally
			{
				lines.EndUpdate();
				_textEditor.FinishCompoundAction();
			}
		}

		private bool GotoSearchResult()
		{
			int line = _textEditor.CaretPosition.Y; // lines indexed from 1 in results list, but from 0 in editor
			return GoToIndex(line);
		}

		private void GotoNextLocation()
		{
			int line = (markerResult != null ? markerResult.TextSpan.Top : 0);
			GoToIndex(++line);
		}

		private void GotoPreviousLocation()
		{
			// With no marker this starts from the end: for LinesCount 6 it calls GoToIndex(4),
			// which is result 3.
			int line = (markerResult != null ? markerResult.TextSpan.Top : _textEditor.LinesCount - 1);
			GoToIndex(--line);
		}

		private bool GoToIndex(int index)
		{
			int idx = index - 1;
			// An out-of-range index returns false before the marker moves, so pressing next on the
			// last result leaves the highlight where it is.
			if (this.results == null || idx < 0 || idx > this.results.MatchesCount - 1)
			{ // not found
				return false;
			}

			bool workbenchActivated = false;
			ISearchResult result = this.results[idx];

			// Results whose document was not found are not opened, but the highlight and caret
			// still move to their line below.
			if (result != null && result.State != SearchResultState.DocumentNotFound)
			{
				var target = result.Target;
				if (target == null)
				{ // maybe, the file was opened but it was not included in a project
					// Falls back to opening the file in a hidden editor and searching through that
					// editor's target.
					var searchable = this.GetTextEditorForResult(result) as ITextSearchProvider;
					if (searchable != null)
						target = searchable.SearchTarget as ISearchable;
				}
				if (target != null)
				{
					target.GoToResult(result);
					workbenchActivated = true;
				}
			}

			if (markerResult != null)
			{
				markerResult.Delete();
			}
			// A zero-width span on the editor line; the caret is moved onto it and the buttons are
			// refreshed for the new line.
			markerResult = _textEditor.Markers.Add(TextMarkerType.HighlightUsage, new TextSpan(0, index, 0, index));
			_textEditor.CaretPosition = markerResult.TextSpan.Start;
			UpdateButtons();
			((Control)_textEditor).Invalidate();
			// True only when a target document was navigated to; the double-click handler uses
			// this to mark the mouse event handled.
			return workbenchActivated;
		}

		/// <summary>
		/// 	Initializes the results text editor.
		/// </summary>
		private void InitControl()
		{
			Control control = ServiceManager.TextEditors.CreateEditor(TextEditorType.Text, null) as Control;
			_textEditor = control as ITextEditorEx;

			control.Dock = DockStyle.Fill;
			control.Font = VisualStyleConstants.FontMonotype;
			control.Name = "edResults";
			control.Size = new System.Drawing.Size(272, 338);

			_textEditor.ReadOnly = true;
			// The editor's own popup menu id is cleared; CreateMenu attaches this window's bar
			// popup menu to the same control.
			_textEditor.SetProperty(PredefinedProperties.PopupMenuId, null);
			_textEditor.SetProperty(PredefinedProperties.BorderVisible, false);
			if (_textEditor.IsPropertySupported(PredefinedProperties.SelectWordEnabled))
				_textEditor.SetProperty(PredefinedProperties.SelectWordEnabled, false);
			_textEditor.CaretPositionChanged += this.OnCurrentLineChanged;
			_textEditor.MouseAction += this.OnTextEditorMouseAction;
			PanelContent.Controls.Add(control);
		}

		/// <summary>
		/// 	Creates the context menu.
		/// </summary>
		private void CreateMenu()
		{
			this._popupMenu = new DPopupMenu(this.BarManager);
			this._popupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
			new LinkPersistInfo(this._copyAllToolbarItem),
			new LinkPersistInfo(this._clearToolbarItem, true),  
			new LinkPersistInfo(this._goToCurrentToolbarItem, true),  
			new LinkPersistInfo(this._goNextToolbarItem),
			new LinkPersistInfo(this._goPrevToolbarItem)});
			this._popupMenu.Name = "popupMenu";

			BarManager.SetPopupContextMenu(_textEditor as Control, this._popupMenu);
		}

		/// <summary>
		/// Opens all files from search results and inserts the contents of those files into resulting text
		/// </summary>
		private void UpdateResults()
		{
			if (results == null)
				return;
			foreach (IList<ISearchResult> matchesGroup in results)
			{
				// Only the first result of each group is inspected, so each group must be
				// non-empty and a whole group shares one temporary file.
				ISearchResult result = matchesGroup[0];
				if (!string.IsNullOrEmpty(result.TempFileName))
					ReplaceResultContent(result);
			}
		}

		/// <summary>
		/// 	Replaces the content for the result with the contents of its temporary file.
		/// </summary>
		/// <remarks>
		/// 	Calculates the new position for the results object to point to and sets its temporary file name to null.
		/// </remarks>
		/// <param name = "result">The <see cref = "ISearchResult" /> for which to update the content.</param> 
		private void ReplaceResultContent(ISearchResult result)
		{
			try
			{
				// open the search result document
				ITextEditor textEditor = this.GetTextEditorForResult(result);

				if (textEditor == null)
					return;
				// Reserves about twice the text length in megabytes, at least 1. For example,
				// 3,145,728 characters gives 6; under 524,288 characters gives 0, raised to 1. If
				// the reservation fails, the exception is swallowed by the catch below.
				using (new MemoryFailPoint((int)Math.Max(1, textEditor.TextLength * 2 / 1048576)))
				{
					int linesCount = textEditor.LinesCount;

					// Replaces everything from the origin to the end of the last line with the
					// temporary file's full contents.
					using (StreamReader sr = new StreamReader(result.TempFileName))
						textEditor.ReplaceText(Point.Empty, new Point(textEditor.GetLine(linesCount - 1).Length, linesCount - 1), sr.ReadToEnd());
				}

				// make sure the text editor caret-position is where the find-result is
				var fileResult = result as SearchResult;
				textEditor.CaretPosition = fileResult != null ? fileResult.TextSpan.Start : Point.Empty;
			}
			catch { /* We just want to close the file, not handle exceptions */ }
			finally
			{
				// no matter what: delete the temp file since it's no longer needed
				File.Delete(result.TempFileName);
				// Clearing the name stops UpdateResults from processing this result again and
				// makes GetTextEditorForResult use the moniker path afterwards.
				result.TempFileName = null;
			}
		}

		/// <summary>
		/// 	Opens the document of the result, specified by its Moniker and TempFileName, in a hidden text editor.
		/// </summary>
		private ITextEditor GetTextEditorForResult(ISearchResult result)
		{
			long estimatedSize = 0;

			try
			{
				// Prefers the temporary file and otherwise uses the moniker as a path. A 10 MB
				// file gives an estimate of 20; a missing or inaccessible file returns null.
				FileInfo tempFileInfo = new FileInfo(result.TempFileName ?? result.Moniker);
				estimatedSize = Math.Max(1, tempFileInfo.Length * 2 / 1048576);
			}
			catch (FileNotFoundException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
			catch { }
			// Any other failure while reading the size leaves the estimate at 0, which also
			// returns null.
			if (estimatedSize == 0)
				return null;
			
			ITextEditor textEditor = null;
			using (new MemoryFailPoint((int)estimatedSize))
			{
				var data = new DocumentData()
					{ View = result.DocumentView };
				// The document window is kept hidden; the result is null when the active view's
				// control is not a text editor.
				textEditor = ServiceManager.UIShell.OpenEditor(result.Moniker, result.EditorFactoryId, data, keepDocumentWindowHidden: true)
					.ActiveView.Control as ITextEditor;
			}
			return textEditor;
		}

		/// <summary>
		/// 	Appends the results to the output window.
		/// </summary>
		private void AppendResults(IEnumerable<string> results)
		{
			// Adds one editor line per string inside a single compound action, with line updates
			// batched.
			_textEditor.StartCompoundAction(string.Empty);
			CustomTextStrings lines = (CustomTextStrings)_textEditor.Lines;
			lines.BeginUpdate();
			try
			{
				foreach (string result in results)
				{
					lines.Add(result);
				}
			}
			finally
			{
				lines.EndUpdate();
				_textEditor.FinishCompoundAction();
			}
		}

		/// <summary>
		/// 	Update state of buttons
		/// </summary>
		private void UpdateButtons()
		{
			bool isResultsEmpty = results == null || results.MatchesCount == 0;
			int line = _textEditor.CaretPosition.Y;
			_goToCurrentToolbarItem.Enabled =
				!isResultsEmpty && line > 0 && line < _textEditor.LinesCount - 1;
			_goPrevToolbarItem.Enabled = !isResultsEmpty;
			_goNextToolbarItem.Enabled = !isResultsEmpty;
			// More than one line means there is something to clear; after Clear All only one empty
			// line remains.
			_clearToolbarItem.Enabled = _textEditor.LinesCount > 1;
			_copyAllToolbarItem.Enabled = CanCopy;
		}

		#region IClipboardUser Members

		public bool CanCopy
		{
			get
			{
				IClipboardUser user = _textEditor as IClipboardUser;
				// Copy is offered only while the results editor is the focused child and has
				// something it can copy.
				return user != null && ActiveControl == _textEditor && user.CanCopy;
			}
		}

		public void Copy()
		{
			IClipboardUser user = _textEditor as IClipboardUser;
			if (user != null)
				user.Copy();
		}

		public bool CanPaste
		{
			get { return false; }
		}

		public void Cut()
		{

		}

		public bool CanCut
		{
			get { return false; }
		}

		public void Paste()
		{

		}
		#endregion

		#region ITextSearchProvider

		/// <summary>
		/// Counts come from the results editor's search target, or 0 when the editor provides none.
		/// </summary>
		public int ItemCount
		{
			get
			{
				if(SearchTarget == null)
					return 0;
				return this.SearchTarget.ItemCount;
			}
		}

		
		public ITextSearchProvider NextTarget
		{
			get { return null; }
		}

		
		/// <summary>
		/// Find operations aimed at this window are delegated to the results editor's own search
		/// target.
		/// </summary>
		public ITextSearchProvider SearchTarget
		{
			get
			{
				ITextSearchProvider textEditorSearchTarget = this._textEditor as ITextSearchProvider;
				if (textEditorSearchTarget == null)
					return null;
				return textEditorSearchTarget.SearchTarget;
			}
		}

		#endregion

		#region event handlers

		private void CopySearchResults(object sender, ItemClickEventArgs e)
		{
			this.Copy();
		}

		private void OnClickToolbarButton(object sender, ItemClickEventArgs e)
		{
			GotoSearchResult();
		}

		private void GotoPreviousLocation(object sender, ItemClickEventArgs e)
		{
			GotoPreviousLocation();
		}

		private void GotoNextLocation(object sender, ItemClickEventArgs e)
		{
			GotoNextLocation();
		}

		private void OnClickClearAll(object sender, ItemClickEventArgs e)
		{
			SetTextToResultsWindow(string.Empty);
		}

		private void OnTextEditorMouseAction(object sender, TextMouseEventArgs e)
		{
			if (e.DoubleClick)
			{
				e.Handled = GotoSearchResult();
			}
		}

		private void OnCurrentLineChanged(object sender, CaretPositionChangedEventArgs e)
		{ // update bToolbarGoto button state
			UpdateButtons();
		}

		#endregion event handlers
	}
}
