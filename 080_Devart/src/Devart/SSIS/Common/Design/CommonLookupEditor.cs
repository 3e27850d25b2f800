/*
 * A modal design-time editor for an SSIS lookup component. The user picks a connection manager of
 * the component's kind, a lookup object from that connection, the pairs of input and reference
 * columns that join them, and which reference columns to return. On construction the saved input
 * and output column settings are copied into two lists. When the form is shown, the saved
 * connection and object are restored, the object's schema is read to fill the reference-column and
 * lookup-column choices, and the saved column pairs are put back into the grid. Choosing a
 * connection marks the object list for reloading, choosing an object rebuilds the column choices,
 * and OK validates everything before rewriting the component's lookup object, input columns and
 * output columns through the design-time wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Devart.SSIS.SqlShim;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Devart.SSIS.Common.Design
{
    internal class LookupEditorForm : Form
    {
        /// <summary>
        /// Set when a real connection is chosen and cleared once the object list is loaded, so the
        /// object drop-down queries the database once per chosen connection.
        /// </summary>
        private bool firstDropDown = true;

        private IDTSComponentMetaData100 metaData;
        private IServiceProvider serviceProvider;
        private Connections connections;
        /// <summary>
        /// Copies of the saved input column mappings, taken in the constructor; EditorShown puts
        /// them back into the grid as rows.
        /// </summary>
        private List<InputColumnMapping> inputColumns;
        /// <summary>
        /// Copies of the saved output columns; RefreshObjects checks a schema column in the lookup
        /// list when one of these uses it as its source.
        /// </summary>
        private List<OutputColumnMapping> outputColumns;

        /// <summary>
        /// Helper chosen for this component's metadata; it supplies the labels, the connection
        /// kind, the schema reader and the identifier normalization used throughout.
        /// </summary>
        private ComponentBase common;

        private IContainer components;
        private Label lbConnection;
        private ComboBox cbConnection;
        private Panel pnMainF;
        private Panel pnMain;
        private Panel pnBottom;
        private Button btOk;
        private Button btCancel;
        private ComboBox cbObjects;
        private Label lbObject;
        protected DataGridView ConstraintGrid;
        private Label lbLookup;
        private Label lbConstraint;
        private CheckedListBox clbLookup;
        /// <summary>
        /// Drop-down items of the grid's first column: an empty entry followed by VirtualColumnItem
        /// entries for the upstream columns.
        /// </summary>
        private DataGridViewComboBoxColumn InputColumns;
        /// <summary>
        /// Drop-down items of the grid's second column: an empty entry followed by one
        /// VirtualColumnItem per column of the lookup object.
        /// </summary>
        private DataGridViewComboBoxColumn ReferenceColumns;

        /// <summary>
        /// InitColumns reads only metaData, so it can run before the helper is set; everything that
        /// talks to the database waits for the Shown event.
        /// </summary>
        public LookupEditorForm(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Connections connections)
        {
            this.serviceProvider = serviceProvider;
            this.metaData = metaData;
            this.connections = connections;

            InitializeComponent();

            InitColumns();

            common = ComponentHelperFactory.Get(metaData);

            Text = "Devart " + common.GetConnectionLabel() + " Lookup Editor";
            Icon = common.GetDisabledIcon();
        }

        /// <summary>
        /// Rebuilds the connection list each time it opens: the two placeholder entries first, then
        /// every package connection manager whose inner object is a CommonConnectionManager and
        /// whose creation name matches this component's description, so managers of other kinds
        /// never appear.
        /// </summary>
        private void cbConnection_DropDown(object sender, EventArgs e)
        {
            if (connections == null)
                return;

            ComboBox comboConnections = (ComboBox)sender;

            List<ConnectionItem> connectionList = new List<ConnectionItem>();

            connectionList.Add(ConnectionItem.NotSelected);
            connectionList.Add(ConnectionItem.CreateNewConnection);

            ConnectionManager conn;
            ConnectionEnumerator connEnum = connections.GetEnumerator();

            while (connEnum.MoveNext())
            {
                conn = connEnum.Current;

                if (conn.InnerObject is CommonConnectionManager && conn.CreationName == common.GetComponentDescription())
                    connectionList.Add(new ConnectionItem(conn.Name, conn));
            }

            if (connectionList.Count > 0)
            {
                comboConnections.Items.Clear();
                comboConnections.Items.AddRange(connectionList.ToArray());
            }
        }

        /// <summary>
        /// Selecting an item from code below raises this handler again: a newly added manager then
        /// takes the last branch and marks the object list for reloading, while reverting to
        /// NotSelected does nothing.
        /// </summary>
        private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboConnections = (ComboBox)sender;
            ConnectionItem connection = (ConnectionItem)comboConnections.SelectedItem;

            if (connection.IsCreateNewConn)
            {
                // The connection service creates managers of this component's kind; only a result
                // of exactly one new manager is added and selected, and any other count resets the
                // choice to NotSelected.
                IDtsConnectionBaseService connectionService =
                    (IDtsConnectionBaseService)(IDtsConnectionService)serviceProvider.
                        GetService(typeof(IDtsConnectionService));

                ArrayList connList = connectionService.CreateConnection(common.GetComponentDescription());

                if (connList.Count == 1)
                {
                    ConnectionManager newConn = (ConnectionManager)connList[0];

                    int index = comboConnections.Items.Add(new ConnectionItem(newConn.Name, newConn));
                    comboConnections.SelectedIndex = index;
                }
                else
                    comboConnections.SelectedItem = ConnectionItem.NotSelected;
            }
            else if (!connection.IsNotSelected)
                firstDropDown = true;
        }

        /// <summary>
        /// Assumes a single input and output, with every input column carrying a string
        /// ReferenceColumn property and every output column a string SourceColumn property; these
        /// are read without checks.
        /// </summary>
        private void InitColumns()
        {
            inputColumns = new List<InputColumnMapping>();
            foreach (IDTSInputColumn100 inputColumn in metaData.InputCollection[0].InputColumnCollection)
            {
                IDTSCustomProperty100 inputReferenceColumn = inputColumn.CustomPropertyCollection["ReferenceColumn"];
                InputColumnMapping item = new InputColumnMapping(inputColumn.Name, (string)inputReferenceColumn.Value);
                inputColumns.Add(item);
            }

            outputColumns = new List<OutputColumnMapping>();
            foreach (IDTSOutputColumn100 outputColumn in metaData.OutputCollection[0].OutputColumnCollection)
            {
                IDTSCustomProperty100 columnSource = outputColumn.CustomPropertyCollection["SourceColumn"];
                OutputColumnMapping item = new OutputColumnMapping(outputColumn.Name, (string)columnSource.Value);
                outputColumns.Add(item);
            }
        }
        private void EditorShown(object o, EventArgs e)
        {
            EditorShown();
        }

        /// <summary>
        /// Runs on the form's Shown event. The runtime connection is looked up by the helper's
        /// editor caption and its manager by ID; either lookup may throw when absent, so both
        /// swallow errors and leave the connection unselected.
        /// </summary>
        private void EditorShown()
        {
            IDTSRuntimeConnection100 runtimeConnection = null;
            try
            {
                runtimeConnection = metaData.RuntimeConnectionCollection[common.GetEditorCaption()];
            }
            catch
            {
            }

            if (runtimeConnection != null)
                if (!string.IsNullOrEmpty(runtimeConnection.ConnectionManagerID))
                {
                    ConnectionManager connectionManager = null;
                    try
                    {
                        connectionManager = connections[runtimeConnection.ConnectionManagerID];
                    }
                    catch
                    {
                    }

                    if (connectionManager != null)
                    {
                        int index = cbConnection.Items.Add(new ConnectionItem(connectionManager.Name, connectionManager));
                        cbConnection.SelectedIndex = index;
                    }
                }

            // Restoring the object text before RefreshObjects lets the schema read fill the lookup
            // list and reference choices for the saved object.
            cbObjects.Text = (string) metaData.CustomPropertyCollection["Lookup Object"].Value;

            RefreshObjects();

            // Upstream columns are listed by display text. When two share a name, both switch to
            // the qualified form, source component, a dot, then name: column A from X and Y shows
            // as A until the second arrives, then as X.A and Y.A. If even the qualified texts
            // match, the first reverts to A and the second is not added.
            InputColumns.Items.Clear();
            InputColumns.Items.Add(string.Empty);

            foreach (IDTSVirtualInputColumn100 inputColumn in metaData.InputCollection[0].GetVirtualInput().VirtualInputColumnCollection)
            {
                VirtualColumnItem item = new VirtualColumnItem(inputColumn.LineageID, inputColumn.NewName, inputColumn.SourceComponent, inputColumn.DataType);
                int index = InputColumns.Items.IndexOf(item);

                if (index == -1)
                    InputColumns.Items.Add(item);
                else
                {
                    VirtualColumnItem otherItem = (VirtualColumnItem)InputColumns.Items[index];
                    otherItem.SetSelected(true);
                    item.SetSelected(true);

                    if (!otherItem.Equals(item))
                    {
                        InputColumns.Items.Add(item);
                    }
                    else
                    {
                        otherItem.SetSelected(false);
                    }
                }
            }

            // This must follow RefreshObjects, which clears the grid; saved input column names may
            // already be qualified, since OK stores the display text as the column name.
            foreach (InputColumnMapping item in inputColumns)
                ConstraintGrid.Rows.Add(new object[] { item.InputColumnName, item.ReferenceColumnName });
        }

        /// <summary>
        /// Checks run in order: connection, lookup object, then the column pairs; each failure
        /// shows a message and returns with the form still open. The connection is written to the
        /// metadata before the later checks, so it stays changed if one of them fails.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            CManagedComponentWrapper designTimeComponent = metaData.Instantiate();

            ConnectionItem connection = cbConnection.SelectedItem as ConnectionItem;
            if (connection == null || connection.IsNotSelected)
            {
                MessageBox.Show(string.Format("Please select а {0} connection manager.", common.GetConnectionLabel()), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (connection.Connection != null)
            {
                metaData.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(connection.Connection);
                metaData.RuntimeConnectionCollection[0].ConnectionManagerID = connection.Connection.ID;
            }

            if (string.IsNullOrEmpty(cbObjects.Text))
            {
                MessageBox.Show("The lookup object is not specified.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string errorMessage;
            if (!ConstraintCheck(out errorMessage))
            {
                MessageBox.Show(errorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Connections are acquired before the wrapper calls below and released after them.
            designTimeComponent.AcquireConnections(null);

            metaData.CustomPropertyCollection["Lookup Object"].Value = cbObjects.Text;

            IDTSInput100 input = metaData.InputCollection[0];
            IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
            // Input columns are rebuilt from scratch: each grid row selects its upstream column
            // read-only, renames it to the row's display text and stores the reference column in
            // its ReferenceColumn property.
            input.InputColumnCollection.RemoveAll();

            foreach (DataGridViewRow row in ConstraintGrid.Rows)
            {
                if (!row.IsNewRow)
                {
                    string inputColumn = (string)row.Cells[0].Value;
                    string referenceColumn = (string)row.Cells[1].Value;

                    // The cell holds text, and IndexOf finds the matching item because
                    // VirtualColumnItem equality also compares its display text with plain
                    // strings.
                    VirtualColumnItem item = (VirtualColumnItem)InputColumns.Items[InputColumns.Items.IndexOf(inputColumn)];
                    IDTSVirtualInputColumn100 virtualColumn = virtualInput.VirtualInputColumnCollection.GetVirtualInputColumnByLineageID(item.GetLineageId());

                    if (virtualColumn != null)
                    {
                        IDTSInputColumn100 newInputColumn = designTimeComponent.SetUsageType(input.ID, virtualInput, virtualColumn.LineageID, DTSUsageType.UT_READONLY);
                        newInputColumn.Name = inputColumn;
                        designTimeComponent.SetInputColumnProperty(input.ID, newInputColumn.ID, "ReferenceColumn", referenceColumn);
                    }
                }
            }

            // Output columns are rebuilt too: each checked lookup entry becomes an output column
            // at its list position, keeping a saved output name where one existed, with
            // SourceColumn set to the schema column.
            metaData.OutputCollection[0].OutputColumnCollection.RemoveAll();

            for (int i = 0; i < clbLookup.CheckedItems.Count; i++)
            {
                OutputColumnMapping column = (OutputColumnMapping)clbLookup.CheckedItems[i];
                IDTSOutputColumn100 outputColumn = designTimeComponent.InsertOutputColumnAt(metaData.OutputCollection[0].ID, i, column.OutputColumnName, "");
                designTimeComponent.SetOutputColumnProperty(metaData.OutputCollection[0].ID, outputColumn.ID, "SourceColumn", column.SourceColumnName);
            }

            designTimeComponent.ReleaseConnections();

            Close();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Hooks the combo editing control so a selection commits at once and Delete clears the
        /// cell, then unsubscribes itself so the two handlers are attached on the first edit only.
        /// </summary>
        private void ConstraintGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ((ComboBox)e.Control).SelectedIndexChanged += new EventHandler(EditingControl_SelectedIndexChanged);
            ((ComboBox)e.Control).KeyDown += new KeyEventHandler(ConstraintGrid_KeyDown);
            ConstraintGrid.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(ConstraintGrid_EditingControlShowing);
        }

        /// <summary>
        /// Writes the chosen text into the cell as soon as the selection changes, so
        /// CellValueChanged runs while the cell is still being edited, not only when it is left.
        /// </summary>
        private void EditingControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ConstraintGrid.CurrentCell.Value != ((DataGridViewComboBoxEditingControl)sender).EditingControlFormattedValue)
                ConstraintGrid.CurrentCell.Value = ((DataGridViewComboBoxEditingControl)sender).EditingControlFormattedValue;
        }

        /// <summary>
        /// A row whose two cells are both empty, other than the new-row placeholder, is removed.
        /// The handler is unhooked around the removal so that removing the row and clearing the
        /// current cell do not re-enter it.
        /// </summary>
        private void ConstraintGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.RowIndex < 0) || (e.ColumnIndex < 0))
                return;

            if (string.IsNullOrEmpty((string)ConstraintGrid[0, e.RowIndex].Value) &&
                string.IsNullOrEmpty((string)ConstraintGrid[1, e.RowIndex].Value) &&
                !ConstraintGrid.CurrentRow.IsNewRow)
            {
                ConstraintGrid.CellValueChanged -= new DataGridViewCellEventHandler(ConstraintGrid_CellValueChanged);
                ConstraintGrid.Rows.Remove(ConstraintGrid.CurrentRow);
                ConstraintGrid.CurrentCell = null;
                ConstraintGrid.CellValueChanged += new DataGridViewCellEventHandler(ConstraintGrid_CellValueChanged);
            }
        }

        /// <summary>
        /// Delete empties the current cell; if the other cell of the row is already empty,
        /// CellValueChanged then removes the row.
        /// </summary>
        private void ConstraintGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) && (ConstraintGrid.CurrentCell != null))
                ConstraintGrid.CurrentCell.Value = string.Empty;
        }

        /// <summary>
        /// Loads the object names only on the first drop-down after a connection is chosen; later
        /// openings reuse the list.
        /// </summary>
        private void cbObjects_DropDown(object sender, EventArgs e)
        {
            if (firstDropDown)
            {
                LoadObjects();
                firstDropDown = false;
            }
        }

        /// <summary>
        /// Selecting another object rebuilds the column choices and clears any column pairs already
        /// in the grid.
        /// </summary>
        private void cbObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshObjects();
        }

        /// <summary>
        /// Throws when no real manager is selected; otherwise acquires the manager's connection,
        /// which must be an IDbConnection, and opens it. Callers close it in their finally blocks
        /// and show any exception's message.
        /// </summary>
        private IDbConnection GetConnection()
        {
            ConnectionItem conn = cbConnection.SelectedItem as ConnectionItem;
            if ((conn == null) || (conn.Connection == null))
                throw new Exception("Connection manager is not selected.");

            IDbConnection connection =
                (IDbConnection)conn.Connection.AcquireConnection(null);

            connection.Open();

            return connection;
        }

        /// <summary>
        /// Clears the grid and both column choices, then reads the schema if an object name is set.
        /// Each schema column adds a lookup entry, checked with its saved output name when a saved
        /// output column uses it as source, otherwise unchecked with the column name for both.
        /// Saved output columns whose source is absent from the schema are left out, so OK drops
        /// them.
        /// </summary>
        private void RefreshObjects()
        {
            ConstraintGrid.Rows.Clear();
            ReferenceColumns.Items.Clear();

            // Choosing this empty entry blanks a cell, which lets CellValueChanged remove a row
            // whose other cell is also blank.
            ReferenceColumns.Items.Add(string.Empty);

            clbLookup.Items.Clear();

            if (!String.IsNullOrEmpty(cbObjects.Text))
            {
                IDbConnection connection = null;

                try
                {
                    Cursor = Cursors.WaitCursor;

                    connection = GetConnection();

                    DataTable schema = common.GetSchemaTable(cbObjects.Text, connection, true);

                    foreach (DataRow row in schema.Rows)
                    {
                        var columnName = (string)row[SchemaTableColumn.ColumnName];

                        OutputColumnMapping col = outputColumns.Find(c => c.SourceColumnName == columnName);
                        if (col != null)
                            clbLookup.Items.Add(col, true);
                        else
                            clbLookup.Items.Add(new OutputColumnMapping(columnName, columnName), false);

                        string columnOriginalName;
                        DataType columnDataType;
                        int columnCodePage, columnPrecision, columnLength, columnScale;
                        // Of the values read from the schema row, only the data type is used; it
                        // goes into a reference choice with lineage ID -1 for the type check in
                        // ConstraintCheck.
                        SsisHelpers.ReadColumnSchema(row, out columnOriginalName, out columnDataType, out columnCodePage, out columnPrecision, out columnLength, out columnScale);
                        ReferenceColumns.Items.Add(new VirtualColumnItem(-1, columnName, null, columnDataType));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;

                    if ((connection != null) && (connection.State == ConnectionState.Open))
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the object list with names found through a freshly opened connection; the list
        /// is cleared first, so an error leaves it empty.
        /// </summary>
        private void LoadObjects()
        {
            IDbConnection connection = null;
            try
            {
                cbObjects.Items.Clear();
                Cursor = Cursors.WaitCursor;

                connection = GetConnection();
                foreach (string item in GetObjects(connection))
                    cbObjects.Items.Add(item);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;

                if ((connection != null) && (connection.State == ConnectionState.Open))
                    connection.Close();
            }
        }

        /// <summary>
        /// Returns an empty list when the connection is not a DbConnection. Otherwise each row of
        /// the Tables schema gives a normalized Name, prefixed by the normalized Schema value and a
        /// dot when that column exists and is not DBNull: schema sales and table Orders give
        /// normalized sales, a dot, then normalized Orders.
        /// </summary>
        private List<string> GetObjects(IDbConnection connection)
        {
            List<string> tables = new List<string>();

            DbConnection dbConnection = connection as DbConnection;
            if (dbConnection != null)
            {
                using (DataTable schema = dbConnection.GetSchema("Tables", null))
                {
                    foreach (DataRow row in schema.Rows)
                    {
                        string tableName = common.NormalizeIdentifier((string)row["Name"]);

                        string schemaName = null;
                        if (schema.Columns.Contains("Schema"))
                        {
                            schemaName = row["Schema"] as string;
                            if (schemaName != null)
                                tableName = common.NormalizeIdentifier(schemaName) + "." + tableName;
                        }
                        tables.Add(tableName);
                    }
                }
            }
            return tables;
        }

        /// <summary>
        /// Checks every filled grid row and stops at the first problem, returning its message. A
        /// row with only one cell set, such as input CustomerID with no reference column, fails the
        /// pairing rule; both names must then be found among the combo items, and their data types
        /// must pass LookupComponent.AreTypesCompatible.
        /// </summary>
        private bool ConstraintCheck(out string errorMessage)
        {
            errorMessage = string.Empty;

            for (int i = 0; i < ConstraintGrid.Rows.Count; i++)
            {
                DataGridViewRow row = ConstraintGrid.Rows[i];
                if (!row.IsNewRow)
                {
                    string inputColumn = (string)row.Cells[0].Value;
                    string referenceColumn = (string)row.Cells[1].Value;

                    bool inputColumnIsEmpty = string.IsNullOrEmpty(inputColumn);
                    bool referenceColumnIsEmpty = string.IsNullOrEmpty(referenceColumn);

                    if (inputColumnIsEmpty ^ referenceColumnIsEmpty)
                    {
                        errorMessage = "Referential constraint columns are specified incorrectly. Referential columns must be specified in pairs.";
                        return false;
                    }

                    int sourceIndex = InputColumns.Items.IndexOf(inputColumn);
                    int destIndex = ReferenceColumns.Items.IndexOf(referenceColumn);
                    if (sourceIndex == -1 || destIndex == -1)
                    {
                        // Names the input column when it is the one missing, otherwise the
                        // reference column.
                        errorMessage = string.Format("The column named {0} is not available.", sourceIndex == -1 ? inputColumn : referenceColumn);
                        return false;
                    }

                    VirtualColumnItem source = (VirtualColumnItem)InputColumns.Items[sourceIndex];
                    VirtualColumnItem dest = (VirtualColumnItem)ReferenceColumns.Items[destIndex];

                    if (!LookupComponent.AreTypesCompatible(
                        source.GetDataType(),
                        dest.GetDataType()))
                    {
                        errorMessage = Messages.Format("The input column named {0} and external key column named {1} have incompatible data types.", inputColumn.ToString(), referenceColumn);
                        return false;
                    }
                }
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring; the title set here is replaced in the constructor, and
        /// the Shown handler is what loads the saved settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbConnection = new ComboBox();
            this.lbConnection = new Label();
            this.pnMainF = new Panel();
            this.pnMain = new Panel();
            this.clbLookup = new CheckedListBox();
            this.lbLookup = new Label();
            this.ConstraintGrid = new DataGridView();
            this.lbConstraint = new Label();
            this.cbObjects = new ComboBox();
            this.lbObject = new Label();
            this.pnBottom = new Panel();
            this.btOk = new Button();
            this.btCancel = new Button();
            this.InputColumns = new DataGridViewComboBoxColumn();
            this.ReferenceColumns = new DataGridViewComboBoxColumn();
            this.pnMainF.SuspendLayout();
            this.pnMain.SuspendLayout();
            ((ISupportInitialize)this.ConstraintGrid).BeginInit();
            this.pnBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbConnection
            // 
            this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbConnection.BackColor = SystemColors.Window;
            this.cbConnection.DropDownHeight = 50;
            this.cbConnection.FormattingEnabled = true;
            this.cbConnection.IntegralHeight = false;
            this.cbConnection.Location = new Point(124, 27);
            this.cbConnection.Name = "cbConnection";
            this.cbConnection.Size = new Size(376, 21);
            this.cbConnection.TabIndex = 2;
            this.cbConnection.DropDown += new EventHandler(this.cbConnection_DropDown);
            this.cbConnection.SelectedIndexChanged += new EventHandler(this.cbConnection_SelectedIndexChanged);
            // 
            // lbConnection
            // 
            this.lbConnection.AutoSize = true;
            this.lbConnection.Location = new Point(13, 30);
            this.lbConnection.Name = "lbConnection";
            this.lbConnection.Size = new Size(64, 13);
            this.lbConnection.TabIndex = 1;
            this.lbConnection.Text = "&Connection:";
            // 
            // pnMainF
            // 
            this.pnMainF.Controls.Add(this.pnMain);
            this.pnMainF.Controls.Add(this.pnBottom);
            this.pnMainF.Dock = DockStyle.Fill;
            this.pnMainF.Location = new Point(0, 0);
            this.pnMainF.Name = "pnMainF";
            this.pnMainF.Size = new Size(523, 551);
            this.pnMainF.TabIndex = 1;
            // 
            // pnMain
            // 
            this.pnMain.Controls.Add(this.clbLookup);
            this.pnMain.Controls.Add(this.lbLookup);
            this.pnMain.Controls.Add(this.ConstraintGrid);
            this.pnMain.Controls.Add(this.lbConstraint);
            this.pnMain.Controls.Add(this.cbConnection);
            this.pnMain.Controls.Add(this.lbConnection);
            this.pnMain.Controls.Add(this.cbObjects);
            this.pnMain.Controls.Add(this.lbObject);
            this.pnMain.Dock = DockStyle.Fill;
            this.pnMain.Location = new Point(0, 0);
            this.pnMain.Name = "pnMain";
            this.pnMain.Size = new Size(523, 501);
            this.pnMain.TabIndex = 1;
            // 
            // clbLookup
            // 
            this.clbLookup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clbLookup.CheckOnClick = true;
            this.clbLookup.FormattingEnabled = true;
            this.clbLookup.Location = new Point(124, 109);
            this.clbLookup.Name = "clbLookup";
            this.clbLookup.Size = new Size(376, 199);
            this.clbLookup.TabIndex = 6;
            // 
            // lbLookup
            // 
            this.lbLookup.AutoSize = true;
            this.lbLookup.Location = new Point(13, 113);
            this.lbLookup.Name = "lbLookup";
            this.lbLookup.Size = new Size(89, 13);
            this.lbLookup.TabIndex = 5;
            this.lbLookup.Text = "&Lookup Columns:";
            // 
            // ConstraintGrid
            // 
            this.ConstraintGrid.AllowUserToResizeRows = false;
            this.ConstraintGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ConstraintGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.ConstraintGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ConstraintGrid.Columns.AddRange(new DataGridViewColumn[] { this.InputColumns, this.ReferenceColumns });
            this.ConstraintGrid.Location = new Point(13, 341);
            this.ConstraintGrid.MultiSelect = false;
            this.ConstraintGrid.Name = "dgViewConstraint";
            this.ConstraintGrid.RowHeadersVisible = false;
            this.ConstraintGrid.Size = new Size(498, 160);
            this.ConstraintGrid.TabIndex = 8;
            this.ConstraintGrid.CellValueChanged += new DataGridViewCellEventHandler(this.ConstraintGrid_CellValueChanged);
            this.ConstraintGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.ConstraintGrid_EditingControlShowing);
            this.ConstraintGrid.KeyDown += new KeyEventHandler(this.ConstraintGrid_KeyDown);
            // 
            // lbConstraint
            // 
            this.lbConstraint.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lbConstraint.AutoSize = true;
            this.lbConstraint.Location = new Point(13, 322);
            this.lbConstraint.Name = "lbConstraint";
            this.lbConstraint.Size = new Size(111, 13);
            this.lbConstraint.TabIndex = 7;
            this.lbConstraint.Text = "&Referential Constraint:";
            // 
            // cbObjects
            // 
            this.cbObjects.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbObjects.BackColor = SystemColors.Window;
            this.cbObjects.Location = new Point(124, 69);
            this.cbObjects.Name = "cbObjects";
            this.cbObjects.Size = new Size(376, 21);
            this.cbObjects.TabIndex = 4;
            this.cbObjects.DropDown += new EventHandler(this.cbObjects_DropDown);
            this.cbObjects.SelectedIndexChanged += new EventHandler(this.cbObjects_SelectedIndexChanged);
            // 
            // lbObject
            // 
            this.lbObject.AutoSize = true;
            this.lbObject.Location = new Point(13, 72);
            this.lbObject.Name = "lbObject";
            this.lbObject.Size = new Size(80, 13);
            this.lbObject.TabIndex = 3;
            this.lbObject.Text = "Lookup &Object:";
            // 
            // pnBottom
            // 
            this.pnBottom.Controls.Add(this.btOk);
            this.pnBottom.Controls.Add(this.btCancel);
            this.pnBottom.Dock = DockStyle.Bottom;
            this.pnBottom.Location = new Point(0, 501);
            this.pnBottom.Name = "pnBottom";
            this.pnBottom.Size = new Size(523, 50);
            this.pnBottom.TabIndex = 2;
            // 
            // btOk
            // 
            this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOk.Location = new Point(355, 15);
            this.btOk.Name = "btOk";
            this.btOk.Size = new Size(75, 23);
            this.btOk.TabIndex = 9;
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new Point(440, 15);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(75, 23);
            this.btCancel.TabIndex = 10;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // InputColumns
            // 
            this.InputColumns.DisplayStyleForCurrentCellOnly = true;
            this.InputColumns.HeaderText = "Input Columns";
            this.InputColumns.Name = "InputColumns";
            // 
            // ReferenceColumns
            // 
            this.ReferenceColumns.DisplayStyleForCurrentCellOnly = true;
            this.ReferenceColumns.HeaderText = "Reference Columns";
            this.ReferenceColumns.Name = "ReferenceColumns";
            // 
            // LookupEditorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new Size(523, 551);
            this.Controls.Add(this.pnMainF);
            this.MinimumSize = new Size(530, 580);
            this.Name = "LookupEditor";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Devart Source Editor";
            this.Shown += new EventHandler(this.EditorShown);
            this.pnMainF.ResumeLayout(false);
            this.pnMain.ResumeLayout(false);
            this.pnMain.PerformLayout();
            ((ISupportInitialize)this.ConstraintGrid).EndInit();
            this.pnBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A saved input column name and the reference column it is joined to, read from the
        /// metadata.
        /// </summary>
        private class InputColumnMapping
        {
            public readonly string InputColumnName;
            public readonly string ReferenceColumnName;

            public InputColumnMapping(string columnName, string refColumnName)
            {
                InputColumnName = columnName;
                ReferenceColumnName = refColumnName;
            }
        }

        /// <summary>
        /// A lookup entry: the output column name and the schema column it comes from. ToString
        /// gives the source name, so the checked list shows schema column names.
        /// </summary>
        private class OutputColumnMapping
        {
            public readonly string OutputColumnName;
            public readonly string SourceColumnName;

            public OutputColumnMapping(string outputColumnName, string columnSourceValue)
            {
                OutputColumnName = outputColumnName;
                SourceColumnName = columnSourceValue;
            }

            public override string ToString()
            {
                return SourceColumnName;
            }
        }

        /// <summary>
        /// A choice in a grid combo column: an upstream column with its lineage ID, or a reference
        /// column with lineage ID -1. Its display text serves as its identity, since Equals
        /// compares ToString results, also against plain strings.
        /// </summary>
        private class VirtualColumnItem
        {
            private int lineageID;
            private string name;
            private string fullName;

            private DataType dataType;

            /// <summary>
            /// When set, ToString prefixes the name with fullName and a dot; EditorShown sets it on
            /// same-named upstream columns.
            /// </summary>
            private bool dupItem;

            public VirtualColumnItem(int lineageID, string name, string fullName, DataType dataType)
            {
                this.lineageID = lineageID;
                this.name = name;
                this.fullName = fullName;
                this.dataType = dataType;
            }

            public int GetLineageId()
            {
                return lineageID;
            }

            public DataType GetDataType()
            {
                return dataType;
            }

            public bool IsSelected()
            {
                return dupItem;
            }

            public void SetSelected(bool value)
            {
                dupItem = value;
            }

            public override string ToString()
            {
                if (dupItem)
                    return fullName + "." + name;
                else
                    return name;
            }

            public override bool Equals(object obj)
            {
                if (obj is string)
                {
                    string val = (string)obj;
                    return ToString() == val;
                }
                else if (obj is VirtualColumnItem)
                    return ToString() == ((VirtualColumnItem)obj).ToString();
                else
                    return false;
            }
        }
    }

    /// <summary>
    /// An entry of the connection combo: either a package connection manager shown by its name, or
    /// one of the two shared placeholder entries, told apart by the flags.
    /// </summary>
    internal class ConnectionItem
    {
        private string content;

        private ConnectionManager connection;
        private bool notSelected;
        private bool createNewConn;

        /// <summary>
        /// Used only for the placeholders; keyName picks which flag is set, and any other key sets
        /// neither.
        /// </summary>
        private ConnectionItem(string content, string keyName)
        {
            this.content = content;

            if (keyName == "NotSelected")
                notSelected = true;
            else
                if (keyName == "CreateNewConn")
                    createNewConn = true;
        }

        /// <summary>
        /// Wraps a real manager; both a non-empty name and the manager are required.
        /// </summary>
        public ConnectionItem(string name, ConnectionManager conn)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (conn == null)
                throw new ArgumentNullException("conn");

            content = name;
            connection = conn;
        }

        public override string ToString()
        {
            return content;
        }

        /// <summary>
        /// Shared single instances; the connection handlers add these same objects to the list and
        /// select NotSelected by reference.
        /// </summary>
        public static ConnectionItem NotSelected = new ConnectionItem("<Connection Manager is not selected>", "NotSelected");
        public static ConnectionItem CreateNewConnection = new ConnectionItem("<Create New Connection Manager...>", "CreateNewConn");

        public bool IsNotSelected
        {
            get { return notSelected; }
        }

        public bool IsCreateNewConn
        {
            get { return createNewConn; }
        }

        public ConnectionManager Connection
        {
            get { return connection; }
        }
    }

}
