/*
 * A revision picker that lists a repository's history in a grid, lets the user filter it, and
 * reports the chosen revision through the RevisionSelected event. Setting RepositoryInfo passes
 * the repository to the presenter and enters Loading. The presenter later calls
 * OnGetRevisionsDone, which formats the grid and enters Ready. SetState handles every state
 * change, and UpdateButtons derives button availability from the state and oFr().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Devart.ComponentModel;
using Devart.SytaTor.VersionControl;
using Devart.Shell.Controls;
using Devart.Shell.Drawing;
using Devart.Windows.Forms.Utils;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using wI;

namespace Devart.SytaTor.VersionControl.UI;

internal partial class RevisionSelectorControl : UserControl, IHistoryView
{
	public delegate void RevisionSelectedEventHandler(object sender, IRevision revision);

	/// <summary>
	/// Loading becomes LongLoading when loadingTimer ticks while oFr() is still false, and the wait
	/// overlay appears only then.
	/// </summary>
	private enum State
	{
		None,
		Ready,
		Loading,
		LongLoading
	}

	private MFu historyPresenter;

	private IRepositoryInfo repositoryInfo;

	/// <summary>
	/// Holds the ColId cell of the row that was focused when loading began. SetState(Ready)
	/// refocuses the row whose revision has this id, so a reload keeps the user's place.
	/// </summary>
	private string focusedRevisionId;

	private WaitOverlayControlHandle waitOverlayHandle;

	private State state;

	private string comment;

	private ImageDescriptor equalityImage;

	private DataTable revisionItemsDataSource;

	private string sourceCaption;

	private int sourceImageIndex;

	private string targetCaption;

	private int targetImageIndex;

	public event RevisionSelectedEventHandler RevisionSelected;

	public RevisionSelectorControl()
	{
		this.InitializeComponent();
		this.Localize();
		this.btRefresh.Width = this.btRefresh.CalcBestSize().Width;
		this.btSelect.Width = this.btSelect.CalcBestSize().Width;
		this.btSelectHead.Width = this.btSelectHead.CalcBestSize().Width;
		this.historyPresenter = new MFu(this);
		this.SetState(State.None);
	}

	public IRepositoryInfo RepositoryInfo
	{
		get
		{
			return this.repositoryInfo;
		}
		set
		{
			if (this.repositoryInfo != value)
			{
				this.repositoryInfo = value;
				// Only a different repository restarts loading; assigning the same instance again
				// does nothing.
				this.historyPresenter.zFl(this.repositoryInfo, null);
				this.SetState(State.Loading);
			}
		}
	}

	private void SetState(State newState)
	{
		// The timer is stopped on every transition and restarted only by Loading, so each load
		// request switches to LongLoading at most once.
		this.loadingTimer.Stop();
		if (newState == State.LongLoading)
		{
			this.waitOverlayHandle = WaitOverlayControl.Show(this.gcHistory, WaitOverlayFormPosition.Center);
		}
		else
		{
			WaitOverlayControl.Close(ref this.waitOverlayHandle);
		}
		switch (newState)
		{
		case State.Loading:
			// The id is captured before WF5() so it reflects the rows shown before the reload;
			// with no valid focused row it becomes empty, and Ready then leaves focus alone.
			this.focusedRevisionId = (this.gvHistory.IsValidRowHandle(this.gvHistory.FocusedRowHandle) ? Convert.ToString(this.gvHistory.GetRowCellValue(this.gvHistory.FocusedRowHandle, "ColId")) : string.Empty);
			this.historyPresenter.WF5();
			this.loadingTimer.Start();
			break;
		case State.Ready:
			if (!string.IsNullOrEmpty(this.focusedRevisionId))
			{
				// Maps each list-source index to a row handle and skips invalid handles. The first
				// revision whose RevisionId matches ordinally gets focus; with no match, focus
				// stays where the grid put it.
				for (int i = 0; i < this.gvHistory.DataController.ListSourceRowCount; i++)
				{
					int rowHandle = this.gvHistory.GetRowHandle(i);
					if (this.gvHistory.IsValidRowHandle(rowHandle))
					{
						IRevision coRevisionInstance = (IRevision)this.gvHistory.GetRowCellValue(rowHandle, "ColRevisionInstance");
						Argument.VerifyNotNull<IRevision>(coRevisionInstance, "revision");
						if (string.Equals(coRevisionInstance.RevisionId, this.focusedRevisionId, StringComparison.Ordinal))
						{
							this.gvHistory.FocusedRowHandle = rowHandle;
							break;
						}
					}
				}
			}
			break;
		case State.None:
		case State.LongLoading:
			break;
		default:
			throw new NotSupportedException(Convert.ToString(newState));
		}
		this.state = newState;
		this.UpdateButtons();
	}

	private void UpdateButtons()
	{
		// Chained assignment: Refresh and Select both start as Ready and oFr(); Select then also
		// needs at least one row and a valid focused row. Select head is never disabled here.
		this.btSelect.Enabled = (this.btRefresh.Enabled = state == State.Ready && this.historyPresenter.oFr());
		this.btSelect.Enabled &= this.gvHistory.DataController.ListSourceRowCount > 0 && this.gvHistory.IsValidRowHandle(this.gvHistory.FocusedRowHandle);
	}

	private void SelectFocusedRevision()
	{
		// Same conditions as the Select button's enabled state, checked again because double-click
		// and Enter reach this path without the button.
		if (state != State.Ready || !this.historyPresenter.oFr() || this.gvHistory.DataController.ListSourceRowCount < 1 || !this.gvHistory.IsValidRowHandle(this.gvHistory.FocusedRowHandle))
		{
			return;
		}
		IRevision coRevisionInstance = (IRevision)this.gvHistory.GetRowCellValue(this.gvHistory.FocusedRowHandle, "ColRevisionInstance");
		Argument.VerifyNotNull<IRevision>(coRevisionInstance, "revision");
		this.OnRevisionSelected(coRevisionInstance);
	}

	private void OnRevisionSelected(IRevision revision)
	{
		RevisionSelectedEventHandler handler = this.RevisionSelected;
		if (handler != null)
		{
			handler(this, revision);
		}
	}

	private void loadingTimer_Tick(object sender, EventArgs e)
	{
		if (this.state == State.Loading && !this.historyPresenter.oFr())
		{
			this.SetState(State.LongLoading);
		}
	}

	private void btRefresh_Click(object sender, EventArgs e)
	{
		if (this.historyPresenter.oFr())
		{
			this.SetState(State.Loading);
		}
	}

	private void btSelect_Click(object sender, EventArgs e)
	{
		this.SelectFocusedRevision();
	}

	private void btSelectHead_Click(object sender, EventArgs e)
	{
		// Raises RevisionSelected with a null revision whatever the state; this is the only path
		// that passes null.
		this.OnRevisionSelected(null);
	}

	private void gvHistory_DoubleClick(object sender, EventArgs e)
	{
		// The mouse position is converted to grid coordinates for the hit test, so double-clicks
		// outside a row or row cell, such as on a column header, select nothing.
		GridHitInfo hitInfo = this.gvHistory.CalcHitInfo(this.gcHistory.PointToClient(Control.MousePosition));
		if (!hitInfo.InRow && !hitInfo.InRowCell)
		{
			return;
		}
		this.SelectFocusedRevision();
	}

	private void gcHistory_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Return)
		{
			this.SelectFocusedRevision();
		}
	}

	private void filter_ApplyFilter(object sender, ApplyFilterEventArgs e)
	{
		FilterControlUtils.ApplyGridFilter(this.gvHistory, e, false);
	}

	public string Comment
	{
		get
		{
			return this.comment;
		}
		set
		{
			this.comment = value;
		}
	}

	public ImageDescriptor EqualityImage
	{
		get
		{
			return this.equalityImage;
		}
		set
		{
			this.equalityImage = value;
		}
	}

	public DataTable RevisionItemsDataSource
	{
		get
		{
			return this.revisionItemsDataSource;
		}
		set
		{
			this.revisionItemsDataSource = value;
		}
	}

	public DataTable RevisionsDataSource
	{
		get
		{
			return (DataTable)this.gcHistory.DataSource;
		}
		set
		{
			this.gcHistory.DataSource = value;
			// This column holds the IRevision objects that SetState and SelectFocusedRevision read
			// back, so it stays in the data but is hidden.
			this.gvHistory.Columns["ColRevisionInstance"].VisibleIndex = -1;
			this.gvHistory.Columns["ColDate"].ColumnEdit = this.riDate;
		}
	}

	public string SourceCaption
	{
		get
		{
			return this.sourceCaption;
		}
		set
		{
			this.sourceCaption = value;
		}
	}

	public int SourceImageIndex
	{
		get
		{
			return this.sourceImageIndex;
		}
		set
		{
			this.sourceImageIndex = value;
		}
	}

	public string TargetCaption
	{
		get
		{
			return this.targetCaption;
		}
		set
		{
			this.targetCaption = value;
		}
	}

	public int TargetImageIndex
	{
		get
		{
			return this.targetImageIndex;
		}
		set
		{
			this.targetImageIndex = value;
		}
	}

	public void CleanFilesText()
	{
	}

	public IEnumerable<IRevision> GetSelectedRevisions(bool a)
	{
		throw new NotSupportedException();
	}

	public void OnGetFilesTextDone(string a, string b)
	{
		throw new NotSupportedException();
	}

	public void OnGetRevisionItemsDone(Exception a)
	{
		throw new NotSupportedException();
	}

	public void OnGetRevisionsDone(Exception a)
	{
		// Sorts newest dates first and pins the Id, Date and Author columns by setting MinWidth
		// and MaxWidth to the same best width. The Columns.Count check skips this when the grid
		// has no columns.
		this.gvHistory.RefreshData();
		if (this.gvHistory.Columns.Count > 0)
		{
			this.gvHistory.Columns["ColDate"].SortOrder = ColumnSortOrder.Descending;
			this.gvHistory.Columns["ColId"].MaxWidth = (this.gvHistory.Columns["ColId"].MinWidth = this.gvHistory.Columns["ColId"].GetBestWidth());
			this.gvHistory.Columns["ColDate"].MaxWidth = (this.gvHistory.Columns["ColDate"].MinWidth = this.gvHistory.Columns["ColDate"].GetBestWidth());
			this.gvHistory.Columns["ColAuthor"].MaxWidth = (this.gvHistory.Columns["ColAuthor"].MinWidth = this.gvHistory.Columns["ColAuthor"].GetBestWidth());
		}
		// Entering Ready restores the previously focused revision and recomputes the buttons.
		this.SetState(State.Ready);
	}
}
