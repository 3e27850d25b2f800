/*
 * Shows data connections as a grid-based checked list, with a check box, a category image and the
 * connection in each row. InitializeDataSource fills a four-column DataTable (RowId, Checked,
 * Image, Connection) from the connection service, filtered by Provider. CheckConnections,
 * GetCheckedConnections and HasCheckedConnections read or write column 1 of that table, and
 * DisableConnections stores table row positions. InitializeDataSource must run first, because the
 * other methods throw InvalidOperationException while DataSource is not a DataTable. While some
 * rows are disabled, three view event handlers grey those rows out and keep their editors closed.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Drawing;

namespace Devart.SytaTor.UI
{
	public class ConnectionCheckedListBox : DevExpress.XtraGrid.GridControl
	{
		#region Fields

		private GridView _gridView;
		/// <summary>
		/// Row positions in the DataTable, not grid row handles. It is non-null only while the
		/// three disable handlers are subscribed, so those handlers can use it without a null
		/// check.
		/// </summary>
		private List<int> _disabledConnectionRowIds;
		private AppearanceObject _disabledConnectionRowStyle;

		#endregion

		#region Methods

		#region Initializing

		/// <summary>
		/// Builds a single flat GridView with no headers, lines, indicator or group panel, so the
		/// grid looks like a plain list.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public void InitializeComponent()
		{
			this._gridView = new GridView();
			((ISupportInitialize)(this)).BeginInit();
			((ISupportInitialize)(this._gridView)).BeginInit();
			this.MainView = this._gridView;
			this.ViewCollection.Add(this._gridView);
			// 
			// _gridView
			// 
			this._gridView.FocusRectStyle = DrawFocusRectStyle.None;
			this._gridView.GridControl = this;
			this._gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			this._gridView.OptionsView.RowAutoHeight = true;
			this._gridView.OptionsView.ShowColumnHeaders = false;
			this._gridView.OptionsView.ShowDetailButtons = false;
			this._gridView.OptionsView.ShowGroupExpandCollapseButtons = false;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.OptionsView.ShowPreviewRowLines = DefaultBoolean.False;
			this._gridView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
			((ISupportInitialize)(this)).EndInit();
			((ISupportInitialize)(this._gridView)).EndInit();
		}

		#endregion


		#region .ctor

		public ConnectionCheckedListBox()
		{
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Initializes data source.
		/// </summary>
		public void InitializeDataSource()
		{
			// Refilling the table invalidates the stored row positions, so the disabled state and
			// its handlers are dropped before the new rows are built.
			if (_disabledConnectionRowIds != null)
			{
				_gridView.RowStyle -= GridView_RowStyle;
				_gridView.ShowingEditor -= GridView_ShowingEditor;
				_gridView.CustomDrawCell -= GridView_CustomDrawCell;

				_disabledConnectionRowIds.Clear();
				_disabledConnectionRowIds = null;
				_disabledConnectionRowStyle = null;
			}

			IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
			ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
			ICategoryImageProvider imageProvider = null;

			if (categoryService != null)
			{
				imageProvider = categoryService.GetCategoryImageProvider(this.Provider);
			}

			DataTable dataSource = new DataTable();
			dataSource.Columns.Add("RowId", typeof(int));
			dataSource.Columns.Add("Checked", typeof(bool));
			dataSource.Columns.Add("Image", typeof(Image));
			dataSource.Columns.Add("Connection", typeof(IDataConnection));

			dataSource.BeginLoadData();

			for (int i = 0; i < dataConnectionService.Count; i++)
			{
				IDataConnection connection = dataConnectionService[i];
				// Guid.Empty in Provider means no filter, so every connection is listed.
				if (this.Provider == Guid.Empty || this.Provider == connection.Provider)
				{
					Guid imageCategory = connection.CategoryId;
					// RowId holds the index in the connection service, which differs from the
					// table row position once the Provider filter skips connections. The image
					// stays null when there is no image provider or the connection has no
					// category.
					dataSource.Rows.Add(i, false,
						imageProvider == null || imageCategory == Guid.Empty ? null : imageProvider.GetImage(imageCategory), connection);
				}
			}

			dataSource.EndLoadData();
			dataSource.AcceptChanges();
			this.DataSource = dataSource;

			// These column indexes follow the order in which the table columns were added.
			_gridView.Columns[0].Visible = false;

			_gridView.Columns[3].OptionsColumn.AllowFocus = false;

			GridColumn checkedColumn = _gridView.Columns[1];
			checkedColumn.Width = 20;
			checkedColumn.OptionsColumn.FixedWidth = true;
			RepositoryItemCheckEdit repo = new RepositoryItemCheckEdit();
			repo.CheckedChanged += repo_CheckedChanged;
			// The editor's CheckedChanged handler copies each click straight into the row.
			checkedColumn.ColumnEdit = repo;

			GridColumn imageColumn = _gridView.Columns[2];
			imageColumn.Width = 15;
			RepositoryItemPictureEdit repoImg = new RepositoryItemPictureEdit();
			repoImg.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
			// A single space keeps rows without an image blank instead of showing default null
			// text.
			repoImg.NullText = " ";
			imageColumn.ColumnEdit = repoImg;
			imageColumn.OptionsColumn.AllowFocus = false;
		}

		/// <summary>
		/// Checks the connections.
		/// </summary>
		/// <param name="connections">The connections.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connections"/> is <c>null</c>.</exception>
		/// <exception cref="System.InvalidOperationException">The data source was not initialized.</exception>
		public void CheckConnections(IEnumerable<IDataConnection> connections)
		{
			Guard.ArgumentNotNull(connections, "connections");

			// An empty sequence returns before the data source check, so it never throws
			// InvalidOperationException even if the table is missing.
			if (connections.Count() == 0)
				return;

			DataTable datasource = this.DataSource as DataTable;
			if (datasource == null)
				throw new InvalidOperationException("The data source was not initialized.");

			datasource.BeginLoadData();

			for (int i = 0; i < datasource.Rows.Count; i++)
			{
				DataRow row = datasource.Rows[i];
				// This only sets checks and never clears any. Rows that are already checked stay
				// checked.
				if (connections.Contains((IDataConnection)row[3]))
				{
					row[1] = true;
				}
			}

			datasource.EndLoadData();
			datasource.AcceptChanges();

			RefreshDataSource();
		}

		/// <summary>
		/// Gets the checked connections.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">The data source was not initialized.</exception>
		public IEnumerable<IDataConnection> GetCheckedConnections()
		{
			DataTable datasource = this.DataSource as DataTable;
			if (datasource == null)
				throw new InvalidOperationException("The data source was not initialized.");

			List<IDataConnection> checkedConnections = new List<IDataConnection>();
			for (int i = 0; i < datasource.Rows.Count; i++)
			{
				DataRow row = datasource.Rows[i];
				if ((bool)row[1])
					checkedConnections.Add((IDataConnection)row[3]);
			}
			return checkedConnections;
		}

		/// <summary>
		/// Disables the passed connections.
		/// If an empty sequence has been passed all connections are enabled.
		/// </summary>
		/// <param name="connections">The connections.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connections"/> is <c>null</c>.</exception>
		/// <exception cref="System.InvalidOperationException">The data source was not initialized.</exception>
		public void DisableConnections(IEnumerable<IDataConnection> connections)
		{
			Guard.ArgumentNotNull(connections, "connections");

			// Earlier disabled rows are restored first. Handlers are detached before the refresh,
			// so those rows are redrawn with normal style.
			if (_disabledConnectionRowIds != null)
			{
				_gridView.RowStyle -= GridView_RowStyle;
				_gridView.ShowingEditor -= GridView_ShowingEditor;
				_gridView.CustomDrawCell -= GridView_CustomDrawCell;
				
				for (int i = 0; i < _disabledConnectionRowIds.Count; i++)
					_gridView.RefreshRow(_gridView.GetRowHandle(_disabledConnectionRowIds[i]));

				_disabledConnectionRowIds.Clear();
				_disabledConnectionRowIds = null;
				_disabledConnectionRowStyle = null;
			}

			// An empty sequence therefore just re-enables every row and never needs the data
			// source.
			if (connections.Count() > 0)
			{
				DataTable datasource = this.DataSource as DataTable;
				if (datasource == null)
					throw new InvalidOperationException("The data source was not initialized.");

				_disabledConnectionRowIds = new List<int>();
				for (int i = 0; i < datasource.Rows.Count; i++)
				{
					if(connections.Contains((IDataConnection)datasource.Rows[i][3]))
					{
						int rowId = i;
						_disabledConnectionRowIds.Add(rowId);
						// GetRowHandle turns the table position into a grid handle, so only that
						// row is redrawn.
						_gridView.RefreshRow(_gridView.GetRowHandle(rowId));
					}
				}

				// With no matching rows, nothing is subscribed and the field stays null, which
				// keeps the invariant the handlers rely on.
				if (_disabledConnectionRowIds.Count == 0)
				{
					_disabledConnectionRowIds = null;
					return;
				}

				_disabledConnectionRowStyle = new AppearanceObject();
				// Uses the active skin's inactive caption colour, so disabled rows look dimmed
				// under any look and feel.
				_disabledConnectionRowStyle.ForeColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.InactiveCaptionText);
				_disabledConnectionRowStyle.Options.UseForeColor = true;

				_gridView.RowStyle += new RowStyleEventHandler(GridView_RowStyle);
				_gridView.ShowingEditor += new CancelEventHandler(GridView_ShowingEditor);
				_gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(GridView_CustomDrawCell);
			}
		}

		/// <summary>
		/// Determines whether the specific connection is disabled.
		/// </summary>
		private bool IsConnectionDisabled(int rowHandle)
		{
			// The caller passes a data source row index from GetDataSourceRowIndex, not a raw row
			// handle.
			return _disabledConnectionRowIds.Contains(rowHandle);
		}
		#endregion

		#region Events

		private void repo_CheckedChanged(object sender, EventArgs e)
		{
			CheckEdit edit = (CheckEdit)sender;
			// Writes to the focused row, which is the row whose check editor raised the event.
			DataRow row = _gridView.GetDataRow(_gridView.FocusedRowHandle);
			row[1] = edit.EditValue;
			
			if (ConnectionCheckedChanged != null)
				this.ConnectionCheckedChanged(this, e);
		}

		/// <summary>
		/// Occurs when a connection gets checked or unchecked.
		/// </summary>
		public event EventHandler<EventArgs> ConnectionCheckedChanged;

		/// <summary>
		/// Gets a value indicating whether list box contains any rows.
		/// In that case one can use it as the subvariant
		/// of '<c>this.DataSource!=null</c>' construction.
		/// </summary>
		public bool HasRows
		{
			// Counts rows in the view, so it is false both before initialization and when the
			// Provider filter matched nothing.
			get { return _gridView.RowCount > 0; }
		}

		/// <summary>
		/// Gets a value indicating whether there are any checked row in the datasource.
		/// </summary>
		public bool HasCheckedConnections
		{
			get
			{
				DataTable dataSource = DataSource as DataTable;
				if (dataSource == null)
					return false;

				for (int i = 0; i < dataSource.Rows.Count; i++)
				{
					// Stops at the first checked row. For example, with rows false, true, false it
					// returns after the second row.
					if ((bool)dataSource.Rows[i][1])
						return true;
				}
				return false;
			}
		}

		private void GridView_ShowingEditor(object sender, CancelEventArgs e)
		{
			// select without opening an editor
			if (IsConnectionDisabled(_gridView.GetDataSourceRowIndex(_gridView.FocusedRowHandle)))
			{
				// Cancelling the editor keeps the check box of a disabled row from toggling, while
				// the row can still be focused.
				e.Cancel = true;
			}
		}

		private void GridView_RowStyle(object sender, RowStyleEventArgs e)
		{
			if (IsConnectionDisabled(_gridView.GetDataSourceRowIndex(e.RowHandle)))
			{
				e.Appearance.Assign(_disabledConnectionRowStyle);
			}
		}

		private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			if (IsConnectionDisabled(_gridView.GetDataSourceRowIndex(e.RowHandle)))
			{
				// Column 1 is the check box and column 2 the image, as built in
				// InitializeDataSource. e.Handled is left unset, so default drawing runs with the
				// disabled state.
				if (e.Column.AbsoluteIndex == 1)
				{
					CheckEditViewInfo vi = (CheckEditViewInfo)((GridCellInfo)e.Cell).ViewInfo;
					vi.CheckInfo.State = ObjectState.Disabled;
				}
				else if (e.Column.AbsoluteIndex == 2)
				{
					PictureEditViewInfo vi = (PictureEditViewInfo)((GridCellInfo)e.Cell).ViewInfo;
					vi.State = ObjectState.Disabled;
				}
			}
		}

		#endregion

		#region Properties

		public Guid Provider { get; set; }
			
		#endregion
	}
}
