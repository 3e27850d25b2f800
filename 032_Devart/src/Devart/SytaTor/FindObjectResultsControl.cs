/*
 * Shows the results of an asynchronous object search, either as a DevExpress grid bound to a
 * DataTable or as plain lines appended to a read-only text editor. The search is tracked through
 * async-operation service events for the operation named "FindObject". Its start resets the
 * counters and writes a header line, and its end writes a summary and sets the toolbar buttons.
 * AddResult is called once per hit and adds a table row and, in Line mode, a text line. The
 * selection is mapped back to results: grid rows in Table mode, the caret line in Line mode. Each
 * result is read from the row's sixth column and can be turned into a database object for edit,
 * navigate, drop and popup commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.SytaTor.Utils;
using DevExpress.Data;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using Wintellect.PowerCollections;
using DataTable=System.Data.DataTable;
using Devart.Shell.Interfaces;
using DataRow = System.Data.DataRow;

namespace Devart.SytaTor
{
	/// <summary>
	/// Results are stored in dataTable, and the column at index 5 holds the IFindObjectResult
	/// itself. The visible grid columns are built from that table by InitializeGrid.
	/// </summary>
	public class FindObjectResultsControl : ToolWindowControlWithToolbar, IFindObjectResultsControl
	{
		#region Designer fields

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraBars.BarButtonItem btDrop;
		private DevExpress.XtraBars.BarButtonItem btGotoObject;
		private DevExpress.XtraBars.BarButtonItem btEdit;
		private DevExpress.XtraBars.BarButtonItem btClearAll;
		private DevExpress.XtraBars.BarButtonItem btSearchCancel;

		private System.Windows.Forms.ToolTip toolTip;

        private DevExpress.XtraGrid.GridControl gridControl;
        /// <summary>
        /// The column order is Icon, Owner, Name, Line, Match Value, result object. AddResult,
        /// InitializeGrid and every [5] lookup index by position, so reordering the AddRange in
        /// InitializeComponent breaks them all.
        /// </summary>
        private DataTable dataTable;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private System.Data.DataColumn colIcon;
        private System.Data.DataColumn colOwner;
        private System.Data.DataColumn colName;
        private System.Data.DataColumn colLocation;
        private System.Data.DataColumn colMatchValue;
        private System.Data.DataColumn colFindObjectResult;

        /// <summary>
        /// Created by InitEditor rather than InitializeComponent. A search writes one header line
        /// before any result, so text line N+1 belongs to table row N; GetTableLine depends on this
        /// offset.
        /// </summary>
        private ITextEditor edTextResults;

		#endregion

		#region Fields

		/// <summary>
		/// Holds the highlight for the line last opened through MarkLine, so that it can be deleted
		/// before the next one is added. At most one line is marked at a time.
		/// </summary>
		private ITextMarker textMarker;

		private IDataConnectionSupport connectionSupport;
		private string dataMask;
		private string dataMaskConverted;
		private string objectMask;
		private ObjectSearchMode searchMode;
		private DisplayMode displayMode;
		/// <summary>
		/// Non-null only between the registration and unregistration of the "FindObject" operation.
		/// CanClearAll and Dispose use it to tell whether a search is running.
		/// </summary>
		private IAsyncOperation findOperation;
		/// <summary>
		/// Counts AddResult calls since the current search started. The summary line and the window
		/// caption show this number.
		/// </summary>
		private int entriesCount;
		/// <summary>
		/// Distinct keys of objects with matches; AddResult explains how a key is chosen. The set
		/// is created on the first search start and cleared on each later one.
		/// </summary>
		private Set<string> matchingEntries;
		/// <summary>
		/// True when the last search ended after a cancel request. An extra "canceled" line then
		/// follows the summary, and GetTableLine must not treat it as a result.
		/// </summary>
		private bool wasAborted;
		/// <summary>
		/// Set in MouseDown for a left double-click over a row, and read in MouseUp to run the
		/// default action.
		/// </summary>
		private bool rowDoubleClick;

		private FindObjectResultsPopupProvider popupProvider;

		/// <summary>
		/// Kept in a field so that the ConnectionSupport setter can remove this same delegate from
		/// the previous connection's hierarchy.
		/// </summary>
		private EventHandler<NodeEventArgs> dataConnectionChangedHandler;

		#endregion

		#region ToolWindowControlWithToolbar Overrides

		public FindObjectResultsControl()
		{
			InitializeComponent();

			// InitializeStrings must run after InitializeComponent creates the DataTable columns
			// and before InitializeGrid. PopulateColumns takes its column captions from the
			// localized column names set here.
			InitializeStrings();

			this.btEdit.Hint = CommonServicesSR.NavigateToDataHint;

			this.InitEditor();

			if (!this.DesignMode)
			{
				if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
				{
                    (edTextResults as Control).Dock = DockStyle.Fill;
				}

				this.InitializeGrid();
			}

			this.btGotoObject.Hint = DbStringsRes.FindInDbExplorerCmdTooltip;

			this.barManager.Images=ServiceManager.Images.ImageList;

			this.btDrop.ImageIndex = ServiceManager.Images.GetImageIndex(Devart.Shell.ImageConsts.Delete);
			this.btGotoObject.ImageIndex = ServiceManager.Images.GetImageIndex(ImageConsts.Explorer);
			this.btEdit.ImageIndex = ServiceManager.Images.GetImageIndex(ImageConsts.GotoSourceCode);
			this.btClearAll.ImageIndex = ServiceManager.Images.GetImageIndex(Devart.Shell.ImageConsts.ClearAll);
            this.btSearchCancel.ImageIndex = ServiceManager.Images.GetImageIndex(Devart.Shell.ImageConsts.StopFind);


			// These global-service handlers keep the control reachable until they are removed.
			// Dispose detaches them with new delegates of the same target and method, which works
			// because delegate equality compares target and method.
			ServiceManager.AsyncOperations.OperationRegistered += new EventHandler<AsyncOperationEventArgs>(AsyncOperationService_OperationRegistered);
			ServiceManager.AsyncOperations.OperationUnregistered += new EventHandler<AsyncOperationEventArgs>(AsyncOperationService_OperationUnregistered);

			IDataConnectionService dataConnections=ServiceManager.GetService<IDataConnectionService>();
			((IHierarchy)dataConnections).NodeDeleted += new EventHandler<NodeEventArgs>(Connections_NodeDeleted);

			// Not attached to anything yet; the ConnectionSupport setter hooks it to the chosen
			// connection's hierarchy.
			dataConnectionChangedHandler += new EventHandler<NodeEventArgs>(dataConnection_Changed);

			this.popupProvider=new FindObjectResultsPopupProvider(this);
            this.HelpKeyword = DbHelpKeywords.FindObjectResults;
        }

		/// <summary>
		/// A running search is cancelled before the service handlers are detached and the bar
		/// manager and components are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (findOperation != null)
					findOperation.Cancel();

				ServiceManager.AsyncOperations.OperationRegistered -= new EventHandler<AsyncOperationEventArgs>(AsyncOperationService_OperationRegistered);
				ServiceManager.AsyncOperations.OperationUnregistered -= new EventHandler<AsyncOperationEventArgs>(AsyncOperationService_OperationUnregistered);
				((IHierarchy)ServiceManager.GetService<IDataConnectionService>()).NodeDeleted -= new EventHandler<NodeEventArgs>(Connections_NodeDeleted);

				if (this.barManager != null)
				{
					this.barManager.Dispose();
					this.barManager = null;
				}

				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose (disposing);
		}

        #endregion
        #region Public Members

        /// <summary>
        /// Rows are read in DataTable insertion order, not in the grid's sort order. Returns null
        /// when index is ResultCount or larger.
        /// </summary>
        public IFindObjectResult this[int index]
        {
            get
            {
                if (index < this.ResultCount)
                {
                    return dataTable.Rows[index][5] as IFindObjectResult;
                }
                return null;
            }
        }

        public int ResultCount
		{
			get { return dataTable.Rows.Count; }
		}

		public string DataMask
		{
			get { return dataMask; }
			set { dataMask = value; }
		}

		public string DataMaskConverted
		{
			get { return dataMaskConverted; }
			set { dataMaskConverted = value; }
		}

		public string ObjectMask
		{
			get { return objectMask; }
			set { objectMask = value; }
		}

		/// <summary>
		/// Switching to Table rebinds the grid and rebuilds its columns. Switching to Line unbinds
		/// the grid and drops its columns, so the next switch back rebuilds them from scratch. Text
		/// lines are written only by AddResult while in Line mode, so neither switch recreates the
		/// other view's content.
		/// </summary>
		public DisplayMode DisplayMode
		{
			get { return displayMode; }
			set
			{
				if (displayMode != value)
				{
					displayMode = value;

					if (displayMode == DisplayMode.Table)
					{
						this.InitializeGrid();

						gridControl.Visible = true;
						(edTextResults as Control).Visible = false;
					}
					else
					{
						(edTextResults as Control).Visible = true;
						gridControl.Visible = false;

						gridView.Columns.Clear();
						gridControl.DataSource = null;
					}
				}
			}
		}

		/// <summary>
		/// Changing the mode updates the edit button hint and rebuilds the grid columns. Objects
		/// mode hides the Line and Match Value columns.
		/// </summary>
		public ObjectSearchMode SearchMode
		{
			get { return searchMode; }
			set
			{
				if (searchMode != value)
				{
					searchMode = value;

                    if (searchMode == ObjectSearchMode.Objects)
                    {
                        this.btEdit.Hint = DbStringsRes.ButtonEdit_Hint;
                    }
                    else if (searchMode == ObjectSearchMode.Data)
                    {
                        this.btEdit.Hint = CommonServicesSR.NavigateToDataHint;
                    }
                    else
                    {
                        this.btEdit.Hint = CommonServicesSR.NavigateToSourceHint;
                    }

					this.InitializeGrid();
				}
			}
		}

		/// <summary>
		/// Moves dataConnectionChangedHandler from the old connection's hierarchy to the new one.
		/// UpdateButtons then reruns when that connection's node changes.
		/// </summary>
		public IDataConnectionSupport ConnectionSupport
		{
			get { return connectionSupport; }
			set
			{
				if (value != connectionSupport)
				{
					if (connectionSupport != null)
					{
						connectionSupport.DataConnection.ParentHierarchy.NodeChanged -= dataConnectionChangedHandler;
					}

					connectionSupport = value;

					if (connectionSupport != null)
					{
						connectionSupport.DataConnection.ParentHierarchy.NodeChanged += dataConnectionChangedHandler;
					}
				}
			}
		}
		#endregion


		#region Public Methods

		/// <summary>
		/// The lock serializes this method with DeleteObjects on the same instance. Display names
		/// are composed as follows. With Owner "db", Schema "dbo", OwnerObject "Orders" and Name
		/// "Id", the owner becomes "db.dbo.Orders" and the name stays "Id". Without an OwnerObject
		/// but with Schema "dbo", the owner stays "db" and the name becomes "dbo.Id".
		/// </summary>
		public void AddResult(IFindObjectResult findResult)
		{
			lock (this)
            {
                DataRow dataRow = dataTable.NewRow();
            
                Bitmap bmpImage=(Bitmap)ServiceManager.Images.GetImage(findResult.ImageIndex);
                string owner = findResult.Owner;
                string name = findResult.Name;

                if (!String.IsNullOrEmpty(findResult.OwnerObject))
                {
                    if (!String.IsNullOrEmpty(findResult.Schema))
                    {
                        owner = findResult.Owner + '.' + findResult.Schema + '.' + findResult.OwnerObject;
                    }
                    else
                    {
                        owner = findResult.Owner + '.' + findResult.OwnerObject;
                    }
                }
                else if (!string.IsNullOrEmpty(findResult.Schema))
                {
                    name = findResult.Schema + '.' + name;
                }
            
                // The values must follow the dataTable column order. The last value is the result
                // object, which later lookups read at index 5.
                dataRow.ItemArray = new object[] { bmpImage, owner, name, findResult.Location, findResult.MatchData, findResult};

                // Uses findResult.Name without the schema prefix, qualified by the composed owner.
                // For example, owner "db.dbo.Orders" gives "db.dbo.Orders.Id".
                string result = findResult.Name;

                if (!String.IsNullOrEmpty(owner))
                {
                    result = owner + "." + result;
                }

                // A result with Location -1 or empty MatchData is an object-level hit, written as
                // the localized type word followed by the qualified name. Any other hit is written
                // as "Type Name (Location): MatchData". Both forms are written only in Line mode.
                if (findResult.Location == -1 || findResult.MatchData == String.Empty)
                {
                    if (this.DisplayMode == DisplayMode.Line)
                    {
                        string objectDesc = String.Format("{0} ", SytaTorUtils.GetStringResourceByType(findResult.ObjectType, false));
                        objectDesc += result;
                        this.AddString(objectDesc);
                    }
                }
                else if (this.DisplayMode == DisplayMode.Line)
                {
                    string line = String.Format("{0} {1} ({2}): {3}",
                                            findResult.ObjectType,
                                            result,
                                            findResult.Location.ToString(),
                                            findResult.MatchData
                                            );
                    this.AddString(line);
                }

                // Counted in both display modes, so the summary and the caption include every
                // result.
                entriesCount++;
                
                // In Data mode the key is the owner, so matches in several columns of one table
                // count as one matching object. Other modes use the qualified name as the key.
                string entryKey = (ObjectSearchMode.Data == SearchMode) ? owner : result;
                if (!matchingEntries.Contains(entryKey))
                {
                    matchingEntries.Add(entryKey);
                }
                
                dataTable.Rows.Add(dataRow);
                // Commits the new row so it is not left in the Added state; DeleteObjects also
                // relies on a committed table.
                dataTable.AcceptChanges();    
            }
            
		}

		/// <summary>
		/// Empties both views and disables the clear, drop, edit and goto buttons, then restores
		/// the default caption. The stop button is left as it is.
		/// </summary>
		public void Clear()
		{
            dataTable.Clear();
            this.edTextResults.Text = String.Empty;

			this.btClearAll.Enabled = false;
			this.btDrop.Enabled = false;
            this.btEdit.Enabled = false;
			this.btGotoObject.Enabled = false;

			if (Window != null)
				Window.FullCaption = CommonServicesSR.FindObjectResultsCaption;
		}

		/// <summary>
		/// True only for a non-empty IDbObject list with a connection set, outside Data mode, in
		/// Table display, and when no object has an OwnerObject.
		/// </summary>
		public bool CanDeleteObjects(object instance)
		{
			IList<IDbObject> dbObjects=instance as IList<IDbObject>;

            bool canDelete = dbObjects != null && dbObjects.Count > 0 && ConnectionSupport != null && SearchMode != ObjectSearchMode.Data && displayMode == DisplayMode.Table;

            if (canDelete)
            {
                foreach (IDbObject dbObject in dbObjects)
                {
                    if(dbObject.OwnerObject != null)
                    {
                        canDelete = false;
                        break;
                    }
                }
            }

            return canDelete;
		}

		/// <summary>
		/// Returns without asking when the list is null or empty or no connection is set. After
		/// confirmation, each object is deleted through the connection hierarchy. Grid rows are
		/// then removed by comparing keys built from the currently selected results, not from
		/// dbObjects, so any row with the same key is also removed, even if it is not selected.
		/// </summary>
		public void DeleteObjects(IList<IDbObject> dbObjects)
		{
			if (dbObjects==null || connectionSupport==null || dbObjects.Count<1)
				return;

			lock (this)
			{
                IList<IFindObjectResult> findResultItems;
                // A control character separates the key parts instead of '.'. This keeps owner "a"
                // with name "b.c" distinct from owner "a.b" with name "c".
                const char keySeparator=(char)1;
                    
                if (ServiceManager.Messages.AskQuestion(null, DbStringsRes.ConfirmDeleteObjects))
				{
					foreach (IDbObject dbObject in dbObjects)
						connectionSupport.Hierarchy.DeleteObject(dbObject,false);

                    // The selection must be read here, before ClearSelection below discards it.
                    findResultItems = GetCurrentItems(false);

                    List<string> dbObjectStrings=new List<string>(findResultItems.Count);

                    foreach (IFindObjectResult findResultItem in findResultItems)
                        dbObjectStrings.Add(String.Format("{1}{0}{2}{0}{3}{0}{4}", keySeparator, findResultItem.Owner,findResultItem.Name, findResultItem.Location,findResultItem.ObjectType));

					this.gridView.ClearSelection();
					this.gridView.BeginUpdate();

					try
					{
						// Runs backwards so that deleting a row does not shift the positions still
						// to be visited. GetRowHandle converts a data-source index into a grid
						// handle.
						for(int i=dataTable.Rows.Count-1;i>-1;i--)
						{
							int handle=this.gridView.GetRowHandle(i);

							if (handle==GridControl.InvalidRowHandle)
								continue;

							IFindObjectResult findResultItem=this.gridView.GetDataRow(handle)[5] as IFindObjectResult;

							if (dbObjectStrings.Contains(String.Format("{1}{0}{2}{0}{3}{0}{4}", keySeparator, findResultItem.Owner, findResultItem.Name, findResultItem.Location, findResultItem.ObjectType)))
								this.gridView.DeleteRow(handle);

						}

						// Grid deletions leave the DataRows in the Deleted state. AcceptChanges
						// removes them, so Rows.Count and the row indexes used elsewhere match the
						// visible results again.
						dataTable.AcceptChanges();
					}
					finally
					{
						this.gridView.EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// Clearing is refused while a search is still running, even when rows exist.
		/// </summary>
		public bool CanClearAll()
		{
			return dataTable.Rows.Count > 0 && findOperation==null;
		}

		/// <summary>
		/// Objects mode is excluded, so only Data and Source results count as navigable to source.
		/// </summary>
		public bool CanNavigateToSource()
		{
			return btEdit.Enabled && (ObjectSearchMode.Data == SearchMode || ObjectSearchMode.Source == SearchMode);
		}

		/// <summary>
		/// Each distinct result, by FullName, is opened through Edit with the current search mode.
		/// </summary>
		public void NavigateToSource()
		{
			IList<IFindObjectResult> findResultItems = GetCurrentItems(true);

			if (findResultItems != null)
			{
				foreach (IFindObjectResult findResult in findResultItems)
                {
                    findResult.Edit(searchMode);
				}
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Handles only calls with no instance. Resolving the selection can create database objects
		/// through the connection on every call.
		/// </summary>
		public override CommandStatus UpdateCommand(ICommand command, object instance)
		{
			CommandStatus status = CommandStatus.Unchanged;

			List<IDbObject> dbObjects=GetSelectedDbObjects();

			if (instance==null && dbObjects!=null)
				status = ServiceManager.CommandBars.UpdateCommand(command, dbObjects, popupProvider);

			return status;
		}

		/// <summary>
		/// Ignores instance and always works on the current selection, if it resolves.
		/// </summary>
		public override CommandStatus InvokeCommand(ICommand command, object instance)
		{
			CommandStatus status = CommandStatus.Unchanged;

			List<IDbObject> dbObjects=GetSelectedDbObjects();

			if (dbObjects!=null)
				status= ServiceManager.CommandBars.InvokeCommand(command, dbObjects, popupProvider);
			
			return status;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// The editor starts hidden; the DisplayMode setter shows it for Line mode. Because it is
		/// read-only, text enters only through AppendText in AddString.
		/// </summary>
		private void InitEditor()
		{
			Control ctrlTextResults = ServiceManager.TextEditors.CreateEditor(TextEditorType.Sql) as Control;
            ctrlTextResults.Dock = DockStyle.Fill;
            ctrlTextResults.Font=VisualStyleConstants.FontMonotype;
            ctrlTextResults.Name = "edTextResults";
            ctrlTextResults.TabIndex = 0;
            ctrlTextResults.Visible = false;

            edTextResults=ctrlTextResults as ITextEditor;

            edTextResults.SetProperty("PopupMenuBar", null);
            edTextResults.SetProperty("Inplaced", true);
            edTextResults.SetProperty("AllowSplit", false);

            edTextResults.ReadOnly = true;

			if (ServiceManager.Shell.IdeType!=IdeType.VisualStudio)
			{
                edTextResults.SetProperty("BorderVisible", false);
                edTextResults.SetProperty("HoldCaret", true);
			}

            ((ITextEditorEx)edTextResults).CaretPositionChanged += new EventHandler<CaretPositionChangedEventArgs>(edTextResults_CaretPositionChanged);
            edTextResults.KeyDown +=new KeyEventHandler(edTextResults_KeyDown);
            edTextResults.KeyUp += new KeyEventHandler(edTextResults_KeyUp);
            edTextResults.MouseAction += new EventHandler<TextMouseEventArgs>(edTextResults_MouseAction);
			
			// Added next to the grid, and both fill the control; DisplayMode keeps only one of
			// them visible.
			this.SuspendLayout();
            this.Controls.Add(ctrlTextResults);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// PopulateColumns creates one grid column per DataTable column, six in all, and widths are
		/// set by position before the result-object column at index 5 is removed. In Objects mode,
		/// index 4 is removed before index 3 so that index 3 still refers to Line, leaving three
		/// columns.
		/// </summary>
		private void InitializeGrid()
		{
			if (DisplayMode == DisplayMode.Table)
			{
				gridControl.DataSource = dataTable;
                
				this.gridView.PopulateColumns(dataTable);

				gridView.Columns[0].Width = 16;
                gridView.Columns[1].Width = 150; //owner
                gridView.Columns[2].Width = 150;  //name
                gridView.Columns[3].Width = 80; //line
                gridView.Columns[4].Width = 320; //data
                
                this.gridView.Columns[0].OptionsColumn.AllowSize = false;
                this.gridView.Columns[0].OptionsColumn.FixedWidth = true;
                this.gridView.Columns[0].OptionsFilter.AllowFilter = false;

				gridView.Columns.RemoveAt(5);

                if (searchMode == ObjectSearchMode.Objects)
                {
                    gridView.Columns.RemoveAt(4); //match value
                    gridView.Columns.RemoveAt(3); //line
                }

				// The icon column shows the stored Bitmap through a picture editor. Sorting it is
				// set to custom because gridView_CustomColumnSort orders rows by ObjectType
				// instead.
				RepositoryItemPictureEdit icon = new RepositoryItemPictureEdit();

				this.gridView.Columns[0].OptionsColumn.ShowCaption = false;
				this.gridView.Columns[0].ToolTip = null;
				this.gridView.Columns[0].ColumnEdit = icon;
				this.gridView.Columns[0].OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
				this.gridView.Columns[0].SortMode = ColumnSortMode.Custom;

				icon.CustomHeight = 16;
				icon.SizeMode = PictureSizeMode.Clip;

                this.gridView.Columns[1].OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;

                // Columns[4] exists only outside Objects mode, because Objects mode removed it
                // above.
                if (searchMode != ObjectSearchMode.Objects)
                {
                    this.gridView.Columns[4].AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap; //data
                }
			}
		}

		/// <summary>
		/// In Line mode the caret line is highlighted first.
		/// </summary>
		private void EditCurrentObject()
		{
			if (DisplayMode == DisplayMode.Line)
				MarkLine();

			IList<IFindObjectResult> findResultItems = GetCurrentItems(false);

			if (findResultItems != null)
			{
                // Only the first current item is opened, even when several are selected;
                // duplicates are not excluded here.
                findResultItems[0].Edit(this.searchMode);
			}
		}
		private void GotoCurrentObject()
		{
			IList<IFindObjectResult> findResultItems = GetCurrentItems(false);

			if (findResultItems != null)
				findResultItems[0].Navigate();
		}

		/// <summary>
		/// Button states are derived from the distinct current items. Drop is allowed only when no
		/// item has an OwnerObject. Edit is blocked when, in Data mode, two selected Column results
		/// share an OwnerObject. For example, columns A and B of "Orders" disable Edit, while
		/// "Orders".A and "Items".B leave it enabled.
		/// </summary>
		private void UpdateButtons()
		{
			IList<IFindObjectResult> items = GetCurrentItems(true);

			bool allowDelete=items!=null;

			bool sameColumns=false;

            List<string> chosenStrings = new List<string>();

			if (items!=null)
			{
				foreach (IFindObjectResult findResult in items)
				{
				    // Once a shared owner is found, the loop exits before this check can run
				    // again.
				    if (sameColumns)
				        continue;
                    
                    string ownerObject = findResult.OwnerObject;
                    if (String.IsNullOrEmpty(ownerObject))
                        continue;

                    allowDelete = false;

                    if (SearchMode != ObjectSearchMode.Data || findResult.ObjectType != "Column")
                    {
                        break;
                    }

                    if (chosenStrings.Contains(ownerObject))
                    {
                        sameColumns = true;
                        break;
                    }

                    chosenStrings.Add(ownerObject);
				}
			}

            // Goto needs exactly one distinct item; drop also needs a non-Data search and the
            // Table view.
            this.btGotoObject.Enabled = items != null && items.Count == 1;
            this.btDrop.Enabled = items != null && SearchMode != ObjectSearchMode.Data && displayMode == DisplayMode.Table && allowDelete;

			bool canEdit=items!=null && !sameColumns;

            this.btEdit.Enabled = canEdit;
		}

		private int GetTableLine()
		{
			int caretY=edTextResults.CaretPosition.Y;

			int totalRows=this.edTextResults.LinesCount;

			if (caretY==0)
				return -1;

			if (wasAborted) 
				totalRows--;

            if (!this.btSearchCancel.Enabled)
				totalRows--;

			if (caretY<totalRows-1)
				return caretY-1;

			return -1;
		}

		/// <summary>
		///  Marks line at current caret position
		/// </summary>
		private void MarkLine()
		{
            // A zero-width span at column 0 of the caret line. The Line marker highlights the
            // whole line, and the caret moves to its start.
            TextSpan selected=new TextSpan(0,edTextResults.CaretPosition.Y,0, edTextResults.CaretPosition.Y);
            
            edTextResults.CaretPosition = selected.Start;

			// The previous marker is removed so that only one line stays highlighted.
			if (textMarker!=null)
			{
				textMarker.Delete();
			}

            textMarker=edTextResults.Markers.Add(TextMarkerType.Line,selected);
		}

        /// <summary>
        /// Builds the grid tooltip with lines for Object and Type, plus a Match Value line only
        /// when MatchData is non-empty. It uses findResult.Name, not the schema-prefixed display
        /// name.
        /// </summary>
        private static string GetRowDescription(DataRow row)
        {
            string format=GlossaryRes.Object+" : {0}"+Environment.NewLine+GlossaryRes.Type+" : {1}"+Environment.NewLine;
            IFindObjectResult findResult = (IFindObjectResult)row[5];

            if (!String.IsNullOrEmpty(findResult.MatchData))
            {
                format += CommonServicesRes.FindObjectResultsControl_colMatchValue_ColumnName + " : {2}";
            }

            return String.Format(format, findResult.Name, findResult.ObjectType, findResult.MatchData);
        }

		/// <summary>
		/// Auto-scrolls only when the caret was already on the last line before appending. A caret
		/// the user moved upward stays where it is.
		/// </summary>
		private void AddString(string stringLine)
		{
			bool needScroll=edTextResults.CaretPosition.Y==edTextResults.LinesCount-1;
			edTextResults.AppendText(stringLine + Environment.NewLine);

			if (needScroll)
				edTextResults.CaretPosition=new System.Drawing.Point(0,edTextResults.LinesCount-1);
		}

		/// <summary>
		/// Word selection is enabled only when neither edit nor goto applies to the current line.
		/// The step is skipped when the IDE type is VisualStudio.
		/// </summary>
		private void UpdateSelectWordOption()
		{
			if (ServiceManager.Shell.IdeType==IdeType.VisualStudio)
				return;

			if (edTextResults==null || btEdit==null || btGotoObject==null)
				return;
			
			edTextResults.SetProperty("SelectWordEnabled", !btEdit.Enabled && !btGotoObject.Enabled);
        }

		/// <summary>
		/// Invokes default action.
		/// </summary>
		/// <returns> false if none invoked</returns>
		private bool DoEditOrNavigate()
		{
			// Edit takes priority over goto when both buttons are enabled.
			if (btEdit.Enabled)
			{
				MarkLine();
				EditCurrentObject();
                UpdateSelectWordOption();

				return true;
			}
				
			if (btGotoObject.Enabled)
			{
				MarkLine();
				GotoCurrentObject();
                UpdateSelectWordOption();

				return true;
			}

			return false;
		}

		/// <summary>
		/// When nothing resolves, an empty list is passed so that the popup is still shown.
		/// </summary>
		private void ShowPopupMenu(Point position)
		{
			List<IDbObject> items=GetSelectedDbObjects();

			if (items==null)
				items=new List<IDbObject>();

			ServiceManager.CommandBars.ShowPopup(position, items, popupProvider);
		}

		/// <summary>
		/// Works only while the connection is open. Each distinct current result is turned into an
		/// IDbObject, and the whole selection yields null if any result is already flagged invalid
		/// or resolves to null. Equal objects are added once, and an empty list also becomes null.
		/// </summary>
		private List<IDbObject> GetSelectedDbObjects()
		{
			List<IDbObject> dbObjects = null;

			if (ConnectionSupport != null && ConnectionSupport.IsOpen)
			{
				IList<IFindObjectResult> findResultItems = GetCurrentItems(true);

				if (findResultItems != null)
				{
					dbObjects = new List<IDbObject>();

					foreach (IFindObjectResult findResultItem in findResultItems)
					{
                        if (findResultItem.IsInvalidObject)
                            return null;
                        
                        IDbObject dbObject = null;
                        try
                        {
                            // The "UniqueKey" object type is requested as "Index"; every other
                            // type passes through unchanged.
                            dbObject = connectionSupport.CreateObjectByType(findResultItem.FullName, true, false, true, findResultItem.OwnerObjectType,
                                                                            findResultItem.ObjectType=="UniqueKey" ? "Index" : findResultItem.ObjectType
                                                                           );
                        }
                        catch (Exception ex)
                        {
                            // A failure that the error service classifies as a message exception
                            // flags the result as invalid, so later calls return null at once. The
                            // exception is rethrown either way.
                            if (ServiceManager.GetService<IErrorReportService>().IsMessageException(this, ex))
                            {
                                findResultItem.IsInvalidObject = true;
                            }

                            throw;
                        }

                        if (dbObject == null)
                            return null;

                        if (!dbObjects.Contains(dbObject))
                        {
                            dbObjects.Add(dbObject);
                        }
					}
				}
			}

			return dbObjects != null && dbObjects.Count >= 1 ? dbObjects : null;
		}

		/// <summary>
		/// Line mode gives at most one item, taken from the caret line. Table mode gives the
		/// selected rows in selection order, optionally keeping only the first result of each
		/// FullName. An empty result becomes null, and callers that receive non-null index [0]
		/// directly.
		/// </summary>
		private IList<IFindObjectResult> GetCurrentItems(bool excludeDuplicates)
		{
			List<IFindObjectResult> findResultItems = new List<IFindObjectResult>();

			if (DisplayMode == DisplayMode.Line)
			{
				int line = GetTableLine();

				// Line mode indexes dataTable.Rows directly, because text lines were appended in
				// the same order as the rows.
				if (line > -1 && line < this.dataTable.Rows.Count)
                    findResultItems.Add(this.dataTable.Rows[line][5] as IFindObjectResult);
			}
			else
			{
				int[] selectedItems = gridView.GetSelectedRows();

				if (selectedItems.Length > 0)
				{
					IList<string> fullNames=null;

					if (excludeDuplicates)
						fullNames=new List<string>();

					IFindObjectResult findResultItem;

					foreach (int i in selectedItems)
					{
						if (i == GridControl.InvalidRowHandle)
							continue;

                        findResultItem = (gridView.GetDataRow(i)[5]) as IFindObjectResult;

						if (!excludeDuplicates || !fullNames.Contains(findResultItem.FullName))
						{
							findResultItems.Add(findResultItem);

							if (excludeDuplicates)
								fullNames.Add(findResultItem.FullName);
						}
					}
				}
			}

			return findResultItems.Count > 0 ? findResultItems : null;

		}

		/// <summary>
		/// Returns the screen point at the bottom-left corner of the row, so that a popup opens
		/// just below it. An invalid handle or a row without layout info falls back to the grid's
		/// client origin.
		/// </summary>
		private Point GetRowCoordinates(int rowHandle)
		{
			Point point = new Point(0, 0);

			if (rowHandle != GridControl.InvalidRowHandle)
			{
				GridViewInfo viewInfo = gridView.GetViewInfo() as GridViewInfo;

				GridRowInfo gridRowInfo = viewInfo.GetGridRowInfo(rowHandle);

				if (gridRowInfo != null)
				{
					Rectangle bounds = ((GraphicsInfoArgs)gridRowInfo).Bounds;
					point.X = bounds.Left;
					point.Y = ((GraphicsInfoArgs)gridRowInfo).Bounds.Bottom;
				}
			}

			return gridControl.PointToScreen(point);
		}
        
		#endregion

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.btDrop = new DevExpress.XtraBars.BarButtonItem();
            this.btEdit = new DevExpress.XtraBars.BarButtonItem();
			this.btGotoObject = new DevExpress.XtraBars.BarButtonItem();
			this.btClearAll = new DevExpress.XtraBars.BarButtonItem();
			this.btSearchCancel = new DevExpress.XtraBars.BarButtonItem();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.dataTable = new System.Data.DataTable();
			this.colIcon = new System.Data.DataColumn();
			this.colOwner = new System.Data.DataColumn();
			this.colName = new System.Data.DataColumn();
			this.colLocation = new System.Data.DataColumn();
			this.colFindObjectResult = new System.Data.DataColumn();
			this.colMatchValue = new System.Data.DataColumn();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.toolTip = new System.Windows.Forms.ToolTip();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.SuspendLayout();
			// 
            // gridControl
			// 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.TabIndex = 0;
            this.gridControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridControl_KeyDown);
            this.gridControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseDown);
            this.gridControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseUp);
            this.gridControl.KeyUp += new KeyEventHandler(this.gridControl_KeyUp);
            this.gridControl.MouseMove += new MouseEventHandler(this.gridControl_MouseMove);
			// 
            // dataTable
			// 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.colIcon,
            this.colOwner,
            this.colName,
            this.colLocation,
            this.colMatchValue,
            this.colFindObjectResult});

			this.colOwner.ColumnName = "Owner";

			this.colIcon.ColumnName = "Icon";
			this.colIcon.DataType = typeof(object);

			this.colName.ColumnName = "Name";

			this.colLocation.ColumnName = "Line";

            this.colMatchValue.ColumnName = "Match Value";

			this.colFindObjectResult.DataType = typeof(object);

			// 
            // gridView
			// 
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsCustomization.AllowFilter = true;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsNavigation.UseTabKey = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.OptionsHint.ShowCellHints = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(gridView_SelectionChanged);
            this.gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(gridView_CustomColumnSort);	
			// 
			// btDrop
			// 
            this.btDrop.Name = "btDrop";
            this.btDrop.Enabled = false;
            this.btDrop.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDrop_ItemClick);
            this.btDrop.Hint = "Drop Object";
			// 
			// btGotoObject
			// 
            this.btGotoObject.Name = "btGotoObject";
            this.btGotoObject.Enabled = false;
            this.btGotoObject.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btGotoObject_ItemClick);
			// 
			// btEdit
			// 
            this.btEdit.Name = "btEdit";
            this.btEdit.Enabled = false;
            this.btEdit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btEdit_ItemClick);
			// 
			// btClearAll
			// 
            this.btClearAll.Name = "btClearAll";
            this.btClearAll.Enabled = false;
            this.btClearAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btClearAll_ItemClick);
            this.btClearAll.Hint = "Clear All";
			// 
			// btSearchCancel
			// 
            this.btSearchCancel.Name = "btSearchCancel";
            this.btSearchCancel.Enabled = false;
            this.btSearchCancel.Enabled = false;
            this.btSearchCancel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btSearchCancel_ItemClick);
            this.btSearchCancel.Hint = "Stop Background Search";
			// 
            // barManager
			// 
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btGotoObject,
            this.btEdit,
            this.btDrop,
            this.btClearAll,
            this.btSearchCancel});
            this.barManager.MaxItemId = 2;
            this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			// 
            // toolBar
			// 
            this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btGotoObject),
            new DevExpress.XtraBars.LinkPersistInfo(this.btEdit),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDrop),
            new DevExpress.XtraBars.LinkPersistInfo(this.btClearAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btSearchCancel, true)});
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
            this.toolBar.OptionsBar.DisableClose = true;
            this.toolBar.OptionsBar.DisableCustomization = true;
            this.toolBar.OptionsBar.DrawDragBorder = false;
            this.toolBar.OptionsBar.UseWholeRow = true;
			// 
			// FindObjectResultsControl
			// 
			this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.gridControl});
			this.Name = "FindObjectResultsControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			this.ResumeLayout(false);

		}
        
		/// <summary>
		/// The localized names replace the fixed ones set in InitializeComponent. InitializeGrid
		/// turns the column names into grid captions, and GetRowDescription reuses the Match Value
		/// label.
		/// </summary>
		private void InitializeStrings()
		{
            this.colOwner.ColumnName = CommonServicesRes.FindObjectResultsControl_colOwner_ColumnName;
			
			this.colName.ColumnName= CommonServicesRes.FindObjectResultsControl_colName_ColumnName;
            
			this.colLocation.ColumnName = CommonServicesRes.FindObjectResultsControl_colLocation_ColumnName;

            this.colMatchValue.ColumnName = CommonServicesRes.FindObjectResultsControl_colMatchValue_ColumnName;

			this.btDrop.Hint = CommonServicesRes.FindObjectResultsControl_btDrop_Hint;

			this.btClearAll.Hint = CommonServicesRes.FindObjectResultsControl_btClearAll_Hint;

			this.btSearchCancel.Hint = CommonServicesRes.FindObjectResultsControl_btSearchCancel_Hint;

			this.colIcon.ColumnName = CommonServicesRes.FindObjectResultsControl_colIcon_ColumnName;
		}
		#endregion

        private void btGotoObject_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (DisplayMode == DisplayMode.Line)
			{
                this.MarkLine();
			}

			this.GotoCurrentObject();
		}

		/// <summary>
		/// GetSelectedDbObjects returns null when any selected result cannot be resolved, and
		/// DeleteObjects then returns without asking.
		/// </summary>
		private void btDrop_ItemClick(object sender, ItemClickEventArgs e)
		{
            this.DeleteObjects(GetSelectedDbObjects());
		}

		private void btEdit_ItemClick(object sender, ItemClickEventArgs e)
		{
            this.NavigateToSource();
		}

		private void btClearAll_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.Clear();
		}

		/// <summary>
		/// Keys act only when exactly one row is selected. Return runs the default action and then
		/// activates the results tool window again. Delete drops the row only when the drop button
		/// is enabled.
		/// </summary>
		private void gridControl_KeyDown(object sender, KeyEventArgs e)
		{
            if (this.gridView.SelectedRowsCount == 1)
            {
                if (e.KeyCode == Keys.Return)
                {
                    this.DoEditOrNavigate();

                    ((IWindow)ServiceManager.Windows.FindToolWindow(PredefinedToolWindowTypes.FindObjectResults)).Activate();

                    return;
                }
                
                if (e.KeyCode == Keys.Delete && btDrop.Enabled)
                {
                    this.btDrop_ItemClick(null, null);
                    
                    ((IWindow)ServiceManager.Windows.FindToolWindow(PredefinedToolWindowTypes.FindObjectResults)).Activate();
                }
            }
		}

		/// <summary>
		/// The assignment first records whether this was a left double-click. Only then is it
		/// narrowed to whether the cursor is actually over a row.
		/// </summary>
		private void gridControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (rowDoubleClick=(e.Button==MouseButtons.Left && e.Clicks==2))
			{
				rowDoubleClick = this.gridView.CalcHitInfo(this.gridControl.PointToClient(Cursor.Position)).InRow;
			}
		}

		/// <summary>
		/// A double-click on a row with a single selection runs the default action and skips the
		/// popup. A right-button release adds the focused row to the selection and opens the popup
		/// at the cursor.
		/// </summary>
		private void gridControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (rowDoubleClick && gridView.SelectedRowsCount == 1)
			{
				this.DoEditOrNavigate();
				return;
			}

			if (e.Button == MouseButtons.Right)
			{
	            // Multi-select is on, so the focused row is added to the existing selection rather
	            // than replacing it.
	            this.gridView.SelectRow(this.gridView.FocusedRowHandle);
				this.ShowPopupMenu(Cursor.Position);
			}
		}

		/// <summary>
		/// Cancels through a provider created from the connection factory by the name
		/// "ObjectFindProvider", not through findOperation, so ConnectionSupport must be set.
		/// </summary>
		private void btSearchCancel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            IDbObjectFindProvider provider = (IDbObjectFindProvider)((IFactory)ConnectionSupport.Factory).CreateObject("ObjectFindProvider");
			provider.CancelOperation();
		}

		/// <summary>
		/// Reacts only to the operation named "FindObject". It stores the operation, resets the
		/// counters and the matching set, enables stop and disables clear. In Line mode it writes
		/// the header line that GetTableLine skips.
		/// </summary>
		private void AsyncOperationService_OperationRegistered(object sender, AsyncOperationEventArgs e)
		{
			if (e.AsyncOperation.Name=="FindObject")
			{
                findOperation=e.AsyncOperation;
				entriesCount = 0;
                wasAborted = false;

				if (matchingEntries == null)
				{
					matchingEntries = new Set<string>();
				}
				else
				{
					matchingEntries.Clear();
				}

                this.btSearchCancel.Enabled = true;
                this.btClearAll.Enabled = false;

                string stringLine = String.Empty;
                
                if (displayMode == DisplayMode.Line)
                {
                    stringLine = string.Format(CommonServicesSR.FindObject, ObjectMask);
                    // A mask that is empty or consists only of '*' counts as no filter. "*" or
                    // "**" adds nothing, while "*abc*" adds the mask text for Source or Data
                    // searches.
                    if (this.DataMask.Trim('*') != String.Empty)
                    {
                        if (this.SearchMode == ObjectSearchMode.Source)
                        {
                            stringLine += " " + string.Format(CommonServicesSR.SourceTextMask, DataMask);
                        }
                        else if (this.SearchMode == ObjectSearchMode.Data)
                        {
                            stringLine += " " + string.Format(CommonServicesSR.DataMask, DataMask);
                        }
                    }
                    this.AddString(stringLine);
                }

				if (this.Window != null)
					this.Window.FullCaption = CommonServicesSR.FindObjectResultsCaption;
			}
		}

		/// <summary>
		/// Ignored once the control is disposed. Otherwise it disables stop, enables clear when
		/// results exist, and in Line mode writes the summary and, after a cancel request, a
		/// canceled line.
		/// </summary>
		private void AsyncOperationService_OperationUnregistered(object sender, AsyncOperationEventArgs e)
		{
			if (e.AsyncOperation.Name == "FindObject" && !IsDisposed)
			{
                this.btSearchCancel.Enabled = false;

				if (ResultCount > 0)
				{
					this.btClearAll.Enabled = true;
				}

				if (displayMode == DisplayMode.Line)
				{
                    string stringLine = "";
                    
                    if (this.SearchMode == ObjectSearchMode.Source)
                    {
                        stringLine = string.Format(CommonServicesSR.LinesFound, entriesCount.ToString());
                    }
                    else
                    {
                        stringLine = string.Format(CommonServicesSR.TotalFound, entriesCount.ToString());
                    }

                    // The matching-objects count is added only for Source searches and for Data
                    // searches with a real mask.
                    if (this.SearchMode == ObjectSearchMode.Source || (this.SearchMode == ObjectSearchMode.Data && this.DataMask.Trim('*') != String.Empty))
                    {
                        stringLine += "   " + string.Format(CommonServicesSR.MatchingObjects, this.matchingEntries.Count.ToString());
                    }

					this.AddString(stringLine);

					if (e.AsyncOperation.CancelRequested)
					{
						this.AddString(CommonServicesSR.FindObjectForm_SearchCanceled);
						wasAborted=true;
					}
				}

                findOperation = null;

				if (this.displayMode == DisplayMode.Line && ResultCount > 0)
					edTextResults.CaretPosition=new System.Drawing.Point(0,1);

				// The caption shows the object mask in Objects mode, otherwise the data mask,
				// together with the total count.
				if (this.Window != null)
					this.Window.FullCaption = String.Format(CommonServicesSR.FindObjectResultsCaption_FindFull, this.SearchMode == ObjectSearchMode.Objects ? this.ObjectMask : this.DataMask, entriesCount.ToString());
			}
		}

		/// <summary>
		/// Only the icon column is handled, and its rows are ordered by comparing ObjectType
		/// strings. ListSourceRowIndex refers to data-source rows, so indexing dataTable.Rows is
		/// valid even when the grid is sorted.
		/// </summary>
		private void gridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			if (e.Column.AbsoluteIndex==0)
			{
				IFindObjectResult item1=(IFindObjectResult)dataTable.Rows[e.ListSourceRowIndex1][colFindObjectResult];
				IFindObjectResult item2=(IFindObjectResult)dataTable.Rows[e.ListSourceRowIndex2][colFindObjectResult];

				e.Result=item1.ObjectType.CompareTo(item2.ObjectType);
				e.Handled=true;
			}
		}

		private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateButtons();
		}

		private void edTextResults_CaretPositionChanged(object sender, CaretPositionChangedEventArgs e)
		{
			UpdateButtons();
            UpdateSelectWordOption();
		}

        /// <summary>
        /// A double-click is marked handled only when an action actually ran. A right mouse-down
        /// opens the popup but leaves the event unhandled, so the editor still processes it.
        /// </summary>
        private void edTextResults_MouseAction(object sender, TextMouseEventArgs e)
        {
			if (e.DoubleClick)
			{
				e.Handled = DoEditOrNavigate();
			}

			if (e.Button == MouseButtons.Right && e.MouseAction==TextMouseAction.MouseDown)
			{
				// Overrides any handled value set by the double-click branch above.
				e.Handled = false;
				this.ShowPopupMenu(Cursor.Position);
			}
        }

		/// <summary>
		/// Reacts only to changes of the node that is the current data connection.
		/// </summary>
		private void dataConnection_Changed(object sender, NodeEventArgs e)
		{
			if (connectionSupport!=null && e.Node.NodeObject==connectionSupport.DataConnection)
				UpdateButtons();
		}
     
		private void edTextResults_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode==Keys.Return)
				e.Handled = DoEditOrNavigate();
		}

        /// <summary>
        /// The Apps key opens the popup at the caret's column, level with the top of the next line,
        /// so the menu appears just below the caret line.
        /// </summary>
        private void edTextResults_KeyUp(object sender, KeyEventArgs e)
        {
            if (ServiceManager.Shell.IdeType != IdeType.VisualStudio && e.KeyCode == Keys.Apps)
            {
                Point caretPos = this.edTextResults.CaretPosition;
                Point controlPos = this.edTextResults.PosToClient(caretPos.Y, caretPos.X);
                Point controlPosNextLine = this.edTextResults.PosToClient(caretPos.Y + 1, 0);
                
                Point popupPosition = (this.edTextResults as Control)
                                        .PointToScreen(new Point(controlPos.X, controlPosNextLine.Y));

                e.Handled = true;
                ShowPopupMenu(popupPosition);
            }
        }

		/// <summary>
		/// The popup is placed under the last selected row handle.
		/// </summary>
		private void gridControl_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode==Keys.Apps)
			{
				int[] rowHandles=gridView.GetSelectedRows();

				if (rowHandles != null && rowHandles.Length>0)
				{
					Point popupPosition=GetRowCoordinates(rowHandles[rowHandles.Length-1]);
					ShowPopupMenu(popupPosition);
				}
			}
		}

        /// <summary>
        /// The tooltip is rebuilt on every mouse move. The ToolTip is reset only when the text
        /// differs, so it is not restarted while the cursor stays over the same row.
        /// </summary>
        private void gridControl_MouseMove(object sender, MouseEventArgs e)
        {
            DataRow findResultItem = null;

            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));

            if (hitInfo.InRow)
            {
                findResultItem = gridView.GetDataRow(hitInfo.RowHandle);
            }

            string toolTipString = string.Empty;

            if (findResultItem != null)
            {
                toolTipString = GetRowDescription(findResultItem);
            }

            if (toolTipString != toolTip.GetToolTip(gridControl))
            {
                toolTip.RemoveAll();
                toolTip.SetToolTip(gridControl, toolTipString);
            }
        }
        
		/// <summary>
		/// When the current connection's node is deleted, setting ConnectionSupport to null
		/// detaches the change handler. The buttons are then recomputed and all results are
		/// cleared.
		/// </summary>
		private void Connections_NodeDeleted(object sender, NodeEventArgs e)
		{
			if (connectionSupport!=null && ConnectionSupport.DataConnection==e.Node)
			{
				ConnectionSupport=null;
				UpdateButtons();
				Clear();
			}
		}
	}
}
