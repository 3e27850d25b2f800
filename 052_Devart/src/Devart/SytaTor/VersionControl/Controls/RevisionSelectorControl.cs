/*
 * Lists a repository's revision history in a grid and lets the user pick one, raising
 * RevisionSelected with the chosen revision or with null from the head button. Setting
 * RepositoryInfo or pressing Refresh moves the control into RefreshList, which asks the presenter
 * to reload and starts a 300 ms timer. If the presenter still reports that it cannot refresh when
 * the timer ticks, the wait overlay is shown. OnGetRevisionsDone then formats the grid and enters
 * ResetSelection, which re-focuses the previously focused revision and enables the buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl.Controls
{
	/// <summary>
	/// Represents custom control for selecting revisions
	/// </summary>
	public partial class RevisionSelectorControl : UserControl, IHistoryView
	{
    #region Variables

    private RevisionSelectorPresenter presenter;
    private IRepositoryInfo riInfo;
    private SelectRevisionEventHandler handler;
    private ViewState state;

    #endregion

	  /// <summary>
		/// Represents the method that handles the selection of a revision
		/// </summary>
		public delegate void SelectRevisionEventHandler(object sender, IRevision revision);

    /// <summary>
    /// .ctor
    /// </summary>
    public RevisionSelectorControl()
    {
      InitializeComponent();
      // Localized texts are applied before the widths below are measured, so each button is sized
      // to its final caption.
      AcsText();

      btRefresh.Width = btRefresh.CalcBestSize().Width;
      btSelect.Width = btSelect.CalcBestSize().Width;
      btSelectHead.Width = btSelectHead.CalcBestSize().Width;


      presenter = new RevisionSelectorPresenter(this);
      wc = WaitControl.PlaceStandardWaitControl(gcHistory, SytaTor.CommonServicesSR.PleaseWait);

      // Default is not ResetSelection, so Refresh and Select start disabled until a history list
      // has loaded.
      ChangeState(ViewState.Default);
    }

    public IRepositoryInfo RepositoryInfo
    {
      get { return riInfo; }
      set
      {
        // Assigning the same reference again is ignored, so it does not trigger a second clear and
        // reload.
        if (riInfo == value)
        {
          return;
        }
        riInfo = value;
        presenter.Clear(riInfo, null);
        ChangeState(ViewState.RefreshList);
      }
    }

    #region HistoryControl

    void ChangeState(ViewState e)
    {
      // Every transition stops the timer; only RefreshList restarts it, so a load that finishes
      // within 300 ms never shows the wait overlay.
      tmRvCommentLoad.Stop();

      wc.Visible = (e == ViewState.Loading);
      switch (e)
      {
        case ViewState.RefreshList:
          // Remembers the focused row's ColId so ResetSelection can focus the same revision after
          // the data is replaced; with no valid focused row it stores an empty string.
          revisionInstance = gvHistory.IsValidRowHandle(gvHistory.FocusedRowHandle) ? Convert.ToString(gvHistory.GetRowCellValue(gvHistory.FocusedRowHandle, "ColId")) : string.Empty;
          presenter.RefreshHistoryList();
          tmRvCommentLoad.Start();
          break;

        case ViewState.ResetSelection:
          // An empty remembered id leaves the grid's default focus unchanged.
          if (string.IsNullOrEmpty(revisionInstance)) break;

          for (int i = 0; i < gvHistory.DataController.ListSourceRowCount; ++i)
          {
            int rvHandle = gvHistory.GetRowHandle(i);
            if (gvHistory.IsValidRowHandle(rvHandle))
            {
              IRevision revision = (IRevision)gvHistory.GetRowCellValue(rvHandle, "ColRevisionInstance");
              Guard.ArgumentNotNull(revision, "revision");
              // Ordinal comparison: ids must match exactly, including case.
              if (string.Equals(revision.RevisionId, revisionInstance, StringComparison.Ordinal))
              {
                gvHistory.FocusedRowHandle = rvHandle;
                break;
              }
            }
          }

          break;

        case ViewState.Default:
        case ViewState.Loading:
          break;

        default:
          throw new ArgumentOutOfRangeException("e");
      }

      // State is stored before RefreshButtons because that method reads it.
      state = e;
      RefreshButtons();
    }

    void RefreshButtons()
    {
      // Select and Refresh both need a loaded list and an idle presenter; Select also needs a
      // valid focused row, for example it stays disabled on an empty history. The head button is
      // never disabled here.
      btSelect.Enabled = btRefresh.Enabled = state == ViewState.ResetSelection && presenter.CanRefreshHistoryList();
      btSelect.Enabled = btSelect.Enabled && gvHistory.DataController.ListSourceRowCount > 0 && gvHistory.IsValidRowHandle(gvHistory.FocusedRowHandle);
    }

    /// <summary>
    /// Applies the same checks as RefreshButtons, so Enter and double-click do nothing while the
    /// Select button would be disabled.
    /// </summary>
    void OnItemDoubleClickEvent()
    {
      if (state != ViewState.ResetSelection || !presenter.CanRefreshHistoryList())
      {
        return;
      }

      if (gvHistory.DataController.ListSourceRowCount < 1 || !gvHistory.IsValidRowHandle(gvHistory.FocusedRowHandle))
      {
        return;
      }

      IRevision revision = (IRevision)gvHistory.GetRowCellValue(gvHistory.FocusedRowHandle, "ColRevisionInstance");
      Guard.ArgumentNotNull(revision, "revision");
      OnItemDoubleClick(revision);
    }

    void OnItemDoubleClick(IRevision revision)
    {
      // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between the
      // check and the call.
      SelectRevisionEventHandler temp = handler;
      if (temp != null) temp(this, revision);
    }

    void tmRvCommentLoad_Tick(object sender, EventArgs e)
    {
      // Shows the overlay only if the refresh requested in RefreshList is still running when the
      // timer fires; entering Loading also stops the timer, so it fires at most once per refresh.
      if (state == ViewState.RefreshList && !presenter.CanRefreshHistoryList())
      {
        ChangeState(ViewState.Loading);
      }
    }

    private void btRefresh_Click(object sender, EventArgs e)
    {
      if (presenter.CanRefreshHistoryList())
        ChangeState(ViewState.RefreshList);
    }

    private void btSelectClick_Click(object sender, EventArgs e)
    {
      if (state != ViewState.ResetSelection || !presenter.CanRefreshHistoryList())
      {
        return;
      }

      if (gvHistory.DataController.ListSourceRowCount < 1 || !gvHistory.IsValidRowHandle(gvHistory.FocusedRowHandle))
      {
        return;
      }

      IRevision revision = (IRevision)gvHistory.GetRowCellValue(gvHistory.FocusedRowHandle, "ColRevisionInstance");
      Guard.ArgumentNotNull(revision, "revision");
      OnItemDoubleClick(revision);
    }
    
    private void btSelectHead_Click(object sender, EventArgs e)
    {
      // Passes null instead of a grid revision and skips the state and row checks, so it works
      // even while the list is loading.
      OnItemDoubleClick(null);

    }

    private void gvHistory_DoubleClick(object sender, EventArgs e)
    {
      // Hit-tests the current mouse position in grid coordinates so double-clicks on headers or
      // empty space do not select anything.
      DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = gvHistory.CalcHitInfo(gcHistory.PointToClient(Control.MousePosition));
      if (info.InRow || info.InRowCell)
      {
        OnItemDoubleClickEvent();
      }
    }

    private void gcHistory_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        OnItemDoubleClickEvent();
      }
    }



    #endregion

    public enum ViewState
    {
      /// <summary>
      /// Initial state: nothing loaded and the buttons are disabled.
      /// </summary>
      Default,
      /// <summary>
      /// Data has loaded and selection is restored; this is the only state that enables selection.
      /// </summary>
      ResetSelection,
      RefreshList,
      Loading
    }
    #region Fields access

    public string Comment { get; set; }

    public Devart.Shell.Drawing.ImageDescriptor EqualityImage { get; set; }

    public System.Collections.Generic.IEnumerable<IRevision> GetSelectedRevisions(bool withFakeSelection)
    {
      throw new NotSupportedException();
    }

    public void CleanFilesText()
    {
    }

    public void OnGetFilesTextDone(string sourceText, string targetText)
    {
      throw new NotSupportedException();
    }

    public void OnGetRevisionItemsDone(Exception exception)
    {
      throw new NotSupportedException();
    }

    public void OnGetRevisionsDone(Exception exception)
    {
      gvHistory.RefreshData();
      if (gvHistory.Columns.Count > 0)
      {
        // Newest revisions are listed first.
        gvHistory.Columns["ColDate"].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
        // Setting min and max width to the best width fixes the Id, Date and Author columns to
        // their content width.
        gvHistory.Columns["ColId"].MaxWidth = gvHistory.Columns["ColId"].MinWidth = gvHistory.Columns["ColId"].GetBestWidth();
        gvHistory.Columns["ColDate"].MaxWidth = gvHistory.Columns["ColDate"].MinWidth = gvHistory.Columns["ColDate"].GetBestWidth();
        gvHistory.Columns["ColAuthor"].MaxWidth = gvHistory.Columns["ColAuthor"].MinWidth = gvHistory.Columns["ColAuthor"].GetBestWidth();
      }
      ChangeState(ViewState.ResetSelection);
    }

    public DataTable RevisionItemsDataSource { get; set; }

    public DataTable RevisionsDataSource
    {
      get { return (DataTable)gcHistory.DataSource; }
      set
      {
        gcHistory.DataSource = value;
        // A VisibleIndex of -1 hides the revision-object column while leaving it readable through
        // GetRowCellValue, which the selection code relies on.
        gvHistory.Columns["ColRevisionInstance"].VisibleIndex = -1;
        // The date editor uses the "G" mask, which shows the date together with the time.
        gvHistory.Columns["ColDate"].ColumnEdit = riDate;
      }
    }

    public event SelectRevisionEventHandler RevisionSelected
    {
      add { handler += value; }
      remove { handler -= value; }
    }

    public string SourceCaption { get; set; }

    public int SourceImageIndex { get; set; }

    public string TargetCaption { get; set; }

    public int TargetImageIndex { get; set; }
    #endregion

    /// <summary>
    /// Wait overlay placed over the history grid and visible only in the Loading state.
    /// </summary>
    WaitControl wc;
    string revisionInstance;
    private void AcsText()
    {
      this.btRefresh.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btRefresh_Text;
      this.btSelectHead.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btSelectHead_Text;
      this.btSelect.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btSelect_Text;

    }

	}
}
