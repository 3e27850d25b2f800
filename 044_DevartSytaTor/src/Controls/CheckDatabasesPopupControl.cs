/*
 * Shows the database names from a connection as a checkable list, with a tri-state "check all"
 * box, a search filter, and Refresh, OK and Cancel buttons. RefreshDatabasesList fills the list
 * from ConnectionSupport, opening the connection if it is closed, and then checks the names in
 * InitialDatabases. The two check handlers act only while their own control has focus, so check
 * changes made from code do not set off the other handler. OK and Cancel only raise Apply and
 * Cancel; the host then reads CheckedDatabases or IsAllDatabasesChecked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Devart.SytaTor;
using NodeEventArgs = DevExpress.XtraTreeList.NodeEventArgs;

namespace Devart.SytaTor.Controls
{
    public class CheckDatabasesPopupControl : UserControl
    {
        public CheckDatabasesPopupControl()
        {
            InitializeComponent();
            InitializeStrings();

            // The single column is created here rather than in InitializeComponent. Node names are
            // read and compared through this column's display text.
            this.DatabaseNameColumn = this.tlDatabases.Columns.Add();
            this.DatabaseNameColumn.VisibleIndex = 0;
            this.DatabaseNameColumn.FieldName = "Database name";

            this.btOk.Text = GlossaryRes.OkButton;
            this.btCancel.Text = GlossaryRes.CancelButton;
        }

        #region Public Methods
        
        public event EventHandler Apply;
        public event EventHandler Cancel;

        public IDataConnectionSupport ConnectionSupport
        {
            get { return this.connectionSupport; }
            set
            {
                // Assigning the same instance keeps the current list. A different connection
                // clears the nodes, so the list stays empty until RefreshDatabasesList is called.
                if (this.connectionSupport == value)
                {
                    return;
                }
                this.connectionSupport = value;
                this.tlDatabases.ClearNodes();
            }
        }

        public string[] CheckedDatabases
        {
            get
            {
                // Returns the display text of each checked node, which is the database name.
                return tlDatabases.GetAllCheckedNodes().Select(node => node.GetDisplayText(this.DatabaseNameColumn)).ToArray();
            }
        }

        public bool IsAllDatabasesChecked
        {
            get
            {
                // Indeterminate counts as false, so this is true only when the box is fully
                // checked.
                return this.chkAllDatabases.CheckState == CheckState.Checked;
            }
        }

        /// <summary>
        /// Names to check after each RefreshDatabasesList; null or empty leaves every node
        /// unchecked.
        /// </summary>
        public string[] InitialDatabases { get; set; }

        public void RefreshDatabasesList(bool force = false)
        {
            RefreshItems(force);
            CheckItems(InitialDatabases);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// With no connection this returns without touching the list. force is passed straight to
        /// GetDatabaseNames.
        /// </summary>
        private void RefreshItems(bool force = false)
        {
            if (ConnectionSupport == null)
            {
                return;
            }
            if (!ConnectionSupport.DataConnection.IsOpen)
            {
                ConnectionSupport.Open();
            }
            this.tlDatabases.Nodes.Clear();
            foreach (string databaseName in ConnectionSupport.GetDatabaseNames(force))
            {
                this.tlDatabases.Nodes.Add(new string[] { databaseName });
            }
            // The filter text is cleared because the rebuilt list is shown unfiltered.
            this.fcSearch.ResetText();
        }

        private void CheckItems(System.Collections.Generic.IEnumerable<string> itemsToCheck)
        {
            // Null or empty input unchecks everything. Otherwise each node is checked only if its
            // name matches exactly, and names absent from the list are ignored. For example,
            // {"a","c"} against nodes a and b checks a and unchecks b.
            if (itemsToCheck == null || itemsToCheck.Count() == 0)
            {
                this.tlDatabases.UncheckAll();
            }
            else
            {
                foreach (TreeListNode node in this.tlDatabases.Nodes)
                {
                    node.CheckState = itemsToCheck.Contains(node.GetDisplayText(this.DatabaseNameColumn)) ? CheckState.Checked : CheckState.Unchecked;
                }
            }
            UpdateCheckAll();
        }

        private void UpdateCheckAll()
        {
            // Grayed is allowed only while the state is set from code, so a user click on the box
            // toggles just between checked and unchecked.
            this.chkAllDatabases.Properties.AllowGrayed = true;
            if (this.CheckedDatabasesCount == 0)
            {
                this.chkAllDatabases.CheckState = CheckState.Unchecked;
            }
            else
            {
                // For example, 2 of 5 checked gives Indeterminate, and 5 of 5 gives Checked.
                this.chkAllDatabases.CheckState = CheckedDatabasesCount == DatabasesCount ? CheckState.Checked : CheckState.Indeterminate;
            }
            this.chkAllDatabases.Properties.AllowGrayed = false;
        }
        private int CheckedDatabasesCount
        {
            get
            {
                return this.tlDatabases.GetAllCheckedNodes().Count;
            }
        }

        private int DatabasesCount
        {
            get
            {
                return this.tlDatabases.AllNodesCount;
            }
        }

        private int VisibleDatabasesCount
        {
            get
            {
                return this.tlDatabases.VisibleNodesCount;
            }
        }

        private TreeListColumn DatabaseNameColumn { get; set; }
        #endregion

        #region Event Handler
        private void chkAllDatabases_CheckStateChanged(object sender, EventArgs e)
        {
            // Without this guard, a state set from code by UpdateCheckAll would check or uncheck
            // every node.
            if (!this.chkAllDatabases.Focused)
            {
                return;
            }
            // Indeterminate is never reached by a user click, because AllowGrayed is off, so it
            // needs no case.
            switch (this.chkAllDatabases.CheckState)
            {
                case CheckState.Checked:
                    this.tlDatabases.CheckAll();
                    break;

                case CheckState.Unchecked:
                    this.tlDatabases.UncheckAll();
                    break;
            }
        }

        private void tlDatabases_AfterCheckNode(object sender, NodeEventArgs e)
        {
            if (this.tlDatabases.Focused)
            {
                UpdateCheckAll();
            }
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            // The checked names are captured first because RefreshItems clears the nodes. Names
            // that vanish after the forced re-read drop out of the selection.
            string[] newItems = this.CheckedDatabases;
            RefreshItems(true);
            CheckItems(newItems);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (Apply != null)
            {
                Apply(this, EventArgs.Empty);
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty);
            }
        }

        private void fcSearch_ApplyFilter(object sender, ApplyFilterEventArgs e)
        {
            // The total is taken before the filter is applied and the visible count after it, so
            // the filter control can show both.
            e.TotalCount = this.DatabasesCount;
            this.tlDatabases.FindFilterText = e.Value;
            e.FilteredCount = this.VisibleDatabasesCount;
        }
        #endregion

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Fields

        private IDataConnectionSupport connectionSupport;

        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.CheckEdit chkAllDatabases;
        private DevExpress.XtraTreeList.TreeList tlDatabases;
        private DevExpress.XtraEditors.SimpleButton btRefresh;
        private DevExpress.XtraEditors.SimpleButton btOk;
        private DevExpress.XtraEditors.SimpleButton btCancel;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private FilterControl fcSearch;

        #endregion

        private void InitializeComponent()
        {
            this.chkAllDatabases = new DevExpress.XtraEditors.CheckEdit();
            this.tlDatabases = new DevExpress.XtraTreeList.TreeList();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btOk = new DevExpress.XtraEditors.SimpleButton();
            this.btRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.fcSearch = new Devart.Shell.Controls.FilterControl();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllDatabases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllDatabases.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDatabases)).BeginInit();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkAllDatabases
            // 
            this.tlpMain.SetColumnSpan(this.chkAllDatabases, 4);
            this.chkAllDatabases.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkAllDatabases.Location = new System.Drawing.Point(0, 0);
            this.chkAllDatabases.Margin = new System.Windows.Forms.Padding(0);
            this.chkAllDatabases.Name = "chkAllDatabases";
            this.chkAllDatabases.Properties.Caption = "Check &all";
            this.chkAllDatabases.Size = new System.Drawing.Size(337, 19);
            this.chkAllDatabases.TabIndex = 1;
            this.chkAllDatabases.CheckStateChanged += new System.EventHandler(this.chkAllDatabases_CheckStateChanged);
            // 
            // tlDatabases
            // 
            this.tlpMain.SetColumnSpan(this.tlDatabases, 4);
            this.tlDatabases.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlDatabases.Location = new System.Drawing.Point(0, 47);
            this.tlDatabases.Margin = new System.Windows.Forms.Padding(0);
            this.tlDatabases.Name = "tlDatabases";
            this.tlDatabases.OptionsBehavior.Editable = false;
            this.tlDatabases.OptionsBehavior.EnableFiltering = true;
            this.tlDatabases.OptionsView.ShowCheckBoxes = true;
            this.tlDatabases.OptionsView.ShowColumns = false;
            this.tlDatabases.OptionsView.ShowHorzLines = false;
            this.tlDatabases.OptionsView.ShowIndicator = false;
            this.tlDatabases.OptionsView.ShowRoot = false;
            this.tlDatabases.OptionsView.ShowVertLines = false;
            this.tlDatabases.Size = new System.Drawing.Size(337, 154);
            this.tlDatabases.TabIndex = 3;
            this.tlDatabases.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tlDatabases_AfterCheckNode);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(262, 209);
            this.btCancel.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 6;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(183, 209);
            this.btOk.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 5;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btRefresh
            // 
            this.btRefresh.Location = new System.Drawing.Point(104, 209);
            this.btRefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new System.Drawing.Size(75, 23);
            this.btRefresh.TabIndex = 4;
            this.btRefresh.Text = "&Refresh";
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 4;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.Controls.Add(this.chkAllDatabases, 0, 0);
            this.tlpMain.Controls.Add(this.btRefresh, 1, 3);
            this.tlpMain.Controls.Add(this.btOk, 2, 3);
            this.tlpMain.Controls.Add(this.btCancel, 3, 3);
            this.tlpMain.Controls.Add(this.tlDatabases, 0, 2);
            this.tlpMain.Controls.Add(this.fcSearch, 0, 1);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(337, 232);
            this.tlpMain.TabIndex = 5;
            // 
            // fcSearch
            // 
            this.tlpMain.SetColumnSpan(this.fcSearch, 4);
            this.fcSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fcSearch.DoubleBuffered = true;
            this.fcSearch.EditorBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.fcSearch.Location = new System.Drawing.Point(0, 27);
            this.fcSearch.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.fcSearch.Name = "fcSearch";
            this.fcSearch.ShowCount = false;
            this.fcSearch.Size = new System.Drawing.Size(337, 20);
            this.fcSearch.TabIndex = 2;
            this.fcSearch.ApplyFilter += new System.EventHandler<Devart.Shell.Controls.ApplyFilterEventArgs>(this.fcSearch_ApplyFilter);
            // 
            // CheckDatabasesPopupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.Name = "CheckDatabasesPopupControl";
            this.Size = new System.Drawing.Size(337, 232);
            ((System.ComponentModel.ISupportInitialize)(this.chkAllDatabases.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllDatabases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDatabases)).EndInit();
            this.tlpMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void InitializeStrings()
        {
            this.chkAllDatabases.Properties.Caption = UIRes.CheckDatabasesPopupControl_chkAllDatabases_Properties_Caption;
            this.btRefresh.Text = UIRes.CheckDatabasesPopupControl_btRefresh_Text;
        }
    }
}
