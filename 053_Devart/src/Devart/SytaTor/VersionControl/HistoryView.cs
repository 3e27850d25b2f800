/*
 * Windows Forms control that shows version-control history: a grid of revisions, the chosen
 * revision's comment and changed files, and a text comparer for the focused file. Loading is
 * delegated to a HistoryPresenter, and the view paces it with a state machine: SetViewState enters
 * a Ready state and starts the timer, and each timer_Tick advances it to the matching Start state.
 * The presenter reports back through the On…Done callbacks, which act only while the view is still
 * in a matching state, so stale results are ignored. Revision selection is trimmed to at most two
 * rows, and a single selection is paired with the row below it. Initialize must be called after
 * construction to bind the repository and the comparer's language, and it starts the first
 * revision load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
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
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a control allowing to view and compare file changes history.</summary>
	public partial class HistoryView : ScalableControl, IHistoryView, ICommandTarget
	{
		/// <summary>
		/// Wait indicators over the whole control, the revision-content panel and the comparer
		/// panel. SetViewState shows each one only in its own Start or Done state and hides the
		/// content it covers.
		/// </summary>
		protected WaitControl wcGetRevisions;
		protected WaitControl wcGetRevisionItems;
		protected WaitControl wcGetFile;

		private HistoryPresenter presenter;
		private ImageList imageList;
		/// <summary>
		/// Stays null until Initialize runs. SetFocusedControl treats null as "comparer not
		/// focused".
		/// </summary>
		private ITextCompareControl textComparer;

		/// <summary>
		/// Selection saved by a refresh, matched again by revision ID in RestoreSelection after the
		/// reload. While it is null, a finished revision load goes straight on to loading revision
		/// items.
		/// </summary>
		private IEnumerable<IRevision> selectedRevisions;

		/// <summary>
		/// Current step of the loading state machine. Every change goes through SetViewState.
		/// </summary>
		private HistoryState viewState;
		/// <summary>
		/// Base timer interval taken from the designer value. SetViewState restores it each time,
		/// because the file-text step raises it to 600 ms.
		/// </summary>
		private int timerInterval;

		private IContainer components;

		protected TableLayoutPanel tlpHistory;
		protected LabelControl lbSelect;
		protected FilterGridControl fgcRevisionsList;
		protected Timer timer;
		protected LabelControl lbHistoryisNotSupported;
		protected SimpleButton btRefresh;
		protected SplitContainerControl scMain;
		protected GridControl gcRevisions;
		protected GridView gvRevisions;
		protected RepositoryItemDateTimeEdit riDate;
		protected GridControl gcRevisionItems;
		protected GridView gvRevisionItems;
		protected RepositoryItemImageComboBox riOperation;
		protected MemoEdit edComment;
		protected TextCompareHostControl textCompareHostControl;
		protected SplitContainerControl scRevisions;
		protected SplitContainerControl scRevisionContent;

		/// <summary>Initializes a new instance of the <see cref="HistoryView"/> class.</summary>
		public HistoryView()
			: base()
		{
			// InitializeComponent must run first because InitializeRes and InitializeImages write
			// to the controls it creates.
			InitializeComponent();
			InitializeRes();
			InitializeImages();

			// The presenter must exist before SetViewState, which asks it whether the host is
			// active.
			presenter = new HistoryPresenter(this);

			wcGetRevisions = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
			wcGetRevisionItems = WaitControl.PlaceStandardWaitControl(scRevisions.Panel2, CommonServicesSR.PleaseWait);
			wcGetFile = WaitControl.PlaceStandardWaitControl(scMain.Panel2, CommonServicesSR.PleaseWait);

			lbSelect.Text = SourceControlSR.HistoryView_lbSelect_Text;
			// Hosts a comparer with no language service until Initialize replaces it with one
			// created for the real language.
			textCompareHostControl.Initialize(UIUtils.CreateTextComparerControl(null), scMain);
			// With the designer value of 300, each Ready state waits 300 ms before its Start state
			// shows a wait indicator.
			timerInterval = timer.Interval;
			btRefresh.Size = btRefresh.CalcBestSize();
			SetViewState(HistoryState.Initial);
		}

		/// <summary>Gets or sets the caption of the source text area.</summary>
		/// <value>The caption.</value>
		public string SourceCaption
		{
			get { return textCompareHostControl.SourceCaption; }
			set { textCompareHostControl.SourceCaption = value; }
		}

		/// <summary>Gets or sets the image of the source text area.</summary>
		/// <value>The image.</value>
		public Image SourceImage
		{
			get { return textCompareHostControl.SourceImage; }
			set { textCompareHostControl.SourceImage = value; }
		}

		/// <summary>Gets or sets the caption of the target text area.</summary>
		/// <value>The caption.</value>
		public string TargetCaption
		{
			get { return textCompareHostControl.TargetCaption; }
			set { textCompareHostControl.TargetCaption = value; }
		}

		/// <summary>Gets or sets the image of the target text area.</summary>
		/// <value>The image.</value>
		public Image TargetImage
		{
			get { return textCompareHostControl.TargetImage; }
			set { textCompareHostControl.TargetImage = value; }
		}

		/// <summary>Gets or sets the image of the text areas with source and target texts being equal.</summary>
		/// <value>The image.</value>
		public Image EqualityImage
		{
			get { return textCompareHostControl.EqualityImage; }
			set { textCompareHostControl.EqualityImage = value; }
		}

		/// <summary>Gets or sets a source assigned to the grid displaying VCS revisions.</summary>
		/// <value>An <see cref="DataTable"/> object.</value>
		public DataTable RevisionsDataSource
		{
			get { return (DataTable)gcRevisions.DataSource; }
			set
			{
				// Skipping an identical source avoids rebuilding the columns and re-running the
				// column setup below.
				if (gcRevisions.DataSource == value)
					return;

				gcRevisions.DataSource = value;
				// ForceInitialize creates the columns at once, so the name lookups below find
				// them. A null source has no columns, hence the early return.
				gcRevisions.ForceInitialize();

				if (gcRevisions.DataSource == null)
					return;

				// This hidden column holds the IRevision object that GetSelectedRevisions and
				// RestoreSelection read back.
				gvRevisions.Columns["ColRevisionInstance"].VisibleIndex = -1;
				gvRevisions.Columns["ColDate"].ColumnEdit = riDate;
			}
		}

		/// <summary>Gets or sets a source assigned to the grid displaying file changes in given revisions.</summary>
		/// <value>An <see cref="DataTable"/> object.</value>
		public DataTable RevisionItemsDataSource
		{
			get { return (DataTable)gcRevisionItems.DataSource; }
			set
			{
				// Same guard as RevisionsDataSource: an unchanged source keeps its columns and
				// settings.
				if (gcRevisionItems.DataSource == value)
					return;

				gcRevisionItems.DataSource = value;
				gcRevisionItems.ForceInitialize();

				if (gcRevisionItems.DataSource == null)
					return;

				gvRevisionItems.Columns["ColOperation"].ColumnEdit = riOperation;
				gvRevisionItems.Columns["ColOperation"].OptionsColumn.AllowSort = DefaultBoolean.True;
				// Sorting by display text orders rows by the caption that
				// gvRevisionItems_CustomDrawCell draws, not by the underlying value.
				gvRevisionItems.Columns["ColOperation"].SortMode = ColumnSortMode.DisplayText;
				gvRevisionItems.Columns["ColOperation"].SortOrder = ColumnSortOrder.Ascending;
				GridColumn colTarget = gvRevisionItems.Columns["ColTarget"];
				GridColumn colSource = gvRevisionItems.Columns["ColSource"];
				// Native operation, old path, target and source stay hidden. CustomDrawCell still
				// reads them to build the displayed operation and rename text.
				gvRevisionItems.Columns["ColNativeOperation"].VisibleIndex = gvRevisionItems.Columns["ColOldPath"].VisibleIndex = colTarget.VisibleIndex = colSource.VisibleIndex = -1;
				gvRevisionItems.Columns["ColNativeOperation"].Caption = gvRevisionItems.Columns["ColOperation"].GetTextCaption();
				// The find panel searches only the path column.
				gvRevisionItems.OptionsFind.FindFilterColumns = "ColPath";
			}
		}

		/// <summary>Gets or sets the comment of currently selected revision.</summary>
		/// <value>A <see cref="string"/> comment.</value>
		public string Comment
		{
			get { return edComment.Text; }
			set { edComment.Text = value; }
		}

		/// <summary>Gets error provider control of the host window. </summary>
		/// <value>An <see cref="IErrorProvider"/> object.</value>
		/// <remarks>Call the <see cref="SetErrorProvider">SetErrorProvider(IErrorProvider)</see> method to set error control provider.</remarks>
		protected IErrorProvider ErrorProvider
		{
			get { return presenter.GetErrorProvider(); }
		}

		/// <summary>
		/// Determines whether the text comparer contains the input focus.
		/// </summary>
		/// <returns><c>true</c> if the text comparer contains the focus, otherwise <c>false</c>.</returns>
		private bool SetFocusedControl()
		{
			// Despite its name, only reports whether the comparer holds focus. ShortcutContext and
			// command routing use this to decide whether keys and commands go to the comparer.
			return textComparer != null && ((Control)textComparer).ContainsFocus;
		}

		/// <summary>Performs container-specific initialization.</summary>
		/// <param name="repositoryInfo">An <see cref="IRepositoryInfo"/> object containing paths to Source Control
		/// items, associated with the history view to initialize.</param>
		/// <param name="files">Files whose history is displayed.</param>
		/// <param name="languageServiceId">Language service ID for the text comparer.</param>
		public void Initialize(IRepositoryInfo repositoryInfo, IEnumerable<string> files = null, string languageServiceId = null)
		{
			// The presenter is bound first so that the load started by the final SetViewState uses
			// this repository.
			presenter.Initialize(repositoryInfo, files);

			textComparer = UIUtils.CreateTextComparerControl(languageServiceId);
			textCompareHostControl.Initialize(textComparer, scMain);

			bool historySupported = VersionControlUtils.IsHistorySupported(repositoryInfo.VersionControl);

			// Shows or hides every cell of the layout, the notice label included. The next line
			// then sets the label to the opposite state.
			foreach (Control control in tlpHistory.Controls)
				control.Visible = historySupported;

			lbHistoryisNotSupported.Visible = !historySupported;
			// When history is unsupported, the label's row takes 100% of the height so the notice
			// fills the control. Otherwise it gets an auto-sized row.
			tlpHistory.RowStyles[tlpHistory.GetRow(lbHistoryisNotSupported)] = historySupported ?
				new RowStyle() : new RowStyle(SizeType.Percent, 100);

			SetViewState(HistoryState.ReadyToGetRevisions);
		}

		/// <summary>Sets the error provider control of the host window.</summary>
		/// <param name="errorProvider">The <see cref="IErrorProvider"/> object.</param>
		public void SetErrorProvider(IErrorProvider errorProvider)
		{
			presenter.SetErrorProvider(errorProvider);
		}
		/// <summary>Called when default skin changes.</summary>
		/// <param name="visualStyleService"><see cref="IVisualStyleService"/> instance.</param>
		public void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
		{
			edComment.BackColor = visualStyleService.GetColor(SkinColors.CommonSkins_Control);
		}

		public IEnumerable<IRevision> GetSelectedRevisions(bool withFakeSelection)
		{
			List<IRevision> result = new List<IRevision>();

			// Row handles in the grid's selection order. Trimming to two rows happens earlier, in
			// SetRevisionSelection.
			List<int> selectedGridRowIndices = ((ColumnView)gvRevisions).GetSelectedRows().ToList();

			// If there is one revision selected, show files changed for it. Fake-select the next one (below).
			// If there are two revisions selected, show differences for these revisions.
			// If there are more than two selected, show differences for the first and last revision only.
			if (selectedGridRowIndices.Count() == 1 && withFakeSelection)
			{
				// Example: only handle 3 selected with fake selection requested gives [3, 4] if
				// handle 4 exists. On the last row, only [3] is returned.
				int nextRevisionHandle = selectedGridRowIndices[0] + 1;

				if (gvRevisions.IsValidRowHandle(nextRevisionHandle))
					selectedGridRowIndices.Add(nextRevisionHandle);
			}

			// Each handle maps to the IRevision stored in the hidden ColRevisionInstance column.
			// Invalid handles are skipped, so an empty grid gives an empty list.
			foreach (int gridRowIndex in selectedGridRowIndices)
				if (gvRevisions.IsValidRowHandle(gridRowIndex))
					result.Add((IRevision)gvRevisions.GetRowCellValue(gridRowIndex, "ColRevisionInstance"));

			return result;
		}

		public void OnGetRevisionsDone(Exception exception)
		{
			// The gvRevisions is empty if there is no repository assigned
			// or there were no remote revisions.
			if (gvRevisions.Columns.Count > 0)
			{
				// The newest revision comes first.
				gvRevisions.Columns["ColDate"].SortOrder = ColumnSortOrder.Descending;

				// Manually calculating columns width so it is calculated
				// taking into account the header captions as well, as well fixed
				gvRevisions.Columns["ColId"].MaxWidth = gvRevisions.Columns["ColId"].MinWidth = gvRevisions.Columns["ColId"].GetBestWidth();
				gvRevisions.Columns["ColDate"].MaxWidth = gvRevisions.Columns["ColDate"].MinWidth = gvRevisions.Columns["ColDate"].GetBestWidth();
				gvRevisions.Columns["ColAuthor"].MaxWidth = gvRevisions.Columns["ColAuthor"].MinWidth = gvRevisions.Columns["ColAuthor"].GetBestWidth();
			}

			// Runs for failed loads too, so the grid reflects whatever data the presenter left.
			gvRevisions.RefreshData();

			if (exception != null)
			{
				SetViewState(HistoryState.Initial);
				return;
			}

			// Without a saved selection, revision items load right away. After a refresh, the view
			// returns to Initial and reapplies the earlier selection instead.
			if (this.selectedRevisions == null)
			{
				SetViewState(HistoryState.ReadyToGetRevisionItems);
				return;
			}

			SetViewState(HistoryState.Initial);
			RestoreSelection();
		}

		public void OnGetRevisionItemsDone(Exception exception)
		{
			// Accepts the result only while still waiting for items. If the selection has already
			// moved on, the state is left alone. A failure returns to Initial.
			if (viewState == HistoryState.ReadyToGetRevisionItems || viewState == HistoryState.GetRevisionItemsStart)
				SetViewState(exception == null ? HistoryState.ReadyToGetFilesTexts : HistoryState.Initial);

			// The gvRevisionItems is empty if there is no repository assigned
			// or there were no selected revisions.
			if (gvRevisionItems.Columns.Count > 0)
			{
				// Example: a 60-pixel best width for the native text, plus 8, plus a 16-pixel icon
				// gives a fixed width of 84 pixels, room for icon and caption.
				int operationColumnWidth = gvRevisionItems.Columns["ColNativeOperation"].GetBestWidth();
				operationColumnWidth += 8;
				operationColumnWidth += imageList.Images[0].Width;
				gvRevisionItems.Columns["ColOperation"].MaxWidth = gvRevisionItems.Columns["ColOperation"].MinWidth = operationColumnWidth;
			}
		}

		public void CleanFilesText()
		{
			SetFilesText(String.Empty, String.Empty);
		}

		public void OnGetFilesTextDone(String sourceText, String targetText)
		{
			// Texts arriving after the view has left the file-text states are dropped, so a late
			// result cannot overwrite the comparer.
			if (viewState == HistoryState.GetFilesTextsStart || viewState == HistoryState.GetFilesTextsDone)
			{
				SetFilesText(sourceText, targetText);
				SetViewState(HistoryState.Initial);
			}
		}

		public void SetFilesText(string sourceText, string targetText)
		{
			// Differences are highlighted only when both sides have text. CleanFilesText's empty
			// strings therefore show plain, empty panes.
			textComparer.ShowDifferences = !string.IsNullOrEmpty(sourceText) && !string.IsNullOrEmpty(targetText);
			textComparer.SetTexts(sourceText, targetText, null);
		}

		/// <summary>
		/// Mingles external icons with defined ones.
		/// </summary>
		private void InitializeImages()
		{
			// Without an image service, the refresh button, operation icons and combo items are
			// not set up at all.
			if (ServiceManager.Images == null)
				return;

			btRefresh.Image = ServiceManager.Images.GetImage(4308);

			imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			// Keys are the ChangeType names, so combo items can find their icon by key below.
			imageList.Images.Add(ChangeType.Add.ToString(), ServiceManager.Images.GetImage(4312));
			imageList.Images.Add(ChangeType.Modify.ToString(), ServiceManager.Images.GetImage(4314));
			imageList.Images.Add(ChangeType.Remove.ToString(), ServiceManager.Images.GetImage(4313));
			imageList.Images.Add(ChangeType.Rename.ToString(), ServiceManager.Images.GetImage(1015));

			riOperation.SmallImages = imageList;
			riOperation.Items.AddEnum(typeof(ChangeType));

			foreach (ImageComboBoxItem item in riOperation.Items)
			{
				// The image is looked up while Value is still the enum, whose string is the key
				// name. Only afterwards is Value replaced by its int.
				item.ImageIndex = imageList.Images.IndexOfKey(Convert.ToString(item.Value));
				item.Value = (int)item.Value;
			}
		}

		/// <summary>
		/// Switches the state of the control view.
		/// </summary>
		/// <param name="st">The new view state</param>
		private void SetViewState(HistoryState st)
		{
			// An inactive host forces Initial, so no timer or load starts while the host is
			// inactive. The timer is always stopped and reset before the new state decides whether
			// to restart it.
			viewState = presenter.IsHostActive() ? st : HistoryState.Initial;
			timer.Stop();
			timer.Interval = timerInterval;

			wcGetRevisions.Visible = viewState == HistoryState.GetRevisionsStart;
			wcGetRevisionItems.Visible = viewState == HistoryState.GetRevisionItemsStart;
			// The file wait indicator appears only in GetFilesTextsDone and only while the compare
			// panel is expanded.
			wcGetFile.Visible = !textCompareHostControl.Collapsed && viewState == HistoryState.GetFilesTextsDone;

			tlpHistory.Visible = !wcGetRevisions.Visible;
			scRevisionContent.Visible = !wcGetRevisionItems.Visible;
			textCompareHostControl.Visible = !wcGetFile.Visible;
			switch (viewState)
			{
				case HistoryState.ReadyToGetRevisions:
					timer.Start();
					// Loading starts now, and the wait indicator appears only once the timer ticks
					// into GetRevisionsStart. If the presenter reports completion via
					// OnGetRevisionsDone before the first tick, SetViewState stops the timer and
					// the indicator never appears.
					presenter.LoadRevisions();
					break;
				case HistoryState.ReadyToGetRevisionItems:
					timer.Start();
					presenter.LoadRevisionItems();
					break;
				case HistoryState.ReadyToGetFilesTexts:
					// No load here: the tick moves on to GetFilesTextsStart, so rapid focus
					// changes restart the delay instead of fetching each file.
					timer.Start();
					break;
				case HistoryState.GetFilesTextsStart:
					timer.Interval = 600;//some time for the case when user checks several diferent revisions in 'History' tab
					timer.Start();
					DataRow currentGridRevisionItem = gvRevisionItems.IsValidRowHandle(gvRevisionItems.FocusedRowHandle)
						? gvRevisionItems.GetDataRow(gvRevisionItems.FocusedRowHandle) : null;

					// If the focused item is the one the presenter already has, or no row is
					// focused, there is nothing new to fetch, so the view drops back to Initial.
					bool filesTextsEqual = currentGridRevisionItem == presenter.GetCurrentRevisionItem() || currentGridRevisionItem == null;
					presenter.SetCurrentRevisionItem(currentGridRevisionItem);
					if (filesTextsEqual)
						SetViewState(HistoryState.Initial);
					break;
				default:
					break;
			}
		}

		/// <summary>Sets multiple selection in the grid with revisions.</summary>
		/// <param name="selectedRow">The most recently selected row.</param>
		private void SetRevisionSelection(int selectedRow)
		{
			// Selections of up to two rows are kept as they are, and the
			// BeginSelection/EndSelection pair batches the re-selection. Once the selection is
			// down to two rows, a repeat call returns at once.
			List<Int32> selection = new List<int>(((ColumnView)gvRevisions).GetSelectedRows());
			if (selection.Count <= 2)
				return;

			gvRevisions.BeginSelection();
			try
			{
				((ColumnView)gvRevisions).ClearSelection();
				// Example: selection [2, 5, 9] with row 5 just selected (index 1): 5 is 3 rows
				// from 2 and 4 from 9, so 5 and 9 are kept. With any other recent row, 2 and 9 are
				// kept.
				int startRow = selection[0];
				int endRow = selection[selection.Count - 1];
				// If there are more than two selected, keep only two of them.
				// If the most recently selected row is the second one, keep it together with the farthest of the outer rows.
				if (((ColumnView)gvRevisions).IsValidRowHandle(selectedRow) && selection.IndexOf(selectedRow) == 1)
				{
					int startDiff = Math.Abs(selectedRow - startRow);
					int endDiff = Math.Abs(selectedRow - endRow);
					gvRevisions.SelectRow(selectedRow);
					gvRevisions.SelectRow(startDiff > endDiff ? startRow : endRow);
					return;
				}
				gvRevisions.SelectRow(startRow);
				gvRevisions.SelectRow(endRow);
			}
			finally
			{
				gvRevisions.EndSelection();
			}
		}

		private void RestoreSelection()
		{
			if (this.selectedRevisions == null)
				return;

			List<int> selection = new List<int>();

			// Revision IDs are compared ignoring case. Each matching data-row index is converted
			// to a grid row handle, because sorting changes the row order.
			for (int i = 0; i < RevisionsDataSource.Rows.Count; i++)
			{
				DataRow revisionRow = RevisionsDataSource.Rows[i];
				if (selectedRevisions.FirstOrDefault(item => string.Equals(item.RevisionId,
					((IRevision)revisionRow["ColRevisionInstance"]).RevisionId, StringComparison.OrdinalIgnoreCase)) != null)
					selection.Add(gvRevisions.GetRowHandle(i));
			}

			foreach (int revisionHandle in selection)
				gvRevisions.SelectRow(revisionHandle);

			// Scrolls to the first restored row, or to the top when nothing matched.
			gvRevisions.TopRowIndex = selection.Count == 0 || !gvRevisions.IsValidRowHandle(selection.First()) ? 0 : selection.First();
		}

		private static string GetRevisionItemTypeCaption(ChangeType operation)
		{
			switch (operation)
			{
				case ChangeType.Add: return SourceControlSR.ChangeTypeAddDisplayText;
				case ChangeType.Remove: return SourceControlSR.ChangeTypeRemoveDisplayText;
				case ChangeType.Modify: return SourceControlSR.ChangeTypeModifyDisplayText;
				case ChangeType.Rename: return SourceControlSR.ChangeTypeRenameDisplayText;
				// A ChangeType other than these four makes cell drawing throw.
				default: throw new NotImplementedException(operation.ToString());
			}
		}

		public event EventHandler SelectedRevisionsChanged;

		private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetRevisionSelection(e.ControllerRow);
			SetViewState(HistoryState.ReadyToGetRevisionItems);

			if (SelectedRevisionsChanged != null)
				SelectedRevisionsChanged(this, EventArgs.Empty);
		}

		private void gvRevisionItems_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			ChangeType operation = (ChangeType)gvRevisionItems.GetRowCellValue(e.RowHandle, "ColOperation");
			switch (e.Column.FieldName)
			{
				case "ColOperation":
					String nativeOperation = gvRevisionItems.GetRowCellValue(e.RowHandle, "ColNativeOperation") as String;
					// The VCS's own operation text wins. The localized caption is used only when
					// it is null or empty.
					e.DisplayText = (string.IsNullOrEmpty(nativeOperation)) ? GetRevisionItemTypeCaption (operation) : nativeOperation ;
					return;
				case "ColPath":
					if (operation == ChangeType.Rename)
						e.DisplayText = String.Format(CultureInfo.CurrentCulture, VersionControlSR.RenamedFrom, gvRevisionItems.GetRowCellValue(e.RowHandle, "ColPath"), gvRevisionItems.GetRowCellValue(e.RowHandle, "ColOldPath"));
					break;
			}
		}

		private void gvRevisionItems_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			// Every focus change restarts the file-text delay.
			SetViewState(HistoryState.ReadyToGetFilesTexts);
		}

		private void gvRevision_KeyDown(object sender, KeyEventArgs e)
		{
			GridView gridView = (GridView)sender;
			// F3 or Ctrl+F opens the find panel only for a grid that allows it. The revisions grid
			// disallows it, so this applies to the items grid.
			if (((ColumnViewOptionsFind)gridView.OptionsFind).AllowFindPanel &&
				(e.KeyCode == Keys.F3 || (e.Modifiers == Keys.Control && e.KeyCode == Keys.F)))
			{
				gridView.ShowFindPanel();
				e.Handled = true;
				return;
			}
			// Marking Ctrl+A handled prevents the grid's select-all, so the revisions grid cannot
			// end up with every row selected.
			e.Handled |= (e.Modifiers == Keys.Control && e.KeyCode == Keys.A);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Each Ready state advances to its Start state, and a tick during GetFilesTextsStart
			// moves it to GetFilesTextsDone to show the file wait indicator. Any other state falls
			// back to Initial.
			switch (viewState)
			{
				case HistoryState.ReadyToGetRevisions:
					SetViewState(HistoryState.GetRevisionsStart);
					break;
				case HistoryState.ReadyToGetRevisionItems:
					SetViewState(HistoryState.GetRevisionItemsStart);
					break;
				case HistoryState.ReadyToGetFilesTexts:
					SetViewState(HistoryState.GetFilesTextsStart);
					break;
				case HistoryState.GetFilesTextsStart:
					SetViewState(HistoryState.GetFilesTextsDone);
					break;
				default:
					SetViewState(HistoryState.Initial);
					break;
			}
		}

		private void btRefresh_Click(object sender, EventArgs e)
		{
			// Ignored while a load is in progress. The selection is saved without the fake row so
			// that only rows the user chose are restored.
			if (viewState != HistoryState.Initial) return;
			this.selectedRevisions = GetSelectedRevisions(false);
			SetViewState(HistoryState.ReadyToGetRevisions);
		}

		public String ShortcutContext
		{
			// Shortcuts use the text-editor context while the comparer holds focus.
			get { return SetFocusedControl() ? "TextEditor" : "SourceControl"; }
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			switch (command.Name)
			{
				case "Find":
					if (gvRevisionItems.OptionsFind.AllowFindPanel)
					{
						gvRevisionItems.ShowFindPanel();
						return CommandStatus.Handled;
					}
					break;

				case "Refresh":
					// Reported as handled even when ignored mid-load, so the command does not pass
					// to other targets.
					if (viewState == HistoryState.Initial)
					{
						this.selectedRevisions = GetSelectedRevisions(false);
						SetViewState(HistoryState.ReadyToGetRevisions);
					}
					return CommandStatus.Handled;
				default:
					if (SetFocusedControl())
						return ServiceManager.Commands.InvokeCommand(command, instance, new ICommandTarget[] { (ICommandTarget)textComparer });
					break;
			}

			return CommandStatus.NotSupported;
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			switch (command.Name)
			{
				case "Find":
					if (gvRevisionItems.OptionsFind.AllowFindPanel)
					{
						command.Visible = command.Enabled = true;
						return CommandStatus.Handled;
					}
					break;
				case "Refresh":
					// Refresh is enabled and visible only while no load is running.
					command.Enabled = command.Visible = viewState == HistoryState.Initial;
					return CommandStatus.Handled;
				default:
					if (SetFocusedControl())
						return ServiceManager.Commands.UpdateCommand(command, instance, new ICommandTarget[] { (ICommandTarget)textComparer });
					break;
			}

			return CommandStatus.NotSupported;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			// The presenter is disposed whether or not disposing is true.
			if (presenter != null)
				presenter.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: row 0 holds the not-supported label, row 1 the refresh button, caption
		/// and revision filter, and row 2 the split between revision grids and comparer. The timer
		/// gets a 300 ms interval.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			tlpHistory = new TableLayoutPanel();
			scMain = new SplitContainerControl();
			scRevisions = new SplitContainerControl();
			gcRevisions = new GridControl();
			gvRevisions = new GridView();
			riDate = new RepositoryItemDateTimeEdit();
			scRevisionContent = new SplitContainerControl();
			edComment = new MemoEdit();
			gcRevisionItems = new GridControl();
			gvRevisionItems = new GridView();
			riOperation = new RepositoryItemImageComboBox();
			textCompareHostControl = new TextCompareHostControl();
			fgcRevisionsList = new FilterGridControl();
			lbSelect = new LabelControl();
			btRefresh = new SimpleButton();
			lbHistoryisNotSupported = new LabelControl();
			timer = new Timer(components);
			tlpHistory.SuspendLayout();
			((ISupportInitialize)scMain).BeginInit();
			scMain.SuspendLayout();
			((ISupportInitialize)scRevisions).BeginInit();
			scRevisions.SuspendLayout();
			((ISupportInitialize)gcRevisions).BeginInit();
			((ISupportInitialize)gvRevisions).BeginInit();
			((ISupportInitialize)riDate).BeginInit();
			((ISupportInitialize)riDate.CalendarTimeProperties).BeginInit();
			((ISupportInitialize)scRevisionContent).BeginInit();
			scRevisionContent.SuspendLayout();
			((ISupportInitialize)edComment).BeginInit();
			((ISupportInitialize)edComment.Properties).BeginInit();
			((ISupportInitialize)gcRevisionItems).BeginInit();
			((ISupportInitialize)gvRevisionItems).BeginInit();
			((ISupportInitialize)riOperation).BeginInit();
			SuspendLayout();
			// 
			// tlpHistory
			// 
			tlpHistory.ColumnCount = 3;
			tlpHistory.ColumnStyles.Add(new ColumnStyle());
			tlpHistory.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpHistory.ColumnStyles.Add(new ColumnStyle());
			tlpHistory.Controls.Add(scMain, 0, 2);
			tlpHistory.Controls.Add(fgcRevisionsList, 2, 1);
			tlpHistory.Controls.Add(lbSelect, 1, 1);
			tlpHistory.Controls.Add(btRefresh, 0, 1);
			tlpHistory.Controls.Add(lbHistoryisNotSupported, 0, 0);
			tlpHistory.Dock = DockStyle.Fill;
			tlpHistory.Location = new Point(0, 0);
			tlpHistory.Margin = new Padding(0);
			tlpHistory.Name = "tlpHistory";
			tlpHistory.RowCount = 3;
			tlpHistory.RowStyles.Add(new RowStyle());
			tlpHistory.RowStyles.Add(new RowStyle());
			tlpHistory.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpHistory.Size = new Size(458, 451);
			tlpHistory.TabIndex = 0;
			// 
			// scMain
			// 
			tlpHistory.SetColumnSpan(scMain, 3);
			scMain.Dock = DockStyle.Fill;
			scMain.Horizontal = false;
			scMain.Location = new Point(0, 47);
			scMain.Margin = new Padding(0, 4, 0, 0);
			scMain.Name = "scMain";
			scMain.Panel1.Controls.Add(scRevisions);
			scMain.Panel2.Controls.Add(textCompareHostControl);
			scMain.Size = new Size(458, 404);
			scMain.SplitterPosition = 184;
			scMain.TabIndex = 4;
			// 
			// scRevisions
			// 
			scRevisions.Dock = DockStyle.Fill;
			scRevisions.FixedPanel = SplitFixedPanel.None;
			scRevisions.Location = new Point(0, 0);
			scRevisions.Name = "scRevisions";
			scRevisions.Panel1.Controls.Add(gcRevisions);
			scRevisions.Panel2.Controls.Add(scRevisionContent);
			scRevisions.Size = new Size(458, 184);
			scRevisions.SplitterPosition = 227;
			scRevisions.TabIndex = 0;
			// 
			// gcRevisions
			// 
			gcRevisions.Dock = DockStyle.Fill;
			gcRevisions.Location = new Point(0, 0);
			gcRevisions.MainView = gvRevisions;
			gcRevisions.Margin = new Padding(0, 0, 4, 0);
			gcRevisions.Name = "gcRevisions";
			gcRevisions.RepositoryItems.AddRange(new RepositoryItem[] { riDate });
			gcRevisions.Size = new Size(227, 184);
			gcRevisions.TabIndex = 0;
			gcRevisions.ViewCollection.AddRange(new BaseView[] { gvRevisions });
			// 
			// gvRevisions
			// 
			gvRevisions.FocusRectStyle = DrawFocusRectStyle.None;
			gvRevisions.GridControl = gcRevisions;
			gvRevisions.Name = "gvRevisions";
			gvRevisions.OptionsBehavior.Editable = false;
			gvRevisions.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDownFocused;
			gvRevisions.OptionsBehavior.ReadOnly = true;
			gvRevisions.OptionsCustomization.AllowColumnMoving = false;
			gvRevisions.OptionsCustomization.AllowFilter = false;
			gvRevisions.OptionsCustomization.AllowGroup = false;
			gvRevisions.OptionsCustomization.AllowSort = false;
			gvRevisions.OptionsFind.AllowFindPanel = false;
			gvRevisions.OptionsMenu.EnableColumnMenu = false;
			gvRevisions.OptionsMenu.EnableFooterMenu = false;
			gvRevisions.OptionsMenu.EnableGroupPanelMenu = false;
			gvRevisions.OptionsNavigation.UseTabKey = false;
			gvRevisions.OptionsSelection.EnableAppearanceFocusedCell = false;
			gvRevisions.OptionsSelection.MultiSelect = true;
			gvRevisions.OptionsView.RowAutoHeight = true;
			gvRevisions.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			gvRevisions.OptionsView.ShowGroupPanel = false;
			gvRevisions.OptionsView.ShowIndicator = false;
			gvRevisions.SelectionChanged += new SelectionChangedEventHandler(OnGridSelectionChanged);
			gvRevisions.KeyDown += new KeyEventHandler(gvRevision_KeyDown);
			// 
			// riDate
			// 
			riDate.AllowDropDownWhenReadOnly = DefaultBoolean.False;
			riDate.FormatOptionGroupName = null;
			riDate.FormatOptionName = null;
			riDate.Mask.EditMask = "G";
			riDate.Name = "riDate";
			// 
			// scRevisionContent
			// 
			scRevisionContent.Dock = DockStyle.Fill;
			scRevisionContent.Horizontal = false;
			scRevisionContent.Location = new Point(0, 0);
			scRevisionContent.Name = "scRevisionContent";
			scRevisionContent.Panel1.Controls.Add(edComment);
			scRevisionContent.Panel2.Controls.Add(gcRevisionItems);
			scRevisionContent.Size = new Size(226, 184);
			scRevisionContent.SplitterPosition = 66;
			scRevisionContent.TabIndex = 2;
			// 
			// edComment
			// 
			edComment.Dock = DockStyle.Fill;
			edComment.Location = new Point(0, 0);
			edComment.Margin = new Padding(0);
			edComment.Name = "edComment";
			edComment.Properties.ReadOnly = true;
			edComment.Properties.ScrollBars = ScrollBars.None;
			edComment.Size = new Size(226, 66);
			edComment.TabIndex = 1;
			edComment.UseOptimizedRendering = true;
			// 
			// gcRevisionItems
			// 
			gcRevisionItems.Dock = DockStyle.Fill;
			gcRevisionItems.Location = new Point(0, 0);
			gcRevisionItems.MainView = gvRevisionItems;
			gcRevisionItems.Margin = new Padding(4, 0, 0, 0);
			gcRevisionItems.Name = "gcRevisionItems";
			gcRevisionItems.RepositoryItems.AddRange(new RepositoryItem[] { riOperation });
			gcRevisionItems.Size = new Size(226, 113);
			gcRevisionItems.TabIndex = 0;
			gcRevisionItems.ViewCollection.AddRange(new BaseView[] { gvRevisionItems });
			// 
			// gvRevisionItems
			// 
			gvRevisionItems.FocusRectStyle = DrawFocusRectStyle.None;
			gvRevisionItems.GridControl = gcRevisionItems;
			gvRevisionItems.Name = "gvRevisionItems";
			gvRevisionItems.OptionsBehavior.Editable = false;
			gvRevisionItems.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDownFocused;
			gvRevisionItems.OptionsBehavior.ReadOnly = true;
			gvRevisionItems.OptionsCustomization.AllowColumnMoving = false;
			gvRevisionItems.OptionsCustomization.AllowFilter = false;
			gvRevisionItems.OptionsCustomization.AllowGroup = false;
			gvRevisionItems.OptionsFind.ShowFindButton = false;
			gvRevisionItems.OptionsMenu.EnableColumnMenu = false;
			gvRevisionItems.OptionsMenu.EnableFooterMenu = false;
			gvRevisionItems.OptionsMenu.EnableGroupPanelMenu = false;
			gvRevisionItems.OptionsNavigation.UseTabKey = false;
			gvRevisionItems.OptionsSelection.EnableAppearanceFocusedCell = false;
			gvRevisionItems.OptionsView.RowAutoHeight = true;
			gvRevisionItems.OptionsView.ShowGroupPanel = false;
			gvRevisionItems.OptionsView.ShowIndicator = false;
			gvRevisionItems.CustomDrawCell += new RowCellCustomDrawEventHandler(gvRevisionItems_CustomDrawCell);
			gvRevisionItems.FocusedRowChanged += new FocusedRowChangedEventHandler(gvRevisionItems_FocusedRowChanged);
			gvRevisionItems.KeyDown += new KeyEventHandler(gvRevision_KeyDown);
			// 
			// riOperation
			// 
			riOperation.Name = "riOperation";
			// 
			// textCompareHostControl
			// 
			textCompareHostControl.Detachable = false;
			textCompareHostControl.Dock = DockStyle.Fill;
			textCompareHostControl.EqualityImage = null;
			textCompareHostControl.Location = new Point(0, 0);
			textCompareHostControl.Margin = new Padding(0);
			textCompareHostControl.Name = "textCompareHostControl";
			textCompareHostControl.Size = new Size(458, 215);
			textCompareHostControl.SourceCaption = "";
			textCompareHostControl.SourceImage = null;
			textCompareHostControl.TabIndex = 0;
			textCompareHostControl.TargetCaption = "";
			textCompareHostControl.TargetImage = null;
			// 
			// fgcRevisionsList
			// 
			fgcRevisionsList.CellImageSize = new Size(0, 0);
			fgcRevisionsList.DrawEntrances = true;
			fgcRevisionsList.Font = new Font("Tahoma", 8.25F);
			fgcRevisionsList.Location = new Point(278, 21);
			fgcRevisionsList.Margin = new Padding(8, 1, 0, 0);
			fgcRevisionsList.Name = "fgcRevisionsList";
			fgcRevisionsList.NavigateToFirstItemAfterFiltering = false;
			fgcRevisionsList.ScaleControls = false;
			fgcRevisionsList.ShowCount = true;
			fgcRevisionsList.Size = new Size(180, 20);
			fgcRevisionsList.TabIndex = 3;
			fgcRevisionsList.UseCustomActiveControlTracking = false;
			fgcRevisionsList.View = gvRevisions;
			// 
			// lbSelect
			// 
			lbSelect.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
			lbSelect.AutoSizeMode = LabelAutoSizeMode.None;
			lbSelect.Dock = DockStyle.Fill;
			lbSelect.Location = new Point(88, 20);
			lbSelect.Margin = new Padding(8, 0, 0, 0);
			lbSelect.Name = "lbSelect";
			lbSelect.Size = new Size(182, 23);
			lbSelect.TabIndex = 2;
			// 
			// btRefresh
			// 
			btRefresh.ImageLocation = ImageLocation.MiddleCenter;
			btRefresh.Location = new Point(0, 20);
			btRefresh.Margin = new Padding(0);
			btRefresh.Name = "btRefresh";
			btRefresh.Size = new Size(80, 23);
			btRefresh.TabIndex = 1;
			btRefresh.Text = "Refresh";
			btRefresh.ToolTip = "Refresh";
			btRefresh.Click += new EventHandler(btRefresh_Click);
			// 
			// lbHistoryisNotSupported
			// 
			lbHistoryisNotSupported.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			lbHistoryisNotSupported.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			lbHistoryisNotSupported.AutoSizeMode = LabelAutoSizeMode.None;
			tlpHistory.SetColumnSpan(lbHistoryisNotSupported, 3);
			lbHistoryisNotSupported.Dock = DockStyle.Fill;
			lbHistoryisNotSupported.Location = new Point(0, 0);
			lbHistoryisNotSupported.Margin = new Padding(0);
			lbHistoryisNotSupported.Name = "lbHistoryisNotSupported";
			lbHistoryisNotSupported.Size = new Size(458, 20);
			lbHistoryisNotSupported.TabIndex = 0;
			lbHistoryisNotSupported.Text = "Current Version Control System does not support changes history";
			lbHistoryisNotSupported.Visible = false;
			// 
			// timer
			// 
			timer.Interval = 300;
			timer.Tick += new EventHandler(timer_Tick);
			// 
			// HistoryView
			// 
			Controls.Add(tlpHistory);
			Margin = new Padding(0);
			Name = "HistoryView";
			Size = new Size(458, 451);
			tlpHistory.ResumeLayout(false);
			((ISupportInitialize)scMain).EndInit();
			scMain.ResumeLayout(false);
			((ISupportInitialize)scRevisions).EndInit();
			scRevisions.ResumeLayout(false);
			((ISupportInitialize)gcRevisions).EndInit();
			((ISupportInitialize)gvRevisions).EndInit();
			((ISupportInitialize)riDate.CalendarTimeProperties).EndInit();
			((ISupportInitialize)riDate).EndInit();
			((ISupportInitialize)scRevisionContent).EndInit();
			scRevisionContent.ResumeLayout(false);
			((ISupportInitialize)edComment.Properties).EndInit();
			((ISupportInitialize)edComment).EndInit();
			((ISupportInitialize)gcRevisionItems).EndInit();
			((ISupportInitialize)gvRevisionItems).EndInit();
			((ISupportInitialize)riOperation).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Runs after InitializeComponent and replaces the designer's literal texts with resource
		/// strings.
		/// </summary>
		private void InitializeRes()
		{
			btRefresh.Text = VersionControlRes.HistoryView_btRefresh_Text;
			btRefresh.ToolTip = VersionControlRes.HistoryView_btRefresh_ToolTip;
			lbHistoryisNotSupported.Text = VersionControlRes.HistoryView_lbHistoryisNotSupported_Text;
		}
	}
}
