using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTab;

using Devart.SytaTor;
using System.Diagnostics.CodeAnalysis;

using Devart.SytaTor.SqlServer.Profiler.Statistics;
using DevExpress.XtraLayout;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
	partial class ElementPropertiesView
	{
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit descriptionEditor;
		private DevExpress.XtraTab.XtraTabControl tabControl;
		private DevExpress.XtraTab.XtraTabPage pageProfilingResults;
		private DevExpress.XtraTab.XtraTabPage pageWaitStats;
		private WaitStatsProfilerView waitStatsView;

		private void InitializeComponent() {
			this.tabControl = new DevExpress.XtraTab.XtraTabControl();
			this.pageProfilingResults = new DevExpress.XtraTab.XtraTabPage();
			this.pageWaitStats = new DevExpress.XtraTab.XtraTabPage();
			this.waitStatsView = new WaitStatsProfilerView();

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
				this.pageWaitStats
				});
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
