/*
 * Shows a profiler element's properties in a two-tab view: the property grid sits on the first tab
 * and a wait statistics view on the second. The constructor clears the controls the base class
 * built, then rebuilds the layout so the inherited grid, dgProperties, ends up inside the first
 * tab page. ShowInfo lets the base class fill the grid, then adjusts its columns and sends any
 * wait statistics to the second tab. GetPropertyTable supplies the grid's table from either a
 * StmtData or a plain DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTab;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.Profiler
{
	
	internal class ElementPropertiesView : ProfilerPropertiesControl
	{
		#region Fields

		/// <summary>
		/// Shared auto-height memo editor for the value column; it is added to components so it is
		/// disposed with the control.
		/// </summary>
		private RepositoryItemMemoEdit memoEdit;

		#endregion
		private XtraTabControl tabControl;
		private XtraTabPage pageProfilingResults;
		private XtraTabPage pageWaitStats;
		private WaitStatsProfilerView waitStatsView;

		#region Constructor

		public ElementPropertiesView(SqlProfilerControl profilerControl, IDictionary<string, string> propertyDescriptions) : 
			base(profilerControl, propertyDescriptions, "SqlProfiler")
		{
			memoEdit = new RepositoryItemMemoEdit();
			memoEdit.AutoHeight = true;
			components.Add(memoEdit);
			dgPropertiesView.OptionsView.RowAutoHeight = true;

			// Removes what the base class placed on the control so that InitializeComponent can
			// re-parent dgProperties into pageProfilingResults; this must happen before
			// InitializeComponent adds the tab control.
			Controls.Clear();
			this.InitializeComponent();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The element is read from the focused column's Tag; this is null when no column is
		/// focused or the Tag holds something other than a ProfilerElement.
		/// </summary>
		public ProfilerElement SelectedProfilerResult
		{
			get
			{
				if (dgPropertiesView.FocusedColumn != null)
				{
					return dgPropertiesView.FocusedColumn.Tag as ProfilerElement;
				}

				return null;
			}
		}

		#endregion

		#region Public methods

		public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, String headerText)
		{
			base.ShowInfo(profilerResult, element, headerText);

			// Turns off sorting so the property order is kept. The second column gets an
			// auto-height memo editor so long values wrap, when that column is present.
			if (dgPropertiesView.Columns.Count > 0)
			{
				dgPropertiesView.Columns[0].SortOrder = ColumnSortOrder.None;
				if (dgPropertiesView.Columns.Count > 1)
					dgPropertiesView.Columns[1].ColumnEdit = memoEdit;
			}

			// The caller's header text becomes the title of the first tab, not of the control.
			this.pageProfilingResults.Text = headerText;

			// Only ProfilerDataTable data carries wait statistics; for other data the Wait Stats
			// tab keeps its previous contents.
			ProfilerDataTable data = element.Data as ProfilerDataTable;
			if (data != null)
			{
				waitStatsView.ShowInfo(data.WaitStats);
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// A StmtData yields its own PropertyTable and a bare DataTable is returned unchanged; any
		/// other non-null Data throws.
		/// </summary>
		protected override DataTable GetPropertyTable(ProfilerElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Data == null)
			{
				throw new InvalidOperationException("The Data of the element is null.");
			}

			var stmtResult = element.Data as StmtData;
			if (stmtResult == null)
			{
				var table = element.Data as DataTable;
				if (table == null)
				{
					throw new InvalidOperationException("Unexpected type of data in the profiler element.");
				}
				return table;
			}
			return stmtResult.PropertyTable;
		}

		#endregion

		/// <summary>
		/// Builds the tab control holding the property grid and the wait statistics view, with the
		/// profiling results tab selected first.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new DevExpress.XtraTab.XtraTabControl();
			this.pageProfilingResults = new DevExpress.XtraTab.XtraTabPage();
			this.pageWaitStats = new DevExpress.XtraTab.XtraTabPage();
			this.waitStatsView = new Devart.SytaTor.SqlServer.Profiler.WaitStatsProfilerView();
			((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
			this.tabControl.SuspendLayout();
			this.pageProfilingResults.SuspendLayout();
			this.pageWaitStats.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.AppearancePage.PageClient.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.tabControl.AppearancePage.PageClient.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
			this.tabControl.AppearancePage.PageClient.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tabControl.AppearancePage.PageClient.Options.UseBackColor = true;
			this.tabControl.AppearancePage.PageClient.Options.UseBorderColor = true;
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Margin = new System.Windows.Forms.Padding(0);
			this.tabControl.MultiLine = DevExpress.Utils.DefaultBoolean.False;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedTabPage = this.pageProfilingResults;
			this.tabControl.TabIndex = 1;
			this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pageProfilingResults,
            this.pageWaitStats});
			// 
			// pageProfilingResults
			// 
			this.pageProfilingResults.Controls.Add(this.dgProperties);
			this.pageProfilingResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageProfilingResults.Margin = new System.Windows.Forms.Padding(0);
			this.pageProfilingResults.Name = "pageProfilingResults";
			// 
			// pageWaitStats
			// 
			this.pageWaitStats.Controls.Add(this.waitStatsView);
			this.pageWaitStats.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageWaitStats.Margin = new System.Windows.Forms.Padding(0);
			this.pageWaitStats.Name = "pageWaitStats";
			this.pageWaitStats.Text = "Wait Stats";
			// 
			// waitStatsView
			// 
			this.waitStatsView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.waitStatsView.Margin = new System.Windows.Forms.Padding(4);
			this.waitStatsView.Name = "waitStatsView";
			// 
			// PropertiesView
			// 
			this.ClientSize = new System.Drawing.Size(536, 565);
			this.Controls.Add(this.tabControl);
			this.Name = "PropertiesView";
			((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.pageProfilingResults.ResumeLayout(false);
			this.pageWaitStats.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
