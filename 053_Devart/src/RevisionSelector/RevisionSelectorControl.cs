/*
 * A WinForms user control lists a repository's revision history in a DevExpress grid and raises
 * RevisionSelected when the user picks a listed revision or the head. Setting RepositoryInfo
 * passes the repository to the presenter and enters the Loading state. That state remembers the
 * focused revision id, asks the presenter to load, and starts a 300 ms timer that shows the wait
 * overlay if loading is still running. OnGetRevisionsDone sorts and sizes the columns, then enters
 * Loaded, which focuses the remembered revision again. The Select button, a double-click and the
 * Enter key all go through SelectFocusedRevision, which checks the same conditions that enable the
 * button.
 */
namespace RevisionSelector
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using Devart.SytaTor;
	using Devart.SytaTor.VersionControl;
	using Devart.Shell.Controls;
	using DevExpress.Data;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraGrid;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Views.Grid;
	using DevExpress.XtraGrid.Views.Grid.ViewInfo;
	using mqZXZLcwS2dAdycL9s;
	using Timer = System.Windows.Forms.Timer;
	using FilterControl = Devart.Shell.Controls.FilterControl;

	internal partial class RevisionSelectorControl : UserControl, IHistoryView
	{
		/// <summary>
		/// The revision argument is null when the user chooses the head instead of a listed row.
		/// </summary>
		public delegate void RevisionSelectedHandler( object sender, IRevision revision );

		private RevisionPresenter presenter;
		private IRepositoryInfo repositoryInfo;
		/// <summary>
		/// Holds the ColId value of the focused row, taken on entering Loading. It is matched
		/// against each revision's RevisionId after the reload and is empty when no row was
		/// focused.
		/// </summary>
		private string selectedRevisionId;
		private WaitControl waitControl;
		/// <summary>
		/// Holds the last state passed to SetState. UpdateButtons and SelectFocusedRevision read it
		/// to decide whether selection is allowed.
		/// </summary>
		private ViewState currentState;
		/// <summary>
		/// This field and the ones down to targetImageIndex only back the IHistoryView properties
		/// below; nothing else in this control reads them.
		/// </summary>
		private string comment;
		private Image equalityImage;
		private DataTable revisionItemsDataSource;
		private string sourceCaption;
		private int sourceImageIndex;
		private string targetCaption;
		private int targetImageIndex;

		private IContainer components;
		private TableLayoutPanel tlpMain;
		private SimpleButton btRefresh;
		private SimpleButton btSelect;
		private GridControl gcHistory;
		private GridView gvHistory;
		private SimpleButton btSelectHead;
		private TableLayoutPanel tlpButtons;
		private FilterControl filter;
		private RepositoryItemDateTimeEdit riDate;
		private Timer waitTimer;

		public RevisionSelectorControl()
		{
			InitializeComponent();
			LocalizeComponent();
			// Widths are measured after LocalizeComponent so that each button fits its localized
			// text.
			btRefresh.Width = btRefresh.CalcBestSize().Width;
			btSelect.Width = btSelect.CalcBestSize().Width;
			btSelectHead.Width = btSelectHead.CalcBestSize().Width;
			// The presenter must exist before SetState runs, because SetState and UpdateButtons
			// call it.
			presenter = new RevisionPresenter( this );
			waitControl = WaitControl.PlaceStandardWaitControl( gcHistory, CommonServicesSR.PleaseWait );
			SetState( ViewState.Initial );
		}

		public event RevisionSelectedHandler RevisionSelected;

		public IRepositoryInfo RepositoryInfo
		{
			get
			{
				return repositoryInfo;
			}
			set
			{
				// Assigning the same repository again returns here, so it does not trigger a
				// reload.
				if( repositoryInfo == value )
					return;

				repositoryInfo = value;

				presenter.SetRepository( repositoryInfo, null );
				SetState( ViewState.Loading );
			}
		}

		private void SetState( ViewState newState )
		{
			// Every state change stops the timer, and only Loading restarts it.
			waitTimer.Stop();
			waitControl.Visible = newState == ViewState.Waiting;

			switch( newState )
			{
				case ViewState.Loading:
					// The id is read before LoadRevisions refreshes the rows, so the previous
					// focus can be found afterwards.
					selectedRevisionId = gvHistory.IsValidRowHandle( gvHistory.FocusedRowHandle ) ?
						Convert.ToString( gvHistory.GetRowCellValue( gvHistory.FocusedRowHandle, "ColId" ) ) : string.Empty;

					presenter.LoadRevisions();

					waitTimer.Start();
					break;

				case ViewState.Loaded:
					if( string.IsNullOrEmpty( selectedRevisionId ) )
						break;

					// Checks the rows in list-source order and focuses the first one whose
					// revision id matches exactly. For example, if ColId was "42" before a
					// refresh, the row whose revision has RevisionId "42" becomes focused wherever
					// the sort now places it.
					for( int i = 0; i < gvHistory.DataController.ListSourceRowCount; i++ )
					{
						int rowHandle = gvHistory.GetRowHandle( i );
						if( gvHistory.IsValidRowHandle( rowHandle ) )
						{
							IRevision revision = (IRevision)gvHistory.GetRowCellValue( rowHandle, "ColRevisionInstance" );
							Devart.Guard.ArgumentNotNull( revision, "revision" );

							if( string.Equals( revision.RevisionId, selectedRevisionId, StringComparison.Ordinal ) )
							{
								gvHistory.FocusedRowHandle = rowHandle;
								break;
							}
						}
					}
					break;

				case ViewState.Initial:
				case ViewState.Waiting:
					break;

				default:
					throw new ArgumentOutOfRangeException( "newState", Convert.ToString( newState ) );
			}

			// The state is stored only after the switch, so the code inside the switch still sees
			// the previous state.
			currentState = newState;
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Refresh and Select need the Loaded state and an idle presenter. Select also needs at
			// least one row and a valid focused row.
			btSelect.Enabled = btRefresh.Enabled = ( currentState == ViewState.Loaded ) &&
				presenter.IsIdle();
			btSelect.Enabled &= gvHistory.DataController.ListSourceRowCount > 0 &&
				gvHistory.IsValidRowHandle( gvHistory.FocusedRowHandle );
		}

		private void SelectFocusedRevision()
		{
			// Repeats the UpdateButtons test because a double-click and the Enter key reach this
			// method without the button's enabled check.
			if( !( currentState == ViewState.Loaded && presenter.IsIdle() &&
				gvHistory.DataController.ListSourceRowCount >= 1 && gvHistory.IsValidRowHandle( gvHistory.FocusedRowHandle ) ) )
			{
				return;
			}

			IRevision revision = (IRevision)gvHistory.GetRowCellValue( gvHistory.FocusedRowHandle, "ColRevisionInstance" );
			Devart.Guard.ArgumentNotNull( revision, "revision" );
			OnRevisionSelected( revision );
		}

		private void OnRevisionSelected( IRevision revision )
		{
			RevisionSelectedHandler handler = RevisionSelected;
			if( handler != null )
				handler( this, revision );
		}

		private void waitTimer_Tick( object sender, EventArgs e )
		{
			// If loading has already finished, SetState has stopped the timer. Only a load that is
			// still running after 300 ms switches to Waiting, which shows the overlay.
			if( ( currentState == ViewState.Loading ) && ( presenter.IsIdle() == false ) )
				SetState( ViewState.Waiting );
		}

		private void btRefresh_Click( object sender, EventArgs e )
		{
			if( presenter.IsIdle() )
				SetState( ViewState.Loading );
		}

		private void btSelect_Click( object sender, EventArgs e )
		{
			SelectFocusedRevision();
		}

		private void btSelectHead_Click( object sender, EventArgs e )
		{
			// Passing null selects the head; this path has no state or idle check.
			OnRevisionSelected( null );
		}

		private void gvHistory_DoubleClick( object sender, EventArgs e )
		{
			// The mouse position is converted to grid coordinates so that double-clicks on headers
			// or empty space do not select anything.
			GridHitInfo hitInfo = gvHistory.CalcHitInfo( gcHistory.PointToClient( Control.MousePosition ) );
			if( hitInfo.InRow || hitInfo.InRowCell )
				SelectFocusedRevision();
		}

		private void gcHistory_KeyDown( object sender, KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Return )
				SelectFocusedRevision();
		}

		private void filter_ApplyFilter( object sender, ApplyFilterEventArgs e )
		{
			FilterControlUtils.ApplyGridFilter( gvHistory, e, false );
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		public Image EqualityImage
		{
			get
			{
				return equalityImage;
			}
			set
			{
				equalityImage = value;
			}
		}

		public DataTable RevisionItemsDataSource
		{
			get
			{
				return revisionItemsDataSource;
			}
			set
			{
				revisionItemsDataSource = value;
			}
		}

		public DataTable RevisionsDataSource
		{
			get
			{
				return (DataTable)gcHistory.DataSource;
			}
			set
			{
				gcHistory.DataSource = value;

				// The bound table is expected to have ColRevisionInstance and ColDate columns. The
				// column holding the IRevision objects is hidden, and dates use the general
				// date-time editor.
				gvHistory.Columns["ColRevisionInstance"].VisibleIndex = -1;
				gvHistory.Columns["ColDate"].ColumnEdit = riDate;
			}
		}

		public string SourceCaption
		{
			get
			{
				return sourceCaption;
			}
			set
			{
				sourceCaption = value;
			}
		}

		public int SourceImageIndex
		{
			get
			{
				return sourceImageIndex;
			}
			set
			{
				sourceImageIndex = value;
			}
		}

		public string TargetCaption
		{
			get
			{
				return targetCaption;
			}
			set
			{
				targetCaption = value;
			}
		}

		public int TargetImageIndex
		{
			get
			{
				return targetImageIndex;
			}
			set
			{
				targetImageIndex = value;
			}
		}

		public void CleanFilesText()
		{
		}

		public IEnumerable<IRevision> GetSelectedRevisions( bool includeAll )
		{
			throw new NotSupportedException();
		}

		public void OnGetFilesTextDone( string sourceText, string targetText )
		{
			throw new NotSupportedException();
		}

		public void OnGetRevisionItemsDone( Exception error )
		{
			throw new NotSupportedException();
		}

		public void OnGetRevisionsDone( Exception error )
		{
			gvHistory.RefreshData();
			// Column setup runs only when the bound data source has produced columns.
			if( gvHistory.Columns.Count > 0 )
			{
				gvHistory.Columns["ColDate"].SortOrder = ColumnSortOrder.Descending;
				// Setting the minimum and maximum width to the best-fit width fixes the Id, Date
				// and Author columns at their content width.
				gvHistory.Columns["ColId"].MaxWidth = gvHistory.Columns["ColId"].MinWidth = gvHistory.Columns["ColId"].GetBestWidth();
				gvHistory.Columns["ColDate"].MaxWidth = gvHistory.Columns["ColDate"].MinWidth = gvHistory.Columns["ColDate"].GetBestWidth();
				gvHistory.Columns["ColAuthor"].MaxWidth = gvHistory.Columns["ColAuthor"].MinWidth = gvHistory.Columns["ColAuthor"].GetBestWidth();
			}
			// Entering Loaded restores focus to the remembered revision and re-evaluates the
			// buttons.
			SetState( ViewState.Loaded );
		}

		protected override void Dispose( bool disposing )
		{
			// components owns the wait timer, so disposing it releases the timer.
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.tlpMain = new TableLayoutPanel();
			this.filter = new FilterControl();
			this.gvHistory = new GridView();
			this.gcHistory = new GridControl();
			this.tlpButtons = new TableLayoutPanel();
			this.btRefresh = new SimpleButton();
			this.btSelectHead = new SimpleButton();
			this.btSelect = new SimpleButton();
			this.riDate = new RepositoryItemDateTimeEdit();
			this.waitTimer = new Timer( this.components );
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvHistory)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gcHistory)).BeginInit();
			this.tlpButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.riDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
			this.tlpMain.Controls.Add( this.filter, 0, 0 );
			this.tlpMain.Controls.Add( this.gcHistory, 0, 1 );
			this.tlpMain.Controls.Add( this.tlpButtons, 0, 2 );
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point( 0, 0 );
			this.tlpMain.Margin = new Padding( 0 );
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 3;
			this.tlpMain.RowStyles.Add( new RowStyle() );
			this.tlpMain.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
			this.tlpMain.RowStyles.Add( new RowStyle() );
			this.tlpMain.Size = new Size( 358, 250 );
			this.tlpMain.TabIndex = 0;
			// 
			// filter
			// 
			this.filter.Dock = DockStyle.Fill;
			this.filter.Location = new Point( 0, 0 );
			this.filter.Margin = new Padding( 0 );
			this.filter.Name = "filter";
			this.filter.ScaleControls = false;
			this.filter.ShowCount = true;
			this.filter.Size = new Size( 358, 20 );
			this.filter.TabIndex = 5;
			this.filter.UseCustomActiveControlTracking = false;
			this.filter.ApplyFilter += this.filter_ApplyFilter;
			// 
			// gvHistory
			// 
			this.gvHistory.FocusRectStyle = DrawFocusRectStyle.None;
			this.gvHistory.GridControl = this.gcHistory;
			this.gvHistory.Name = "gvHistory";
			this.gvHistory.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
			this.gvHistory.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
			this.gvHistory.OptionsBehavior.Editable = false;
			this.gvHistory.OptionsCustomization.AllowColumnMoving = false;
			this.gvHistory.OptionsCustomization.AllowFilter = false;
			this.gvHistory.OptionsCustomization.AllowGroup = false;
			this.gvHistory.OptionsCustomization.AllowSort = false;
			this.gvHistory.OptionsFind.AllowFindPanel = false;
			this.gvHistory.OptionsMenu.EnableColumnMenu = false;
			this.gvHistory.OptionsMenu.EnableFooterMenu = false;
			this.gvHistory.OptionsMenu.EnableGroupPanelMenu = false;
			this.gvHistory.OptionsNavigation.UseTabKey = false;
			this.gvHistory.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gvHistory.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			this.gvHistory.OptionsView.ShowGroupPanel = false;
			this.gvHistory.OptionsView.ShowIndicator = false;
			this.gvHistory.DoubleClick += this.gvHistory_DoubleClick;
			// 
			// gcHistory
			// 
			this.gcHistory.Dock = DockStyle.Fill;
			this.gcHistory.Location = new Point( 0, 28 );
			this.gcHistory.MainView = this.gvHistory;
			this.gcHistory.Margin = new Padding( 0, 8, 0, 8 );
			this.gcHistory.Name = "gcHistory";
			this.gcHistory.Size = new Size( 358, 191 );
			this.gcHistory.TabIndex = 1;
			this.gcHistory.ViewCollection.AddRange( new BaseView[] {
            this.gvHistory} );
			this.gcHistory.KeyDown += this.gcHistory_KeyDown;
			// 
			// tlpButtons
			// 
			this.tlpButtons.AutoSize = true;
			this.tlpButtons.ColumnCount = 4;
			this.tlpButtons.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
			this.tlpButtons.ColumnStyles.Add( new ColumnStyle() );
			this.tlpButtons.ColumnStyles.Add( new ColumnStyle() );
			this.tlpButtons.ColumnStyles.Add( new ColumnStyle() );
			this.tlpButtons.Controls.Add( this.btRefresh, 1, 0 );
			this.tlpButtons.Controls.Add( this.btSelectHead, 3, 0 );
			this.tlpButtons.Controls.Add( this.btSelect, 2, 0 );
			this.tlpButtons.Dock = DockStyle.Top;
			this.tlpButtons.Location = new Point( 0, 227 );
			this.tlpButtons.Margin = new Padding( 0 );
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.RowCount = 1;
			this.tlpButtons.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
			this.tlpButtons.Size = new Size( 358, 23 );
			this.tlpButtons.TabIndex = 3;
			// 
			// btRefresh
			// 
			this.btRefresh.Location = new Point( 118, 0 );
			this.btRefresh.Margin = new Padding( 0 );
			this.btRefresh.MinimumSize = new Size( 70, 23 );
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Size = new Size( 84, 23 );
			this.btRefresh.TabIndex = 2;
			this.btRefresh.Text = "&Refresh";
			this.btRefresh.Click += this.btRefresh_Click;
			// 
			// btSelectHead
			// 
			this.btSelectHead.Location = new Point( 288, 0 );
			this.btSelectHead.Margin = new Padding( 8, 0, 0, 0 );
			this.btSelectHead.MinimumSize = new Size( 70, 23 );
			this.btSelectHead.Name = "btSelectHead";
			this.btSelectHead.Size = new Size( 70, 23 );
			this.btSelectHead.TabIndex = 4;
			this.btSelectHead.Text = "Select &head";
			this.btSelectHead.Click += this.btSelectHead_Click;
			// 
			// btSelect
			// 
			this.btSelect.Location = new Point( 210, 0 );
			this.btSelect.Margin = new Padding( 8, 0, 0, 0 );
			this.btSelect.MinimumSize = new Size( 70, 23 );
			this.btSelect.Name = "btSelect";
			this.btSelect.Size = new Size( 70, 23 );
			this.btSelect.TabIndex = 3;
			this.btSelect.Text = "&Select";
			this.btSelect.Click += this.btSelect_Click;
			// 
			// riDate
			// 
			this.riDate.AllowDropDownWhenReadOnly = DefaultBoolean.False;
			this.riDate.CalendarTimeProperties.Buttons.AddRange( new EditorButton[] {
            new EditorButton( ButtonPredefines.Combo )} );
			this.riDate.FormatOptionGroupName = null;
			this.riDate.FormatOptionName = null;
			this.riDate.Mask.EditMask = "G";
			this.riDate.Name = "riDate";
			// 
			// waitTimer
			// 
			this.waitTimer.Interval = 300;
			this.waitTimer.Tick += this.waitTimer_Tick;
			// 
			// RevisionSelectorControl
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this.tlpMain );
			this.Name = "RevisionSelectorControl";
			this.Size = new Size( 358, 250 );
			this.tlpMain.ResumeLayout( false );
			this.tlpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvHistory)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gcHistory)).EndInit();
			this.tlpButtons.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riDate)).EndInit();
			this.ResumeLayout( false );
		}

		/// <summary>
		/// Replaces the designer texts with resource strings. The constructor sizes the buttons
		/// only after this call.
		/// </summary>
		private void LocalizeComponent()
		{
			btRefresh.Text = VersionControlRes.RevisionSelectorControl_btRefresh_Text;
			btSelectHead.Text = VersionControlRes.RevisionSelectorControl_btSelectHead_Text;
			btSelect.Text = VersionControlRes.RevisionSelectorControl_btSelect_Text;
		}
	}
}
