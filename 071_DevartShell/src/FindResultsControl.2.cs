using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Devart.Shell.Common;
using Devart.Shell.Common.Text;
using Devart.Shell.Common.Text.Interfaces;
using Devart.Shell.Controls;

namespace Devart.Shell {
	public class FindResultsControl : ToolWindowControlWithToolbar, IClipboardUser, ITextSearchProvider {
		private PopupMenu popupMenu;
		private BarButtonItem biCopy;
		private BarButtonItem biGotoCurrent;
		private BarButtonItem biGotoPrev;
		private BarButtonItem biGotoNext;
		private BarButtonItem biClear;
		private SearchResults results;
		private ITextEditorEx edResults;
		private ITextMarker marker;

		private void InitializeComponent() {
			this.biCopy = new DevExpress.XtraBars.BarButtonItem();
			this.biGotoCurrent = new DevExpress.XtraBars.BarButtonItem();
			this.biGotoPrev = new DevExpress.XtraBars.BarButtonItem();
			this.biGotoNext = new DevExpress.XtraBars.BarButtonItem();
			this.biClear = new DevExpress.XtraBars.BarButtonItem();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.AllowMoveBarOnToolbar = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
				this.toolBar});
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
				this.biCopy,
				this.biGotoCurrent,
				this.biGotoPrev,
				this.biGotoNext,
				this.biClear});
			this.barManager.MaxItemId = 4;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			this.barManager.ShowScreenTipsInToolbars = true;
			// 
			// toolBar
			// 
			this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			                                       	new DevExpress.XtraBars.LinkPersistInfo(this.biGotoCurrent),
			                                       	new DevExpress.XtraBars.LinkPersistInfo(this.biGotoPrev, true),
			                                       	new DevExpress.XtraBars.LinkPersistInfo(this.biGotoNext),
			                                       	new DevExpress.XtraBars.LinkPersistInfo(this.biClear, true)});
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.RotateWhenVertical = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			// 
			// biCopy
			// 
			this.biCopy.Id = 0;
			this.biCopy.Name = "biCopy";
			this.biCopy.ItemClick += new ItemClickEventHandler(this.biCopy_ItemClick);
			this.biCopy.Caption = "&Copy";
			// 
			// biGotoCurrent
			// 
			this.biGotoCurrent.Id = 1;
			this.biGotoCurrent.Name = "biGotoCurrent";
			this.biGotoCurrent.ItemClick += new ItemClickEventHandler(this.biGotoCurrent_ItemClick);
			this.biGotoCurrent.Caption = "&Go To Location";
			this.biGotoCurrent.Hint = "Go to the location on the current line";
			// 
			// biGotoPrev
			// 
			this.biGotoPrev.Id = 2;
			this.biGotoPrev.Name = "biGotoPrev";
			this.biGotoPrev.ItemClick += new ItemClickEventHandler(this.biGotoPrev_ItemClick);
			this.biGotoPrev.Caption = "Go To &Previous Location";
			this.biGotoPrev.Hint = "Go to the previous location in the list";
			// 
			// biGotoNext
			// 
			this.biGotoNext.Id = 3;
			this.biGotoNext.Name = "biGotoNext";
			this.biGotoNext.ItemClick += new ItemClickEventHandler(this.biGotoNext_ItemClick);
			this.biGotoNext.Caption = "Go To &Next Location";
			this.biGotoNext.Hint = "Go to the next location in the list";
			// 
			// biClear
			// 
			this.biClear.Id = 4;
			this.biClear.Name = "biClear";
			this.biClear.ItemClick += new ItemClickEventHandler(this.biClear_ItemClick);
			this.biClear.Caption = "C&lear All";
			this.biClear.Hint = "Clear All";
			// 
			// FindResultsControl
			// 
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Name = "FindResultsControl";
			this.Size = new System.Drawing.Size(272, 360);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Overwrites the designer captions and hints with localized resource strings, so it must
		/// run after InitializeComponent has created the items.
		/// </summary>
		private void InitializeStrings() {
			biCopy.Caption = ShellRes.FindResultsControl_biCopy_Caption;
			biGotoCurrent.Caption = ShellRes.FindResultsControl_biGotoCurrent_Caption;
			biGotoCurrent.Hint = ShellRes.FindResultsControl_biGotoCurrent_Hint;
			biGotoPrev.Caption = ShellRes.FindResultsControl_biGotoPrev_Caption;
			biGotoPrev.Hint = ShellRes.FindResultsControl_biGotoPrev_Hint;
			biGotoNext.Caption = ShellRes.FindResultsControl_biGotoNext_Caption;
			biGotoNext.Hint = ShellRes.FindResultsControl_biGotoNext_Hint;
			biClear.Caption = ShellRes.FindResultsControl_biClear_Caption;
			biClear.Hint = ShellRes.FindResultsControl_biClear_Hint;
		}

		public FindResultsControl() {
			InitializeComponent();
			InitializeStrings();
			InitEditor();
			barManager.Images = ServiceManager.Images.ImageList;
			biCopy.ImageIndex = ServiceManager.Images.GetImageIndex((int)CommandId.Copy);
			biGotoCurrent.ImageIndex = ServiceManager.Images.GetImageIndex((int)CommandId.FindResultsGotoCurrent);
			biGotoPrev.ImageIndex = ServiceManager.Images.GetImageIndex((int)CommandId.FindResultsGotoPrev);
			biGotoNext.ImageIndex = ServiceManager.Images.GetImageIndex((int)CommandId.FindResultsGotoNext);
			biClear.ImageIndex = ServiceManager.Images.GetImageIndex((int)CommandId.FindResultsClear);
			edResults.SetProperty("AllowSplit", false);
			InitPopupMenu();
			UpdateToolBar();
			base.HelpKeyword = CommonHelpKeywords.FindTextResults;
		}

		protected override void Dispose(bool disposing) {
			// Results are cleared only on an explicit dispose, not from the finalizer.
			if (disposing && results != null) {
				results.Clear();
			}
			if (disposing && popupMenu != null) {
				popupMenu.Dispose();
				popupMenu = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hands the target the matches recorded for its moniker. Nothing happens when there are no
		/// results, no target or the moniker is empty.
		/// </summary>
		public void BindResults(ISearchable target) {
			IList<ISearchResult> results = this.results != null && target != null && !string.IsNullOrEmpty(target.Moniker) ? this.results.GetResults(target.Moniker) : null;
			if (results != null) {
				target.TrackResults(results);
			}
		}

		public void SetResults(IFindReplaceParameters parameters, ISearchResultSet searchResults) {
			Clear(false);
			this.results = searchResults as SearchResults;
			UpdateText(this.results.AsEnumerable(), true);
			edResults.CaretPosition = new Point(0, 1);
			if ((parameters.Options & FindReplaceOptions.FindInOpenDocuments) != 0) {
				OpenModifiedFiles();
			}
		}

		public void SetResultsHeader(string searchOptions) {
			Clear(true);
			edResults.StartCompoundAction(string.Empty);
			try {
				edResults.Text = string.Format("{0}{1}", searchOptions, Environment.NewLine);
			}
			finally {
				edResults.FinishCompoundAction();
			}
		}

		/// <summary>
		/// Deleting the marker detaches the row indicator from the editor before the reference is
		/// dropped. With includingText, an empty list replaces all lines, header included.
		/// </summary>
		private void Clear(bool includingText = true) {
			if (results != null) {
				results.Clear();
			}
			if (marker != null) {
				marker.Delete();
			}
			results = null;
			marker = null;
			if (includingText) {
				UpdateText(new string[0], false);
			}
		}

		private bool GotoCurrentResult() {
			int lineIndex = edResults.CaretPosition.Y;
			return GotoResult(lineIndex);
		}

		private void GotoNextResult() {
			int lineIndex = marker != null ? marker.TextSpan.Top : 0;
			GotoResult(++lineIndex);
		}

		private void GotoPrevResult() {
			int lineIndex = marker != null ? marker.TextSpan.Top : edResults.LinesCount - 1;
			GotoResult(--lineIndex);
		}

		/// <summary>
		/// Indices outside the range 0 to MatchesCount - 1, such as the header line, return false
		/// and leave the marker where it is. For any index inside the range the marker moves to the
		/// line, even when the result is obsolete or no searchable target can be found. Only a
		/// successful GoToResult returns true.
		/// </summary>
		private bool GotoResult(int textLineIndex) {
			int resultIndex = textLineIndex - 1;
			if (results == null || resultIndex < 0 || resultIndex > results.MatchesCount - 1) {
				return false;
			}
			bool result = false;
			ISearchResult searchResult = results[resultIndex];
			if (searchResult != null && searchResult.State != SearchResultState.Obsolete) {
				ISearchable searchable = searchResult.Target;
				if (searchable == null) {
					// A result with no live target means its document isn't open. Opening the
					// editor lets the result be reached through the editor's search target.
					ITextSearchProvider sp = OpenEditor(searchResult) as ITextSearchProvider;
					if (sp != null) {
						searchable = sp.SearchTarget as ISearchable;
					}
				}
				if (searchable != null) {
					searchable.GoToResult(searchResult);
					result = true;
				}
			}
			if (marker != null) {
				marker.Delete();
			}
			marker = edResults.Markers.Add(TextMarkerType.ActiveRowIndicatorLight, new TextSpan(0, textLineIndex, 0, textLineIndex));
			edResults.CaretPosition = marker.TextSpan.Start;
			UpdateToolBar();
			(edResults as Control).Invalidate();
			return result;
		}

		private void InitEditor() {
			Control edResults = ServiceManager.TextEditors.CreateEditor(TextEditorType.ReadOnly) as Control;
			edResults.Dock = DockStyle.Fill;
			edResults.Font = VisualStyleConstants.FontMonotype;
			edResults.Name = "edResults";
			edResults.Size = new Size(272, 338);
			this.edResults = edResults as ITextEditorEx;
			this.edResults.ReadOnly = true;
			this.edResults.SetProperty("PopupMenuBar", null);
			this.edResults.SetProperty("BorderVisible", false);
			this.edResults.SetProperty("AllowSplit", false);
			if (this.edResults.IsPropertySupported("SelectWordEnabled")) {
				this.edResults.SetProperty("SelectWordEnabled", false);
			}
			this.edResults.CaretPositionChanged += new EventHandler<CaretPositionChangedEventArgs>(edResults_CaretPositionChanged);
			this.edResults.MouseAction += new EventHandler<TextMouseEventArgs>(edResults_MouseAction);

			SuspendLayout();
			Controls.Add(edResults);
			ResumeLayout(false);
		}

		private void InitPopupMenu() {
			popupMenu = new PopupMenu(barManager);
			popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(biCopy),
				new DevExpress.XtraBars.LinkPersistInfo(biClear, true),
				new DevExpress.XtraBars.LinkPersistInfo(biGotoCurrent, true),
				new DevExpress.XtraBars.LinkPersistInfo(biGotoNext),
				new DevExpress.XtraBars.LinkPersistInfo(biGotoPrev)});
			popupMenu.Name = "popupMenu";
			barManager.SetPopupContextMenu(edResults as Control, popupMenu);
		}

		/// <summary>
		/// Only the first match of each group is checked, because the group's temp file name is
		/// read from it.
		/// </summary>
		private void OpenModifiedFiles() {
			foreach (IList<ISearchResult> matches in results) {
				ISearchResult result = matches[0];
				if (!string.IsNullOrEmpty(result.TempFileName)) {
					OpenModifiedFile(result);
				}
			}
		}

		/// <summary>
		/// The temp file's contents replace the whole editor text, from the origin to the end of
		/// the last line. The MemoryFailPoint reserves twice the current text length in megabytes,
		/// with a minimum of 1. Any error is swallowed, but the finally block still deletes the
		/// temp file and clears the name, even when no editor could be opened, so each temp file is
		/// applied at most once.
		/// </summary>
		private void OpenModifiedFile(ISearchResult result) {
			try {
				ITextEditor textEditor = OpenEditor(result);
				if (textEditor == null) {
					return;
				}
				using (new MemoryFailPoint(Math.Max(1, textEditor.TextLength * 2 / (1024 * 1024)))) {
					int linesCount = textEditor.LinesCount;
					using (StreamReader fileStream = new StreamReader(result.TempFileName)) {
						// The end point uses the length of the last line and the index of the last
						// row, so the replaced span covers the whole document.
						textEditor.ReplaceText(Point.Empty, new Point(textEditor.GetLine(linesCount - 1).Length, linesCount - 1), fileStream.ReadToEnd());
					}
				}
				SearchResult searchResult = result as SearchResult;
				textEditor.CaretPosition = searchResult != null ? searchResult.TextSpan.Start : Point.Empty;
			}
			catch {
				//ignore all errors here
			}
			finally {
				File.Delete(result.TempFileName);
				result.TempFileName = null;
			}
		}

		/// <summary>
		/// The memory to reserve is sized from the temp file if there is one, else from the
		/// document itself. Example: a 3 MB file gives 3 * 2 = 6 megabytes, and anything under 512
		/// KB gives the minimum of 1. A missing or inaccessible file returns null. Any other
		/// failure leaves the size at 0, which also returns null. MemoryFailPoint throws
		/// InsufficientMemoryException before the editor is opened if the memory can't be reserved.
		/// </summary>
		private ITextEditor OpenEditor(ISearchResult result) {
			int memoryMegabytes = 0;
			try {
				FileInfo info = new FileInfo(result.TempFileName ?? result.Moniker);
				memoryMegabytes = Math.Max(1, (int)(info.Length * 2 / (1024 * 1024)));
			}
			catch (FileNotFoundException) {
				return null;
			}
			catch (UnauthorizedAccessException) {
				return null;
			}
			catch {
				// ignore all possible errors trying to get file info
			}
			if (memoryMegabytes == 0) {
				return null;
			}
			ITextEditor textEditor = null;
			using (new MemoryFailPoint(memoryMegabytes)) {
				textEditor = ServiceManager.UIShell.OpenEditor(result.Moniker, result.DocumentView, result.EditorFactoryId, (Encoding)null, (IHierarchy)null, (INode)null, true).ActiveView.Control as ITextEditor;
			}

			return textEditor;
		}

		/// <summary>
		/// The whole batch of lines goes into one compound action. With append false, the existing
		/// lines are removed first.
		/// </summary>
		private void UpdateText(IEnumerable<string> lines, bool append) {
			edResults.StartCompoundAction(string.Empty);
			try {
				IStringListEx list = edResults.Lines as IStringListEx;
				if (!append) {
					list.Clear();
				}
				foreach (string line in lines) {
					list.Add(line);
				}
			}
			finally {
				edResults.FinishCompoundAction();
			}
			UpdateToolBar();
		}

		/// <summary>
		/// Go To Location is enabled only when the caret is below the header and above the final
		/// line. Previous and Next only need results to exist. Clear needs more than one line of
		/// text.
		/// </summary>
		private void UpdateToolBar() {
			bool hasNoResults = (results == null || results.MatchesCount == 0);
			int resultLinePos = edResults.CaretPosition.Y;
			biGotoCurrent.Enabled = !hasNoResults && resultLinePos > 0 && resultLinePos < edResults.LinesCount - 1;
			biGotoPrev.Enabled = !hasNoResults;
			biGotoNext.Enabled = !hasNoResults;
			biClear.Enabled = edResults.LinesCount > 1;
			biCopy.Enabled = CanCopy;
		}

		//Clipboard
		public bool CanCopy {
			get {
				IClipboardUser copyUser = edResults as IClipboardUser;
				return copyUser != null && ActiveControl == edResults && copyUser.CanCopy;
			}
		}

		public void Copy() {
			IClipboardUser copyUser = edResults as IClipboardUser;
			if (copyUser != null) {
				copyUser.Copy();
			}
		}

		public bool CanPaste {
			get { return false; }
		}

		public void Cut() {
			//do nothing, implemented by read-only editor
		}

		public bool CanCut {
			get { return false; }
		}

		public void Paste() {
			//do nothing, implemented by read-only editor
		}
		//~

		//Search
		public int ItemCount {
			get { return (SearchTarget == null) ? 0 : SearchTarget.ItemCount; }
		}

		/// <summary>
		/// No further target is chained after this one.
		/// </summary>
		public ITextSearchProvider NextTarget {
			get { return null; }
		}

		public ITextSearchProvider SearchTarget {
			get { return (edResults as ITextSearchProvider != null) ? (edResults as ITextSearchProvider).SearchTarget : null; }
		}
		//~

		private void biCopy_ItemClick(object sender, ItemClickEventArgs e) {
			Copy();
		}

		private void biGotoCurrent_ItemClick(object sender, ItemClickEventArgs e) {
			GotoCurrentResult();
		}

		private void biGotoPrev_ItemClick(object sender, ItemClickEventArgs e) {
			GotoPrevResult();
		}

		private void biGotoNext_ItemClick(object sender, ItemClickEventArgs e) {
			GotoNextResult();
		}

		private void biClear_ItemClick(object sender, ItemClickEventArgs e) {
			Clear(true);
		}

		/// <summary>
		/// The double click counts as handled only when navigation reached a location, so other
		/// double clicks keep their default behaviour.
		/// </summary>
		private void edResults_MouseAction(object sender, TextMouseEventArgs e) {
			if (e.DoubleClick) {
				e.Handled = GotoCurrentResult();
			}
		}

		private void edResults_CaretPositionChanged(object sender, CaretPositionChangedEventArgs e) {
			UpdateToolBar();
		}
	}
}
