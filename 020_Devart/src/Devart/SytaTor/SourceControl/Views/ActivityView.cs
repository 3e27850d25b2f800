/*
 * Shows a source-control activity panel with three collapsible sections above a text comparer:
 * conflicts, incoming changes to get, and local changes to commit. User actions go to an
 * ActivityPresenter, which owns the three lists bound to the grids. Each list's ListChanged
 * handler shows or hides its section, fits its columns and height, and retitles its header
 * checkbox. A refresh needs BeginRefresh, DoRefresh and EndRefresh in that order: the first saves
 * the selected row and pauses each grid, and the last rebuilds type combos, sections, filters,
 * selection and the empty-state label. The inner DispatcherHelper moves keyboard focus and
 * scrolling across the headers and grids as one vertical sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.SourceControl.Presenters;
using Devart.SytaTor.SourceControl.Utils;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using CheckState = System.Windows.Forms.CheckState;
using UIUtils = Devart.SytaTor.VersionControl.UIUtils;

namespace Devart.SytaTor.SourceControl.Views
{
    /// <summary>
    /// Serves as the presenter's ISourceControlView and as an ICommandTarget. Shell commands go to
    /// the embedded text comparer while it holds focus, and to the presenter otherwise.
    /// </summary>
    internal class ActivityView : ScalableControl, ISourceControlView, ICommandTarget
    {
        /// <summary>
        /// Created in the constructor with this view as its target, so the presenter exists before
        /// any control is built or bound.
        /// </summary>
        private Presenters.ActivityPresenter presenter;
        /// <summary>
        /// Gives access to Model.Link.RepositoryInfo, which decides TFS-only, comment and history
        /// features.
        /// </summary>
        private Presenters.DocumentViewPresenter documentPresenter;
        /// <summary>
        /// Set by OnDefaultStyleChanged and used only to paint the resize grip of the comment box.
        /// </summary>
        private Color borderColor;

        /// <summary>
        /// Filled by PrepareSelectionCache before the lists are rebuilt, and read back by
        /// SetSelectedRow afterwards so the same grid and row handle can be reselected.
        /// </summary>
        private SelectedRowCache selectedRowCache;

        /// <summary>
        /// One helper per grid. It keeps the grid's filter across a refresh and makes Space act on
        /// the check column.
        /// </summary>
        private CheckColumnHelper checkColumnHelperCommit;
        private CheckColumnHelper checkColumnHelperGetLatest;
        private CheckColumnHelper checkColumnHelperConflict;

        /// <summary>
        /// Side in pixels of the comment box's grip square, and of the bottom-right zone where the
        /// resize cursor appears.
        /// </summary>
        private int borderSize = 8;

        /// <summary>
        /// The order matters here: InitializeComponent builds the controls, SetText replaces their
        /// captions with localized strings, and only then are sizes measured and captions copied
        /// between columns.
        /// </summary>
        public ActivityView(Presenters.DocumentViewPresenter documentViewPresenter)
        {
            presenter = new Presenters.ActivityPresenter(this, documentViewPresenter);
            documentPresenter = documentViewPresenter;

            InitializeComponent();
            SetText();
            // Measured after SetText, so the button fits its localized caption.
            tfsAssociateTaskDropDownButton.Size = tfsAssociateTaskDropDownButton.CalcBestSize();

            // The work-item button is shown and initialized only for TFS repositories, and
            // CommitComplited re-initializes it under the same test.
            tfsAssociateTaskDropDownButton.Visible = documentPresenter.Model.Link.RepositoryInfo.VersionControl == VersionControlType.Tfs;
            if (tfsAssociateTaskDropDownButton.Visible)
                tfsAssociateTaskDropDownButton.Initialize(documentPresenter.Model);

            edComment.Properties.NullValuePrompt = SourceControlSR.EnterCommentString;
            scrollableControl.AlwaysScrollActiveControlIntoView = false;

            edComment.Visible = VersionControlUtils.IsCommentSupported(documentPresenter.Model.Link.RepositoryInfo);
            barButtonItemHistory.Visibility = VersionControlUtils.IsHistorySupported(documentPresenter.Model.Link.RepositoryInfo.VersionControl) ? BarItemVisibility.Always : BarItemVisibility.Never;

            // btnCollapsePanelClick reads the Tag to find what to toggle, so collapsing hides only
            // the grid and leaves the section header visible.
            btnCollapseConflict.Tag = gridConflict;
            btnCollapseGetLatest.Tag = gridGetLatest;
            btnCollapseCommit.Tag = gridCommit;

            // Images are optional. Without an image service the buttons get no icons, and the
            // change-type combos get no items, so those columns have no icon to show.
            if (ServiceManager.Images != null)
            {
                btnGetLatest.ImageList = btnCommit.ImageList = btnTakeTheirs.ImageList = btnMerge.ImageList = btnUndo.ImageList = btnTakeMine.ImageList = ServiceManager.Images.ImageList;
                btnGetLatest.ImageIndex = ServiceManager.Images.GetImageIndex(2704);
                btnCommit.ImageIndex = ServiceManager.Images.GetImageIndex(2703);
                btnUndo.ImageIndex = ServiceManager.Images.GetImageIndex(9);
                btnTakeMine.ImageIndex = ServiceManager.Images.GetImageIndex(2711);
                btnTakeTheirs.ImageIndex = ServiceManager.Images.GetImageIndex(2712);
                btnMerge.ImageIndex = ServiceManager.Images.GetImageIndex(2707);

                repositoryCommitChangeType.SmallImages = ServiceManager.Images.ImageList;
                // Each item uses the display text as both description and value, so a row's
                // ChangeType must equal one of these strings to get its icon.
                repositoryCommitChangeType.Items.AddRange(new[] {
					new ImageComboBoxItem(SourceControlSR.ChangeTypeAddDisplayText, SourceControlSR.ChangeTypeAddDisplayText, ServiceManager.Images.GetImageIndex(2708, SkinColors.Background16)),
					new ImageComboBoxItem(SourceControlSR.ChangeTypeRemoveDisplayText, SourceControlSR.ChangeTypeRemoveDisplayText, ServiceManager.Images.GetImageIndex(2709, SkinColors.Background16)),
					new ImageComboBoxItem(SourceControlSR.ChangeTypeModifyDisplayText, SourceControlSR.ChangeTypeModifyDisplayText, ServiceManager.Images.GetImageIndex(2710, SkinColors.Background16))
				});

                repositoryGetLatestChangeType.SmallImages = ServiceManager.Images.ImageList;
                repositoryGetLatestChangeType.Items.AddRange(new[] {
					new ImageComboBoxItem(SourceControlSR.ChangeTypeAddDisplayText, SourceControlSR.ChangeTypeAddDisplayText, ServiceManager.Images.GetImageIndex(2708, SkinColors.Background16)),
					new ImageComboBoxItem(SourceControlSR.ChangeTypeRemoveDisplayText, SourceControlSR.ChangeTypeRemoveDisplayText, ServiceManager.Images.GetImageIndex(2709, SkinColors.Background16)),
					new ImageComboBoxItem(SourceControlSR.ChangeTypeModifyDisplayText, SourceControlSR.ChangeTypeModifyDisplayText, ServiceManager.Images.GetImageIndex(2710, SkinColors.Background16))
				});

                repositoryConflictChangeType.SmallImages = ServiceManager.Images.ImageList;
                repositoryConflictChangeType.Items.Add(new ImageComboBoxItem(SourceControlSR.ChangeTypeConflictDisplayText, SourceControlSR.ChangeTypeConflictDisplayText, ServiceManager.Images.GetImageIndex(21, SkinColors.Background16)));

                // Only the image list is set here; UpdateImageCombobox fills the type combos'
                // items on every EndRefresh from the types actually present.
                repositoryCommitType.SmallImages = repositoryGetLatestType.SmallImages = repositoryConflictType.SmallImages = ServiceManager.Images.ImageList;

                barManager.Images = ServiceManager.Images.ImageList;
                barButtonItemHistory.ImageIndex = ServiceManager.Images.GetImageIndex(2705);
                barButtonItemRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
                barButtonItemSettings.ImageIndex = ServiceManager.Images.GetImageIndex(18);
                barButtonItemCollapseAll.ImageIndex = ServiceManager.Images.GetImageIndex(67);
                barButtonItemExpandAll.ImageIndex = ServiceManager.Images.GetImageIndex(66);
            }

            // The comparer is created for the container's database language and hosted in the
            // lower panel of splitContainer.
            EditorControl = UIUtils.CreateTextComparerControl(this.presenter.Container.ResolveDbLanguage());
            textCompareHost.Initialize(EditorControl, splitContainer);

            // Each grid is bound to a presenter list, and its ListChanged handler is attached so
            // the section's visibility follows its content. The FieldName values set next replace
            // the ones set in InitializeComponent.
            gridCommit.DataSource = presenter.CommitList;
            presenter.CommitList.ListChanged += commitListChangedHandler;
            colCommitCheck.FieldName = CommitItemViewModel.CheckedProperty;
            colCommitName.FieldName = CommitItemViewModel.ObjectNameProperty;
            colCommitOwner.FieldName = CommitItemViewModel.OwnerProperty;
            colCommitType.FieldName = CommitItemViewModel.TypeProperty;
            colCommitChangeType.FieldName = CommitItemViewModel.ChangeTypeProperty;

            gridGetLatest.DataSource = presenter.GetLatestList;
            presenter.GetLatestList.ListChanged += getLatestListChangedHandler;
            colGetLatestCheck.FieldName = GetLatestItemViewModel.CheckedProperty;
            colGetLatestName.FieldName = GetLatestItemViewModel.ObjectNameProperty;
            colGetLatestOwner.FieldName = GetLatestItemViewModel.OwnerProperty;
            colGetLatestType.FieldName = GetLatestItemViewModel.TypeProperty;
            colGetLatestChangeType.FieldName = GetLatestItemViewModel.ChangeTypeProperty;

            gridConflict.DataSource = presenter.ConflictList;
            presenter.ConflictList.ListChanged += conflictListChangedHandler;
            colConflictCheck.FieldName = ConflictItemViewModel.CheckedProperty;
            colConflictName.FieldName = ConflictItemViewModel.ObjectNameProperty;
            colConflictType.FieldName = ConflictItemViewModel.TypeProperty;
            colConflictChangeType.FieldName = ConflictItemViewModel.ChangeTypeProperty;
            colConflictOwner.FieldName = ConflictItemViewModel.OwnerProperty;

            // The check columns must be marked before the CheckColumnHelper instances are created,
            // because each helper's constructor looks them up with IsCheckColumn.
            gridViewGetLatest.AddCheckColumn(colGetLatestCheck);
            gridViewCommit.AddCheckColumn(colCommitCheck);
            gridViewConflict.AddCheckColumn(colConflictCheck);

            // The conflict columns got localized captions in SetText, and the other two grids
            // reuse them here.
            colCommitChangeType.Caption = colGetLatestChangeType.Caption = colConflictChangeType.Caption;
            colCommitType.Caption = colGetLatestType.Caption = colConflictType.Caption;

            checkColumnHelperCommit = new CheckColumnHelper(gridViewCommit);
            checkColumnHelperGetLatest = new CheckColumnHelper(gridViewGetLatest);
            checkColumnHelperConflict = new CheckColumnHelper(gridViewConflict);

			// Registration order, conflicts then get-latest then commit, matches the top-to-bottom
			// layout and sets the Up/Down focus order.
			var dispatcher = new DispatcherHelper(scrollableControl);
            dispatcher.TryAddToGroup(tlpConflictHeader, chkIncludeAllConflict, gridConflict);
            dispatcher.TryAddToGroup(tlpGetLatestHeader, chkIncludeAllGetLatest, gridGetLatest);
            dispatcher.TryAddToGroup(tlpCommitHeader, chkIncludeAllCommit, gridCommit);

            if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0) // we increase width for complete words in the group panels in ru
            {
                // With large system fonts the buttons get 10 extra pixels instead of 30.
                if (WinUtils.SystemHasLargeFonts)
                {
                    btnCommit.Width += 10;
                    btnGetLatest.Width += 10;
                    btnTakeMine.Width += 10;
                    btnTakeTheirs.Width += 10;
                    btnMerge.Width += 10;
                }
                else
                {
                    btnCommit.Width += 30;
                    btnGetLatest.Width += 30;
                    btnTakeMine.Width += 30;
                    btnTakeTheirs.Width += 30;
                    btnMerge.Width += 30;
                }
            }
        }

        #region Public methods and properties

        public string Comment
        {
            get { return edComment.Text; }
            set { edComment.Text = value; }
        }

        /// <summary>
        /// The setter gives all three buttons one value, so the getter reads btnCommit alone.
        /// </summary>
        public bool ButtonsEnabled
        {
            set { btnCommit.Enabled = btnGetLatest.Enabled = btnUndo.Enabled = value; }
            get { return btnCommit.Enabled; }
        }

        /// <summary>
        /// Returns the host of the text comparer.
        /// </summary>
        public TextCompareHostControl TextCompareHost
        {
            get { return textCompareHost; }
        }

        public Presenters.ActivityPresenter Presenter
        {
            get { return presenter; }
        }

		/// <summary>
		/// Assigned once in the constructor. It is cast to Control for focus tests, so the object
		/// returned by CreateTextComparerControl must also be a Control.
		/// </summary>
		private ITextCompareControl EditorControl { get; set; }

        /// <summary>
        /// Returns "TextEditor" whenever focus is anywhere inside the comparer; otherwise it defers
        /// to the presenter.
        /// </summary>
        public string ShortcutContext
        {
            get
            {
                if (((Control)EditorControl).ContainsFocus)
                    return "TextEditor";

                return presenter.ShortcutContext;
            }
        }

        /// <summary>
        /// The selection must be cached first, because each helper's BeginRefresh clears its grid's
        /// selection.
        /// </summary>
        public void BeginRefresh()
        {
            PrepareSelectionCache();
            checkColumnHelperCommit.BeginRefresh();
            checkColumnHelperGetLatest.BeginRefresh();
            checkColumnHelperConflict.BeginRefresh();
        }

        /// <summary>
        /// Runs between BeginRefresh and EndRefresh. ListChanged events raised by the presenter at
        /// this point reach grids whose data updates are paused.
        /// </summary>
        public void DoRefresh()
        {
            presenter.Refresh();
        }

        /// <summary>
        /// The types from all three grids are merged into one set, so every type combo can show any
        /// type. For example, tables among the commits and views among the incoming changes give
        /// both combos both entries.
        /// </summary>
        public void EndRefresh()
        {
            HashSet<string> types = new HashSet<string>();

            UpdateItemTypes(types, gridViewGetLatest);
            UpdateItemTypes(types, gridViewCommit);
            UpdateItemTypes(types, gridViewConflict);
            UpdateImageCombobox(types, repositoryGetLatestType);
            UpdateImageCombobox(types, repositoryCommitType);
            UpdateImageCombobox(types, repositoryConflictType);

            // The handlers are called directly with a Reset event, so visibility, column widths,
            // heights and titles match the final lists even if a list raised no event during the
            // refresh.
            conflictListChangedHandler(gridConflict.DataSource, new ListChangedEventArgs(ListChangedType.Reset, 0));
            commitListChangedHandler(gridCommit.DataSource, new ListChangedEventArgs(ListChangedType.Reset, 0));
            getLatestListChangedHandler(gridGetLatest.DataSource, new ListChangedEventArgs(ListChangedType.Reset, 0));

            // The data updates resume and each saved filter is restored only after the section
            // layouts above have been recomputed.
            checkColumnHelperCommit.EndRefresh();
            checkColumnHelperGetLatest.EndRefresh();
            checkColumnHelperConflict.EndRefresh();

            // The presenter's three selection caches are unlocked after the grids are rebuilt and
            // before SetSelectedRow notifies the presenter of the focused row.
            presenter.CommitSelectionCache.Locked = presenter.GetLatestSelectionCache.Locked = presenter.ConflictSelectionCache.Locked = false;
            SetSelectedRow();
            // This runs last, so the empty-state label is chosen from the final list counts.
            UpdateContentLayout();
        }

        public void ActivateComment()
        {
            edComment.Focus();
        }

        /// <summary>
        /// Re-initializes the TFS work-item button from the model after a commit; other
        /// version-control types are left untouched.
        /// </summary>
        public void CommitComplited()
        {
            if (documentPresenter.Model.Link.RepositoryInfo.VersionControl == VersionControlType.Tfs)
                tfsAssociateTaskDropDownButton.Initialize(documentPresenter.Model);
        }

        /// <summary>
        /// Applies the current skin to the panel and its sections. Each header's colour box gets
        /// its own colour: one for commits, one for incoming changes and one for conflicts.
        /// </summary>
        public void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
        {
            borderColor = visualStyleService.GetColor(SkinColors.Border);
            textCompareHost.BackColor = visualStyleService.GetColor(SkinColors.Background);
            tlpContent.BackColor = splitContainer.BackColor = splitContainer.Panel1.BackColor = splitContainer.Panel2.BackColor = visualStyleService.GetColor(SkinColors.Background);
            scrollableControl.ForeColor = tlpContent.ForeColor = splitContainer.Panel1.ForeColor = splitContainer.Panel2.ForeColor = visualStyleService.GetColor(SkinColors.TextOnEditors);
            scrollableControl.BackColor = tlpGetLatest.BackColor = tlpCommit.BackColor = tlpConflict.BackColor = visualStyleService.GetColor(SkinColors.Background16);
            tlpConflictHeader.ForeColor = tlpCommitHeader.ForeColor = tlpGetLatestHeader.ForeColor = btnTakeMine.ForeColor = btnTakeTheirs.ForeColor = visualStyleService.GetColor(SkinColors.TextNormal);
            tlpGetLatestHeader.BackColor = tlpCommitHeader.BackColor = tlpConflictHeader.BackColor = visualStyleService.GetColor(SkinColors.SelectionBack);
            pnCommitHeaderColorBox.BackColor = visualStyleService.GetColor(SkinColors.BorderDiff);
            pnGetLatestHeaderColorBox.BackColor = visualStyleService.GetColor(SkinColors.BorderTransparent);
            pnConflictHeaderColorBox.BackColor = visualStyleService.GetColor(SkinColors.BorderConflicts);
        }

        #endregion

        /// <summary>
        /// The label is re-centred only while visible; UpdateContentLayout centres it again
        /// whenever it is shown.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (lbNoObjects.Visible)
            {
                UpdateLabelPosition();
            }
            base.OnResize(e);
        }


		/// <summary>
		/// A WM_CONTEXTMENU whose position is -1 comes from the keyboard (the menu key or
		/// Shift+F10), not from the mouse. When a section header holds focus, the header menu opens
		/// at that header's top-left corner and the message is consumed. Everything else goes to
		/// the base handler.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_CONTEXTMENU = 0x007B;
			if (m.Msg == WM_CONTEXTMENU)
			{
				// Only the low 32 bits are compared, so a large 64-bit LParam cannot overflow.
				if (unchecked((int)m.LParam.ToInt64()) == -1)
				{
					if (tlpCommitHeader.ContainsFocus)
					{
						popupMenuGridHeader.ShowPopup(tlpCommitHeader.PointToScreen(Point.Empty));
						return;
					}
					if (tlpGetLatestHeader.ContainsFocus)
					{
						popupMenuGridHeader.ShowPopup(tlpGetLatestHeader.PointToScreen(Point.Empty));
						return;
					}
					if (tlpConflictHeader.ContainsFocus)
					{
						popupMenuGridHeader.ShowPopup(tlpConflictHeader.PointToScreen(Point.Empty));
						return;
					}
				}
			}
			base.WndProc(ref m);
		}

		#region Private methods

		/// <summary>
		/// Records the first selected row of the first grid that has a selection, checking commit,
		/// then get-latest, then conflicts. For example, with nothing selected in commits and rows
		/// 3 and 5 selected in get-latest, the cache holds gridGetLatest and the first entry
		/// GetSelectedRows returns. With no selection anywhere the cache becomes Empty.
		/// </summary>
		private void PrepareSelectionCache()
		{
			GridControl gridControl = null;

			if (gridViewCommit.SelectedRowsCount > 0)
			{
				gridControl = gridCommit;
			}
			else if (gridViewGetLatest.SelectedRowsCount > 0)
			{
				gridControl = gridGetLatest;
			}
			else if (gridViewConflict.SelectedRowsCount > 0)
			{
				gridControl = gridConflict;
			}
			if (gridControl == null)
			{
				selectedRowCache = SelectedRowCache.Empty;
			}
			else
			{
				selectedRowCache = new SelectedRowCache
				{
					Grid = gridControl,
					SelectedRow = ((CheckColumnGridView) gridControl.MainView).GetSelectedRows()[0]
				};
			}
		}

		/// <summary>
		/// With an empty cache it falls back to the first visible section from the top (conflicts,
		/// get-latest, commit) and picks that grid's row for visible index 0. If the cached grid
		/// now has no data rows, the cache is cleared and the method calls itself once; the second
		/// call always takes the empty branch, so the recursion ends. The chosen row is selected,
		/// focused and reported to the presenter as a data-source index.
		/// </summary>
		private void SetSelectedRow()
		{
			CheckColumnGridView gridView = null;
			if (selectedRowCache.IsEmpty)
			{
				if (tlpConflict.Visible)
					gridView = gridViewConflict;
				else if (tlpGetLatest.Visible)
					gridView = gridViewGetLatest;
				else if (tlpCommit.Visible)
					gridView = gridViewCommit;
			}
			else
			{
				gridView = (CheckColumnGridView)selectedRowCache.Grid.MainView;
				if (gridView.DataRowCount == 0)
				{
					selectedRowCache = SelectedRowCache.Empty;
					SetSelectedRow();
					return;
				}
			}
			if (gridView != null)
			{
				int rowHandle = selectedRowCache.IsEmpty ? gridView.GetRowHandle(0) : selectedRowCache.SelectedRow;

				gridView.SelectRow(rowHandle);
				gridView.FocusedRowHandle = rowHandle;
				presenter.SelectedRowChanged((IList) gridView.DataSource, gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle));
			}
		}

		/// <summary>
		/// The two fixed columns are briefly unlocked so BestFit can resize them, then locked again
		/// so the user cannot resize them. Callers pass the change-type, type and owner columns in
		/// that order, so the owner column is best-fitted but stays resizable.
		/// </summary>
		private static void AutoWidthColumns(GridColumn gridColumnType, GridColumn gridColumnTypeIcon, GridColumn gridColumnName)
		{
			gridColumnType.OptionsColumn.AllowSize = true;
			gridColumnType.OptionsColumn.FixedWidth = false;
			gridColumnTypeIcon.OptionsColumn.AllowSize = true;
			gridColumnTypeIcon.OptionsColumn.FixedWidth = false;
			gridColumnType.BestFit();
			gridColumnTypeIcon.BestFit();
			gridColumnName.BestFit();
			gridColumnType.OptionsColumn.AllowSize = false;
			gridColumnType.OptionsColumn.FixedWidth = true;
			gridColumnTypeIcon.OptionsColumn.AllowSize = false;
			gridColumnTypeIcon.OptionsColumn.FixedWidth = true;
		}

		/// <summary>
		/// Adds the Type of every row in the grid's data source, filtered or not, to the shared
		/// set; the HashSet drops repeats.
		/// </summary>
		private static void UpdateItemTypes(HashSet<string> types, CheckColumnGridView gridView)
		{
			foreach (ISourceControlItemViewModel item in (IList)gridView.DataSource)
			{
				types.Add(item.Type);
			}
		}

		/// <summary>
		/// Rebuilds the combo from scratch, with the raw type string as each item's value, a
		/// resource string as its text and a type-specific icon. Clearing first also drops any item
		/// added in InitializeComponent. BeginUpdate and EndUpdate batch the changes into one
		/// update.
		/// </summary>
		private static void UpdateImageCombobox(HashSet<string> types, RepositoryItemImageComboBox imageComboBox)
		{
			imageComboBox.BeginUpdate();
			imageComboBox.Items.Clear();
			foreach (string itemType in types)
			{
				string displayName = SytaTorUtils.GetStringResourceByType(itemType);
				imageComboBox.Items.Add(new ImageComboBoxItem(displayName, itemType,
																ServiceManager.Images.GetImageIndex(SytaTorUtils.GetImageByType(itemType),
																SkinColors.Background16)));
			}
			imageComboBox.EndUpdate();
		}

		/// <summary>
		/// The grid is measured against a 1,000,000-pixel-tall area at the control's width, so its
		/// height fits every row and scrolling is left to the outer scrollable panel. The height is
		/// capped at Int16.MaxValue; for example, a measured 40000 becomes 32767.
		/// </summary>
		private void SetGridHeight(GridControl gridControl)
		{
			int viewHeight = ((GridViewInfo)gridControl.MainView.GetViewInfo()).CalcRealViewHeight(new Rectangle(0, 0, ClientSize.Width, 1000000));
			gridControl.Height = Math.Min(Int16.MaxValue, viewHeight);
		}

		/// <summary>
		/// The CheckStateChanged handler is detached while the state is set, so this recalculation
		/// does not trigger CheckAllToCommit. The title gets the checked and total counts; for
		/// example, 2 of 5 checked gives "2" and "5" in the format and an Indeterminate box.
		/// </summary>
		private void UpdateIncludeAllCommitState()
		{
			chkIncludeAllCommit.CheckStateChanged -= includeAllCommitCheckStateChangedHandler;
			int checkedCount = CountCheckedItems(gridViewCommit, colCommitCheck);
			chkIncludeAllCommit.Text = string.Format(SourceControlSR.LocalChangesTitle, checkedCount, ((IList) gridViewCommit.DataSource).Count);
			chkIncludeAllCommit.CheckState = GetCheckStateFromCheckedCount(gridViewCommit, checkedCount);
			chkIncludeAllCommit.CheckStateChanged += includeAllCommitCheckStateChangedHandler;
		}

		/// <summary>
		/// Same as the commit version, for incoming changes.
		/// </summary>
		private void UpdateIncludeAllGetLatestState()
		{
			chkIncludeAllGetLatest.CheckStateChanged -= includeAllGetLatestCheckStateChangedHandler;
			int checkedCount = CountCheckedItems(gridViewGetLatest, colGetLatestCheck);
			chkIncludeAllGetLatest.Text = string.Format(SourceControlSR.RemoteChangesTitle, checkedCount, ((IList)gridViewGetLatest.DataSource).Count);
			chkIncludeAllGetLatest.CheckState = GetCheckStateFromCheckedCount(gridViewGetLatest, checkedCount);
			chkIncludeAllGetLatest.CheckStateChanged += includeAllGetLatestCheckStateChangedHandler;
		}

		/// <summary>
		/// Same as the commit version, for conflicts.
		/// </summary>
		private void UpdateIncludeAllConflictState()
		{
			chkIncludeAllConflict.CheckStateChanged -= includeAllConflictCheckStateChangedHandler;
			int checkedCount = CountCheckedItems(gridViewConflict, colConflictCheck);
			chkIncludeAllConflict.Text = string.Format(SourceControlSR.ConflictsTitle, checkedCount, ((IList) gridViewConflict.DataSource).Count);
			chkIncludeAllConflict.CheckState = GetCheckStateFromCheckedCount(gridViewConflict, checkedCount);
			chkIncludeAllConflict.CheckStateChanged += includeAllConflictCheckStateChangedHandler;
		}

		/// <summary>
		/// Counts checked items over the whole data source, not only the rows the filter shows. A
		/// null data source passes the cast and is rejected by Guard.
		/// </summary>
		private int CountCheckedItems(CheckColumnGridView gridView, GridColumn checkColumn)
		{
			IEnumerable<ISourceControlItemViewModel> items = (IEnumerable<ISourceControlItemViewModel>) gridView.DataSource;
			Guard.ArgumentNotNull(items, "items");
			return items.Count(item => item.Checked);
		}

		/// <summary>
		/// Zero gives Unchecked and all rows give Checked; anything in between gives Indeterminate.
		/// The count covers the whole data source and is compared with its item count, so a
		/// filter does not change the result.
		/// </summary>
		private CheckState GetCheckStateFromCheckedCount(CheckColumnGridView gridView, int checkedCount)
		{
			if (checkedCount == 0)
				return CheckState.Unchecked;
			// An empty list gives Unchecked, because the zero test runs before this equality test.
			// With 3 of 3 checked the result is Checked.
			if (checkedCount == ((IList)gridView.DataSource).Count)
				return CheckState.Checked;
			return CheckState.Indeterminate;
		}

		/// <summary>
		/// The empty-state label is placed before it is made visible, and it replaces the whole
		/// split container, comparer included, only when all three lists are empty.
		/// </summary>
		private void UpdateContentLayout()
		{
			if (((IList)gridViewCommit.DataSource).Count == 0 && ((IList)gridViewConflict.DataSource).Count == 0 && ((IList)gridViewGetLatest.DataSource).Count == 0)
			{
				UpdateLabelPosition();
				lbNoObjects.Visible = true;
				splitContainer.Visible = false;
			}
			else
			{
				splitContainer.Visible = true;
				lbNoObjects.Visible = false;
			}
		}

		private void UpdateLabelPosition()
		{
			// Centres the label in the control; for example, a height of 783 and a label height of
			// 13 give Top 385.
			lbNoObjects.Top = (Height - lbNoObjects.Height)/2;
			lbNoObjects.Left = (Width - lbNoObjects.Width)/2;
		}

		/// <summary>
		/// Down means expanded and Right means collapsed. The conflict list handler and
		/// chb_CollapseKeyDown read this Kind back to learn the state.
		/// </summary>
		private void ShowPanelSelected(Control panel, TransparentButton collapseButton, bool show)
		{
			panel.Visible = show;
			collapseButton.Kind = show ? ButtonPredefines.Down : ButtonPredefines.Right;
		}

		#endregion

        #region Control Event Handlers

		/// <summary>
		/// Attached to each header's MouseUp. It opens the header menu at the cursor on a
		/// right-button release only.
		/// </summary>
		private void popupMenuGridHeaderBeforePopup(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				popupMenuGridHeader.ShowPopup(Cursor.Position);
		}

		/// <summary>
		/// The Tag set in the constructor names the grid to toggle, and the new visibility is the
		/// reverse of its current one.
		/// </summary>
		private void btnCollapsePanelClick(object sender, EventArgs e)
		{
			TransparentButton btnSender = (TransparentButton)sender;
			Control pnContent = (Control)btnSender.Tag;
			ShowPanelSelected(pnContent, btnSender, !pnContent.Visible);
		}

		/// <summary>
		/// Paints a small square of the border colour at the bottom-right of the comment box as a
		/// resize grip. Its side is borderSize, and it is centred on the corner, so half of it
		/// falls outside the box.
		/// </summary>
		private void edComment_Paint(object sender, PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(borderColor))
				e.Graphics.FillRectangle(brush, new Rectangle(((Control)sender).Width - borderSize / 2, ((Control)sender).Height - borderSize / 2, borderSize, borderSize));
		}

		/// <summary>
		/// While the mouse is captured, the box takes the mouse position as its new size; for
		/// example, the pointer at (300, 60) makes it 300 by 60. Otherwise the diagonal cursor
		/// appears only in the bottom-right borderSize square: for a 400 by 24 box, X above 392 and
		/// Y above 16.
		/// </summary>
		private void edComment_MouseMove(object sender, MouseEventArgs e)
		{
			Control control = (Control)sender;
			if (control.Capture)
				control.Size = new Size(e.X, e.Y);
			else if ((e.X > control.Width - borderSize) && (e.Y > control.Height - borderSize))
				control.Cursor = Cursors.SizeNWSE;
			else
				control.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Capture starts only when the pointer already shows the resize cursor, that is, when the
		/// press is inside the grip zone.
		/// </summary>
		private void edComment_MouseDown(object sender, MouseEventArgs e)
		{
			Control cm = (Control)sender;
			if (cm.Cursor == Cursors.SizeNWSE) cm.Capture = true;
		}

		/// <summary>
		/// Releasing the button over the grip ends the capture, and with it the resizing in
		/// edComment_MouseMove.
		/// </summary>
		private void edComment_MouseUp(object sender, MouseEventArgs e)
		{
			Control cm = (Control)sender;
			if (cm.Cursor == Cursors.SizeNWSE) cm.Capture = false;
		}

        private void btnGetLatest_Click(object sender, EventArgs e)
        {
            presenter.GetLatest();
        }

        private void btnCommit_Click(object sender, EventArgs e)
        {
            presenter.Commit();
        }

		/// <summary>
		/// Unlike the other two sections, a non-empty conflict list also expands a collapsed
		/// section, so conflicts are never left folded away. Its collapse button is not disabled
		/// when the list is empty.
		/// </summary>
		private void conflictListChangedHandler(object sender, ListChangedEventArgs e)
		{
			if (((ICollection)sender).Count > 0)
			{
				tlpConflict.Visible = true;
				if (btnCollapseConflict.Kind == ButtonPredefines.Right)
					btnCollapsePanelClick(btnCollapseConflict, EventArgs.Empty);
				AutoWidthColumns(colConflictChangeType, colConflictType, colConflictOwner);
				SetGridHeight(gridConflict);
				UpdateIncludeAllConflictState();
			}
			else
			{
				tlpConflict.Visible = false;
			}
		}

		/// <summary>
		/// An empty list disables the collapse button and hides the section; the early return skips
		/// sizing and retitling.
		/// </summary>
		private void getLatestListChangedHandler(object sender, ListChangedEventArgs e)
		{
			ICollection dataSource = ((ICollection)sender);

			btnCollapseGetLatest.Enabled = dataSource.Count > 0;

			if (dataSource.Count == 0)
			{
				tlpGetLatest.Visible = false;
				return;
			}
			tlpGetLatest.Visible = true;
			AutoWidthColumns(colGetLatestChangeType, colGetLatestType, colGetLatestOwner);
			SetGridHeight(gridGetLatest);
			UpdateIncludeAllGetLatestState();
		}

        /// <summary>
        /// Mirrors the get-latest handler for local changes.
        /// </summary>
        private void commitListChangedHandler(object sender, ListChangedEventArgs e)
        {
			ICollection dataSource = ((ICollection)sender);

			btnCollapseCommit.Enabled = dataSource.Count > 0;

			if (dataSource.Count == 0)
			{
				tlpCommit.Visible = false;
				return;
			}
			tlpCommit.Visible = true;
			AutoWidthColumns(colCommitChangeType, colCommitType, colCommitOwner);
			SetGridHeight(gridCommit);
			UpdateIncludeAllCommitState();
		}

		/// <summary>
		/// Shared by all three check editors, so it posts the active editor of every grid. This
		/// writes a toggled check to the data source at once, which raises CellValueChanged and
		/// updates the header count without leaving the cell.
		/// </summary>
		private void repositoryCheck_EditValueChanged(object sender, EventArgs e)
		{
			gridViewGetLatest.PostEditor();
			gridViewConflict.PostEditor();
			gridViewCommit.PostEditor();
		}

		/// <summary>
		/// Keeps the commit header's count and state in step after each single-row check change.
		/// </summary>
		private void gridViewCommit_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			UpdateIncludeAllCommitState();
		}

		/// <summary>
		/// BeforeHeaderCheckToggle detaches the per-cell handler, so checking every row from the
		/// header does not recount once per row. This handler re-attaches it and recounts once. The
		/// two events must arrive in pairs, or the handler stays detached or is attached twice.
		/// </summary>
		private void gridViewCommit_HeaderCheckToggled(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewCommit.CellValueChanged += gridViewCommit_CellValueChanged;
			UpdateIncludeAllCommitState();
		}

		private void gridViewGetLatest_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			UpdateIncludeAllGetLatestState();
		}

		private void gridViewGetLatest_HeaderCheckToggled(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewGetLatest.CellValueChanged += gridViewGetLatest_CellValueChanged;
			UpdateIncludeAllGetLatestState();
		}

		private void gridViewConflict_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			UpdateIncludeAllConflictState();
		}

		private void gridViewConflict_HeaderCheckToggled(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewConflict.CellValueChanged += gridViewConflict_CellValueChanged;
			UpdateIncludeAllConflictState();
		}

		/// <summary>
		/// Detaches the cell handler for the duration of a header toggle;
		/// gridViewCommit_HeaderCheckToggled attaches it again.
		/// </summary>
		private void gridViewCommit_BeforeHeaderCheckToggle(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewCommit.CellValueChanged -= gridViewCommit_CellValueChanged;
		}

		private void gridViewGetLatest_BeforeHeaderCheckToggle(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewGetLatest.CellValueChanged -= gridViewGetLatest_CellValueChanged;
		}

		private void gridViewConflict_BeforeHeaderCheckToggle(object sender, HeaderCheckToggledEventArgs e)
		{
			gridViewConflict.CellValueChanged -= gridViewConflict_CellValueChanged;
		}

		/// <summary>
		/// The user cannot choose Indeterminate. Setting Unchecked raises this handler again, since
		/// it is still attached, and that second pass clears every row. A definite state checks or
		/// clears all items through the presenter, then the grid is refreshed and the title
		/// recounted.
		/// </summary>
		private void includeAllGetLatestCheckStateChangedHandler(object sender, EventArgs e)
		{
			if (chkIncludeAllGetLatest.CheckState == CheckState.Indeterminate)
			{
				chkIncludeAllGetLatest.CheckState = CheckState.Unchecked;
				return;
			}
			presenter.CheckAllToGetLatest(chkIncludeAllGetLatest.CheckState == CheckState.Checked);
			gridViewGetLatest.RefreshData();
			gridViewGetLatest.UpdateAllCheckStates();
			UpdateIncludeAllGetLatestState();
		}

		private void includeAllCommitCheckStateChangedHandler(object sender, EventArgs e)
		{
			if (chkIncludeAllCommit.CheckState == CheckState.Indeterminate)
			{
				chkIncludeAllCommit.CheckState = CheckState.Unchecked;
				return;
			}
			presenter.CheckAllToCommit(chkIncludeAllCommit.CheckState == CheckState.Checked);
			gridViewCommit.RefreshData();
			gridViewCommit.UpdateAllCheckStates();
			UpdateIncludeAllCommitState();
		}

		private void includeAllConflictCheckStateChangedHandler(object sender, EventArgs e)
		{
			if (chkIncludeAllConflict.CheckState == CheckState.Indeterminate)
			{
				chkIncludeAllConflict.CheckState = CheckState.Unchecked;
				return;
			}
			presenter.CheckAllToConflict(chkIncludeAllConflict.CheckState == CheckState.Checked);
			gridViewConflict.RefreshData();
			gridViewConflict.UpdateAllCheckStates();
			UpdateIncludeAllConflictState();
		}

		/// <summary>
		/// Reports the newly focused row to the presenter as a data-source index, so sorting and
		/// filtering do not shift which item is meant.
		/// </summary>
		private void gridViewGrid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			GridView view = (GridView)sender;
			presenter.SelectedRowChanged((IList) view.DataSource, view.GetDataSourceRowIndex(e.FocusedRowHandle));
		}

		/// <summary>
		/// Clearing the selection in the other two grids leaves only one grid with selected rows.
		/// PrepareSelectionCache depends on this, since it takes the first grid it finds with a
		/// selection.
		/// </summary>
		private void gridViewGrid_GotFocus(object sender, EventArgs e)
		{
			GridView view = ((GridView)sender);
			if (view == gridViewCommit)
			{
				gridViewConflict.ClearSelection();
				gridViewGetLatest.ClearSelection();
			}
			else if (view == gridViewConflict)
			{
				gridViewCommit.ClearSelection();
				gridViewGetLatest.ClearSelection();
			}
			else if (view == gridViewGetLatest)
			{
				gridViewCommit.ClearSelection();
				gridViewConflict.ClearSelection();
			}
			presenter.SelectedRowChanged((IList) view.DataSource,
									view.GetDataSourceRowIndex(view.FocusedRowHandle));
		}

        /// <summary>
        /// The selection is cached before the presenter changes the lists. The finally block
        /// restores it even when TakeMine throws.
        /// </summary>
        private void btnTakeMine_Click(object sender, EventArgs e)
        {
            PrepareSelectionCache();
            try
            {
                presenter.TakeMine();
            }
            finally
            {
                SetSelectedRow();
            }
        }

        /// <summary>
        /// Same pattern as btnTakeMine_Click, for taking the remote version.
        /// </summary>
        private void btnTakeTheirs_Click(object sender, EventArgs e)
        {
            PrepareSelectionCache();
            try
            {
                presenter.TakeTheirs();
            }
            finally
            {
                SetSelectedRow();
            }
        }

		/// <summary>
		/// The label's Refresh link calls the presenter directly instead of going through the
		/// view's refresh methods.
		/// </summary>
		private void lbNoObjects_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			presenter.Refresh();
		}

		/// <summary>
		/// A filter change alters how many rows are visible, so the grid's height is recomputed to
		/// fit them.
		/// </summary>
		private void gridView_ColumnFilterChanged(object sender, EventArgs e)
		{
			GridView view = (GridView)sender;
			SetGridHeight(view.GridControl);
		}

		/// <summary>
		/// Right expands a collapsed section and Left collapses an expanded one; other keys and
		/// other combinations do nothing. chb_PreviewKeyDown marks both arrows as input keys so
		/// they reach the checkbox.
		/// </summary>
		private void chb_CollapseKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			TransparentButton btnCollapse;

			if (sender == chkIncludeAllCommit)
				btnCollapse = btnCollapseCommit;
			else if (sender == chkIncludeAllConflict)
				btnCollapse = btnCollapseConflict;
			else if (sender == chkIncludeAllGetLatest)
				btnCollapse = btnCollapseGetLatest;
			else
				throw new ArgumentException("Unknown control.");

			if (e.KeyCode == Keys.Right && btnCollapse.Kind == ButtonPredefines.Right ||
				e.KeyCode == Keys.Left && btnCollapse.Kind == ButtonPredefines.Down)
			{
				btnCollapsePanelClick(btnCollapse, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The menu the click came from decides the grid; any menu other than the conflict and
		/// get-latest ones falls back to the commit grid. Selected row handles are turned into
		/// data-source indexes before the lists are indexed, so sorting and filtering do not pick
		/// the wrong item.
		/// </summary>
		private void barButtonItemHistory_ItemClick(object sender, ItemClickEventArgs e)
		{
			List<ISourceControlItemViewModel> items = new List<ISourceControlItemViewModel>();
			if (e.Link.LinkedObject == popupMenuConflict)
			{
				foreach (int rowHandle in gridViewConflict.GetSelectedRows())
				{
					items.Add((ISourceControlItemViewModel)presenter.ConflictList[gridViewConflict.GetDataSourceRowIndex(rowHandle)]);
				}
			}
			else if (e.Link.LinkedObject == popupMenuGetLatest)
			{
				foreach (int rowHandle in gridViewGetLatest.GetSelectedRows())
				{
					items.Add((ISourceControlItemViewModel)presenter.GetLatestList[gridViewGetLatest.GetDataSourceRowIndex(rowHandle)]);
				}
			}
			else
			{
				foreach (int rowHandle in gridViewCommit.GetSelectedRows())
				{
					items.Add((ISourceControlItemViewModel)presenter.CommitList[gridViewCommit.GetDataSourceRowIndex(rowHandle)]);
				}
			}
			presenter.ShowItemsHistory(items);
		}

		private void barButtonItemRefresh_ItemClick(object sender, ItemClickEventArgs e)
		{
			presenter.Refresh();
		}

		private void barButtonItemSettings_ItemClick(object sender, ItemClickEventArgs e)
		{
			presenter.ShowSetingsForm();
		}

		/// <summary>
		/// Acts on the grids, not the sections, so a section hidden because its list is empty stays
		/// hidden.
		/// </summary>
		private void barButtonItemExpandAll_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (!gridConflict.Visible)
				ShowPanelSelected(gridConflict, btnCollapseConflict, true);
			if (!gridGetLatest.Visible)
				ShowPanelSelected(gridGetLatest, btnCollapseGetLatest, true);
			if (!gridCommit.Visible)
				ShowPanelSelected(gridCommit, btnCollapseCommit, true);
		}

		/// <summary>
		/// Collapses only grids that are visible, which also sets each collapse button to Right.
		/// </summary>
		private void barButtonItemCollapseAll_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (gridConflict.Visible)
				ShowPanelSelected(gridConflict, btnCollapseConflict, false);
			if (gridGetLatest.Visible)
				ShowPanelSelected(gridGetLatest, btnCollapseGetLatest, false);
			if (gridCommit.Visible)
				ShowPanelSelected(gridCommit, btnCollapseCommit, false);
		}

		/// <summary>
		/// Reached through HeaderCheckEdit.PreviewInputKey. Marking Left and Right as input keys
		/// keeps the form's dialog-key handling from consuming them, so chb_CollapseKeyDown can use
		/// them.
		/// </summary>
		private void chb_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (sender != chkIncludeAllCommit && sender != chkIncludeAllConflict && sender != chkIncludeAllGetLatest)
				throw new ArgumentException("Unknown control.");

            e.IsInputKey = e.KeyCode == Keys.Right || e.KeyCode == Keys.Left;
		}

		/// <summary>
		/// The three type columns use custom sorting. Rows are compared by their ComparisonObject
		/// with ObjectTypesComparer, whose flag reverses the order for a descending sort, and
		/// Handled makes the grid use that result. Other columns keep the default sort.
		/// </summary>
		private void repositoryConflictType_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			if (e.Column == colCommitType || e.Column == colGetLatestType ||
				e.Column == colConflictType)
			{
				ObjectTypesComparer comparer = new ObjectTypesComparer(null, (e.SortOrder == ColumnSortOrder.Descending));
				e.Result = comparer.Compare(((ISourceControlItemViewModel)e.RowObject1).ComparisonObject,
					((ISourceControlItemViewModel)e.RowObject2).ComparisonObject);
				e.Handled = true;
			}
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			Presenter.Undo();
		}
        #endregion

        #region ICommandTarget Members

		/// <summary>
		/// Always throws; this target cannot take handler registrations.
		/// </summary>
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// While the comparer holds focus, the command is resolved by the shell's command service
        /// with the comparer as the only target; otherwise the presenter decides.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            if (((Control)EditorControl).ContainsFocus)
            {
                return ServiceManager.Commands.UpdateCommand(command, instance, new[] { (ICommandTarget)EditorControl });
            }
            return presenter.UpdateCommand(command, instance);
        }

        /// <summary>
        /// Uses the same focus-based routing as UpdateCommand, for executing the command.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            if (((Control)EditorControl).ContainsFocus)
            {
                return ServiceManager.Commands.InvokeCommand(command, instance, new[] { (ICommandTarget)EditorControl });
            }
            return presenter.InvokeCommand(command, instance);
        }
        #endregion

        #region IComponent

        /// <summary>
        /// The components container owns the popup menus and the bar manager created in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

		/// <summary>
		/// Builds the control tree. Texts and captions set here are replaced by SetText, and
		/// several column FieldNames by the constructor. In the commit header the columns are:
		/// colour box 0, collapse button 1, checkbox 2, comment 3, work-item button 4, commit 5,
		/// undo 6.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
			this.borderBottom = new Devart.Shell.Controls.BorderControl();
			this.scrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
			this.tlpContent = new System.Windows.Forms.TableLayoutPanel();
			this.tlpConflict = new System.Windows.Forms.TableLayoutPanel();
			this.gridConflict = new Devart.Shell.Controls.CustomGridControl();
			this.gridViewConflict = new Devart.Shell.Controls.CheckColumnGridView();
			this.colConflictCheck = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryConflictCheck = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colConflictChangeType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryConflictChangeType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colConflictType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryConflictType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colConflictName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colConflictOwner = new DevExpress.XtraGrid.Columns.GridColumn();
			this.popupMenuConflict = new DevExpress.XtraBars.PopupMenu(this.components);
			this.barButtonItemHistory = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemRefresh = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemSettings = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemCollapseAll = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemExpandAll = new DevExpress.XtraBars.BarButtonItem();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.tlpConflictHeader = new System.Windows.Forms.TableLayoutPanel();
			this.chkIncludeAllConflict = new HeaderCheckEdit();
			this.pnConflictHeaderColorBox = new System.Windows.Forms.Panel();
			this.btnCollapseConflict = new Devart.Shell.Controls.TransparentButton();
			this.btnTakeMine = new DevExpress.XtraEditors.SimpleButton();
			this.btnTakeTheirs = new DevExpress.XtraEditors.SimpleButton();
			this.btnMerge = new DevExpress.XtraEditors.SimpleButton();
			this.tlpGetLatest = new System.Windows.Forms.TableLayoutPanel();
			this.gridGetLatest = new Devart.Shell.Controls.CustomGridControl();
			this.gridViewGetLatest = new Devart.Shell.Controls.CheckColumnGridView();
			this.colGetLatestCheck = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryGetLatestCheck = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colGetLatestType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryGetLatestType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colGetLatestName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colGetLatestChangeType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryGetLatestChangeType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colGetLatestOwner = new DevExpress.XtraGrid.Columns.GridColumn();
			this.popupMenuGetLatest = new DevExpress.XtraBars.PopupMenu(this.components);
			this.tlpGetLatestHeader = new System.Windows.Forms.TableLayoutPanel();
			this.chkIncludeAllGetLatest = new HeaderCheckEdit();
			this.pnGetLatestHeaderColorBox = new System.Windows.Forms.Panel();
			this.btnCollapseGetLatest = new Devart.Shell.Controls.TransparentButton();
			this.btnGetLatest = new DevExpress.XtraEditors.SimpleButton();
			this.tlpCommit = new System.Windows.Forms.TableLayoutPanel();
			this.gridCommit = new Devart.Shell.Controls.CustomGridControl();
			this.gridViewCommit = new Devart.Shell.Controls.CheckColumnGridView();
			this.colCommitType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryCommitType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colCommitName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCommitCheck = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryCommitCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colCommitChangeType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryCommitChangeType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.colCommitOwner = new DevExpress.XtraGrid.Columns.GridColumn();
			this.popupMenuCommit = new DevExpress.XtraBars.PopupMenu(this.components);
			this.tlpCommitHeader = new System.Windows.Forms.TableLayoutPanel();
			this.btnUndo = new DevExpress.XtraEditors.DropDownButton();
			this.chkIncludeAllCommit = new HeaderCheckEdit();
			this.pnCommitHeaderColorBox = new System.Windows.Forms.Panel();
			this.btnCollapseCommit = new Devart.Shell.Controls.TransparentButton();
			this.tfsAssociateTaskDropDownButton = new TfsAssociateTaskDropDownButton();
			this.btnCommit = new DevExpress.XtraEditors.DropDownButton();
			this.edComment = new DevExpress.XtraEditors.MemoEdit();
			this.textCompareHost = new Devart.SytaTor.VersionControl.TextCompareHostControl();
			this.popupMenuGridHeader = new DevExpress.XtraBars.PopupMenu(this.components);
			this.lbNoObjects = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.SuspendLayout();
			this.scrollableControl.SuspendLayout();
			this.tlpContent.SuspendLayout();
			this.tlpConflict.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridConflict)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewConflict)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictChangeType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuConflict)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.tlpConflictHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllConflict.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllConflict)).BeginInit();
			this.tlpGetLatest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridGetLatest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewGetLatest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestChangeType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuGetLatest)).BeginInit();
			this.tlpGetLatestHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllGetLatest.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllGetLatest)).BeginInit();
			this.tlpCommit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridCommit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewCommit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitChangeType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuCommit)).BeginInit();
			this.tlpCommitHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllCommit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllCommit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edComment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edComment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuGridHeader)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
			this.splitContainer.Horizontal = false;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.Controls.Add(this.borderBottom);
			this.splitContainer.Panel1.Controls.Add(this.scrollableControl);
			this.splitContainer.Panel2.Controls.Add(this.textCompareHost);
			this.splitContainer.Size = new System.Drawing.Size(995, 783);
			this.splitContainer.SplitterPosition = 209;
			this.splitContainer.TabIndex = 4;
			// 
			// borderBottom
			// 
			this.borderBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.borderBottom.Location = new System.Drawing.Point(0, 567);
			this.borderBottom.Name = "borderBottom";
			this.borderBottom.Size = new System.Drawing.Size(995, 1);
			this.borderBottom.TabIndex = 6;
			// 
			// scrollableControl
			// 
			this.scrollableControl.Controls.Add(this.tlpContent);
			this.scrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scrollableControl.Location = new System.Drawing.Point(0, 0);
			this.scrollableControl.Name = "scrollableControl";
			this.scrollableControl.Size = new System.Drawing.Size(995, 568);
			this.scrollableControl.TabIndex = 5;
			// 
			// tlpContent
			// 
			this.tlpContent.AutoSize = true;
			this.tlpContent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpContent.ColumnCount = 1;
			this.tlpContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpContent.Controls.Add(this.tlpConflict, 0, 1);
			this.tlpContent.Controls.Add(this.tlpGetLatest, 0, 2);
			this.tlpContent.Controls.Add(this.tlpCommit, 0, 3);
			this.tlpContent.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpContent.Location = new System.Drawing.Point(0, 0);
			this.tlpContent.Margin = new System.Windows.Forms.Padding(0);
			this.tlpContent.Name = "tlpContent";
			this.tlpContent.RowCount = 4;
			this.tlpContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpContent.Size = new System.Drawing.Size(995, 490);
			this.tlpContent.TabIndex = 4;
			// 
			// tlpConflict
			// 
			this.tlpConflict.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
			this.tlpConflict.AutoSize = true;
			this.tlpConflict.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpConflict.ColumnCount = 1;
			this.tlpConflict.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpConflict.Controls.Add(this.gridConflict, 0, 1);
			this.tlpConflict.Controls.Add(this.tlpConflictHeader, 0, 0);
			this.tlpConflict.Location = new System.Drawing.Point(0, 0);
			this.tlpConflict.Margin = new System.Windows.Forms.Padding(0);
			this.tlpConflict.Name = "tlpConflict";
			this.tlpConflict.RowCount = 2;
			this.tlpConflict.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpConflict.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpConflict.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpConflict.Size = new System.Drawing.Size(995, 159);
			this.tlpConflict.TabIndex = 4;
			this.tlpConflict.Visible = false;
			// 
			// gridConflict
			// 
			this.gridConflict.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpConflict.SetColumnSpan(this.gridConflict, 2);
			this.gridConflict.CurrentPageOffset = 0;
			this.gridConflict.EditImmediatelly = false;
			this.gridConflict.Location = new System.Drawing.Point(0, 36);
			this.gridConflict.MainView = this.gridViewConflict;
			this.gridConflict.Margin = new System.Windows.Forms.Padding(0);
			this.gridConflict.Name = "gridConflict";
			this.gridConflict.PopupMenu = this.popupMenuConflict;
			this.gridConflict.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryConflictCheck,
            this.repositoryConflictType,
            this.repositoryConflictChangeType});
			this.gridConflict.Size = new System.Drawing.Size(995, 123);
			this.gridConflict.TabIndex = 5;
			this.gridConflict.UseDisabledStatePainter = false;
			this.gridConflict.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewConflict});
			// 
			// gridViewConflict
			// 
			this.gridViewConflict.AllowEditorNullInput = false;
			this.gridViewConflict.AllowReorderingDuringCustomization = false;
			this.gridViewConflict.AlwaysShowHint = true;
			this.gridViewConflict.BestFitMaxColumnsCount = ((ushort)(0));
			this.gridViewConflict.BestFitMaxRowCount = -1;
			this.gridViewConflict.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridViewConflict.ColumnPanelRowHeight = 0;
			this.gridViewConflict.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colConflictCheck,
            this.colConflictChangeType,
            this.colConflictType,
            this.colConflictName,
            this.colConflictOwner});
			this.gridViewConflict.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
			this.gridViewConflict.DoubleClickSupressesClick = false;
			this.gridViewConflict.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridViewConflict.GridControl = this.gridConflict;
			this.gridViewConflict.GroupFormat = "[#image]{1} {2}";
			this.gridViewConflict.GroupRowHeight = 32;
			this.gridViewConflict.KeepSelection = false;
			this.gridViewConflict.Name = "gridViewConflict";
			this.gridViewConflict.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewConflict.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridViewConflict.OptionsSelection.UseIndicatorForSelection = false;
			this.gridViewConflict.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridViewConflict.OptionsView.ShowGroupPanel = false;
			this.gridViewConflict.OptionsView.ShowIndicator = false;
			this.gridViewConflict.OptionsView.WaitAnimationOptions = DevExpress.XtraEditors.WaitAnimationOptions.Indicator;
			this.gridViewConflict.RowHeight = 0;
			this.gridViewConflict.SimulateMultiCheck = true;
			this.gridViewConflict.UseGdiPlusPainter = false;
			this.gridViewConflict.BeforeHeaderCheckToggle += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewConflict_BeforeHeaderCheckToggle);
			this.gridViewConflict.HeaderCheckToggled += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewConflict_HeaderCheckToggled);
			this.gridViewConflict.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewGrid_FocusedRowChanged);
			this.gridViewConflict.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewConflict_CellValueChanged);
			this.gridViewConflict.ColumnFilterChanged += new System.EventHandler(this.gridView_ColumnFilterChanged);
			this.gridViewConflict.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.repositoryConflictType_CustomColumnSort);
			this.gridViewConflict.GotFocus += new System.EventHandler(this.gridViewGrid_GotFocus);
			// 
			// colConflictCheck
			// 
			this.colConflictCheck.ColumnEdit = this.repositoryConflictCheck;
			this.colConflictCheck.MaxWidth = 24;
			this.colConflictCheck.MinWidth = 24;
			this.colConflictCheck.Name = "colConflictCheck";
			this.colConflictCheck.OptionsColumn.AllowSize = false;
			this.colConflictCheck.OptionsColumn.ShowCaption = false;
			this.colConflictCheck.Visible = true;
			this.colConflictCheck.VisibleIndex = 0;
			this.colConflictCheck.Width = 24;
			// 
			// repositoryConflictCheck
			// 
			this.repositoryConflictCheck.AutoHeight = false;
			this.repositoryConflictCheck.Caption = "Check";
			this.repositoryConflictCheck.Name = "repositoryConflictCheck";
			this.repositoryConflictCheck.EditValueChanged += new System.EventHandler(this.repositoryCheck_EditValueChanged);
			// 
			// colConflictChangeType
			// 
			this.colConflictChangeType.Caption = "Change Type";
			this.colConflictChangeType.ColumnEdit = this.repositoryConflictChangeType;
			this.colConflictChangeType.Name = "colConflictChangeType";
			this.colConflictChangeType.OptionsColumn.AllowEdit = false;
			this.colConflictChangeType.Visible = true;
			this.colConflictChangeType.VisibleIndex = 1;
			this.colConflictChangeType.Width = 91;
			// 
			// repositoryConflictChangeType
			// 
			this.repositoryConflictChangeType.AutoHeight = false;
			this.repositoryConflictChangeType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryConflictChangeType.Name = "repositoryConflictChangeType";
			// 
			// colConflictType
			// 
			this.colConflictType.Caption = "Type";
			this.colConflictType.ColumnEdit = this.repositoryConflictType;
			this.colConflictType.Name = "colConflictType";
			this.colConflictType.OptionsColumn.AllowEdit = false;
			this.colConflictType.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			this.colConflictType.Visible = true;
			this.colConflictType.VisibleIndex = 2;
			this.colConflictType.Width = 120;
			// 
			// repositoryConflictType
			// 
			this.repositoryConflictType.AutoHeight = false;
			this.repositoryConflictType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryConflictType.Name = "repositoryConflictType";
			// 
			// colConflictName
			// 
			this.colConflictName.Caption = "Name";
			this.colConflictName.Name = "colConflictName";
			this.colConflictName.OptionsColumn.AllowEdit = false;
			this.colConflictName.Visible = true;
			this.colConflictName.VisibleIndex = 3;
			this.colConflictName.Width = 682;
			// 
			// colConflictOwner
			// 
			this.colConflictOwner.Caption = "Owner";
			this.colConflictOwner.Name = "colConflictOwner";
			this.colConflictOwner.OptionsColumn.AllowEdit = false;
			this.colConflictOwner.Visible = true;
			this.colConflictOwner.VisibleIndex = 4;
			// 
			// popupMenuConflict
			// 
			this.popupMenuConflict.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRefresh, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCollapseAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExpandAll)});
			this.popupMenuConflict.Manager = this.barManager;
			this.popupMenuConflict.Name = "popupMenuConflict";
			// 
			// barButtonItemHistory
			// 
			this.barButtonItemHistory.Caption = "View Changes &History";
			this.barButtonItemHistory.Id = 0;
			this.barButtonItemHistory.Name = "barButtonItemHistory";
			this.barButtonItemHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemHistory_ItemClick);
			// 
			// barButtonItemRefresh
			// 
			this.barButtonItemRefresh.Caption = "&Refresh";
			this.barButtonItemRefresh.Id = 1;
			this.barButtonItemRefresh.Name = "barButtonItemRefresh";
			this.barButtonItemRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemRefresh_ItemClick);
			// 
			// barButtonItemSettings
			// 
			this.barButtonItemSettings.Caption = "&Settings";
			this.barButtonItemSettings.Id = 2;
			this.barButtonItemSettings.Name = "barButtonItemSettings";
			this.barButtonItemSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemSettings_ItemClick);
			// 
			// barButtonItemCollapseAll
			// 
			this.barButtonItemCollapseAll.Caption = "C&ollapse All";
			this.barButtonItemCollapseAll.Id = 3;
			this.barButtonItemCollapseAll.Name = "barButtonItemCollapseAll";
			this.barButtonItemCollapseAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemCollapseAll_ItemClick);
			// 
			// barButtonItemExpandAll
			// 
			this.barButtonItemExpandAll.Caption = "&Expand All";
			this.barButtonItemExpandAll.Id = 4;
			this.barButtonItemExpandAll.Name = "barButtonItemExpandAll";
			this.barButtonItemExpandAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemExpandAll_ItemClick);
			// 
			// barManager
			// 
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemHistory,
            this.barButtonItemRefresh,
            this.barButtonItemSettings,
            this.barButtonItemCollapseAll,
            this.barButtonItemExpandAll});
			this.barManager.MaxItemId = 5;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(995, 0);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 783);
			this.barDockControlBottom.Size = new System.Drawing.Size(995, 0);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 783);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(995, 0);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 783);
			// 
			// tlpConflictHeader
			// 
			this.tlpConflictHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpConflictHeader.AutoSize = true;
			this.tlpConflictHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpConflictHeader.ColumnCount = 7;
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpConflictHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpConflictHeader.Controls.Add(this.chkIncludeAllConflict, 2, 0);
			this.tlpConflictHeader.Controls.Add(this.pnConflictHeaderColorBox, 0, 0);
			this.tlpConflictHeader.Controls.Add(this.btnCollapseConflict, 1, 0);
			this.tlpConflictHeader.Controls.Add(this.btnTakeMine, 3, 0);
			this.tlpConflictHeader.Controls.Add(this.btnTakeTheirs, 4, 0);
			this.tlpConflictHeader.Controls.Add(this.btnMerge, 5, 0);
			this.tlpConflictHeader.Location = new System.Drawing.Point(0, 0);
			this.tlpConflictHeader.Margin = new System.Windows.Forms.Padding(0);
			this.tlpConflictHeader.Name = "tlpConflictHeader";
			this.tlpConflictHeader.RowCount = 1;
			this.tlpConflictHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpConflictHeader.Size = new System.Drawing.Size(995, 36);
			this.tlpConflictHeader.TabIndex = 2;
			this.tlpConflictHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.popupMenuGridHeaderBeforePopup);
			// 
			// chkIncludeAllConflict
			// 
			this.chkIncludeAllConflict.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkIncludeAllConflict.Location = new System.Drawing.Point(43, 8);
			this.chkIncludeAllConflict.Name = "chkIncludeAllConflict";
			this.chkIncludeAllConflict.Properties.AllowGrayed = true;
			this.chkIncludeAllConflict.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.chkIncludeAllConflict.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.chkIncludeAllConflict.Properties.Appearance.Options.UseFont = true;
			this.chkIncludeAllConflict.Properties.AutoWidth = true;
			this.chkIncludeAllConflict.Properties.Caption = "";
			this.chkIncludeAllConflict.Size = new System.Drawing.Size(19, 19);
			this.chkIncludeAllConflict.TabIndex = 1;
			this.chkIncludeAllConflict.PreviewInputKey += new System.EventHandler<System.Windows.Forms.PreviewKeyDownEventArgs>(this.chb_PreviewKeyDown);
			this.chkIncludeAllConflict.CheckStateChanged += new System.EventHandler(this.includeAllConflictCheckStateChangedHandler);
			this.chkIncludeAllConflict.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.chb_CollapseKeyDown);
			// 
			// pnConflictHeaderColorBox
			// 
			this.pnConflictHeaderColorBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnConflictHeaderColorBox.Location = new System.Drawing.Point(0, 0);
			this.pnConflictHeaderColorBox.Margin = new System.Windows.Forms.Padding(0);
			this.pnConflictHeaderColorBox.Name = "pnConflictHeaderColorBox";
			this.pnConflictHeaderColorBox.Size = new System.Drawing.Size(8, 36);
			this.pnConflictHeaderColorBox.TabIndex = 0;
			// 
			// btnCollapseConflict
			// 
			this.btnCollapseConflict.AllowFocus = false;
			this.btnCollapseConflict.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnCollapseConflict.Appearance.Options.UseFont = true;
			this.btnCollapseConflict.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Minus;
			this.btnCollapseConflict.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnCollapseConflict.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
			this.btnCollapseConflict.Location = new System.Drawing.Point(16, 10);
			this.btnCollapseConflict.Margin = new System.Windows.Forms.Padding(0);
			this.btnCollapseConflict.Name = "btnCollapseConflict";
			this.btnCollapseConflict.Pushed = false;
			this.btnCollapseConflict.Size = new System.Drawing.Size(16, 16);
			this.btnCollapseConflict.TabIndex = 0;
			this.btnCollapseConflict.TabStop = false;
			this.btnCollapseConflict.TextColor = System.Drawing.Color.Empty;
			this.btnCollapseConflict.Transparent = true;
			this.btnCollapseConflict.Click += new System.EventHandler(this.btnCollapsePanelClick);
			// 
			// btnTakeMine
			// 
			this.btnTakeMine.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnTakeMine.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnTakeMine.Location = new System.Drawing.Point(65, 6);
			this.btnTakeMine.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnTakeMine.Name = "btnTakeMine";
			this.btnTakeMine.Size = new System.Drawing.Size(80, 24);
			this.btnTakeMine.TabIndex = 2;
			this.btnTakeMine.Text = "Get &Local";
			this.btnTakeMine.Click += new System.EventHandler(this.btnTakeMine_Click);
			// 
			// btnTakeTheirs
			// 
			this.btnTakeTheirs.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnTakeTheirs.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnTakeTheirs.Location = new System.Drawing.Point(153, 6);
			this.btnTakeTheirs.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnTakeTheirs.Name = "btnTakeTheirs";
			this.btnTakeTheirs.Size = new System.Drawing.Size(86, 24);
			this.btnTakeTheirs.TabIndex = 3;
			this.btnTakeTheirs.Text = "Get &Remote";
			this.btnTakeTheirs.Click += new System.EventHandler(this.btnTakeTheirs_Click);
			// 
			// btnMerge
			// 
			this.btnMerge.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.False;
			this.btnMerge.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnMerge.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnMerge.Location = new System.Drawing.Point(247, 6);
			this.btnMerge.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnMerge.Name = "btnMerge";
			this.btnMerge.Size = new System.Drawing.Size(80, 24);
			this.btnMerge.TabIndex = 4;
			this.btnMerge.Text = "M&erge";
			this.btnMerge.Visible = false;
			// 
			// tlpGetLatest
			// 
			this.tlpGetLatest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpGetLatest.AutoSize = true;
			this.tlpGetLatest.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpGetLatest.ColumnCount = 1;
			this.tlpGetLatest.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGetLatest.Controls.Add(this.gridGetLatest, 0, 1);
			this.tlpGetLatest.Controls.Add(this.tlpGetLatestHeader, 0, 0);
			this.tlpGetLatest.Location = new System.Drawing.Point(0, 159);
			this.tlpGetLatest.Margin = new System.Windows.Forms.Padding(0);
			this.tlpGetLatest.Name = "tlpGetLatest";
			this.tlpGetLatest.RowCount = 2;
			this.tlpGetLatest.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGetLatest.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpGetLatest.Size = new System.Drawing.Size(995, 170);
			this.tlpGetLatest.TabIndex = 3;
			this.tlpGetLatest.Visible = false;
			// 
			// gridGetLatest
			// 
			this.gridGetLatest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.gridGetLatest.CurrentPageOffset = 0;
			this.gridGetLatest.EditImmediatelly = false;
			this.gridGetLatest.Location = new System.Drawing.Point(0, 36);
			this.gridGetLatest.MainView = this.gridViewGetLatest;
			this.gridGetLatest.Margin = new System.Windows.Forms.Padding(0);
			this.gridGetLatest.Name = "gridGetLatest";
			this.gridGetLatest.PopupMenu = this.popupMenuGetLatest;
			this.gridGetLatest.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryGetLatestType,
            this.repositoryGetLatestChangeType,
            this.repositoryGetLatestCheck});
			this.gridGetLatest.Size = new System.Drawing.Size(995, 134);
			this.gridGetLatest.TabIndex = 1;
			this.gridGetLatest.UseDisabledStatePainter = false;
			this.gridGetLatest.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewGetLatest});
			// 
			// gridViewGetLatest
			// 
			this.gridViewGetLatest.AllowEditorNullInput = false;
			this.gridViewGetLatest.AllowReorderingDuringCustomization = false;
			this.gridViewGetLatest.AlwaysShowHint = true;
			this.gridViewGetLatest.BestFitMaxColumnsCount = ((ushort)(0));
			this.gridViewGetLatest.BestFitMaxRowCount = -1;
			this.gridViewGetLatest.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridViewGetLatest.ColumnPanelRowHeight = 0;
			this.gridViewGetLatest.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colGetLatestCheck,
            this.colGetLatestType,
            this.colGetLatestName,
            this.colGetLatestChangeType,
            this.colGetLatestOwner});
			this.gridViewGetLatest.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
			this.gridViewGetLatest.DoubleClickSupressesClick = false;
			this.gridViewGetLatest.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridViewGetLatest.GridControl = this.gridGetLatest;
			this.gridViewGetLatest.GroupFormat = "[#image]{1} {2}";
			this.gridViewGetLatest.GroupRowHeight = 32;
			this.gridViewGetLatest.KeepSelection = false;
			this.gridViewGetLatest.Name = "gridViewGetLatest";
			this.gridViewGetLatest.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewGetLatest.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridViewGetLatest.OptionsSelection.UseIndicatorForSelection = false;
			this.gridViewGetLatest.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridViewGetLatest.OptionsView.ShowGroupPanel = false;
			this.gridViewGetLatest.OptionsView.ShowIndicator = false;
			this.gridViewGetLatest.OptionsView.WaitAnimationOptions = DevExpress.XtraEditors.WaitAnimationOptions.Indicator;
			this.gridViewGetLatest.RowHeight = 0;
			this.gridViewGetLatest.SimulateMultiCheck = true;
			this.gridViewGetLatest.UseGdiPlusPainter = false;
			this.gridViewGetLatest.BeforeHeaderCheckToggle += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewGetLatest_BeforeHeaderCheckToggle);
			this.gridViewGetLatest.HeaderCheckToggled += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewGetLatest_HeaderCheckToggled);
			this.gridViewGetLatest.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewGrid_FocusedRowChanged);
			this.gridViewGetLatest.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewGetLatest_CellValueChanged);
			this.gridViewGetLatest.ColumnFilterChanged += new System.EventHandler(this.gridView_ColumnFilterChanged);
			this.gridViewGetLatest.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.repositoryConflictType_CustomColumnSort);
			this.gridViewGetLatest.GotFocus += new System.EventHandler(this.gridViewGrid_GotFocus);
			// 
			// colGetLatestCheck
			// 
			this.colGetLatestCheck.ColumnEdit = this.repositoryGetLatestCheck;
			this.colGetLatestCheck.MaxWidth = 24;
			this.colGetLatestCheck.MinWidth = 24;
			this.colGetLatestCheck.Name = "colGetLatestCheck";
			this.colGetLatestCheck.OptionsColumn.AllowSize = false;
			this.colGetLatestCheck.OptionsColumn.ShowCaption = false;
			this.colGetLatestCheck.Visible = true;
			this.colGetLatestCheck.VisibleIndex = 0;
			this.colGetLatestCheck.Width = 24;
			// 
			// repositoryGetLatestCheck
			// 
			this.repositoryGetLatestCheck.AutoHeight = false;
			this.repositoryGetLatestCheck.Caption = "Check";
			this.repositoryGetLatestCheck.Name = "repositoryGetLatestCheck";
			this.repositoryGetLatestCheck.EditValueChanged += new System.EventHandler(this.repositoryCheck_EditValueChanged);
			// 
			// colGetLatestType
			// 
			this.colGetLatestType.ColumnEdit = this.repositoryGetLatestType;
			this.colGetLatestType.Name = "colGetLatestType";
			this.colGetLatestType.OptionsColumn.AllowEdit = false;
			this.colGetLatestType.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			this.colGetLatestType.Visible = true;
			this.colGetLatestType.VisibleIndex = 2;
			this.colGetLatestType.Width = 128;
			// 
			// repositoryGetLatestType
			// 
			this.repositoryGetLatestType.AutoHeight = false;
			this.repositoryGetLatestType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryGetLatestType.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Table", "Table", 20)});
			this.repositoryGetLatestType.Name = "repositoryGetLatestType";
			// 
			// colGetLatestName
			// 
			this.colGetLatestName.Caption = "Name";
			this.colGetLatestName.Name = "colGetLatestName";
			this.colGetLatestName.OptionsColumn.AllowEdit = false;
			this.colGetLatestName.Visible = true;
			this.colGetLatestName.VisibleIndex = 3;
			this.colGetLatestName.Width = 655;
			// 
			// colGetLatestChangeType
			// 
			this.colGetLatestChangeType.ColumnEdit = this.repositoryGetLatestChangeType;
			this.colGetLatestChangeType.Name = "colGetLatestChangeType";
			this.colGetLatestChangeType.OptionsColumn.AllowEdit = false;
			this.colGetLatestChangeType.Visible = true;
			this.colGetLatestChangeType.VisibleIndex = 1;
			this.colGetLatestChangeType.Width = 101;
			// 
			// repositoryGetLatestChangeType
			// 
			this.repositoryGetLatestChangeType.AutoHeight = false;
			this.repositoryGetLatestChangeType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryGetLatestChangeType.Name = "repositoryGetLatestChangeType";
			// 
			// colGetLatestOwner
			// 
			this.colGetLatestOwner.Caption = "Owner";
			this.colGetLatestOwner.Name = "colGetLatestOwner";
			this.colGetLatestOwner.OptionsColumn.AllowEdit = false;
			this.colGetLatestOwner.Visible = true;
			this.colGetLatestOwner.VisibleIndex = 4;
			// 
			// popupMenuGetLatest
			// 
			this.popupMenuGetLatest.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRefresh, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCollapseAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExpandAll)});
			this.popupMenuGetLatest.Manager = this.barManager;
			this.popupMenuGetLatest.Name = "popupMenuGetLatest";
			// 
			// tlpGetLatestHeader
			// 
			this.tlpGetLatestHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpGetLatestHeader.AutoSize = true;
			this.tlpGetLatestHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpGetLatestHeader.ColumnCount = 4;
			this.tlpGetLatestHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tlpGetLatestHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tlpGetLatestHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpGetLatestHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGetLatestHeader.Controls.Add(this.chkIncludeAllGetLatest, 2, 0);
			this.tlpGetLatestHeader.Controls.Add(this.pnGetLatestHeaderColorBox, 0, 0);
			this.tlpGetLatestHeader.Controls.Add(this.btnCollapseGetLatest, 1, 0);
			this.tlpGetLatestHeader.Controls.Add(this.btnGetLatest, 3, 0);
			this.tlpGetLatestHeader.Location = new System.Drawing.Point(0, 0);
			this.tlpGetLatestHeader.Margin = new System.Windows.Forms.Padding(0);
			this.tlpGetLatestHeader.Name = "tlpGetLatestHeader";
			this.tlpGetLatestHeader.RowCount = 1;
			this.tlpGetLatestHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpGetLatestHeader.Size = new System.Drawing.Size(995, 36);
			this.tlpGetLatestHeader.TabIndex = 2;
			this.tlpGetLatestHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.popupMenuGridHeaderBeforePopup);
			// 
			// chkIncludeAllGetLatest
			// 
			this.chkIncludeAllGetLatest.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkIncludeAllGetLatest.Location = new System.Drawing.Point(43, 8);
			this.chkIncludeAllGetLatest.Name = "chkIncludeAllGetLatest";
			this.chkIncludeAllGetLatest.Properties.AllowGrayed = true;
			this.chkIncludeAllGetLatest.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.chkIncludeAllGetLatest.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.chkIncludeAllGetLatest.Properties.Appearance.Options.UseFont = true;
			this.chkIncludeAllGetLatest.Properties.AutoWidth = true;
			this.chkIncludeAllGetLatest.Properties.Caption = "";
			this.chkIncludeAllGetLatest.Size = new System.Drawing.Size(19, 19);
			this.chkIncludeAllGetLatest.TabIndex = 6;
			this.chkIncludeAllGetLatest.PreviewInputKey += new System.EventHandler<System.Windows.Forms.PreviewKeyDownEventArgs>(this.chb_PreviewKeyDown);
			this.chkIncludeAllGetLatest.CheckStateChanged += new System.EventHandler(this.includeAllGetLatestCheckStateChangedHandler);
			this.chkIncludeAllGetLatest.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.chb_CollapseKeyDown);
			// 
			// pnGetLatestHeaderColorBox
			// 
			this.pnGetLatestHeaderColorBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnGetLatestHeaderColorBox.Location = new System.Drawing.Point(0, 0);
			this.pnGetLatestHeaderColorBox.Margin = new System.Windows.Forms.Padding(0);
			this.pnGetLatestHeaderColorBox.Name = "pnGetLatestHeaderColorBox";
			this.pnGetLatestHeaderColorBox.Size = new System.Drawing.Size(8, 36);
			this.pnGetLatestHeaderColorBox.TabIndex = 17;
			// 
			// btnCollapseGetLatest
			// 
			this.btnCollapseGetLatest.AllowFocus = false;
			this.btnCollapseGetLatest.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnCollapseGetLatest.Appearance.Options.UseFont = true;
			this.btnCollapseGetLatest.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Minus;
			this.btnCollapseGetLatest.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnCollapseGetLatest.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
			this.btnCollapseGetLatest.Location = new System.Drawing.Point(16, 10);
			this.btnCollapseGetLatest.Margin = new System.Windows.Forms.Padding(0);
			this.btnCollapseGetLatest.Name = "btnCollapseGetLatest";
			this.btnCollapseGetLatest.Pushed = false;
			this.btnCollapseGetLatest.Size = new System.Drawing.Size(16, 16);
			this.btnCollapseGetLatest.TabIndex = 0;
			this.btnCollapseGetLatest.TabStop = false;
			this.btnCollapseGetLatest.TextColor = System.Drawing.Color.Empty;
			this.btnCollapseGetLatest.Transparent = true;
			this.btnCollapseGetLatest.Click += new System.EventHandler(this.btnCollapsePanelClick);
			// 
			// btnGetLatest
			// 
			this.btnGetLatest.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnGetLatest.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnGetLatest.Location = new System.Drawing.Point(65, 6);
			this.btnGetLatest.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnGetLatest.Name = "btnGetLatest";
			this.btnGetLatest.Size = new System.Drawing.Size(80, 24);
			this.btnGetLatest.TabIndex = 7;
			this.btnGetLatest.Text = "&Get Latest";
			this.btnGetLatest.Click += new System.EventHandler(this.btnGetLatest_Click);
			// 
			// tlpCommit
			// 
			this.tlpCommit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpCommit.AutoSize = true;
			this.tlpCommit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpCommit.ColumnCount = 1;
			this.tlpCommit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpCommit.Controls.Add(this.gridCommit, 0, 1);
			this.tlpCommit.Controls.Add(this.tlpCommitHeader, 0, 0);
			this.tlpCommit.Location = new System.Drawing.Point(0, 329);
			this.tlpCommit.Margin = new System.Windows.Forms.Padding(0);
			this.tlpCommit.Name = "tlpCommit";
			this.tlpCommit.RowCount = 2;
			this.tlpCommit.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCommit.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCommit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpCommit.Size = new System.Drawing.Size(995, 161);
			this.tlpCommit.TabIndex = 2;
			this.tlpCommit.Visible = false;
			// 
			// gridCommit
			// 
			this.tlpCommit.SetColumnSpan(this.gridCommit, 2);
			this.gridCommit.CurrentPageOffset = 0;
			this.gridCommit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridCommit.EditImmediatelly = false;
			this.gridCommit.Location = new System.Drawing.Point(0, 36);
			this.gridCommit.MainView = this.gridViewCommit;
			this.gridCommit.Margin = new System.Windows.Forms.Padding(0);
			this.gridCommit.Name = "gridCommit";
			this.gridCommit.PopupMenu = this.popupMenuCommit;
			this.gridCommit.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryCommitType,
            this.repositoryCommitChangeType,
            this.repositoryCommitCheckEdit});
			this.gridCommit.Size = new System.Drawing.Size(995, 125);
			this.gridCommit.TabIndex = 17;
			this.gridCommit.UseDisabledStatePainter = false;
			this.gridCommit.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewCommit});
			// 
			// gridViewCommit
			// 
			this.gridViewCommit.AllowEditorNullInput = false;
			this.gridViewCommit.AllowReorderingDuringCustomization = false;
			this.gridViewCommit.AlwaysShowHint = true;
			this.gridViewCommit.BestFitMaxColumnsCount = ((ushort)(0));
			this.gridViewCommit.BestFitMaxRowCount = -1;
			this.gridViewCommit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridViewCommit.ColumnPanelRowHeight = 20;
			this.gridViewCommit.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCommitType,
            this.colCommitName,
            this.colCommitCheck,
            this.colCommitChangeType,
            this.colCommitOwner});
			this.gridViewCommit.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
			this.gridViewCommit.DoubleClickSupressesClick = false;
			this.gridViewCommit.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridViewCommit.GridControl = this.gridCommit;
			this.gridViewCommit.GroupFormat = "[#image]{1} {2}";
			this.gridViewCommit.GroupRowHeight = 32;
			this.gridViewCommit.KeepSelection = false;
			this.gridViewCommit.Name = "gridViewCommit";
			this.gridViewCommit.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewCommit.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridViewCommit.OptionsSelection.UseIndicatorForSelection = false;
			this.gridViewCommit.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridViewCommit.OptionsView.ShowGroupPanel = false;
			this.gridViewCommit.OptionsView.ShowIndicator = false;
			this.gridViewCommit.OptionsView.WaitAnimationOptions = DevExpress.XtraEditors.WaitAnimationOptions.Indicator;
			this.gridViewCommit.RowHeight = 20;
			this.gridViewCommit.SimulateMultiCheck = true;
			this.gridViewCommit.UseGdiPlusPainter = false;
			this.gridViewCommit.BeforeHeaderCheckToggle += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewCommit_BeforeHeaderCheckToggle);
			this.gridViewCommit.HeaderCheckToggled += new System.EventHandler<Shell.Controls.HeaderCheckToggledEventArgs>(this.gridViewCommit_HeaderCheckToggled);
			this.gridViewCommit.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewGrid_FocusedRowChanged);
			this.gridViewCommit.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewCommit_CellValueChanged);
			this.gridViewCommit.ColumnFilterChanged += new System.EventHandler(this.gridView_ColumnFilterChanged);
			this.gridViewCommit.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.repositoryConflictType_CustomColumnSort);
			this.gridViewCommit.GotFocus += new System.EventHandler(this.gridViewGrid_GotFocus);
			// 
			// colCommitType
			// 
			this.colCommitType.ColumnEdit = this.repositoryCommitType;
			this.colCommitType.FieldName = "Type";
			this.colCommitType.Name = "colCommitType";
			this.colCommitType.OptionsColumn.AllowEdit = false;
			this.colCommitType.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			this.colCommitType.Visible = true;
			this.colCommitType.VisibleIndex = 2;
			this.colCommitType.Width = 122;
			// 
			// repositoryCommitType
			// 
			this.repositoryCommitType.AutoHeight = false;
			this.repositoryCommitType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryCommitType.Name = "repositoryCommitType";
			// 
			// colCommitName
			// 
			this.colCommitName.Caption = "Name";
			this.colCommitName.FieldName = "DbObject";
			this.colCommitName.Name = "colCommitName";
			this.colCommitName.OptionsColumn.AllowEdit = false;
			this.colCommitName.Visible = true;
			this.colCommitName.VisibleIndex = 3;
			this.colCommitName.Width = 645;
			// 
			// colCommitCheck
			// 
			this.colCommitCheck.ColumnEdit = this.repositoryCommitCheckEdit;
			this.colCommitCheck.FieldName = "Checked";
			this.colCommitCheck.MaxWidth = 24;
			this.colCommitCheck.MinWidth = 24;
			this.colCommitCheck.Name = "colCommitCheck";
			this.colCommitCheck.OptionsColumn.AllowSize = false;
			this.colCommitCheck.OptionsColumn.ShowCaption = false;
			this.colCommitCheck.Visible = true;
			this.colCommitCheck.VisibleIndex = 0;
			this.colCommitCheck.Width = 24;
			// 
			// repositoryCommitCheckEdit
			// 
			this.repositoryCommitCheckEdit.AutoHeight = false;
			this.repositoryCommitCheckEdit.Caption = "Check";
			this.repositoryCommitCheckEdit.Name = "repositoryCommitCheckEdit";
			this.repositoryCommitCheckEdit.EditValueChanged += new System.EventHandler(this.repositoryCheck_EditValueChanged);
			// 
			// colCommitChangeType
			// 
			this.colCommitChangeType.ColumnEdit = this.repositoryCommitChangeType;
			this.colCommitChangeType.FieldName = "ChangeType";
			this.colCommitChangeType.Name = "colCommitChangeType";
			this.colCommitChangeType.OptionsColumn.AllowEdit = false;
			this.colCommitChangeType.Visible = true;
			this.colCommitChangeType.VisibleIndex = 1;
			this.colCommitChangeType.Width = 104;
			// 
			// repositoryCommitChangeType
			// 
			this.repositoryCommitChangeType.AutoHeight = false;
			this.repositoryCommitChangeType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryCommitChangeType.Name = "repositoryCommitChangeType";
			// 
			// colCommitOwner
			// 
			this.colCommitOwner.Caption = "Owner";
			this.colCommitOwner.Name = "colCommitOwner";
			this.colCommitOwner.OptionsColumn.AllowEdit = false;
			this.colCommitOwner.Visible = true;
			this.colCommitOwner.VisibleIndex = 4;
			// 
			// popupMenuCommit
			// 
			this.popupMenuCommit.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRefresh, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCollapseAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExpandAll)});
			this.popupMenuCommit.Manager = this.barManager;
			this.popupMenuCommit.Name = "popupMenuCommit";
			// 
			// tlpCommitHeader
			// 
			this.tlpCommitHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
			this.tlpCommitHeader.AutoSize = true;
			this.tlpCommitHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpCommitHeader.ColumnCount = 7;
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpCommitHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpCommitHeader.Controls.Add(this.btnUndo, 6, 0);
			this.tlpCommitHeader.Controls.Add(this.chkIncludeAllCommit, 2, 0);
			this.tlpCommitHeader.Controls.Add(this.pnCommitHeaderColorBox, 0, 0);
			this.tlpCommitHeader.Controls.Add(this.btnCollapseCommit, 1, 0);
			this.tlpCommitHeader.Controls.Add(this.tfsAssociateTaskDropDownButton, 4, 0);
			this.tlpCommitHeader.Controls.Add(this.btnCommit, 5, 0);
			this.tlpCommitHeader.Controls.Add(this.edComment, 3, 0);
			this.tlpCommitHeader.Location = new System.Drawing.Point(0, 0);
			this.tlpCommitHeader.Margin = new System.Windows.Forms.Padding(0);
			this.tlpCommitHeader.Name = "tlpCommitHeader";
			this.tlpCommitHeader.RowCount = 1;
			this.tlpCommitHeader.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpCommitHeader.Size = new System.Drawing.Size(995, 36);
			this.tlpCommitHeader.TabIndex = 2;
			this.tlpCommitHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.popupMenuGridHeaderBeforePopup);
			// 
			// btnUndo
			// 
			this.btnUndo.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Show;
			this.btnUndo.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnUndo.Location = new System.Drawing.Point(709, 6);
			this.btnUndo.Margin = new System.Windows.Forms.Padding(0, 6, 8, 6);
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.Size = new System.Drawing.Size(80, 24);
			this.btnUndo.TabIndex = 17;
			this.btnUndo.Text = "&Undo";
			this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
			// 
			// chkIncludeAllCommit
			// 
			this.chkIncludeAllCommit.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkIncludeAllCommit.Location = new System.Drawing.Point(43, 8);
			this.chkIncludeAllCommit.Name = "chkIncludeAllCommit";
			this.chkIncludeAllCommit.Properties.AllowGrayed = true;
			this.chkIncludeAllCommit.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.chkIncludeAllCommit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.chkIncludeAllCommit.Properties.Appearance.Options.UseFont = true;
			this.chkIncludeAllCommit.Properties.AutoWidth = true;
			this.chkIncludeAllCommit.Properties.Caption = "";
			this.chkIncludeAllCommit.Size = new System.Drawing.Size(19, 19);
			this.chkIncludeAllCommit.TabIndex = 8;
			this.chkIncludeAllCommit.PreviewInputKey += new System.EventHandler<System.Windows.Forms.PreviewKeyDownEventArgs>(this.chb_PreviewKeyDown);
			this.chkIncludeAllCommit.CheckStateChanged += new System.EventHandler(this.includeAllCommitCheckStateChangedHandler);
			this.chkIncludeAllCommit.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.chb_CollapseKeyDown);
			// 
			// pnCommitHeaderColorBox
			// 
			this.pnCommitHeaderColorBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnCommitHeaderColorBox.Location = new System.Drawing.Point(0, 0);
			this.pnCommitHeaderColorBox.Margin = new System.Windows.Forms.Padding(0);
			this.pnCommitHeaderColorBox.Name = "pnCommitHeaderColorBox";
			this.pnCommitHeaderColorBox.Size = new System.Drawing.Size(8, 36);
			this.pnCommitHeaderColorBox.TabIndex = 16;
			// 
			// btnCollapseCommit
			// 
			this.btnCollapseCommit.AllowFocus = false;
			this.btnCollapseCommit.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnCollapseCommit.Appearance.Options.UseFont = true;
			this.btnCollapseCommit.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Minus;
			this.btnCollapseCommit.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnCollapseCommit.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
			this.btnCollapseCommit.Location = new System.Drawing.Point(16, 10);
			this.btnCollapseCommit.Margin = new System.Windows.Forms.Padding(0);
			this.btnCollapseCommit.Name = "btnCollapseCommit";
			this.btnCollapseCommit.Pushed = false;
			this.btnCollapseCommit.Size = new System.Drawing.Size(16, 16);
			this.btnCollapseCommit.TabIndex = 0;
			this.btnCollapseCommit.TabStop = false;
			this.btnCollapseCommit.TextColor = System.Drawing.Color.Empty;
			this.btnCollapseCommit.Transparent = true;
			this.btnCollapseCommit.Click += new System.EventHandler(this.btnCollapsePanelClick);
			// 
			// tfsAssociateTaskDropDownButton
			// 
			this.tfsAssociateTaskDropDownButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
			this.tfsAssociateTaskDropDownButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.tfsAssociateTaskDropDownButton.Location = new System.Drawing.Point(473, 6);
			this.tfsAssociateTaskDropDownButton.Margin = new System.Windows.Forms.Padding(8, 6, 0, 6);
			this.tfsAssociateTaskDropDownButton.Name = "btnAssociateTask";
			this.tfsAssociateTaskDropDownButton.Size = new System.Drawing.Size(140, 24);
			this.tfsAssociateTaskDropDownButton.TabIndex = 16;
			this.tfsAssociateTaskDropDownButton.Text = "&Associate with Work Items";
			// 
			// btnCommit
			// 
			this.btnCommit.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Show;
			this.btnCommit.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btnCommit.Location = new System.Drawing.Point(621, 6);
			this.btnCommit.Margin = new System.Windows.Forms.Padding(8, 6, 8, 6);
			this.btnCommit.Name = "btnCommit";
			this.btnCommit.Size = new System.Drawing.Size(80, 24);
			this.btnCommit.TabIndex = 16;
			this.btnCommit.Text = "&Commit";
			this.btnCommit.Click += new System.EventHandler(this.btnCommit_Click);
			// 
			// edComment
			// 
			this.edComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.edComment.Location = new System.Drawing.Point(65, 6);
			this.edComment.Margin = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.edComment.MinimumSize = new System.Drawing.Size(0, 24);
			this.edComment.Name = "edComment";
			this.edComment.Properties.NullValuePromptShowForEmptyValue = true;
			this.edComment.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.edComment.Size = new System.Drawing.Size(400, 24);
			this.edComment.TabIndex = 15;
			this.edComment.UseOptimizedRendering = true;
			this.edComment.Paint += new System.Windows.Forms.PaintEventHandler(this.edComment_Paint);
			this.edComment.MouseDown += new System.Windows.Forms.MouseEventHandler(this.edComment_MouseDown);
			this.edComment.MouseMove += new System.Windows.Forms.MouseEventHandler(this.edComment_MouseMove);
			this.edComment.MouseUp += new System.Windows.Forms.MouseEventHandler(this.edComment_MouseUp);
			// 
			// textCompareHost
			// 
			this.textCompareHost.Detachable = false;
			this.textCompareHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textCompareHost.EqualityImage = null;
			this.textCompareHost.Location = new System.Drawing.Point(0, 0);
			this.textCompareHost.Name = "textCompareHost";
			this.textCompareHost.Size = new System.Drawing.Size(995, 209);
			this.textCompareHost.TabIndex = 0;
			// 
			// popupMenuGridHeader
			// 
			this.popupMenuGridHeader.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCollapseAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemExpandAll)});
			this.popupMenuGridHeader.Manager = this.barManager;
			this.popupMenuGridHeader.Name = "popupMenuGridHeader";
			// 
			// lbNoObjects
			// 
			this.lbNoObjects.AllowHtmlString = true;
			this.lbNoObjects.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lbNoObjects.Location = new System.Drawing.Point(357, 232);
			this.lbNoObjects.Name = "lbNoObjects";
			this.lbNoObjects.Size = new System.Drawing.Size(302, 13);
			this.lbNoObjects.TabIndex = 5;
			this.lbNoObjects.Text = "There are no changes in objects. Click <href>Refresh</href> to update view.";
			this.lbNoObjects.Visible = false;
			this.lbNoObjects.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbNoObjects_HyperlinkClick);
			// 
			// ActivityView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lbNoObjects);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ActivityView";
			this.Size = new System.Drawing.Size(995, 783);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.scrollableControl.ResumeLayout(false);
			this.scrollableControl.PerformLayout();
			this.tlpContent.ResumeLayout(false);
			this.tlpContent.PerformLayout();
			this.tlpConflict.ResumeLayout(false);
			this.tlpConflict.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridConflict)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewConflict)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictChangeType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryConflictType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuConflict)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.tlpConflictHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllConflict.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllConflict)).EndInit();
			this.tlpGetLatest.ResumeLayout(false);
			this.tlpGetLatest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridGetLatest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewGetLatest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryGetLatestChangeType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuGetLatest)).EndInit();
			this.tlpGetLatestHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllGetLatest.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllGetLatest)).EndInit();
			this.tlpCommit.ResumeLayout(false);
			this.tlpCommit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridCommit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewCommit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryCommitChangeType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuCommit)).EndInit();
			this.tlpCommitHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllCommit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAllCommit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edComment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenuGridHeader)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Owns the popup menus and the bar manager so that Dispose releases them.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SplitContainerControl splitContainer;
		private Devart.Shell.Controls.BorderControl borderBottom;
		private DevExpress.XtraEditors.XtraScrollableControl scrollableControl;
		private System.Windows.Forms.TableLayoutPanel tlpContent;
		private System.Windows.Forms.TableLayoutPanel tlpConflict;
		/// <summary>
		/// Its visibility is what the conflict collapse button toggles; its Visible is also false
		/// while its section is hidden.
		/// </summary>
		private Devart.Shell.Controls.CustomGridControl gridConflict;
		private Devart.Shell.Controls.CheckColumnGridView gridViewConflict;
		private DevExpress.XtraGrid.Columns.GridColumn colConflictCheck;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryConflictCheck;
		private DevExpress.XtraGrid.Columns.GridColumn colConflictType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryConflictType;
		private DevExpress.XtraGrid.Columns.GridColumn colConflictName;
		private System.Windows.Forms.TableLayoutPanel tlpConflictHeader;
		private System.Windows.Forms.Panel pnConflictHeaderColorBox;
		private Devart.Shell.Controls.TransparentButton btnCollapseConflict;
		private System.Windows.Forms.TableLayoutPanel tlpGetLatest;
		private Devart.Shell.Controls.CustomGridControl gridGetLatest;
		private DevExpress.XtraGrid.Columns.GridColumn colGetLatestCheck;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryGetLatestCheck;
		private DevExpress.XtraGrid.Columns.GridColumn colGetLatestType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryGetLatestType;
		private DevExpress.XtraGrid.Columns.GridColumn colGetLatestName;
		private DevExpress.XtraGrid.Columns.GridColumn colGetLatestChangeType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryGetLatestChangeType;
		private System.Windows.Forms.TableLayoutPanel tlpGetLatestHeader;
		private System.Windows.Forms.Panel pnGetLatestHeaderColorBox;
		private Devart.Shell.Controls.TransparentButton btnCollapseGetLatest;
		private DevExpress.XtraEditors.SimpleButton btnGetLatest;
		private System.Windows.Forms.TableLayoutPanel tlpCommit;
		private Devart.Shell.Controls.CustomGridControl gridCommit;
		private Devart.Shell.Controls.CheckColumnGridView gridViewCommit;
		private DevExpress.XtraGrid.Columns.GridColumn colCommitType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryCommitType;
		private DevExpress.XtraGrid.Columns.GridColumn colCommitName;
		private DevExpress.XtraGrid.Columns.GridColumn colCommitCheck;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryCommitCheckEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colCommitChangeType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryCommitChangeType;
		/// <summary>
		/// The header row whose focus WndProc tests before opening the header menu from the
		/// keyboard.
		/// </summary>
		private System.Windows.Forms.TableLayoutPanel tlpCommitHeader;
		private System.Windows.Forms.Panel pnCommitHeaderColorBox;
		private Devart.Shell.Controls.TransparentButton btnCollapseCommit;
		private DevExpress.XtraEditors.DropDownButton btnCommit;
		/// <summary>
		/// Can be resized by dragging the grip in its bottom-right corner, through the four
		/// edComment mouse handlers.
		/// </summary>
		private DevExpress.XtraEditors.MemoEdit edComment;
		private Devart.SytaTor.VersionControl.TextCompareHostControl textCompareHost;
		private Devart.Shell.Controls.CheckColumnGridView gridViewGetLatest;
		/// <summary>
		/// Three-state header checkbox; Indeterminate appears only when the code sets it for a
		/// partial selection.
		/// </summary>
		private HeaderCheckEdit chkIncludeAllGetLatest;
		private HeaderCheckEdit chkIncludeAllCommit;
		private DevExpress.XtraEditors.SimpleButton btnTakeMine;
		private DevExpress.XtraEditors.SimpleButton btnTakeTheirs;
		private DevExpress.XtraEditors.SimpleButton btnMerge;
		private DevExpress.XtraGrid.Columns.GridColumn colCommitOwner;
		private DevExpress.XtraGrid.Columns.GridColumn colGetLatestOwner;
		private DevExpress.XtraGrid.Columns.GridColumn colConflictChangeType;
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryConflictChangeType;
		private DevExpress.XtraGrid.Columns.GridColumn colConflictOwner;
		/// <summary>
		/// Shown in place of the split container when all three lists are empty, and centred by
		/// UpdateLabelPosition.
		/// </summary>
		private DevExpress.XtraEditors.LabelControl lbNoObjects;
		private HeaderCheckEdit chkIncludeAllConflict;
		private DevExpress.XtraBars.PopupMenu popupMenuConflict;
		private DevExpress.XtraBars.PopupMenu popupMenuGetLatest;
		private DevExpress.XtraBars.PopupMenu popupMenuCommit;
		/// <summary>
		/// Menu for the section headers. Unlike the grid menus it has no History item, since a
		/// header has no selected rows.
		/// </summary>
		private DevExpress.XtraBars.PopupMenu popupMenuGridHeader;
		/// <summary>
		/// Shared by the three grid menus; barButtonItemHistory_ItemClick uses the link's
		/// LinkedObject to tell which grid was clicked.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemHistory;
		private DevExpress.XtraBars.BarButtonItem barButtonItemRefresh;
		private DevExpress.XtraBars.BarButtonItem barButtonItemSettings;
		private DevExpress.XtraBars.BarButtonItem barButtonItemCollapseAll;
		private DevExpress.XtraBars.BarButtonItem barButtonItemExpandAll;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraEditors.DropDownButton btnUndo;
		private TfsAssociateTaskDropDownButton tfsAssociateTaskDropDownButton;
		#endregion

		#region Form Localizing
		/// <summary>
		/// Must run before any control is measured or any caption is copied, because it replaces
		/// the text set in InitializeComponent.
		/// </summary>
		private void SetText()
		{
			colConflictType.Caption = SourceControlRes.ActivityView_colConflictType_Caption;
			colConflictName.Caption = SourceControlRes.ActivityView_colConflictName_Caption;
			colGetLatestName.Caption = SourceControlRes.ActivityView_colGetLatestName_Caption;
			btnGetLatest.Text = SourceControlRes.ActivityView_btnGetLatest_Text;
			colCommitName.Caption = SourceControlRes.ActivityView_colCommitName_Caption;
			btnCommit.Text = SourceControlRes.ActivityView_btnCommit_Text;
			repositoryConflictCheck.Caption = SourceControlRes.ActivityView_repositoryConflictCheck_Caption;
			repositoryGetLatestCheck.Caption = SourceControlRes.ActivityView_repositoryGetLatestCheck_Caption;
			repositoryCommitCheckEdit.Caption = SourceControlRes.ActivityView_repositoryCommitCheckEdit_Caption;
			btnTakeMine.Text = SourceControlRes.ActivityView_btnTakeMine_Text;
			btnTakeTheirs.Text = SourceControlRes.ActivityView_btnTakeTheirs_Text;
			btnMerge.Text = SourceControlRes.ActivityView_btnMerge_Text;
			colCommitOwner.Caption = SourceControlRes.ActivityView_colCommitOwner_Caption;
			colGetLatestOwner.Caption = SourceControlRes.ActivityView_colGetLatestOwner_Caption;
			colConflictOwner.Caption = SourceControlRes.ActivityView_colConflictOwner_Caption;
			colConflictChangeType.Caption = SourceControlRes.ActivityView_colConflictChangeType_Caption;
			lbNoObjects.Text = SourceControlRes.ActivityView_lbNoObjects_Text;
			barButtonItemHistory.Caption = SourceControlRes.ActivityView_barButtonItemHistory_Caption;
			barButtonItemRefresh.Caption = SourceControlRes.ActivityView_barButtonItemRefresh_Caption;
			barButtonItemSettings.Caption = SourceControlRes.ActivityView_barButtonItemSettings_Caption;
			barButtonItemCollapseAll.Caption = SourceControlRes.ActivityView_barButtonItemCollapseAll_Caption;
			barButtonItemExpandAll.Caption = SourceControlRes.ActivityView_barButtonItemExpandAll_Caption;
			btnUndo.Text = SourceControlRes.ActivityView_btnUndo_Text;
			tfsAssociateTaskDropDownButton.Text = SourceControlRes.ActivityView_btnAssociateTask_Text;
		}

		#endregion

		#region Inner Classes

		/// <summary>
		/// A CheckEdit that lets subscribers claim keys as input keys. A key counts as input if a
		/// PreviewInputKey handler sets IsInputKey; otherwise the base CheckEdit decides.
		/// </summary>
		private class HeaderCheckEdit : CheckEdit
		{
			public event EventHandler<PreviewKeyDownEventArgs> PreviewInputKey;

			protected override bool IsInputKey(Keys keyData)
			{
				if (PreviewInputKey != null)
				{
					PreviewKeyDownEventArgs args = new PreviewKeyDownEventArgs(keyData);
					PreviewInputKey(this, args);
					if (args.IsInputKey) return true;
				}

				return base.IsInputKey(keyData);
			}
		}

		/// <summary>
		/// Moves keyboard focus through the sections as one vertical sequence and keeps the focused
		/// header or row scrolled into view in the outer panel.
		/// </summary>
		private class DispatcherHelper
		{
			private XtraScrollableControl scrollablePanel;
			/// <summary>
			/// Headers and grids in registration order, for example the conflict checkbox, conflict
			/// grid, get-latest checkbox, get-latest grid, commit checkbox, commit grid.
			/// </summary>
			private List<Control> controlHierarchy = new List<Control>();

			public DispatcherHelper(XtraScrollableControl scrollablePanel)
			{
				this.scrollablePanel = scrollablePanel;
			}

			/// <summary>
			/// Appends the pair unconditionally and hooks focus movement on both controls. A click
			/// on the header panel focuses its first HeaderCheckEdit child, searching direct
			/// children only.
			/// </summary>
			public void TryAddToGroup(TableLayoutPanel contentPanel, CheckEdit headerControl, GridControl gridControl)
			{
				controlHierarchy.Add(headerControl);
				controlHierarchy.Add(gridControl);

				GridView gridView = (GridView)gridControl.MainView;
				gridView.FocusedRowChanged += scroll_GridView_FocusedRowChanged;
				headerControl.PreviewKeyDown += control_PreviewKeyDown;
				gridView.KeyDown += gridView_KeyDown;

				contentPanel.MouseClick += (o, e) =>
				{
					foreach (Control control in ((Control)o).Controls)
					{
						HeaderCheckEdit csCheckBoxEdit = control as HeaderCheckEdit;
						if (csCheckBoxEdit != null)
						{
							csCheckBoxEdit.Focus();
							break;
						}
					}
				};
			}
            
			/// <summary>
			/// Up from a header goes to the previous visible control, and if that is a grid its
			/// last visible row is focused; Down goes to the next visible control and that grid's
			/// first row. Both then scroll the target into view.
			/// </summary>
			private void control_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
			{
				HeaderCheckEdit headerControl = (HeaderCheckEdit)sender;
				if (e.KeyCode == Keys.Up)
				{
					Control prev = GetPrevVisible(headerControl);
					prev.Focus();
					GridControl gridControl = prev as GridControl;
					if (gridControl != null)
					{
						((GridView)gridControl.MainView).MoveLastVisible();
					}
					ScrollControlIntoView(prev);
				}

				if (e.KeyCode == Keys.Down)
				{
					Control next = GetNextVisible(headerControl);
					next.Focus();
					GridControl gridControl = next as GridControl;
					if (gridControl != null)
					{
						((GridView)gridControl.MainView).MoveFirst();
					}
					ScrollControlIntoView(next);
				}
			}

			/// <summary>
			/// Leaves the grid only at its edges: Up on the first row or Down on the last visible
			/// row. Other moves stay inside the grid.
			/// </summary>
			private void gridView_KeyDown(object sender, KeyEventArgs e)
			{
				GridView gridView = ((GridView)sender);
				if (e.KeyCode == Keys.Up && gridView.IsFirstRow)
				{
					Control prev = GetPrevVisible(gridView.GridControl);
					prev.Focus();
					ScrollControlIntoView(prev);
				}
				if (e.KeyCode == Keys.Down && gridView.IsLastVisibleRow)
				{
					Control next = GetNextVisible(gridView.GridControl);
					next.Focus();
					ScrollControlIntoView(next);
				}
			}

			/// <summary>
			/// Does nothing when the outer panel cannot scroll. Grids scroll to their focused row.
			/// A header is located by the top of its section panel, its parent's parent. If it is
			/// above the view, the view scrolls to its top; if below, the view scrolls until its
			/// bottom reaches the bottom edge. For example, with the view at 0, LargeChange 500 and
			/// a 36-pixel header at 600, Value becomes 136.
			/// </summary>
			private void ScrollControlIntoView(Control control)
			{
				if (!scrollablePanel.VerticalScroll.Visible) return;

				GridControl gridControl = control as GridControl;
				if (gridControl != null)
				{
					ScrollFocusedRowIntoView(gridControl);
				}
				else
				{
					Rectangle panelBounds = new Rectangle(0, scrollablePanel.VerticalScroll.Value,
						scrollablePanel.Width, scrollablePanel.Height);
					Rectangle controlBounds = new Rectangle(0, control.Parent.Parent.Bounds.Top,
						control.Parent.Width, control.Parent.Height);

					if (!panelBounds.Contains(controlBounds))
					{
						if (panelBounds.Y > controlBounds.Y)
						{
							scrollablePanel.VerticalScroll.Value = controlBounds.Y;
						}
						else
						{
							scrollablePanel.VerticalScroll.Value = controlBounds.Y + controlBounds.Height - scrollablePanel.VerticalScroll.LargeChange;
						}
					}
				}
			}

			/// <summary>
			/// The row's position in the panel is section top plus grid top plus the row's Y inside
			/// the grid. If the focused row has no layout info, GetGridRowInfo returns null and
			/// nothing scrolls.
			/// </summary>
			private void ScrollFocusedRowIntoView(GridControl gridControl)
			{
				if (!scrollablePanel.VerticalScroll.Visible) return;

				GridView gridView = (GridView)gridControl.MainView;
				GridRowInfo rowInfo = gridView.ViewInfo.GetGridRowInfo(gridView.FocusedRowHandle);
				if (rowInfo != null)
				{
					Rectangle panelBounds = new Rectangle(0, scrollablePanel.VerticalScroll.Value,
						scrollablePanel.Width, scrollablePanel.Height);
					Rectangle controlBounds = new Rectangle(0, gridView.GridControl.Parent.Top + gridView.GridControl.Top + rowInfo.Bounds.Y, rowInfo.Bounds.Width, rowInfo.Bounds.Height);

					if (!panelBounds.Contains(controlBounds))
					{
						if (panelBounds.Y > controlBounds.Y)
						{
							scrollablePanel.VerticalScroll.Value = controlBounds.Y;
						}
						else
						{
							scrollablePanel.VerticalScroll.Value = controlBounds.Y + controlBounds.Height - scrollablePanel.VerticalScroll.LargeChange;
						}
					}
				}
			}

			/// <summary>
			/// Returns the control itself at the start of the list, and skips hidden neighbours by
			/// calling itself on them. Hidden sections are skipped too, since WinForms reports
			/// Visible as false for controls inside a hidden parent. Example with the conflict
			/// section hidden and the get-latest checkbox as input: the conflict grid is hidden, so
			/// the call recurses on it and then on the conflict checkbox. That call returns the
			/// checkbox itself, which makes the first level return the conflict grid, and that
			/// equals the hidden neighbour, so the get-latest checkbox itself is returned.
			/// </summary>
			private Control GetPrevVisible(Control control)
			{
				int i = controlHierarchy.IndexOf(control);

				// A control that was never registered with TryAddToGroup raises an
				// ArgumentException.
				if (i == -1) throw new ArgumentException("Control is not found.");

				if (i > 0)
				{
					i--;
				}
				else
				{
					return control;
				}

				Control prev = controlHierarchy[i];
				if (!prev.Visible)
				{
					Control test = GetPrevVisible(prev);
					if (test == prev)
						return control;
					prev = test;
				}
				return prev;
			}

			/// <summary>
			/// Mirror of GetPrevVisible toward the end of the list. It returns the control itself
			/// when nothing visible follows.
			/// </summary>
			private Control GetNextVisible(Control control)
			{
				int i = controlHierarchy.IndexOf(control);

				if (i == -1) throw new ArgumentException("Control is not found.");

				if (i < controlHierarchy.Count - 1)
				{
					i++;
				}
				else
				{
					return control;
				}

				Control next = controlHierarchy[i];
				if (!next.Visible)
				{
					Control test = GetNextVisible(next);
					if (test == next)
						return control;
					next = test;
				}
				return next;
			}

			/// <summary>
			/// Keeps the newly focused row visible whenever the focus moves by any means.
			/// </summary>
			private void scroll_GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
			{
				ScrollFocusedRowIntoView(((GridView)sender).GridControl);
			}
		}

		/// <summary>
		/// Holds the grid's check column; if several columns qualify, the last one found wins.
		/// Space pressed in any other column moves focus to the check column and opens its editor
		/// with that key, so Space toggles the row's check.
		/// </summary>
		private class CheckColumnHelper
		{
			private CheckColumnGridView gridView;
			private GridColumn colCheck;
			private string activeFilterString;

			public CheckColumnHelper(CheckColumnGridView gridView)
			{
				foreach (GridColumn column in gridView.Columns)
				{
					if (gridView.IsCheckColumn(column))
					{
						colCheck = column;
                    }
				}
				this.gridView = gridView;
				this.gridView.KeyDown += gridView_KeyDown;
			}

			/// <summary>
			/// The filter string is saved before the filters are cleared, and data updates are
			/// paused until EndRefresh.
			/// </summary>
			public void BeginRefresh()
			{
				activeFilterString = gridView.ActiveFilterString;
				gridView.ClearSelection();
				gridView.ClearColumnsFilter();
				gridView.BeginDataUpdate();
			}

			/// <summary>
			/// The filter is put back only after data updates resume and the layout is recomputed,
			/// so it applies to the rebuilt rows.
			/// </summary>
			public void EndRefresh()
			{
				gridView.EndDataUpdate();
				gridView.LayoutChanged();
				gridView.ActiveFilterString = activeFilterString;
			}

			private void gridView_KeyDown(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Space && gridView.FocusedColumn != colCheck)
				{
					gridView.FocusedColumn = colCheck;
					gridView.ShowEditorByKey(e);
				}
			}
		}

		#endregion

		#region Inner Types

		/// <summary>
		/// The row is stored as a grid row handle, not a data-source index. Empty is the default
		/// value, a null Grid with row 0, and IsEmpty looks only at Grid.
		/// </summary>
		struct SelectedRowCache
		{
			public GridControl Grid;
			public int SelectedRow;
			public static readonly SelectedRowCache Empty = default(SelectedRowCache);
			public bool IsEmpty { get { return Grid == null; } }
		}

		#endregion
	}
}
