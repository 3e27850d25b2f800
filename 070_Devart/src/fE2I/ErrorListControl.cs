/*
 * Shows the error list service's errors, warnings and messages in a grid bound to a DataTable,
 * with toolbar check buttons that filter by category and by the active document. The first full
 * load arrives synchronously through the default service's "first" events, which also set the
 * initialized flag. After that, added, changed and removed events are queued and applied in one
 * batch by a 300 ms timer. A dictionary from each error to its row index, the per-category
 * counters and the stored row numbers are kept in step by AddRow, DeleteRow and DeleteRows, and
 * the counters feed the button captions. Column widths and the word-wrap setting are read from the
 * current user's registry during construction and written back when the window is hidden or
 * disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

using System.Drawing;
using System.Data;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using Microsoft.Win32;

namespace fE2I {
	[Devart.Shell.ToolWindow(Id = "D78612C7-9962-4B83-95D9-268046DAD23A", ImageId = 25, Name = "ErrorListCaption",
		Resource = typeof(Devart.Shell.ShellSR), Feature = "ErrorList")]
	internal class ErrorListControl : ToolWindowControlWithToolbar, IClipboardUser {
		#region Declarations
		/// <summary>
		/// Column ordinals into errorsData and into gridView.Columns. They match the order in which
		/// InitializeColumns adds the columns, and PopulateColumns creates the grid columns in that
		/// same order.
		/// </summary>
		private const int IMAGE = 0;
		private const int NUMBER = 1;
		private const int DESCRIPTION = 2;
		private const int LOCATION = 3;
		private const int LINE = 4;
		private const int COLUMN = 5;
		private const int ERROR = 6;
		private const int CATEGORY = 7;
		private const int MONIKER = 8;

		/// <summary>
		/// Shell image ids, not list positions: each is passed through
		/// ServiceManager.Images.GetImageIndex before use. The three ErrorList ids are also the
		/// values stored in the IMAGE column and matched by the image combo box items.
		/// </summary>
		private const int EditCopyImageIndex = 6;
		private const int ErrorListErrorImageIndex = 20;
		private const int ErrorListWarningImageIndex = 21;
		private const int ErrorListInfoImageIndex = 22;
		private const int FindImageIndex = 62;

		/// <summary>
		/// Filter matched by the Errors button: error, exception and compiler-error categories are
		/// counted and shown together, as in AddRow and SetRowData.
		/// </summary>
		private static readonly string ActiveFilterStringBase =
			string.Format("[{0}] = {1} OR [{0}] = {2} OR [{0}] = {3}", "Category",
				(int)ErrorCategory.Error, (int)ErrorCategory.Exception, (int)ErrorCategory.CompilerError);

		private static readonly string ActiveFilterStringMessages =
			string.Format("[{0}] = {1}", "Category", (int)ErrorCategory.Info);

		private static readonly string ActiveFilterStringWarnings =
			string.Format("[{0}] = {1}", "Category", (int)ErrorCategory.Warning);

		/// <summary>
		/// Used when no category button is down, so the grid shows only rows whose Category is -1
		/// rather than every row.
		/// </summary>
		private static readonly string ActiveFilterStringClear =
			string.Format("[{0}] = {1}", "Category", -1);

		/// <summary>
		/// Counters are kept incrementally by AddRow and DeleteRow. errorsInActiveCount is
		/// recounted from scratch in OnActiveDocumentChanged.
		/// </summary>
		private int errorCount,
			warningCount,
			infoMessageCount,
			errorsInActiveCount;

		/// <summary>
		/// Row index of the last FindError hit, checked first on the next lookup; it is -1 after a
		/// miss.
		/// </summary>
		private int lastErrorIndex = -1;
		/// <summary>
		/// Error to current data-row index. AddRow adds entries, DeleteRows removes and renumbers
		/// them, and InitData and DeleteData read them; a lookup of an error not in the map throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<IError, int> dictionaryErrorIndex = new Dictionary<IError, int>();
		private System.Windows.Forms.Timer updateTimer;
		/// <summary>
		/// Service events held until the next timer tick, applied in arrival order so that a
		/// removal sees the rows added before it.
		/// </summary>
		private Queue<EventWaitingToProccessing> waitingEvents = new Queue<EventWaitingToProccessing>();
		/// <summary>
		/// Set once the default service delivers the initial error set; until then the ErrorsAdded,
		/// ErrorsChanged and ErrorsRemoved handlers, Clear and Go to Error do nothing.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Cursor in effect before the pointer moved over a link; restored when it leaves, null
		/// while no link is hovered.
		/// </summary>
		private Cursor lastCursor;
		/// <summary>
		/// Moniker of the active document when the filter was last built, compared in
		/// OnDocumentChanged to detect a change.
		/// </summary>
		private string monikerActiveDocument;

		/// <summary>
		/// Pairs a data handler with the event arguments it must later be called with, so
		/// UpdateTimerOnTick can replay queued events.
		/// </summary>
		private class EventWaitingToProccessing {
			public EventWaitingToProccessing(Action<ErrorListEventArgs> action, ErrorListEventArgs e) {
				this.actionToProccess = action;
				this.eventArgs = e;
			}

			public void Process() {
				this.actionToProccess(this.eventArgs);
			}

			public ErrorListEventArgs eventArgs { get; set; }
			public Action<ErrorListEventArgs> actionToProccess { get; set; }
		}

		private delegate void DelegateWithoutArgs();
		#endregion

		/// <summary>
		/// The order matters. Columns must exist in the table before InitializeText renames them
		/// and InitializeData binds the grid. InitializeContextMenu runs LoadState, which needs the
		/// grid columns and the word-wrap item. InitialErrorsAdded is called only after both
		/// "first" handlers are attached, so anything it raises reaches this control.
		/// </summary>
		public ErrorListControl() {
			InitializeComponent();
			InitializeColumns();
			InitializeText();
			InitializeData();
			InitializeTimer();
			InitializeContextMenu();
			InitializeImages();

			HelpKeyword = CommonHelpKeywords.ErrorList;

			IErrorListService errorList = ServiceManager.ErrorList;
			errorList.ErrorsAdded += ErrorListErrorAdded;
			errorList.ErrorsChanged += ErrorListErrorsChanged;
			errorList.ErrorsRemoved += ErrorListErrorsRemoved;

			IDefaultErrorListService defaultErrorList = ServiceManager.ErrorList as IDefaultErrorListService;
			if (defaultErrorList != null)
			{
				defaultErrorList.ErrorsAddedFirst += DefaultErrorListErrorAdded;
				defaultErrorList.ErrorsChangedFirst += DefaultErrorListErrorsChanged;
				defaultErrorList.InitialErrorsAdded();
			}

			ServiceManager.Documents.ActiveDocumentChanged += OnActiveDocumentChanged;
			ServiceManager.Documents.DocumentChanged += OnDocumentChanged;
		}

		/// <summary>
		/// SaveState runs before components and barManager are disposed because it reads column
		/// widths and the word-wrap check state.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				IDocumentService documents = ServiceManager.TryGetService<IDocumentService>();
				if (documents != null)
				{
					documents.ActiveDocumentChanged -= OnActiveDocumentChanged;
					documents.DocumentChanged -= OnDocumentChanged;
				}

				IErrorListService errorList = ServiceManager.TryGetService<IErrorListService>();
				if (errorList != null) {
					errorList.ErrorsAdded -= ErrorListErrorAdded;
					errorList.ErrorsChanged -= ErrorListErrorsChanged;
					errorList.ErrorsRemoved -= ErrorListErrorsRemoved;

					IDefaultErrorListService defaultErrorList = (IDefaultErrorListService)errorList;
					defaultErrorList.ErrorsAddedFirst -= DefaultErrorListErrorAdded;
					defaultErrorList.ErrorsChangedFirst -= DefaultErrorListErrorsChanged;
				}
				if (updateTimer != null) {
					updateTimer.Stop();
					updateTimer.Dispose();
				}
				SaveState();
				if (barManager != null) {
					barManager.Dispose();
					barManager = null;
				}
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Properties
		/// <summary>
		/// Reads the IError object kept in the hidden ERROR column of the focused row; null when
		/// nothing is selected.
		/// </summary>
		private IError SelectedError {
			get {
				return gridView.SelectedRowsCount > 0
					? (IError)(gridView.GetDataRow(gridView.FocusedRowHandle))[ERROR]
					: null;
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Persists layout each time the window is hidden, not only on dispose.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) {
			if (!Visible) {
				SaveState();
			}
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// An error can be opened when it has no provider, or when its provider reports it can
		/// navigate to it.
		/// </summary>
		bool IsSelectErrorAvailable() {
			IError error = SelectedError;
			return error != null && (error.ErrorProvider == null || error.ErrorProvider.CanNavigate(error));
		}
		#endregion

		#region IClipboardUser Members
		/// <summary>
		/// True only while the grid has focus and its focused view has rows.
		/// </summary>
		public bool CanCopy {
			get {
				ColumnView view = null;
				if (ActiveControl == gridControl) { 
					view = (ColumnView)gridControl.FocusedView;
				} 
				return view != null && view.RowCount > 0;
			}
		}

		public bool CanCut {
			get { return false; }
		}

		public bool CanPaste {
			get { return false; }
		}

		public void Copy() {
			var builder = new StringBuilder();
			ColumnView view = (ColumnView)gridControl.FocusedView;
            for (int i = 1; i < view.Columns.Count; i++)
			{
				if (view.Columns[i].Visible)
				{
					builder.Append(view.GetRowCellValue(view.FocusedRowHandle, view.Columns[i]).ToString());
					if (i != view.Columns.Count - 1)
					{
						builder.Append(" ");
					}
				}
			}
			if (builder.Length > 0) {
				MiscUtils.SetDataToClipboard(builder.ToString(), true);
			}
		}

		public void Cut() {
		}

		public void Paste() {
		}

		#endregion

		#region Methods
		/// <summary>
		/// SetRowData runs before the row is added, so a table of 4 rows gives the new row Number 5
		/// and dictionary index 4. Any category other than error-like or warning counts as an info
		/// message. The row counts for the active document when its moniker matches or its provider
		/// is that document object.
		/// </summary>
		private void AddRow(IError error) {
			DataRow row = this.errorsData.NewRow();
			SetRowData(row, error);
			this.errorsData.Rows.Add(row);
			dictionaryErrorIndex.Add(error, (errorsData.Rows.Count - 1));
			if ((error.Category == ErrorCategory.Error) || (error.Category == ErrorCategory.CompilerError) ||
			    (error.Category == ErrorCategory.Exception)) {
				this.errorCount++;
			} else if (error.Category == ErrorCategory.Warning) {
				this.warningCount++;
			} else {
				this.infoMessageCount++;
			}
			IDocument view = ServiceManager.Documents.ActiveDocument;
			if (view != null) {
				if (error.Moniker == view.Moniker || error.ErrorProvider == view) {
					this.errorsInActiveCount++;
				}
			}
		}

		/// <summary>
		/// Applies every queued event inside BeginDataUpdate and BeginLoadData so the grid redraws
		/// once per batch. Then it stops the timer, restores the focused-row highlight that
		/// DeleteRow may have turned off, and refreshes the captions. If the grid is being
		/// disposed, the queue and timer are left as they are.
		/// </summary>
		private void UpdateTimerOnTick(object sender, EventArgs e) {
			if (this.gridControl.GridDisposing || this.gridControl.IsDisposed)
			{
				return;
			}
			this.gridView.BeginDataUpdate();
			this.errorsData.BeginLoadData();
			while (this.waitingEvents.Count > 0)
			{
				EventWaitingToProccessing o = this.waitingEvents.Dequeue();
				o.Process();
			}
            this.errorsData.EndLoadData();
			this.gridView.EndDataUpdate();
			this.updateTimer.Stop();
			this.gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
			UpdateToolButtonsText();
		}

		/// <summary>
		/// Each caption is a resource format string with one slot, filled with the matching
		/// counter.
		/// </summary>
		private void UpdateToolButtonsText() {
			btnErrors.Caption = string.Format(ShellRes.ErrorListControl_btnErrors_Caption, errorCount);
			btnWarnings.Caption = string.Format(ShellRes.ErrorListControl_btnWarnings_Caption, warningCount);
			btnMessages.Caption = string.Format(ShellRes.ErrorListControl_btnMessages_Caption, infoMessageCount);
			btnActiveDocument.Caption = string.Format(ShellRes.ErrorListControl_btnActiveDocument_Caption, errorsInActiveCount);
			UpdateDisplayedItemNumberText();
		}

		/// <summary>
		/// The first number is gridView.RowCount, the rows left after filtering. The second is the
		/// total of all three category counters.
		/// </summary>
		private void UpdateDisplayedItemNumberText() {
			lblDesplayedItemsCount.Caption = string.Format(ShellRes.ErrorListControl_lbDisplayedItemsCount_Caption,
				gridView.RowCount, errorCount + warningCount + infoMessageCount);
		}

		/// <summary>
		/// Fills every column of a new or existing row. A line or column of zero or less becomes
		/// DBNull so the cell is empty. The HTML description takes precedence when the error
		/// supplies a non-empty one.
		/// </summary>
		private void SetRowData(DataRow row, IError error) {
			int idImage;
			if ((error.Category == ErrorCategory.Error) || (error.Category == ErrorCategory.Exception) ||
			    (error.Category == ErrorCategory.CompilerError)) {
				idImage = ErrorListErrorImageIndex;
			} else if (error.Category == ErrorCategory.Warning) {
				idImage = ErrorListWarningImageIndex;
			} else {
				idImage = ErrorListInfoImageIndex;
			}
			object line = DBNull.Value;
			if (error.Line > 0) {
				line = error.Line.ToString();
			}
			object column = DBNull.Value;
			if (error.Column > 0) {
				column = error.Column.ToString();
			}           
			row[IMAGE] = idImage;
            // Number is only assigned when empty, so InitData rewriting an existing row keeps its
            // position number, which DeleteRows depends on.
            if (row[NUMBER] == null || row[NUMBER] == DBNull.Value)
            {
                row[NUMBER] = this.errorsData.Rows.Count + 1;
            }
            IHtmlError htmlError = error as IHtmlError;
			row[DESCRIPTION] = htmlError != null && !String.IsNullOrEmpty(htmlError.HtmlDescription)
				? htmlError.HtmlDescription : error.Description;
			row[LOCATION] = error.Location;
			row[LINE] = line;
			row[COLUMN] = column;
			row[ERROR] = error;
			row[CATEGORY] = (int)error.Category;
			row[MONIKER] = error.Moniker;
		}

		/// <summary>
		/// Focuses the first error of a "first" add event. The row itself arrives through the
		/// queued ErrorsAdded path.
		/// </summary>
		void DefaultErrorListErrorAdded(object sender, ErrorListEventArgs e) {
			AddErrorData(e.Errors[0]);
		}

		/// <summary>
		/// If the error has no row yet, its add may still be queued. The timer is stopped, the
		/// queue is flushed at once, and the timer is started again. When the error is still
		/// missing, nothing is focused.
		/// </summary>
		private void AddErrorData(IError newError) {
			int selectedIndex = FindError(newError);
			if (selectedIndex < 0)
			{
				if (updateTimer.Enabled)
				{
					updateTimer.Stop();
					try
					{
						UpdateTimerOnTick(null, EventArgs.Empty);
					}
					finally
					{
						updateTimer.Start();
					}
				}
				selectedIndex = FindError(newError);
				if (selectedIndex < 0)
				{
					return;
				}
			}
            // selectedIndex is a data source index, so it is converted to a row handle
            int rowHandle = this.gridView.GetRowHandle(selectedIndex);
            // The selection is cleared first so that only the new error's row stays selected.
            this.gridView.FocusedRowHandle = rowHandle;
			this.gridView.ClearSelection();
			this.gridView.SelectRow(rowHandle);
		}

		/// <summary>
		/// Widths are stored as space-separated integers in column order, for example "24 30 260
		/// 180 50 50". Extra entries beyond the column count are ignored. A non-numeric entry makes
		/// Convert.ToInt32 throw, and the finally still closes the key. A missing "Word Wrap" value
		/// converts to false.
		/// </summary>
		private void LoadState() {
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "Tool Windows\\Error List");
			if (key != null) {
				try {
				var columnsWidth = (string)key.GetValue("Columns width");
				if (columnsWidth != null && columnsWidth != "") {
					string[] widthParts = columnsWidth.Split(new []{' '});
					for (int i = 0; i < widthParts.Length; i++)
					{
						if (i >= this.gridView.Columns.Count)
						{
							break;
						}
						gridView.Columns[i].Width = Convert.ToInt32(widthParts[i]);
					}
				}
				btnWordWrap.Checked = Convert.ToBoolean(key.GetValue("Word Wrap"));
				UpdateWordWrapMode();
				} finally {
					key.Close();
				}
			}
		}

		/// <summary>
		/// The whole key is deleted and recreated, so only the two values written here remain under
		/// it. Any registry or grid exception is traced, not rethrown.
		/// </summary>
		private void SaveState() {
			string regPath = ServiceManager.Shell.GetRegistryRoot() + "Tool Windows\\Error List";
			RegistryKey rootKey = null;
			try {
				rootKey = Registry.CurrentUser.OpenSubKey(regPath);
				if (rootKey != null) {
					rootKey.Close();
					Registry.CurrentUser.DeleteSubKeyTree(regPath);
				}
				rootKey = Registry.CurrentUser.CreateSubKey(regPath);
				string columnsWidth = "";
				for (int i = 0; i < gridView.Columns.Count; i++)
				{
					if (columnsWidth != "")
					{
						columnsWidth += " ";
					}
					columnsWidth += gridView.Columns[i].Width.ToString();
				}
				rootKey.SetValue("Columns width", columnsWidth);
				rootKey.SetValue("Word Wrap", btnWordWrap.Checked);
			} catch (Exception e) {
				Tracer.WriteException(e);
			} finally {
				if (rootKey != null) {
					rootKey.Close();
				}
			}
		}

		/// <summary>
		/// Category and error are read before RemoveAt because the row is unusable afterwards. When
		/// the removed row held focus, the focus highlight is switched off until the next mouse
		/// down on a row or the next batch.
		/// </summary>
		private void DeleteRow(int rowIndex) {
			DataRow row = this.errorsData.Rows[rowIndex];
			ErrorCategory category = (ErrorCategory)row.ItemArray[CATEGORY];
			bool focusedRow = gridView.FocusedRowHandle == rowIndex;
			if ((category == ErrorCategory.Error) || (category == ErrorCategory.CompilerError) ||
			    (category == ErrorCategory.Exception))
			{
				this.errorCount--;
			} else if (category == ErrorCategory.Warning) {
				this.warningCount--;
			} else if (category == ErrorCategory.Info) {
				this.infoMessageCount--;
			}
			IError error = (IError)row.ItemArray[ERROR];
			IDocument view = ServiceManager.Documents.ActiveDocument;
			if (view != null)
			{
				if (error.Moniker == view.Moniker || error.ErrorProvider == view)
				{
					this.errorsInActiveCount--;
				}
			}
			this.errorsData.Rows.RemoveAt(rowIndex);
			if (focusedRow)
			{
				gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			}
		}

		/// <summary>
		/// Tries the cached index first, then scans from the last row backwards comparing object
		/// references. The cache is left at the index found, or at -1 when nothing matches.
		/// </summary>
		private int FindError(IError error) {
			int rowCount = this.errorsData.Rows.Count;
			if (this.lastErrorIndex >= 0 && this.lastErrorIndex < rowCount && this.errorsData.Rows[this.lastErrorIndex][ERROR] == error) {
				return this.lastErrorIndex;
			}
			this.lastErrorIndex = rowCount - 1;
			while (this.lastErrorIndex >= 0) {
				if (this.errorsData.Rows[this.lastErrorIndex][ERROR] == error) {
					return this.lastErrorIndex;
				}
				this.lastErrorIndex--;
			}
			return -1;
		}

        /// <summary>
        /// Relies on each row's Number being its old index plus one. Starting at the smallest
        /// target index, a row is removed when its Number equals the next target plus one;
        /// otherwise it is renumbered to its new position and its dictionary entry updated. For
        /// example, with Numbers 1 to 5 and targets [1,3]: Number 2 is removed, Number 3 becomes 2,
        /// Number 4 is removed and Number 5 becomes 3. The caller's list is emptied on exit.
        /// </summary>
        private void DeleteRows(List<int> listIndexForDelete)
        {
            if (gridControl.GridDisposing)
            {
                return;
            }
            // Ascending order is needed because the walk only moves forward through the rows.
            listIndexForDelete.Sort();
            try
            {
                int deleteIndex = 0;
                int rowIndex = listIndexForDelete[0];
                while (rowIndex < this.errorsData.Rows.Count)
                {
                    if (deleteIndex < listIndexForDelete.Count 
                        && listIndexForDelete[deleteIndex] + 1 == (int)this.errorsData.Rows[rowIndex][NUMBER])
                    {
                        this.dictionaryErrorIndex.Remove((IError)this.errorsData.Rows[rowIndex][ERROR]);
                        DeleteRow(rowIndex);
                        deleteIndex++;
                    }
                    else
                    {
                        this.errorsData.Rows[rowIndex][NUMBER] = rowIndex + 1; // Number
                        this.dictionaryErrorIndex[(IError)this.errorsData.Rows[rowIndex][ERROR]] = rowIndex;
                        rowIndex++;
                    }
                }
            }
            finally
            {
                listIndexForDelete.Clear();
            }
        }

		/// <summary>
		/// Reads the current check state. When checked, Description and Location use the multi-line
		/// memo editor, which wraps; otherwise they use the single-line editor, which trims with an
		/// ellipsis. LayoutChanged recomputes row heights, since RowAutoHeight is on.
		/// </summary>
		private void UpdateWordWrapMode() {
			GridColumn descriptionColumn = gridView.Columns[DESCRIPTION];
			GridColumn locationColumn = gridView.Columns[LOCATION];
			if (btnWordWrap.Checked) {
				descriptionColumn.ColumnEdit = this.memoEditDescriptionText;
				descriptionColumn.AppearanceCell.TextOptions.Trimming = DevExpress.Utils.Trimming.Default;
				descriptionColumn.AppearanceCell.TextOptions.WordWrap = WordWrap.Wrap;
                this.memoEditDescriptionText.Appearance.TextOptions.WordWrap = WordWrap.Wrap;

				locationColumn.ColumnEdit = this.memoEditDescriptionText;
			}
			else {
				descriptionColumn.ColumnEdit = this.repositoryItemTextEdit;
				descriptionColumn.AppearanceCell.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
				descriptionColumn.AppearanceCell.TextOptions.WordWrap = WordWrap.NoWrap;
                this.memoEditDescriptionText.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;

				locationColumn.ColumnEdit = this.repositoryItemTextEdit;
			}
			gridControl.MainView.LayoutChanged();
		}

        /// <summary>
        /// Converts the point to coordinates relative to the cell's upper-left corner. It asks the
        /// hitTest of whichever of the two view-info types the cell carries for a link under that
        /// point, and returns null when there is no cell or no link.
        /// </summary>
        private string GetHyperLinkPath(Point p)
        {
            GridHitInfo hitInfo = gridView.CalcHitInfo(p);
            string retStr = null;
            GridCellInfo cell = gridView.ViewInfo.GetGridCellInfo(hitInfo);
            if (cell != null)
            {
                GridCellInfoInfo gridCellInfo = null;
                CellInfo cellInfo = cell.ViewInfo as CellInfo;
                Point cellUpperLeftPoint = new Point(p.X - cell.Bounds.X, p.Y - cell.Bounds.Y);
                if (cellInfo != null)
                {
                    retStr = cellInfo.hitTest(cellUpperLeftPoint);
                }
                else if ((gridCellInfo = cell.ViewInfo as GridCellInfoInfo) != null)
                {
                    retStr = gridCellInfo.hitTest(cellUpperLeftPoint);
                }
            }
            return retStr;
        }
		#endregion

		/// <summary>
		/// All four filter buttons start pressed.
		/// </summary>
		private void InitializeImages() {
			barManager.Images = ServiceManager.Images.ImageList;
			btnErrors.ImageIndex = ServiceManager.Images.GetImageIndex(ErrorListErrorImageIndex);
			btnWarnings.ImageIndex = ServiceManager.Images.GetImageIndex(ErrorListWarningImageIndex);
			btnMessages.ImageIndex = ServiceManager.Images.GetImageIndex(ErrorListInfoImageIndex);
			btnActiveDocument.ImageIndex = ServiceManager.Images.GetImageIndex(FindImageIndex);

			btnWarnings.Down = btnErrors.Down = btnMessages.Down = btnActiveDocument.Down = true;
		}

		/// <summary>
		/// Passing true to LinkPersistInfo starts a new group, so Copy and Clear All appear after
		/// separators. LoadState is called last because it sets column widths and the word-wrap
		/// check item.
		/// </summary>
		private void InitializeContextMenu() {
			contextMenu.Manager = barManager;
			miCopy.Manager = barManager;
			miCopy.ImageIndex = ServiceManager.Images.GetImageIndex(EditCopyImageIndex);
			miWordWrap.Manager = barManager;
			miClear.Manager = barManager;
			miGotoError.Manager = barManager;
			contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miGotoError));
			contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miCopy, true));
			contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miWordWrap));
			contextMenu.LinksPersistInfo.Add(new LinkPersistInfo(miClear, true));
			LoadState();
		}

		/// <summary>
		/// Skipped in the designer. Columns 6 to 8 (ERROR, CATEGORY, MONIKER) are hidden but stay
		/// in the table for SelectedError and the filter strings. Focus and moving are disabled on
		/// every column, so the grid column order keeps matching the ordinal constants and the
		/// saved widths.
		/// </summary>
		private void InitializeData() {
			if (!DesignMode) {
				gridControl.DataSource = errorsData;
				gridView.PopulateColumns(errorsData);
				gridView.Columns[7].VisibleIndex = -1;
				gridView.Columns[6].VisibleIndex = -1;
				gridView.Columns[8].VisibleIndex = -1;

				gridView.Columns[IMAGE].MinWidth = ServiceManager.Images.ImageSize.Width
					+ WinUtils.Scale(4);
				gridView.Columns[NUMBER].MinWidth = WinUtils.Scale(20);
				gridView.Columns[DESCRIPTION].Width = 260;
				gridView.Columns[LOCATION].Width = 180;
				gridView.Columns[LINE].Width = 50;
				gridView.Columns[COLUMN].Width = 50;
				gridView.Columns[IMAGE].OptionsColumn.AllowSize = false;
				gridView.Columns[IMAGE].OptionsColumn.FixedWidth = true;
				gridView.Columns[NUMBER].OptionsColumn.FixedWidth = true;
				for (int i = 0; i < gridView.Columns.Count; i++) {
					gridView.Columns[i].OptionsColumn.AllowFocus = false;
					gridView.Columns[i].OptionsColumn.AllowMove = false;
				}

				// Each item's value is an image id as stored by SetRowData, shown with the list
				// image GetImageIndex resolves for that id.
				this.imageEditError = new RepositoryItemImageComboBox();
				this.imageEditError.Items.Add(new ImageComboBoxItem(null, ErrorListWarningImageIndex,
					ServiceManager.Images.GetImageIndex(ErrorListWarningImageIndex)));
				this.imageEditError.Items.Add(new ImageComboBoxItem(null, ErrorListErrorImageIndex,
					ServiceManager.Images.GetImageIndex(ErrorListErrorImageIndex)));
				this.imageEditError.Items.Add(new ImageComboBoxItem(null, ErrorListInfoImageIndex,
					ServiceManager.Images.GetImageIndex(ErrorListInfoImageIndex)));
				this.imageEditError.SmallImages = ServiceManager.Images.ImageList;

				gridView.Columns[IMAGE].OptionsColumn.ShowCaption = false;
				gridView.Columns[NUMBER].OptionsColumn.ShowCaption = false;
				gridView.Columns[IMAGE].ColumnEdit = imageEditError;
				
				this.memoEditDescriptionText = new MemoEditForGrid();
				this.memoEditDescriptionText.LinesCount = 0;
				// HTML drawing is enabled so HtmlDescription text from SetRowData renders as
				// markup, including links found by GetHyperLinkPath.
				memoEditDescriptionText.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
				memoEditDescriptionText.ReadOnly = true;
				this.repositoryItemTextEdit = new TextEditForGrid();
				repositoryItemTextEdit.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
				repositoryItemTextEdit.ReadOnly = true;
				
				gridControl.RepositoryItems.AddRange(new RepositoryItem[] { memoEditDescriptionText,
					repositoryItemTextEdit });
                
				gridView.Columns[DESCRIPTION].ColumnEdit = memoEditDescriptionText;
				AppearanceObject appearanceObject = gridView.Columns[DESCRIPTION].AppearanceCell;
				appearanceObject.Name = "memoWordWrap";
				appearanceObject.TextOptions.WordWrap = WordWrap.Wrap;
				gridView.Columns[LOCATION].ColumnEdit = memoEditDescriptionText;
				gridView.Columns[LOCATION].AppearanceCell.Name = "memoWordWrap";

				// The captions still hold the raw format strings set by InitializeText, and every
				// counter is zero here.
				btnErrors.Caption = string.Format(btnErrors.Caption, errorCount);
				btnWarnings.Caption = string.Format(btnWarnings.Caption, warningCount);
				btnMessages.Caption = string.Format(btnMessages.Caption, infoMessageCount);
				btnActiveDocument.Caption = string.Format(btnActiveDocument.Caption, errorsInActiveCount);
			}
		}

		/// <summary>
		/// A Windows Forms timer, so ticks run on the UI thread. The event handlers enable it, and
		/// UpdateTimerOnTick stops it after each batch.
		/// </summary>
		private void InitializeTimer() {
			this.updateTimer = new System.Windows.Forms.Timer();
			this.updateTimer.Interval = 300;
			this.updateTimer.Enabled = false;
			this.updateTimer.Tick += new EventHandler(UpdateTimerOnTick);
		}

		/// <summary>
		/// The array order defines the ordinal constants. The three hidden columns get fixed names
		/// because the filter strings refer to "Category" and "Moniker" literally.
		/// </summary>
		private void InitializeColumns() {
			ErrorColumnName.ColumnName = "Error";
			CategoryColumnName.ColumnName = "Category";
			MonikerColumnName.ColumnName = "Moniker";
			errorsData.Columns.AddRange(new DataColumn[] { ImageColumnName, NumberColumnName, DescriptionColumnName,
				LocationColumnName, LineColumnName, ColumnColumnName, ErrorColumnName, CategoryColumnName, MonikerColumnName });
		}

		/// <summary>
		/// Only the six visible columns get localized names, so the hidden columns keep the names
		/// the filters use.
		/// </summary>
		private void InitializeText() {
			ImageColumnName.ColumnName = ShellRes.ErrorListControl_colImage_ColumnName;
			NumberColumnName.ColumnName = ShellRes.ErrorListControl_colNumber_ColumnName;
			LineColumnName.ColumnName = ShellRes.ErrorListControl_colLine_ColumnName;
			ColumnColumnName.ColumnName = ShellRes.ErrorListControl_colColumn_ColumnName;
			DescriptionColumnName.ColumnName = ShellRes.ErrorListControl_colDescription_ColumnName;
			LocationColumnName.ColumnName = ShellRes.ErrorListControl_colLocation_ColumnName;

			miGotoError.Caption = ShellRes.ErrorListControl_miGotoError_Caption;
			miCopy.Caption = ShellRes.ErrorListControl_miCopy_Caption;
			miWordWrap.Caption = ShellRes.ErrorListControl_miWordWrap_Caption;
			miClear.Caption = ShellRes.ErrorListControl_miClear_Caption;

			btnErrors.Caption = ShellRes.ErrorListControl_btnErrors_Caption;
			btnWarnings.Caption = ShellRes.ErrorListControl_btnWarnings_Caption;
			btnMessages.Caption = ShellRes.ErrorListControl_btnMessages_Caption;
			btnActiveDocument.Caption = ShellRes.ErrorListControl_btnActiveDocument_Caption;
			lblDesplayedItemsCount.Caption = ShellRes.ErrorListControl_lbDisplayedItemsCount_Caption;
		}

        #region Data
        /// <summary>
        /// Appends every error in the event. It serves both the initial load and queued add events.
        /// </summary>
        private void SetInitialErrors(ErrorListEventArgs e) {
			for (int i = 0; i < e.Errors.Count; i++) {
				AddRow(e.Errors[i]);
			}
		}

		/// <summary>
		/// Indices are looked up when the queued event runs, after any earlier queued events have
		/// been applied.
		/// </summary>
		private void DeleteData(ErrorListEventArgs e) {
            var rowsToDelete = new List<int>();
            foreach (var error in e.Errors)
            {
                rowsToDelete.Add(this.dictionaryErrorIndex[error]);
            }
			DeleteRows(rowsToDelete);
		}

		/// <summary>
		/// Rewrites the existing rows in place. AcceptChanges then marks them unchanged.
		/// </summary>
		private void InitData(ErrorListEventArgs e) {
			for (int i = 0; i < e.Errors.Count; i++) {
				int rowIndex = this.dictionaryErrorIndex[e.Errors[i]];
				SetRowData(this.errorsData.Rows[rowIndex], e.Errors[i]);
			}
            errorsData.AcceptChanges();
        }
        #endregion

        #region Events 
		/// <summary>
		/// Rebuilds the filter when the active document's moniker differs from the one last
		/// filtered on, but only while the active-document button is down.
		/// </summary>
		private void OnDocumentChanged(IDocument sender) {
			if (btnActiveDocument.Down && sender == ServiceManager.Documents.ActiveDocument && !string.Equals(sender.Moniker, monikerActiveDocument, StringComparison.Ordinal)) {
				ToolButtonClick(this, null);
			}
		}

		/// <summary>
		/// Recounts rows belonging to the new active document by moniker or provider identity, then
		/// refreshes captions and rebuilds the filter for the new moniker.
		/// </summary>
		private void OnActiveDocumentChanged(object sender, EventArgs e) {
			this.errorsInActiveCount = 0;
			if (this.errorsData.Rows != null)
			{
				IDocument view = ServiceManager.Documents.ActiveDocument;
				foreach (object item in this.errorsData.Rows)
				{
                    DataRow row = (DataRow) item;
                    IError currentError = (IError) row.ItemArray[ERROR];
					if (view != null && (currentError.Moniker == view.Moniker || currentError.ErrorProvider == view))
					{
						this.errorsInActiveCount++;
					}
				}
			}

			UpdateToolButtonsText();
			ToolButtonClick(this, null);
		}
		#endregion

		#region DefaultErrorListEvents
		/// <summary>
		/// Loads the initial error set synchronously in one data update and sets initialized. From
		/// then on, service events go through the queue.
		/// </summary>
		void DefaultErrorListErrorsChanged(object sender, ErrorListEventArgs e) {
			if (this.gridControl.GridDisposing || this.gridControl.IsDisposed)
			{
				return;
			}
			this.gridView.BeginDataUpdate();
			this.errorsData.BeginLoadData();
			SetInitialErrors(e);
			initialized = true;
            this.errorsData.EndLoadData();
            this.gridView.EndDataUpdate();
			gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
			UpdateToolButtonsText();
		}
		#endregion

		#region ErrorListEvents
		/// <summary>
		/// Events are queued and applied on the next tick, so a burst of changes costs one grid
		/// refresh.
		/// </summary>
		private void ErrorListErrorAdded(object sender, ErrorListEventArgs e) {
			if (initialized)
			{
				updateTimer.Enabled = true;
				waitingEvents.Enqueue(new EventWaitingToProccessing(SetInitialErrors, e));
			}
		}

		private void ErrorListErrorsChanged(object sender, ErrorListEventArgs e) {
			if (initialized)
			{
				updateTimer.Enabled = true;
				waitingEvents.Enqueue(new EventWaitingToProccessing(InitData, e));
			}
		}

		private void ErrorListErrorsRemoved(object sender, ErrorListEventArgs e) {
			if (initialized)
			{
				updateTimer.Enabled = true;
				waitingEvents.Enqueue(new EventWaitingToProccessing(DeleteData, e));
			}
		}
		#endregion

		#region Eventhandlers
		/// <summary>
		/// The cursor must be over a row cell, so double-clicking a header or empty area does not
		/// open the selected error.
		/// </summary>
		private void gridControl_DoubleClick(object sender, EventArgs e) {
            if (gridView.SelectedRowsCount > 0 && gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position)).InRowCell && IsSelectErrorAvailable()) {
                ((IDefaultErrorListService) ServiceManager.ErrorList).OpenError(SelectedError);
			}
		}

        private void gridControl_KeyDown(object sender, KeyEventArgs e) {
            if (gridView.SelectedRowsCount > 0 && e.KeyCode == Keys.Enter && IsSelectErrorAvailable()) {
                ((IDefaultErrorListService)ServiceManager.ErrorList).OpenError(SelectedError);
            }
		}
        
        /// <summary>
        /// Restores the focused-row highlight once the user clicks any row, after DeleteRow turned
        /// it off.
        /// </summary>
        private void gridControl_MouseDown(object sender, MouseEventArgs e) {
            GridHitInfo info = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
			if (info.RowHandle != int.MinValue) {
                this.gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
			}
		}

        /// <summary>
        /// Right-clicking a row or the empty area below the rows opens the context menu. A left
        /// click on an HTML link opens it in a new window.
        /// </summary>
        private void gridControl_MouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				GridHitInfo info = gridView.CalcHitInfo(e.Location);
				if (info.InRow || info.HitTest == GridHitTest.EmptyRow) {
					contextMenu.ShowPopup(Cursor.Position);
				}
            } else if (e.Button == MouseButtons.Left) {
                string linkString = GetHyperLinkPath(e.Location);
                if (!String.IsNullOrEmpty(linkString))
                {
                    MiscUtils.OpenLinkNewWindow(linkString);
                }
            }
		}

        /// <summary>
        /// Only reacts while no button is pressed. The original cursor is saved once on entering a
        /// link and restored on leaving it.
        /// </summary>
        private void gridControl_MouseMove(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.None) {
                if (String.IsNullOrEmpty(GetHyperLinkPath(e.Location))) {
                    if (this.lastCursor != null) {
                        this.Cursor = this.lastCursor;
                    }
                    this.lastCursor = null;
                } else {
                    if (this.lastCursor == null) {
                        this.lastCursor = this.Cursor;
                    }
                    this.Cursor = Cursors.Hand;
                }
            }
        }

        private void miCopy_ItemClick(object sender, ItemClickEventArgs e) {
			Copy();
		}

		private void miWordWrap_ItemClick(object sender, ItemClickEventArgs e) {
			UpdateWordWrapMode();
		}

		/// <summary>
		/// After asking the service to clear, a tick is posted through SyncInvoke so the queued
		/// removals are applied without waiting for the timer.
		/// </summary>
		private void miClear_ItemClick(object sender, ItemClickEventArgs e) {
			if (this.initialized) {
				ServiceManager.ErrorList.Clear();
				ServiceManager.SyncInvoke.BeginInvoke(new EventHandler(UpdateTimerOnTick), new object[] { null, EventArgs.Empty });
			}
		}

		private void miGotoError_ItemClick(object sender, ItemClickEventArgs e) {
			if (this.initialized) {
                ((IDefaultErrorListService)ServiceManager.ErrorList).OpenError(SelectedError);
			}
		}

		/// <summary>
		/// Item states are computed each time the menu opens, since selection and row count change
		/// between openings.
		/// </summary>
		private void contextMenu_Popup(object sender, EventArgs e) {
			miCopy.Enabled = CanCopy;
			miGotoError.Enabled = gridView.SelectedRowsCount > 0 && IsSelectErrorAvailable();
			miClear.Enabled = this.gridView.RowCount > 0;
		}

		/// <summary>
		/// The Apps key opens the context menu at the grid's top-left corner.
		/// </summary>
		private void gridControl_KeyUp(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Apps) {
				contextMenu.ShowPopup(gridControl.PointToScreen(new Point(0, 0)));
			}
		}

		/// <summary>
		/// ORs the filters of the pressed category buttons. When the active-document button is down
		/// and a document is active, the result is wrapped in parentheses and ANDed with a Moniker
		/// test, with single quotes doubled. For example, Errors and Warnings with moniker a'b give
		/// "(errors OR warnings) AND [Moniker] = 'a''b'". With no category pressed, the no-match
		/// filter is used.
		/// </summary>
		private void ToolButtonClick(object sender, ItemClickEventArgs e) {
			StringBuilder builder = new StringBuilder();
			if (btnErrors.Down) {
				builder.Append(ActiveFilterStringBase);
			}
			                    
			if (btnWarnings.Down) {
				if (builder.Length == 0) {
					builder.Append(ActiveFilterStringWarnings);
				} else {
					builder.Append(" OR ").Append(ActiveFilterStringWarnings);
				}
			}

			if (btnMessages.Down) {
				if (builder.Length == 0) {
					builder.Append(ActiveFilterStringMessages);
				} else {
					builder.Append(" OR ").Append(ActiveFilterStringMessages);
				}
			}

            IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
            if (activeDocument == null)
            {
                monikerActiveDocument = null;
            }
            else
            {
                monikerActiveDocument = activeDocument.Moniker;
            }
            
			if (btnActiveDocument.Down && monikerActiveDocument != null && builder.Length > 0) {
				builder.Insert(0, '(').Insert(builder.Length, ')').Append(" AND [")
                .Append("Moniker").Append("] = '")
                    .Append(monikerActiveDocument.Replace("'", "''"))
                        .Append('\'');
			}

			gridView.ActiveFilterString = (builder.Length == 0) ? ActiveFilterStringClear : builder.ToString();
			UpdateDisplayedItemNumberText();
		}
		#endregion

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraGrid.GridControl gridControl;
		private GridView gridView;
		/// <summary>
		/// Backing table for the grid; its column order is fixed by InitializeColumns.
		/// </summary>
		private DataTable errorsData;
		private DataSet errorsDataSet;
		private DataColumn ImageColumnName;
		private DataColumn NumberColumnName;
		private DataColumn DescriptionColumnName;
		private DataColumn LocationColumnName;
		private DataColumn LineColumnName;
		private DataColumn ColumnColumnName;
		private DataColumn ErrorColumnName;
		private DataColumn CategoryColumnName;
		private DataColumn MonikerColumnName;
		private PopupMenu contextMenu;
		private BarButtonItem miGotoError;
		private BarButtonItem miCopy;
		private BarCheckItem miWordWrap;
		private BarButtonItem miClear;
		private RepositoryItemMemoEdit memoEditDescriptionText;
		private RepositoryItemTextEdit repositoryItemTextEdit;
		private RepositoryItemImageComboBox imageEditError;
		private BarButtonItem btnWarnings;
		private BarButtonItem btnErrors;
		private BarButtonItem btnMessages;
		private BarButtonItem btnActiveDocument;
		private BarStaticItem lblDesplayedItemsCount;

		/// <summary>
		/// The view is read-only, and its filter, group and menu UI is disabled, so only the
		/// toolbar buttons change the filter. RowAutoHeight lets wrapped rows grow.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.gridControl = new DevExpress.XtraGrid.GridControl();
			this.gridView = new GridView();
			this.errorsData = new DataTable();
			this.ImageColumnName = new DataColumn();
			this.NumberColumnName = new DataColumn();
			this.DescriptionColumnName = new DataColumn();
			this.LocationColumnName = new DataColumn();
			this.LineColumnName = new DataColumn();
			this.ColumnColumnName = new DataColumn();
			this.ErrorColumnName = new DataColumn();
			this.CategoryColumnName = new DataColumn();
			this.MonikerColumnName = new DataColumn();
			this.errorsDataSet = new DataSet();
			this.contextMenu = new PopupMenu(this.components);
			this.miGotoError = new BarButtonItem();
			this.miCopy = new BarButtonItem();
			this.miWordWrap = new BarCheckItem();
			this.miClear = new BarButtonItem();
			this.btnErrors = new BarButtonItem();
			this.btnWarnings = new BarButtonItem();
			this.btnMessages = new BarButtonItem();
			this.btnActiveDocument = new BarButtonItem();
			this.lblDesplayedItemsCount = new BarStaticItem();
			((ISupportInitialize)(this.gridControl)).BeginInit();
			((ISupportInitialize)(this.gridView)).BeginInit();
			((ISupportInitialize)(this.errorsData)).BeginInit();
			((ISupportInitialize)(this.errorsDataSet)).BeginInit();
			((ISupportInitialize)(this.contextMenu)).BeginInit();
			((ISupportInitialize)(this.barAndDockingController)).BeginInit();
			((ISupportInitialize)(this.barManager)).BeginInit();
			this.SuspendLayout();
			// 
			// gridControl
			// 
			this.gridControl.Dock = DockStyle.Fill;
			this.gridControl.MainView = this.gridView;
			this.gridControl.Name = "gridControl";
			this.gridControl.TabIndex = 0;
			this.gridControl.ViewCollection.AddRange(new BaseView[] { this.gridView });
			this.gridControl.DoubleClick += new EventHandler(this.gridControl_DoubleClick);
			this.gridControl.KeyDown += new KeyEventHandler(this.gridControl_KeyDown);
			this.gridControl.KeyUp += new KeyEventHandler(this.gridControl_KeyUp);
			this.gridControl.MouseDown += new MouseEventHandler(this.gridControl_MouseDown);
			this.gridControl.MouseUp += new MouseEventHandler(this.gridControl_MouseUp);
			this.gridControl.MouseMove += new MouseEventHandler(this.gridControl_MouseMove);
			// 
			// gridView
			// 
			this.gridView.FocusRectStyle = DrawFocusRectStyle.None;
			this.gridView.GridControl = this.gridControl;
			this.gridView.Name = "gridView";
			this.gridView.OptionsBehavior.Editable = false;
			this.gridView.OptionsCustomization.AllowFilter = false;
			this.gridView.OptionsCustomization.AllowGroup = false;
			this.gridView.OptionsMenu.EnableColumnMenu = false;
			this.gridView.OptionsMenu.EnableFooterMenu = false;
			this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsView.RowAutoHeight = true;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			this.gridView.BorderStyle = BorderStyles.NoBorder;
			// 
			// errorsData
			// 
			this.errorsData.TableName = "Errors";
			// 
			// ImageColumnName
			// 
			this.ImageColumnName.DataType = typeof(object);
			this.ImageColumnName.ColumnName = "Image";
			// 
			// NumberColumnName
			// 
			this.NumberColumnName.DataType = typeof(int);
			this.NumberColumnName.ColumnName = "Number";
			// 
			// LineColumnName
			// 
			this.LineColumnName.DataType = typeof(int);
			this.LineColumnName.ColumnName = "Line";
			// 
			// ColumnColumnName
			// 
			this.ColumnColumnName.DataType = typeof(int);
			this.ColumnColumnName.ColumnName = "Column";
			// 
			// ErrorColumnName
			// 
			this.ErrorColumnName.ColumnMapping = MappingType.Element;
			this.ErrorColumnName.DataType = typeof(object);
			// 
			// CategoryColumnName
			// 
			this.CategoryColumnName.ColumnMapping = MappingType.Element;
			this.CategoryColumnName.DataType = typeof(int);
			// 
			// MonikerColumnName
			// 
			this.MonikerColumnName.DataType = typeof(string);
			this.MonikerColumnName.ColumnMapping = MappingType.Element;
			// 
			// DescriptionColumnName
			// 
			this.DescriptionColumnName.ColumnName = "Description";
			// 
			// LocationColumnName
			// 
			this.LocationColumnName.ColumnName = "Location";
			// 
			// errorsDataSet
			// 
			this.errorsDataSet.DataSetName = "ErrorsDataSet";
			this.errorsDataSet.Tables.AddRange(new DataTable[] { this.errorsData });
			// 
			// contextMenu
			// 
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Popup += new EventHandler(this.contextMenu_Popup);
			// 
			// miGotoError
			// 
			this.miGotoError.Id = -1;
			this.miGotoError.Name = "miGotoError";
			this.miGotoError.ItemClick += new ItemClickEventHandler(this.miGotoError_ItemClick);
			this.miGotoError.Caption = "&Go to Error";
			// 
			// miCopy
			// 
			this.miCopy.Id = -1;
			this.miCopy.Name = "miCopy";
			this.miCopy.ItemClick += new ItemClickEventHandler(this.miCopy_ItemClick);
			this.miCopy.Caption = "&Copy";
			// 
			// miWordWrap
			// 
			this.miWordWrap.Checked = true;
			this.miWordWrap.Id = -1;
			this.miWordWrap.Name = "miWordWrap";
			this.miWordWrap.ItemClick += new ItemClickEventHandler(this.miWordWrap_ItemClick);
			this.miWordWrap.Caption = "&Word Wrap";
			// 
			// miClear
			// 
			this.miClear.Id = -1;
			this.miClear.Name = "miClear";
			this.miClear.ItemClick += new ItemClickEventHandler(this.miClear_ItemClick);
			this.miClear.Caption = "C&lear All";
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Items.AddRange(new BarItem[] { this.btnErrors, this.btnWarnings, this.btnMessages,
				this.btnActiveDocument, this.lblDesplayedItemsCount });
			this.barManager.MaxItemId = 5;
			this.barManager.MenuAnimationType = AnimationType.None;
			// 
			// toolBar
			// 
			this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
				new LinkPersistInfo(this.btnErrors, true),
				new LinkPersistInfo(this.btnWarnings, true),
				new LinkPersistInfo(this.btnMessages, true),
				new LinkPersistInfo(this.btnActiveDocument, true),
				new LinkPersistInfo(this.lblDesplayedItemsCount, true) });
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			// 
			// btnErrors
			// 
			this.btnErrors.Id = -2;
			this.btnErrors.Name = "btnErrors";
			this.btnErrors.Manager = this.barManager;
			this.btnErrors.ButtonStyle = BarButtonStyle.Check;
			this.btnErrors.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.btnErrors.ItemClick += new ItemClickEventHandler(this.ToolButtonClick);
			this.btnErrors.Caption = "{0} Errors";
			// 
			// btnWarnings
			// 
			this.btnWarnings.Id = 4;
			this.btnWarnings.Name = "btnWarnings";
			this.btnWarnings.Manager = this.barManager;
			this.btnWarnings.ButtonStyle = BarButtonStyle.Check;
			this.btnWarnings.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.btnWarnings.ItemClick += new ItemClickEventHandler(this.ToolButtonClick);
			this.btnWarnings.Caption = "{0} Warnings";
			// 
			// btnMessages
			// 
			this.btnMessages.Id = -3;
			this.btnMessages.Name = "btnMessages";
			this.btnMessages.Manager = this.barManager;
			this.btnMessages.ButtonStyle = BarButtonStyle.Check;
			this.btnMessages.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.btnMessages.ItemClick += new ItemClickEventHandler(this.ToolButtonClick);
			this.btnMessages.Caption = "{0} Messages";
			// 
			// btnActiveDocument
			// 
			this.btnActiveDocument.Id = -4;
			this.btnActiveDocument.Name = "btnActiveDocument";
			this.btnActiveDocument.Manager = this.barManager;
			this.btnActiveDocument.ButtonStyle = BarButtonStyle.Check;
			this.btnActiveDocument.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.btnActiveDocument.ItemClick += new ItemClickEventHandler(this.ToolButtonClick);
			this.btnActiveDocument.Caption = "{0} In Active Document";
			// 
			// lblDesplayedItemsCount
			// 
			this.lblDesplayedItemsCount.Id = -5;
			this.lblDesplayedItemsCount.Name = "lblDesplayedItemsCount";
			this.lblDesplayedItemsCount.Manager = this.barManager;
			this.lblDesplayedItemsCount.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.lblDesplayedItemsCount.Caption = "{0} of {1} items displayed";
			this.lblDesplayedItemsCount.Border = BorderStyles.NoBorder;
			// 
			// ErrorListControl
			// 
			this.Controls.Add(this.gridControl);
			this.Name = "ErrorListControl";
			this.Size = new Size(771, 570);
			((ISupportInitialize)(this.gridControl)).EndInit();
			((ISupportInitialize)(this.gridView)).EndInit();
			((ISupportInitialize)(this.errorsData)).EndInit();
			((ISupportInitialize)(this.errorsDataSet)).EndInit();
			((ISupportInitialize)(this.contextMenu)).EndInit();
			((ISupportInitialize)(this.barAndDockingController)).EndInit();
			((ISupportInitialize)(this.barManager)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The context menu's check item doubles as the word-wrap setting that LoadState, SaveState
		/// and UpdateWordWrapMode read and write.
		/// </summary>
		private BarCheckItem btnWordWrap {
			get { return this.miWordWrap; }
		}
	}

}
