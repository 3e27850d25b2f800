/*
 * A WinForms control that shows a repository's revision history: a revisions grid, the chosen
 * revision's comment and changed items, and a text comparison of the focused item. Loading runs
 * through a small state machine held in _getDataPhase. SetGetDataPhase asks HistoryController for
 * revisions, then revision items, then file texts, and the controller reports back through
 * OnGetRevisionsDone, OnGetRevisionItemsDone and OnGetFilesTextDone, each of which moves the phase
 * on. One timer does two jobs: it debounces item focus changes before texts are fetched, and it
 * switches to a wait-overlay phase when a request is still running after its interval. Selection
 * changes, the Refresh button and the Refresh command restart the chain; the button and command
 * act only when the phase is Pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Drawing;
using Devart.Shell.Resources;
using Devart.Windows.Forms.Utils;

namespace Devart.SytaTor.VersionControl
{
    public class HistoryView : ScalableControl, IHistoryView, ICommandTarget, IShortcutContextProvider
    {
        /// <summary>
        /// Item collection for the operation column. Cell values arrive from the data table as
        /// bytes, while InitializeRepositoryItems stores the items' values as ChangeType, so each
        /// lookup value is converted first.
        /// </summary>
        public class ChangeTypeItemCollection : ImageComboBoxItemCollection
        {
            public ChangeTypeItemCollection(RepositoryItemImageComboBox properties)
                : base(properties)
            {
            }

            public override ImageComboBoxItem GetItem(object val)
            {
                // A boxed byte is unboxed straight to ChangeType, which the language allows only
                // when ChangeType's underlying type is byte; other values pass through unchanged.
                return base.GetItem(val is byte ? (ChangeType)val : val);
            }
        }

        /// <summary>
        /// Image combo repository item used as riOperation; overriding CreateItemCollection is what
        /// gives its Items the converting collection above.
        /// </summary>
        public class ChangeTypeRepositoryItem : RepositoryItemImageComboBox
        {
            protected override ComboBoxItemCollection CreateItemCollection()
            {
                return new ChangeTypeItemCollection(this);
            }
        }
        
        /// <summary>
        /// Raised from gvRevisions_SelectionChanged after the selection has been trimmed to at most
        /// two rows and item loading has been started.
        /// </summary>
        public event EventHandler SelectedRevisionsChanged;

        /// <summary>
        /// Each handle is set by SetGetDataPhase when its ...WithWaitControl phase begins, and is
        /// closed through Close(ref) on every other phase change.
        /// </summary>
        protected WaitOverlayControlHandle wcGetRevisions;
        protected WaitOverlayControlHandle wcGetRevisionItems;
        protected WaitOverlayControlHandle wcGetFile;

        /// <summary>
        /// Loading phases in order. Each ...WithWaitControl value follows its plain phase when the
        /// timer fires before the result arrives; it only adds a wait overlay and does not send the
        /// request again. BeforeGetTexts waits one timer interval before texts are fetched.
        /// </summary>
        private enum GetDataPhase
        {
            Pending,
            GetRevisions,
            GetRevisionsWithWaitControl,
            GetRevisionItems,
            GetRevisionItemsWithWaitControl,
            BeforeGetTexts,
            GetTexts,
            GetTextsWithWaitControl,
        }

        private HistoryController _controller;
        /// <summary>
        /// Revisions that were selected when Refresh was used. While this is non-null,
        /// OnGetRevisionsDone reselects matching rows by RevisionId instead of requesting items
        /// directly.
        /// </summary>
        private IEnumerable<IRevision> _selectedRevisions;
        private GetDataPhase _getDataPhase;
        /// <summary>
        /// The designer's timer interval (300 ms). It is restored on every phase change because the
        /// GetTexts phase raises the interval to 600.
        /// </summary>
        private int _timerInterval;

        public HistoryView()
        {
            // Controls must exist before localization and repository setup touch them, and the
            // controller must exist before SetGetDataPhase reads RaisesMessagesInThread.
            InitializeComponent();
            InitializeLocalization();
            InitializeRepositoryItems();
            _controller = new HistoryController(this);
            lbSelect.Text = SourceControlSR.HistoryView_lbSelect_Text;
            _timerInterval = timer.Interval;
            // Stops the timer and closes any overlay; no data is requested until Initialize.
            SetGetDataPhase(GetDataPhase.Pending);
        }

        #region IHistoryView Members

        public string SourceCaption
        {
            get { return textCompareHostControl.SourceCaption; }
            set { textCompareHostControl.SourceCaption = value; }
        }

        public int SourceImageIndex
        {
            get { return textCompareHostControl.SourceImageIndex; }
            set { textCompareHostControl.SourceImageIndex = value; }
        }

        public string TargetCaption
        {
            get { return textCompareHostControl.TargetCaption; }
            set { textCompareHostControl.TargetCaption = value; }
        }

        public int TargetImageIndex
        {
            get { return textCompareHostControl.TargetImageIndex; }
            set { textCompareHostControl.TargetImageIndex = value; }
        }

        public ImageDescriptor EqualityImage
        {
            get { return textCompareHostControl.EqualityImage; }
            set
            {
                textCompareHostControl.EqualityImage = value;
            }
        }

        public DataTable RevisionsDataSource
        {
            get { return (DataTable)gcRevisions.DataSource; }
            set
            {
                // Assigning the same table again does nothing, so the column setup below runs only
                // for a new source.
                if (gcRevisions.DataSource == value)
                    return;

                gcRevisions.DataSource = value;
                // ForceInitialize makes the grid build its columns from the table now, so they can
                // be looked up by name. A null source has no columns, hence the early return.
                gcRevisions.ForceInitialize();

                if (gcRevisions.DataSource == null)
                    return;

                // The revision object column is hidden from view but stays in the data, where
                // GetSelectedRevisions and SelectRevisionByModelIn read it.
                gvRevisions.Columns["ColRevisionInstance"].VisibleIndex = -1;
                gvRevisions.Columns["ColDate"].ColumnEdit = riDate;
            }
        }

        public DataTable RevisionItemsDataSource
        {
            get { return (DataTable)gcRevisionItems.DataSource; }
            set
            {
                if (gcRevisionItems.DataSource == value)
                    return;

                gcRevisionItems.DataSource = value;
                gcRevisionItems.ForceInitialize();

                if (gcRevisionItems.DataSource == null)
                    return;

                // Operation cells show an icon and text through riOperation, and they sort by
                // their displayed text rather than by the stored numeric value.
                gvRevisionItems.Columns["ColOperation"].ColumnEdit = riOperation;
                gvRevisionItems.Columns["ColOperation"].FieldName = "ColOperation";
                gvRevisionItems.Columns["ColOperation"].OptionsColumn.AllowSort = DefaultBoolean.True;
                gvRevisionItems.Columns["ColOperation"].SortMode = ColumnSortMode.DisplayText;
                gvRevisionItems.Columns["ColOperation"].SortOrder = ColumnSortOrder.Ascending;
                GridColumn colSource = gvRevisionItems.Columns["ColSource"], colTarget = gvRevisionItems.Columns["ColTarget"];
                // These columns stay as data only: CustomDrawCell reads the native operation and
                // the old path, and the focused row is handed whole to the controller.
                colSource.VisibleIndex = colTarget.VisibleIndex = gvRevisionItems.Columns["ColNativeOperation"].VisibleIndex = gvRevisionItems.Columns["ColOldPath"].VisibleIndex = -1;
                // The hidden native operation column takes the operation column's caption.
                gvRevisionItems.Columns["ColNativeOperation"].Caption = gvRevisionItems.Columns["ColOperation"].GetTextCaption();
                // The find panel searches only the path column.
                gvRevisionItems.OptionsFind.FindFilterColumns = "ColPath";
            }
        }

        public string Comment
        {
            get { return edComment.Text; }
            set { edComment.Text = value; }
        }

        protected IErrorProvider ErrorProvider
        {
            get { return _controller.ErrorProvider; }
        }

        public void Initialize(IIocContainer container, IRepositoryInfo repositoryInfo, IEnumerable<string> files = null)
        {
            // Binds the controller to the repository and the optional file list before the compare
            // host is set up.
            _controller.Initialize(repositoryInfo, files);
            textCompareHostControl.Initialize(container, scMain);
            textCompareHostControl.Mode = VersionControlCompareMode.Schema;

            // When history is not supported, every layout control is hidden except the notice
            // label. The label's row switches from auto size to 100 percent so the notice fills
            // the control. Loading is still started afterwards.
            bool isHistorySupported = VersionControlUtils.IsHistorySupported(repositoryInfo.VersionControl);
            foreach (Control control in tlpHistory.Controls)
                control.Visible = isHistorySupported;
            lbHistoryisNotSupported.Visible = !isHistorySupported;
            tlpHistory.RowStyles[tlpHistory.GetRow(lbHistoryisNotSupported)] = isHistorySupported ? new System.Windows.Forms.RowStyle() : new System.Windows.Forms.RowStyle(SizeType.Percent, 100);

            SetGetDataPhase(GetDataPhase.GetRevisions);
        }

        public void SetErrorProvider(IErrorProvider errorProvider)
        {
            _controller.SetErrorProvider(errorProvider);
        }

        public void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
        {
            edComment.BackColor = visualStyleService.GetColor(SkinColors.Window);
        }

        /// <summary>
        /// Returns the revisions of the selected rows, in GetSelectedRows order. With
        /// withFakeSelection and exactly one row selected, the row below is added too: selection
        /// {3} becomes {3, 4} when handle 4 is valid. With dates sorted newest first, that is the
        /// preceding revision. Invalid handles are skipped, so the list can be empty.
        /// </summary>
        public IEnumerable<IRevision> GetSelectedRevisions(bool withFakeSelection)
        {
            List<IRevision> revisions = new List<IRevision>();
            List<int> rows = gvRevisions.GetSelectedRows().ToList();

            if (rows.Count() == 1 & withFakeSelection)
            {
                int nextIndex = rows[0] + 1;
                if (gvRevisions.IsValidRowHandle(nextIndex)) rows.Add(nextIndex);
            }

            foreach (int index in rows)
            {
                if (gvRevisions.IsValidRowHandle(index))
                    revisions.Add((IRevision)gvRevisions.GetRowCellValue(index, "ColRevisionInstance"));
            }
            return revisions;
        }

        public void OnGetRevisionsDone(Exception exception)
        {
            // Columns exist only after a non-null source was set. Dates are sorted newest first,
            // and Id, Date and Author get fixed widths, with min and max both set to the best fit.
            if (gvRevisions.Columns.Count > 0)
            {
                gvRevisions.Columns["ColDate"].SortOrder = ColumnSortOrder.Descending;
                gvRevisions.Columns["ColId"].MaxWidth = gvRevisions.Columns["ColId"].MinWidth = gvRevisions.Columns["ColId"].GetBestWidth();
                gvRevisions.Columns["ColDate"].MaxWidth = gvRevisions.Columns["ColDate"].MinWidth = gvRevisions.Columns["ColDate"].GetBestWidth();
                gvRevisions.Columns["ColAuthor"].MaxWidth = gvRevisions.Columns["ColAuthor"].MinWidth = gvRevisions.Columns["ColAuthor"].GetBestWidth();
            }

            gvRevisions.RefreshData();

            // On failure, loading stops here.
            if (exception != null)
            {
                SetGetDataPhase(GetDataPhase.Pending);
                return;
            }

            // Without a saved selection, items are requested for whatever the grid has selected.
            // After a Refresh, the saved revisions are reselected instead; selecting rows raises
            // SelectionChanged, whose handler starts item loading.
            if (_selectedRevisions == null)
            {
                SetGetDataPhase(GetDataPhase.GetRevisionItems);
            }
            else
            {
                SetGetDataPhase(GetDataPhase.Pending);
                SelectRevisionByModelIn();
            }
        }

        public void OnGetRevisionItemsDone(Exception exception)
        {
            // A result counts only while an item request is the current phase; otherwise the phase
            // is left alone. On success the phase moves to BeforeGetTexts, so texts for the
            // focused item follow one timer interval later.
            if (
                _getDataPhase == GetDataPhase.GetRevisionItems ||
                _getDataPhase == GetDataPhase.GetRevisionItemsWithWaitControl
            )
                SetGetDataPhase(exception == null ? GetDataPhase.BeforeGetTexts : GetDataPhase.Pending);

            if (gvRevisionItems.Columns.Count > 0)
            {
                // The operation column width is fixed to the native text's best width plus 8 plus
                // the icon width. For example, 60 + 8 + 16 = 84.
                int bestWidth = gvRevisionItems.Columns["ColNativeOperation"].GetBestWidth();
                bestWidth += 8;
                bestWidth += ServiceManager.Images.ImageSize.Width;
                gvRevisionItems.Columns["ColOperation"].MaxWidth = gvRevisionItems.Columns["ColOperation"].MinWidth = bestWidth;
            }
        }

        public void CleanFilesText()
        {
            SetFilesText(string.Empty, string.Empty);
        }

        public void OnGetFilesTextDone(string sourceText, string targetText)
        {
            // Texts are applied only while a text request is current. A result that arrives after
            // the phase moved on, for example after the focus changed again, is dropped.
            if (_getDataPhase == GetDataPhase.GetTexts ||
                _getDataPhase == GetDataPhase.GetTextsWithWaitControl)
            {
                SetFilesText(sourceText, targetText);
                SetGetDataPhase(GetDataPhase.Pending);
            }
        }

        public void SetFilesText(string sourceText, string targetText)
        {
            textCompareHostControl.SetTexts(sourceText, targetText, null);
        }

        /// <summary>
        /// Without an image service, the refresh button and the operation items stay unconfigured.
        /// AddEnum adds an item for each ChangeType value. Each item gets its icon from
        /// GetChangeTypeKindResourceID and keeps its value as ChangeType for
        /// ChangeTypeItemCollection lookups.
        /// </summary>
        private void InitializeRepositoryItems()
        {
            var images = ServiceManager.Images;
            if (images == null) return;
            btRefresh.ImageList = images.ImageList;
            btRefresh.ImageIndex = images.GetImageIndex(MetroIconId.Reload_16x16);
            riOperation.SmallImages = images.ImageList;
            riOperation.Items.AddEnum<ChangeType>();
            foreach (ImageComboBoxItem item in riOperation.Items)
            {
                item.ImageIndex = GetChangeTypeKindResourceID((ChangeType)item.Value);
                item.Value = (ChangeType)item.Value;
            }
        }

        /// <summary>
        /// Add and Copied share the add icon; any value not listed throws NotSupportedException,
        /// which during setup would come out of the constructor.
        /// </summary>
        private int GetChangeTypeKindResourceID(ChangeType value)
        {
            switch (value)
            {
                case ChangeType.Add:
                case ChangeType.Copied:
                    return ServiceManager.Images.GetImageIndex(MetroIconId.Add_16x16);
                case ChangeType.Delete:
                    return ServiceManager.Images.GetImageIndex(MetroIconId.Delete_16x16);
                case ChangeType.Modify:
                    return ServiceManager.Images.GetImageIndex(MetroIconId.Change_16x16);
                case ChangeType.Rename:
                    return ServiceManager.Images.GetImageIndex(MetroIconId.Rename_16x16);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Central transition. When the controller does not raise messages in thread, every phase
        /// collapses to Pending, so no request is sent and no overlay is shown. Otherwise the timer
        /// is reset, overlays are opened or closed for the new phase, and the matching request
        /// starts. The restarted timer lets timer_Tick move to an overlay phase if the result is
        /// slow.
        /// </summary>
        private void SetGetDataPhase(GetDataPhase value)
        {
            _getDataPhase = _controller.RaisesMessagesInThread ? value : GetDataPhase.Pending;
            timer.Stop();
            timer.Interval = _timerInterval;

            if (_getDataPhase == GetDataPhase.GetRevisionsWithWaitControl)
                wcGetRevisions = WaitOverlayControl.Show(this);
            else
                WaitOverlayControl.Close(ref wcGetRevisions);

            if (_getDataPhase == GetDataPhase.GetRevisionItemsWithWaitControl)
                wcGetRevisionItems = WaitOverlayControl.Show(scRevisions.Panel2);
            else
                WaitOverlayControl.Close(ref wcGetRevisionItems);

            // The text overlay is skipped while the compare pane is collapsed.
            if (!textCompareHostControl.Collapsed && _getDataPhase == GetDataPhase.GetTextsWithWaitControl)
                wcGetFile = WaitOverlayControl.Show(scMain.Panel2);
            else
                WaitOverlayControl.Close(ref wcGetFile);

            switch (_getDataPhase)
            {
                case GetDataPhase.GetRevisions:
                    timer.Start();
                    _controller.GetRevisions();
                    break;
                case GetDataPhase.GetRevisionItems:
                    timer.Start();
                    _controller.GetRevisionItems();
                    break;
                case GetDataPhase.GetTexts:
                    {
                        // Texts get a longer 600 ms grace period before their overlay appears.
                        timer.Interval = 600;
                        timer.Start();
                        // If the focused item is the row the controller already holds, or nothing
                        // is focused, the phase goes back to Pending at once. That stops the
                        // timer, so no overlay appears and a later OnGetFilesTextDone is ignored;
                        // the controller is still called with the row.
                        DataRow selectedRow = gvRevisionItems.IsValidRowHandle(gvRevisionItems.FocusedRowHandle)
                                                  ? gvRevisionItems.GetDataRow(gvRevisionItems.FocusedRowHandle) : null;
                        bool isSelectedRowUnchanged = selectedRow == _controller.GetSelectedRevisionItemRow() || selectedRow == null;
                        _controller.GetFilesText(selectedRow);
                        if (isSelectedRowUnchanged)
                            SetGetDataPhase(GetDataPhase.Pending);
                        break;
                    }
                // Debounce: each item focus change lands here again and restarts the timer, so
                // texts are requested only after the focus has stayed put for one interval.
                case GetDataPhase.BeforeGetTexts:
                    timer.Start();
                    break;
            }
        }

        /// <summary>
        /// Keeps at most two revisions selected. If the row that triggered the change is second in
        /// the selected list, it is kept together with whichever outer entry is farther from it.
        /// With [2, 5, 9] and index 5, the distances are 3 and 4, so rows 5 and 9 stay. Otherwise
        /// the first and last entries are kept.
        /// </summary>
        private void MultiSelectCorrection(int index)
        {
            var selectedRows = new List<int>(gvRevisions.GetSelectedRows());
            if (selectedRows.Count <= 2) return;

            // Batches the clear and the reselect. If this raises SelectionChanged again, the
            // nested call returns at the count check, because two rows or fewer remain.
            gvRevisions.BeginSelection();
            try
            {

                gvRevisions.ClearSelection();
                int selectedFirst = selectedRows[0];
                int selectedLast = selectedRows[selectedRows.Count - 1];
                if (gvRevisions.IsValidRowHandle(index) && selectedRows.IndexOf(index) == 1)
                {
                    int delatFirst = Math.Abs(index - selectedFirst);
                    int deltaLast = Math.Abs(index - selectedLast);
                    gvRevisions.SelectRow(index);
                    gvRevisions.SelectRow(delatFirst > deltaLast ? selectedFirst : selectedLast);
                    return;
                }
                gvRevisions.SelectRow(selectedFirst);
                gvRevisions.SelectRow(selectedLast);
            }
            finally
            {
                gvRevisions.EndSelection();
            }
        }

        /// <summary>
        /// Matches data rows to the saved revisions by RevisionId, ignoring case, and turns data
        /// source indexes into row handles. It then selects those rows and scrolls to the first
        /// match, or to the top when none match.
        /// </summary>
        private void SelectRevisionByModelIn()
        {
            if (_selectedRevisions == null)
                return;

            List<int> rowIndexToSelect = new List<int>();
            for (int i = 0; i < RevisionsDataSource.Rows.Count; i++)
            {
                DataRow row = RevisionsDataSource.Rows[i];
                if (_selectedRevisions.FirstOrDefault(item => string.Equals(item.RevisionId, ((IRevision)row["ColRevisionInstance"]).RevisionId, StringComparison.OrdinalIgnoreCase)) != null)
                    rowIndexToSelect.Add(gvRevisions.GetRowHandle(i));
            }

            foreach (int rowIndex in rowIndexToSelect)
            {
                gvRevisions.SelectRow(rowIndex);
            }

            gvRevisions.TopRowIndex = rowIndexToSelect.Count == 0 || !gvRevisions.IsValidRowHandle(rowIndexToSelect.First()) ? 0 : rowIndexToSelect.First();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Order matters here: the selection is trimmed first, item loading starts for the trimmed
        /// result whatever the current phase, and listeners are notified last.
        /// </summary>
        private void gvRevisions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MultiSelectCorrection(e.ControllerRow);
            SetGetDataPhase(GetDataPhase.GetRevisionItems);
            EventHandler handler = SelectedRevisionsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only these four values have display text; any other value throws NotImplementedException
        /// carrying the value's name.
        /// </summary>
        private static string ConvertChangeTypeToDisplayText(ChangeType value)
        {
            switch (value)
            {
                case ChangeType.Add:
                    return SourceControlSR.ChangeTypeAddDisplayText;
                case ChangeType.Modify:
                    return SourceControlSR.ChangeTypeModifyDisplayText;
                case ChangeType.Delete:
                    return SourceControlSR.ChangeTypeRemoveDisplayText;
                case ChangeType.Rename:
                    return SourceControlSR.ChangeTypeRenameDisplayText;
                default:
                    throw new NotImplementedException(value.ToString());
            }
        }

        /// <summary>
        /// Only the display text changes; the stored values stay as they are. Operation cells show
        /// the version control's own operation text when present, otherwise the localized name.
        /// Renamed paths are shown together with the old path through the RenamedFrom format.
        /// </summary>
        private void gvRevisionItems_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            ChangeType changeType = (ChangeType)gvRevisionItems.GetRowCellValue(e.RowHandle, "ColOperation");
            string nativeChangeType;
            switch (e.Column.FieldName)
            {
                case "ColOperation":
                    nativeChangeType = gvRevisionItems.GetRowCellValue(e.RowHandle, "ColNativeOperation") as string;
                    e.DisplayText = string.IsNullOrEmpty(nativeChangeType) ? ConvertChangeTypeToDisplayText(changeType) : nativeChangeType;
                    break;
                case "ColPath":
                    if (changeType == ChangeType.Rename)
                    {
                        e.DisplayText = string.Format(CultureInfo.CurrentCulture, VersionControlSR.RenamedFrom,
                            gvRevisionItems.GetRowCellValue(e.RowHandle, "ColPath"),
                            gvRevisionItems.GetRowCellValue(e.RowHandle, "ColOldPath"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Each item focus change restarts the text debounce.
        /// </summary>
        private void gvRevisionItems_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            SetGetDataPhase(GetDataPhase.BeforeGetTexts);
        }

        /// <summary>
        /// Shared by both grids. F3 or Ctrl+F opens the find panel where the grid allows it, which
        /// in the designer setup is only gvRevisionItems. Ctrl+A is marked handled so the grid does
        /// not select all rows; |= keeps any earlier true.
        /// </summary>
        private void gv_KeyDown(object sender, KeyEventArgs e)
        {
            GridView view = (GridView)sender;
            if (view.OptionsFind.AllowFindPanel && (e.KeyCode == Keys.F3 || e.Modifiers == Keys.Control && e.KeyCode == Keys.F))
            {
                view.ShowFindPanel();
                e.Handled = true;
            }
            else
                e.Handled |= e.Modifiers == Keys.Control && e.KeyCode == Keys.A;
        }

        /// <summary>
        /// Fires when a phase outlives its interval. Request phases move to their overlay variants,
        /// which do not restart the timer, and BeforeGetTexts moves on to fetching. Any other phase
        /// is unexpected: under the Autotest feature it throws, otherwise loading resets to
        /// Pending.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            switch (_getDataPhase)
            {
                case GetDataPhase.GetRevisions:
                    SetGetDataPhase(GetDataPhase.GetRevisionsWithWaitControl);
                    break;
                case GetDataPhase.GetRevisionItems:
                    SetGetDataPhase(GetDataPhase.GetRevisionItemsWithWaitControl);
                    break;
                case GetDataPhase.GetTexts:
                    SetGetDataPhase(GetDataPhase.GetTextsWithWaitControl);
                    break;
                case GetDataPhase.BeforeGetTexts:
                    SetGetDataPhase(GetDataPhase.GetTexts);
                    break;
                default:
                    if (ServiceManager.Features.IsAvailable("Autotest"))
                        throw new NotImplementedException(_getDataPhase.ToString());
                    SetGetDataPhase(GetDataPhase.Pending);
                    break;
            }
        }

        private void btRefresh_Click(object sender, System.EventArgs e)
        {
            // Ignored while loading. The current selection is saved without the extra neighbor
            // row, so it can be restored once the reloaded revisions arrive.
            if (_getDataPhase != GetDataPhase.Pending)
                return;

            _selectedRevisions = GetSelectedRevisions(false);
            SetGetDataPhase(GetDataPhase.GetRevisions);
        }

        private void gv_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // The comment column shows only its first line. For example, a comment of Fix, then a
            // newline, then Details is shown as Fix.
            if (e.Column.FieldName == "ColComment" && !string.IsNullOrEmpty(e.DisplayText))
                e.DisplayText = new StringReader(e.DisplayText).ReadLine();
        }

        private void fgcRevisionsList_ApplyFilter(object sender, ApplyFilterEventArgs e)
        {
            // The filter box filters the revision items grid, not the revisions grid.
            FilterControlUtils.ApplyGridFilter(gvRevisionItems, e, false);
        }

        #endregion // Event Handlers

        #region ICommandTarget Members

        public string ShortcutContext
        {
            // The compare host's context is used when it has one; otherwise the fixed
            // SourceControl context applies.
            get { return textCompareHostControl.ShortcutContext ?? "SourceControl"; }
        }

        /// <summary>
        /// Find and Refresh are handled here. Refresh reports Enabled even when it does nothing
        /// because loading is in progress. Other commands go to the compare host only while it
        /// holds focus; otherwise they are Unsupported.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            switch (command.Name)
            {
                case "Find":
                    if (gvRevisionItems.OptionsFind.AllowFindPanel)
                    {
                        gvRevisionItems.ShowFindPanel();
                        return CommandStatus.Enabled;
                    }
                    break;
                case "Refresh":
                    if (_getDataPhase == GetDataPhase.Pending)
                    {
                        _selectedRevisions = GetSelectedRevisions(false);
                        SetGetDataPhase(GetDataPhase.GetRevisions);
                    }

                    return CommandStatus.Enabled;
                default:
                    if (textCompareHostControl.ContainsFocus)
                        return textCompareHostControl.InvokeCommand(command, instance);
                    else
                        break;
            }
            return CommandStatus.Unsupported;
        }

        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            throw new NotImplementedException();
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            switch (command.Name)
            {
                case "Find":
                    if (gvRevisionItems.OptionsFind.AllowFindPanel)
                    {
                        command.Visible = command.Enabled = true;
                        return CommandStatus.Enabled;
                    }
                    break;
                case "Refresh":
                    // Refresh is shown and enabled only while the phase is Pending; Find is
                    // enabled only when the items grid allows a find panel.
                    command.Enabled = command.Visible = _getDataPhase == GetDataPhase.Pending;
                    return CommandStatus.Enabled;
                default:
                    if (textCompareHostControl.ContainsFocus)
                        return textCompareHostControl.UpdateCommand(command, instance);
                    break;
            }
            return CommandStatus.Unsupported;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The controller is disposed after the designer components and before the base class,
            // for either value of disposing.
            if (_controller != null)
                _controller.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        protected TableLayoutPanel tlpHistory;
        protected LabelControl lbSelect;
        protected Devart.Shell.Controls.FilterEdit fgcRevisionsList;
        protected System.Windows.Forms.Timer timer;
        protected LabelControl lbHistoryisNotSupported;
        protected SimpleButton btRefresh;
        protected SplitContainerControl scMain;
        protected GridControl gcRevisions;
        protected GridView gvRevisions;
        protected RepositoryItemDateEdit riDate;
        protected GridControl gcRevisionItems;
        protected GridView gvRevisionItems;
        protected ChangeTypeRepositoryItem riOperation;
        protected MemoEdit edComment;
        protected CompareHostControl textCompareHostControl;
        protected SplitContainerControl scRevisions;
        protected SplitContainerControl scRevisionContent;

        /// <summary>
        /// Layout: tlpHistory has the unsupported notice in row 0; the refresh button, label and
        /// filter box in row 1; and scMain in row 2, stacking the revisions area above the compare
        /// host. The revisions area puts the revisions grid beside the comment, with the items grid
        /// below the comment.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpHistory = new System.Windows.Forms.TableLayoutPanel();
            this.scMain = new DevExpress.XtraEditors.SplitContainerControl();
            this.scRevisions = new DevExpress.XtraEditors.SplitContainerControl();
            this.gcRevisions = new DevExpress.XtraGrid.GridControl();
            this.gvRevisions = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.riDate = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.scRevisionContent = new DevExpress.XtraEditors.SplitContainerControl();
            this.edComment = new DevExpress.XtraEditors.MemoEdit();
            this.gcRevisionItems = new DevExpress.XtraGrid.GridControl();
            this.gvRevisionItems = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.riOperation = new HistoryView.ChangeTypeRepositoryItem();
            this.textCompareHostControl = new CompareHostControl();
            this.fgcRevisionsList = new Devart.Shell.Controls.FilterEdit();
            this.lbSelect = new DevExpress.XtraEditors.LabelControl();
            this.btRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.lbHistoryisNotSupported = new DevExpress.XtraEditors.LabelControl();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.tlpHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scMain)).BeginInit();
            this.scMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scRevisions)).BeginInit();
            this.scRevisions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcRevisions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRevisions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scRevisionContent)).BeginInit();
            this.scRevisionContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcRevisionItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRevisionItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riOperation)).BeginInit();
            this.SuspendLayout();
            //
            // tlpHistory
            //
            this.tlpHistory.ColumnCount = 3;
            this.tlpHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHistory.Controls.Add(this.scMain, 0, 2);
            this.tlpHistory.Controls.Add(this.fgcRevisionsList, 2, 1);
            this.tlpHistory.Controls.Add(this.lbSelect, 1, 1);
            this.tlpHistory.Controls.Add(this.btRefresh, 0, 1);
            this.tlpHistory.Controls.Add(this.lbHistoryisNotSupported, 0, 0);
            this.tlpHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpHistory.Location = new System.Drawing.Point(0, 0);
            this.tlpHistory.Margin = new System.Windows.Forms.Padding(0);
            this.tlpHistory.Name = "tlpHistory";
            this.tlpHistory.RowCount = 3;
            this.tlpHistory.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHistory.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHistory.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpHistory.Size = new System.Drawing.Size(458, 451);
            this.tlpHistory.TabIndex = 0;
            //
            // scMain
            //
            this.tlpHistory.SetColumnSpan(this.scMain, 3);
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.Horizontal = false;
            this.scMain.Location = new System.Drawing.Point(0, 47);
            this.scMain.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.scMain.Name = "scMain";
            //
            // scMain.Panel1
            //
            this.scMain.Panel1.Controls.Add(this.scRevisions);
            //
            // scMain.Panel2
            //
            this.scMain.Panel2.Controls.Add(this.textCompareHostControl);
            this.scMain.Size = new System.Drawing.Size(458, 404);
            this.scMain.SplitterPosition = 184;
            this.scMain.TabIndex = 4;
            //
            // scRevisions
            //
            this.scRevisions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scRevisions.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.scRevisions.Location = new System.Drawing.Point(0, 0);
            this.scRevisions.Name = "scRevisions";
            //
            // scRevisions.Panel1
            //
            this.scRevisions.Panel1.Controls.Add(this.gcRevisions);
            //
            // scRevisions.Panel2
            //
            this.scRevisions.Panel2.Controls.Add(this.scRevisionContent);
            this.scRevisions.Size = new System.Drawing.Size(458, 184);
            this.scRevisions.SplitterPosition = 227;
            this.scRevisions.TabIndex = 0;
            //
            // gcRevisions
            //
            this.gcRevisions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcRevisions.Location = new System.Drawing.Point(0, 0);
            this.gcRevisions.MainView = this.gvRevisions;
            this.gcRevisions.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.gcRevisions.Name = "gcRevisions";
            this.gcRevisions.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riDate});
            this.gcRevisions.Size = new System.Drawing.Size(227, 184);
            this.gcRevisions.TabIndex = 0;
            this.gcRevisions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvRevisions});
            //
            // gvRevisions
            //
            this.gvRevisions.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gvRevisions.GridControl = this.gcRevisions;
            this.gvRevisions.Name = "gvRevisions";
            this.gvRevisions.OptionsBehavior.Editable = false;
            this.gvRevisions.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDownFocused;
            this.gvRevisions.OptionsBehavior.ReadOnly = true;
            this.gvRevisions.OptionsCustomization.AllowColumnMoving = false;
            this.gvRevisions.OptionsCustomization.AllowFilter = false;
            this.gvRevisions.OptionsCustomization.AllowGroup = false;
            this.gvRevisions.OptionsCustomization.AllowSort = false;
            this.gvRevisions.OptionsFind.AllowFindPanel = false;
            this.gvRevisions.OptionsMenu.EnableColumnMenu = false;
            this.gvRevisions.OptionsMenu.EnableFooterMenu = false;
            this.gvRevisions.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvRevisions.OptionsNavigation.UseTabKey = false;
            this.gvRevisions.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvRevisions.OptionsSelection.MultiSelect = true;
            this.gvRevisions.OptionsView.RowAutoHeight = true;
            this.gvRevisions.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvRevisions.OptionsView.ShowGroupPanel = false;
            this.gvRevisions.OptionsView.ShowIndicator = false;
            this.gvRevisions.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gvRevisions_SelectionChanged);
            this.gvRevisions.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gv_CustomColumnDisplayText);
            this.gvRevisions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gv_KeyDown);
            //
            // riDate
            //
            this.riDate.AllowDropDownWhenReadOnly = DevExpress.Utils.DefaultBoolean.False;
            this.riDate.Mask.EditMask = "G";
            this.riDate.Name = "riDate";
            //
            // scRevisionContent
            //
            this.scRevisionContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scRevisionContent.Horizontal = false;
            this.scRevisionContent.Location = new System.Drawing.Point(0, 0);
            this.scRevisionContent.Name = "scRevisionContent";
            //
            // scRevisionContent.Panel1
            //
            this.scRevisionContent.Panel1.Controls.Add(this.edComment);
            //
            // scRevisionContent.Panel2
            //
            this.scRevisionContent.Panel2.Controls.Add(this.gcRevisionItems);
            this.scRevisionContent.Size = new System.Drawing.Size(226, 184);
            this.scRevisionContent.SplitterPosition = 66;
            this.scRevisionContent.TabIndex = 2;
            //
            // edComment
            //
            this.edComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edComment.Location = new System.Drawing.Point(0, 0);
            this.edComment.Margin = new System.Windows.Forms.Padding(0);
            this.edComment.Name = "edComment";
            this.edComment.Properties.ReadOnly = true;
            this.edComment.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.edComment.Size = new System.Drawing.Size(226, 66);
            this.edComment.TabIndex = 1;
            this.edComment.UseOptimizedRendering = true;
            //
            // gcRevisionItems
            //
            this.gcRevisionItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcRevisionItems.Location = new System.Drawing.Point(0, 0);
            this.gcRevisionItems.MainView = this.gvRevisionItems;
            this.gcRevisionItems.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.gcRevisionItems.Name = "gcRevisionItems";
            this.gcRevisionItems.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riOperation});
            this.gcRevisionItems.Size = new System.Drawing.Size(226, 113);
            this.gcRevisionItems.TabIndex = 0;
            this.gcRevisionItems.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvRevisionItems});
            //
            // gvRevisionItems
            //
            this.gvRevisionItems.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gvRevisionItems.GridControl = this.gcRevisionItems;
            this.gvRevisionItems.Name = "gvRevisionItems";
            this.gvRevisionItems.OptionsBehavior.Editable = false;
            this.gvRevisionItems.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDownFocused;
            this.gvRevisionItems.OptionsBehavior.ReadOnly = true;
            this.gvRevisionItems.OptionsCustomization.AllowColumnMoving = false;
            this.gvRevisionItems.OptionsCustomization.AllowFilter = false;
            this.gvRevisionItems.OptionsCustomization.AllowGroup = false;
            this.gvRevisionItems.OptionsFind.ShowFindButton = false;
            this.gvRevisionItems.OptionsMenu.EnableColumnMenu = false;
            this.gvRevisionItems.OptionsMenu.EnableFooterMenu = false;
            this.gvRevisionItems.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvRevisionItems.OptionsNavigation.UseTabKey = false;
            this.gvRevisionItems.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvRevisionItems.OptionsView.RowAutoHeight = true;
            this.gvRevisionItems.OptionsView.ShowGroupPanel = false;
            this.gvRevisionItems.OptionsView.ShowIndicator = false;
            this.gvRevisionItems.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gvRevisionItems_CustomDrawCell);
            this.gvRevisionItems.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvRevisionItems_FocusedRowChanged);
            this.gvRevisionItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gv_KeyDown);
            //
            // riOperation
            //
            this.riOperation.Name = "riOperation";
            //
            // textCompareHostControl
            //
            this.textCompareHostControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textCompareHostControl.Location = new System.Drawing.Point(0, 0);
            this.textCompareHostControl.Margin = new System.Windows.Forms.Padding(0);
            this.textCompareHostControl.Name = "textCompareHostControl";
            this.textCompareHostControl.Size = new System.Drawing.Size(458, 215);
            this.textCompareHostControl.TabIndex = 0;
            //
            // fgcRevisionsList
            //
            this.fgcRevisionsList.Location = new System.Drawing.Point(278, 21);
            this.fgcRevisionsList.Margin = new System.Windows.Forms.Padding(8, 1, 0, 0);
            this.fgcRevisionsList.Name = "fgcRevisionsList";
            this.fgcRevisionsList.ShowCount = true;
            this.fgcRevisionsList.Size = new System.Drawing.Size(180, 20);
            this.fgcRevisionsList.TabIndex = 3;
            this.fgcRevisionsList.ApplyFilter += new System.EventHandler<Devart.Shell.Controls.ApplyFilterEventArgs>(this.fgcRevisionsList_ApplyFilter);
            //
            // lbSelect
            //
            this.lbSelect.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbSelect.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbSelect.Location = new System.Drawing.Point(88, 20);
            this.lbSelect.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.lbSelect.Name = "lbSelect";
            this.lbSelect.Size = new System.Drawing.Size(182, 23);
            this.lbSelect.TabIndex = 2;
            //
            // btRefresh
            //
            this.btRefresh.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btRefresh.Location = new System.Drawing.Point(0, 20);
            this.btRefresh.Margin = new System.Windows.Forms.Padding(0);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new System.Drawing.Size(80, 23);
            this.btRefresh.TabIndex = 1;
            this.btRefresh.Text = "Refresh";
            this.btRefresh.ToolTip = "Refresh";
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            //
            // lbHistoryisNotSupported
            //
            this.lbHistoryisNotSupported.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lbHistoryisNotSupported.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lbHistoryisNotSupported.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.tlpHistory.SetColumnSpan(this.lbHistoryisNotSupported, 3);
            this.lbHistoryisNotSupported.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbHistoryisNotSupported.Location = new System.Drawing.Point(0, 0);
            this.lbHistoryisNotSupported.Margin = new System.Windows.Forms.Padding(0);
            this.lbHistoryisNotSupported.Name = "lbHistoryisNotSupported";
            this.lbHistoryisNotSupported.Size = new System.Drawing.Size(458, 20);
            this.lbHistoryisNotSupported.TabIndex = 0;
            this.lbHistoryisNotSupported.Text = "Current Version Control System does not support changes history";
            this.lbHistoryisNotSupported.Visible = false;
            //
            // timer
            //
            this.timer.Interval = 300;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            //
            // HistoryView
            //
            this.Controls.Add(this.tlpHistory);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HistoryView";
            this.Size = new System.Drawing.Size(458, 451);
            this.tlpHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scMain)).EndInit();
            this.scMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scRevisions)).EndInit();
            this.scRevisions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcRevisions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRevisions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scRevisionContent)).EndInit();
            this.scRevisionContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edComment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcRevisionItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRevisionItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riOperation)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Replaces the designer's literal texts with localized resources, so it must run after
        /// InitializeComponent.
        /// </summary>
        private void InitializeLocalization()
        {
            btRefresh.Text = VersionControlRes.HistoryView_btRefresh_Text;
            btRefresh.ToolTip = VersionControlRes.HistoryView_btRefresh_ToolTip;
            lbHistoryisNotSupported.Text = VersionControlRes.HistoryView_lbHistoryisNotSupported_Text;
        }
    }
}
