/*
 * Lets the user tick databases from a connection in a checkbox tree and reports the chosen names
 * back. Assigning a different ConnectionSupport empties the tree, and LoadDatabases then fills it
 * asynchronously from the provider's IDbObjectCache before ticking the names held in
 * SelectedDatabases. The "Check all" box and the tree drive each other, but each handler reacts
 * only while its own control has focus, so changes made in code do not feed back. Refresh reloads
 * with the cache reset and keeps the current ticks by name, while Ok and Cancel only raise events
 * for the host to read CheckedDatabases or AllDatabasesChecked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.SytaTor.Controls
{
	internal class CheckDatabasesPopupControl : UserControl
	{
		public CheckDatabasesPopupControl()
		{
			this.InitializeComponent();
			this.LocalizeComponent();
			// InitializeComponent gives the tree no columns, and both CheckedDatabases and
			// CheckDatabases read node text through this one, so it must exist before any node is
			// added.
			this.NameColumn = this.tlDatabases.Columns.Add();
			this.NameColumn.VisibleIndex = 0;
			this.NameColumn.FieldName = "Database name";
			this.btOk.Text = GlossaryRes.OkButton;
			this.btCancel.Text = GlossaryRes.CancelButton;
		}

		public IDataConnectionSupport ConnectionSupport
		{
			get
			{
				return this.connectionSupport;
			}
			set
			{
				// Assigning the same connection keeps the loaded list; a different one only clears
				// it, and nothing reloads until LoadDatabases runs.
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
				// Yields the names of the checked nodes in tree order, or an empty array when none
				// are checked.
				return (from node in this.tlDatabases.GetAllCheckedNodes()
				select node.GetDisplayText(this.NameColumn)).ToArray<string>();
			}
		}

		public bool AllDatabasesChecked
		{
			get
			{
				return this.chkAllDatabases.CheckState == CheckState.Checked;
			}
		}

		/// <summary>
		/// Only read by LoadDatabases after a fill; user ticks are not written back here, so read
		/// CheckedDatabases for those.
		/// </summary>
		public string[] SelectedDatabases
		{
			get
			{
				return this.selectedDatabases;
			}
			set
			{
				this.selectedDatabases = value;
			}
		}

		private int CheckedCount
		{
			get
			{
				return this.tlDatabases.GetAllCheckedNodes().Count;
			}
		}

		private int TotalCount
		{
			get
			{
				return this.tlDatabases.AllNodesCount;
			}
		}

		private int VisibleCount
		{
			get
			{
				return this.tlDatabases.VisibleNodesCount;
			}
		}

		private TreeListColumn NameColumn { get; set; }

		public event EventHandler Ok;

		public event EventHandler Cancel;

		/// <summary>
		/// Being async void, this returns to the caller at the first await, and the saved selection
		/// is applied only after the list has been filled.
		/// </summary>
		public async void LoadDatabases(bool force = false)
		{
			await this.FillDatabasesAsync(force);
			this.CheckDatabases(this.SelectedDatabases);
		}

		private async Task FillDatabasesAsync(bool force = false)
		{
			if (this.ConnectionSupport == null)
			{
				return;
			}
			if (!this.ConnectionSupport.IsOpen)
			{
				this.ConnectionSupport.Open();
			}
			this.tlDatabases.Nodes.Clear();
			// The overlay and the disabled Refresh button are restored only after the names have
			// arrived and been added.
			WaitOverlayControlHandle overlay = WaitOverlayControl.Show(this.tlDatabases, 300);
			this.btRefresh.Enabled = false;
			IDbObjectCache dbObjectCache = ServiceManager.GetContainer(this.ConnectionSupport.Provider).Resolve<IDbObjectCache>();
			if (force)
			{
				// Refresh passes force as true, so the cached names are reset before they are
				// read.
				dbObjectCache.ResetDatabaseNamesCache(this.ConnectionSupport);
			}
			IEnumerable<string> result = await dbObjectCache.GetDatabaseNamesAsync(this.ConnectionSupport);
			this.tlDatabases.BeginUpdate();
			foreach (string text in result)
			{
				this.tlDatabases.Nodes.Add(new string[] { text });
			}
			this.tlDatabases.EndUpdate();
			this.fcSearch.ResetText();
			this.btRefresh.Enabled = true;
			WaitOverlayControl.Close(ref overlay);
		}

		private void CheckDatabases(IEnumerable<string> c)
		{
			// Names are matched exactly and case-sensitively. For example, with c = {"a", "x"} and
			// nodes "a" and "b", "a" is checked and "b" unchecked, and "x" is ignored.
			if (c == null || c.Count<string>() == 0)
			{
				this.tlDatabases.UncheckAll();
			}
			else
			{
				foreach (TreeListNode treeListNode in this.tlDatabases.Nodes)
				{
					treeListNode.CheckState = (c.Contains(treeListNode.GetDisplayText(this.NameColumn)) ? CheckState.Checked : CheckState.Unchecked);
				}
			}
			// The tree does not have focus here, so its AfterCheckNode handler skips these changes
			// and the box is synced explicitly.
			this.UpdateCheckAllState();
		}

		private void UpdateCheckAllState()
		{
			// Grayed is allowed only while assigning, so that code can set Indeterminate but a
			// user click still toggles between two states. With 5 nodes, 0 checked gives
			// Unchecked, 3 gives Indeterminate and 5 gives Checked.
			this.chkAllDatabases.Properties.AllowGrayed = true;
			if (this.CheckedCount == 0)
			{
				this.chkAllDatabases.CheckState = CheckState.Unchecked;
			}
			else
			{
				this.chkAllDatabases.CheckState = ((this.CheckedCount == this.TotalCount) ? CheckState.Checked : CheckState.Indeterminate);
			}
			this.chkAllDatabases.Properties.AllowGrayed = false;
		}

		private void chkAllDatabases_CheckStateChanged(object c, EventArgs e)
		{
			// Without this guard, the state set by UpdateCheckAllState would check or uncheck
			// every node. Indeterminate is ignored.
			if (!this.chkAllDatabases.Focused)
			{
				return;
			}
			CheckState checkState = this.chkAllDatabases.CheckState;
			if (checkState != CheckState.Unchecked)
			{
				if (checkState != CheckState.Checked)
				{
					return;
				}
				this.tlDatabases.CheckAll();
				return;
			}
			else
			{
				this.tlDatabases.UncheckAll();
				return;
			}
		}

		private void tlDatabases_AfterCheckNode(object c, NodeEventArgs e)
		{
			if (!this.tlDatabases.Focused)
			{
				return;
			}
			this.UpdateCheckAllState();
		}

		private async void btRefresh_Click(object c, EventArgs e)
		{
			// The names are captured first because FillDatabasesAsync clears the nodes. Names that
			// no longer exist after the reload drop out.
			string[] checkedDatabases = this.CheckedDatabases;
			await this.FillDatabasesAsync(true);
			this.CheckDatabases(checkedDatabases);
		}

		private void btOk_Click(object c, EventArgs e)
		{
			if (this.Ok != null)
			{
				this.Ok(this, EventArgs.Empty);
			}
		}

		private void btCancel_Click(object c, EventArgs e)
		{
			if (this.Cancel != null)
			{
				this.Cancel(this, EventArgs.Empty);
			}
		}

		private void fcSearch_ApplyFilter(object c, ApplyFilterEventArgs e)
		{
			e.TotalCount = this.TotalCount;
			this.tlDatabases.FindFilterText = e.FilterValue;
			// This is read after FindFilterText is assigned, so it counts the nodes matching the
			// new filter text.
			e.FilteredCount = this.VisibleCount;
		}

		protected override void Dispose(bool c)
		{
			if (c && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(c);
		}

		private void InitializeComponent()
		{
			this.chkAllDatabases = new CheckEdit();
			this.tlDatabases = new TreeList();
			this.btCancel = new SimpleButton();
			this.btOk = new SimpleButton();
			this.btRefresh = new SimpleButton();
			this.tlpMain = new TableLayoutPanel();
			this.fcSearch = new FilterEdit();
			((ISupportInitialize)this.chkAllDatabases.Properties).BeginInit();
			((ISupportInitialize)this.tlDatabases).BeginInit();
			this.tlpMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkAllDatabases
			// 
			this.tlpMain.SetColumnSpan(this.chkAllDatabases, 4);
			this.chkAllDatabases.Dock = DockStyle.Fill;
			this.chkAllDatabases.Location = new Point(0, 0);
			this.chkAllDatabases.Margin = new Padding(0);
			this.chkAllDatabases.Name = "chkAllDatabases";
			this.chkAllDatabases.Properties.Caption = "Check &all";
			this.chkAllDatabases.Size = new Size(337, 19);
			this.chkAllDatabases.TabIndex = 1;
			this.chkAllDatabases.CheckStateChanged += new EventHandler(this.chkAllDatabases_CheckStateChanged);
			// 
			// tlDatabases
			// 
			this.tlpMain.SetColumnSpan(this.tlDatabases, 4);
			this.tlDatabases.Dock = DockStyle.Fill;
			this.tlDatabases.Location = new Point(0, 47);
			this.tlDatabases.Margin = new Padding(0);
			this.tlDatabases.Name = "tlDatabases";
			this.tlDatabases.OptionsBehavior.Editable = false;
			this.tlDatabases.OptionsBehavior.EnableFiltering = true;
			this.tlDatabases.OptionsView.ShowCheckBoxes = true;
			this.tlDatabases.OptionsView.ShowColumns = false;
			this.tlDatabases.OptionsView.ShowHorzLines = false;
			this.tlDatabases.OptionsView.ShowIndicator = false;
			this.tlDatabases.OptionsView.ShowRoot = false;
			this.tlDatabases.OptionsView.ShowVertLines = false;
			this.tlDatabases.Size = new Size(337, 154);
			this.tlDatabases.TabIndex = 3;
			this.tlDatabases.AfterCheckNode += new NodeEventHandler(this.tlDatabases_AfterCheckNode);
			// 
			// btCancel
			// 
			this.btCancel.Location = new Point(262, 209);
			this.btCancel.Margin = new Padding(4, 8, 0, 0);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 6;
			this.btCancel.Click += new EventHandler(this.btCancel_Click);
			// 
			// btOk
			// 
			this.btOk.Location = new Point(183, 209);
			this.btOk.Margin = new Padding(4, 8, 0, 0);
			this.btOk.Name = "btOk";
			this.btOk.Size = new Size(75, 23);
			this.btOk.TabIndex = 5;
			this.btOk.Click += new EventHandler(this.btOk_Click);
			// 
			// btRefresh
			// 
			this.btRefresh.Location = new Point(104, 209);
			this.btRefresh.Margin = new Padding(0, 8, 0, 0);
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Size = new Size(75, 23);
			this.btRefresh.TabIndex = 4;
			this.btRefresh.Text = "&Refresh";
			this.btRefresh.Click += new EventHandler(this.btRefresh_Click);
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 4;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.Controls.Add(this.chkAllDatabases, 0, 0);
			this.tlpMain.Controls.Add(this.btRefresh, 1, 3);
			this.tlpMain.Controls.Add(this.btOk, 2, 3);
			this.tlpMain.Controls.Add(this.btCancel, 3, 3);
			this.tlpMain.Controls.Add(this.tlDatabases, 0, 2);
			this.tlpMain.Controls.Add(this.fcSearch, 0, 1);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 4;
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.Size = new Size(337, 232);
			this.tlpMain.TabIndex = 5;
			// 
			// fcSearch
			// 
			this.tlpMain.SetColumnSpan(this.fcSearch, 4);
			this.fcSearch.Dock = DockStyle.Fill;
			this.fcSearch.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.fcSearch.Location = new Point(0, 27);
			this.fcSearch.Margin = new Padding(0, 8, 0, 0);
			this.fcSearch.Name = "fcSearch";
			this.fcSearch.ShowCount = false;
			this.fcSearch.Size = new Size(337, 20);
			this.fcSearch.TabIndex = 2;
			this.fcSearch.ApplyFilter += new EventHandler<ApplyFilterEventArgs>(this.fcSearch_ApplyFilter);
			// 
			// CheckDatabasesPopupControl
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tlpMain);
			this.Name = "CheckDatabasesPopupControl";
			this.Size = new Size(337, 232);
			((ISupportInitialize)this.chkAllDatabases.Properties).EndInit();
			((ISupportInitialize)this.tlDatabases).EndInit();
			this.tlpMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void LocalizeComponent()
		{
			this.chkAllDatabases.Properties.Caption = UIRes.CheckDatabasesPopupControl_chkAllDatabases_Properties_Caption;
			this.btRefresh.Text = UIRes.CheckDatabasesPopupControl_btRefresh_Text;
		}

		private IDataConnectionSupport connectionSupport;

		private string[] selectedDatabases;

		private IContainer components;

		private CheckEdit chkAllDatabases;

		private TreeList tlDatabases;

		private SimpleButton btRefresh;

		private SimpleButton btOk;

		private SimpleButton btCancel;

		private TableLayoutPanel tlpMain;

		private FilterEdit fcSearch;
	}
}
