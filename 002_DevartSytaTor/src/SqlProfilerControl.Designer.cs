namespace Devart.SytaTor {
	partial class SqlProfilerControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SplitContainerControl scProfilerMain;
		private DevExpress.XtraEditors.SplitContainerControl scProfilerData;
		protected Devart.Shell.Controls.CustomTreeView historyTreeView;
		private DevExpress.XtraEditors.XtraPanel pnResultDescription;
		private DevExpress.XtraEditors.LabelControl lbResultDescription;
		private DevExpress.XtraEditors.LabelControl lbShowSql;
		private Devart.Shell.Controls.PanelWithCollapseButton viewerSplitterControl;
		private System.Windows.Forms.Panel pnMessages;
		private Devart.Shell.Controls.LinkLabel lbTurnOn;
		protected DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.Bar toolControl;
		private Devart.Shell.Controls.StyledBarAndDockingController barAndDockingController;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarButtonItem btGetNewResults;
		private DevExpress.XtraBars.BarButtonItem btRemove;
		private DevExpress.XtraBars.BarButtonItem btClearHistory;
		private DevExpress.XtraBars.BarSubItem btComparison;
		private DevExpress.XtraBars.BarButtonItem btComparisonNo;
		private DevExpress.XtraBars.BarButtonItem btComparisonTwoResults;
		private DevExpress.XtraBars.BarButtonItem btComparisonThreeResults;
		private DevExpress.XtraBars.BarButtonItem btComparisonFourResults;
		private DevExpress.XtraBars.BarButtonItem btComparisonFiveResults;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				Devart.Shell.IVisualStyleService visualStyleService = Devart.Shell.ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>();
				if (visualStyleService != null) {
					visualStyleService.StyleChanged -= this.VisualStyleChanged;
				}
				if (barManager != null) {
					barManager.Dispose();
					barManager = null;
				}
				Devart.Shell.ServiceManager.Documents.DocumentSaved -= Documents_DocumentSaved;
				Devart.Shell.ServiceManager.Documents.DocumentChanged -= Documents_DocumentChanged;
				Devart.Shell.ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.barManager = new DevExpress.XtraBars.BarManager();
			this.toolControl = new DevExpress.XtraBars.Bar();
			this.barAndDockingController = new Devart.Shell.Controls.StyledBarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.btGetNewResults = new DevExpress.XtraBars.BarButtonItem();
			this.btRemove = new DevExpress.XtraBars.BarButtonItem();
			this.btClearHistory = new DevExpress.XtraBars.BarButtonItem();
			this.btComparison = new DevExpress.XtraBars.BarSubItem();
			this.btComparisonNo = new DevExpress.XtraBars.BarButtonItem();
			this.btComparisonTwoResults = new DevExpress.XtraBars.BarButtonItem();
			this.btComparisonThreeResults = new DevExpress.XtraBars.BarButtonItem();
			this.btComparisonFourResults = new DevExpress.XtraBars.BarButtonItem();
			this.btComparisonFiveResults = new DevExpress.XtraBars.BarButtonItem();
			this.historyTreeView = new Devart.Shell.Controls.CustomTreeView();
			this.scProfilerData = new DevExpress.XtraEditors.SplitContainerControl();
			this.scProfilerMain = new DevExpress.XtraEditors.SplitContainerControl();
			this.viewerSplitterControl = new Devart.Shell.Controls.PanelWithCollapseButton();
			this.lbResultDescription = new DevExpress.XtraEditors.LabelControl();
			this.pnResultDescription = new DevExpress.XtraEditors.XtraPanel();
			this.lbShowSql = new DevExpress.XtraEditors.LabelControl();
			this.scProfilerMain.SuspendLayout();
			this.scProfilerData.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.barDockControlTop.SuspendLayout();
			this.SuspendLayout();
			//
			// barManager
			//
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.toolControl});
			this.barManager.Controller = this.barAndDockingController;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.Form = this.scProfilerMain.Panel1;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			this.btGetNewResults,
			this.btRemove,
			this.btClearHistory,
			this.btComparison});
			this.barManager.MaxItemId = 10;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
			//
			// toolControl
			//
			this.toolControl.BarName = "HistoryToolbar";
			this.toolControl.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
			this.toolControl.DockCol = 0;
			this.toolControl.DockRow = 0;
			this.toolControl.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.toolControl.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(this.btGetNewResults),
			new DevExpress.XtraBars.LinkPersistInfo(this.btRemove),
			new DevExpress.XtraBars.LinkPersistInfo(this.btClearHistory),
			new DevExpress.XtraBars.LinkPersistInfo(this.btComparison)
			});
			this.toolControl.OptionsBar.AllowQuickCustomization = false;
			this.toolControl.OptionsBar.DisableClose = true;
			this.toolControl.OptionsBar.DisableCustomization = true;
			this.toolControl.OptionsBar.DrawDragBorder = false;
			this.toolControl.OptionsBar.UseWholeRow = true;
			//
			// btGetNewResults
			//
			this.btGetNewResults.Id = 0;
			this.btGetNewResults.Name = "btGetNewResults";
			this.btGetNewResults.Hint = "Get New Results";
			this.btGetNewResults.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btGetNewResults_ItemClick);
			//
			// btRemove
			//
			this.btRemove.Id = 2;
			this.btRemove.Name = "btRemove";
			this.btRemove.Hint = "Remove Results";
			this.btRemove.Enabled = false;
			this.btRemove.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRemove_ItemClick);
			//
			// btClearHistory
			//
			this.btClearHistory.Id = 3;
			this.btClearHistory.Name = "btClearHistory";
			this.btClearHistory.Hint = "Clear History";
			this.btClearHistory.Enabled = false;
			this.btClearHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btClearHistory_ItemClick);
			//
			// btComparison
			//
			this.btComparison.Id = 4;
			this.btComparison.Hint = "Sets the auto selection of the \"non batch\" query profiling results for comparison. The automatic selection always works for batch queries and is equal to 100 (maximum) profiling results.";
			this.btComparison.Enabled = true;
			this.btComparison.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.btComparison.ItemLinks.Add(this.btComparisonNo);
			this.btComparison.ItemLinks.Add(this.btComparisonTwoResults);
			this.btComparison.ItemLinks.Add(this.btComparisonThreeResults);
			this.btComparison.ItemLinks.Add(this.btComparisonFourResults);
			this.btComparison.ItemLinks.Add(this.btComparisonFiveResults);
			//
			// btComparisonNo
			//
			this.btComparisonNo.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.btComparisonNo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btComparisonNo.Caption = "Not compare";
			this.btComparisonNo.Down = true;
			this.btComparisonNo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btComparisonResults_ItemClick);
			//
			// btComparisonTwoResults
			//
			this.btComparisonTwoResults.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.btComparisonTwoResults.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btComparisonTwoResults.Caption = "Compare last two results";
			this.btComparisonTwoResults.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btComparisonResults_ItemClick);
			//
			// btComparisonThreeResults
			//
			this.btComparisonThreeResults.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.btComparisonThreeResults.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btComparisonThreeResults.Caption = "Compare last three results";
			this.btComparisonThreeResults.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btComparisonResults_ItemClick);
			//
			// btComparisonFourResults
			//
			this.btComparisonFourResults.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.btComparisonFourResults.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btComparisonFourResults.Caption = "Compare last four results";
			this.btComparisonFourResults.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btComparisonResults_ItemClick);
			//
			// btComparisonFiveResults
			//
			this.btComparisonFiveResults.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.btComparisonFiveResults.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btComparisonFiveResults.Caption = "Compare last five results";
			this.btComparisonFiveResults.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btComparisonResults_ItemClick);
			//
			// historyTreeView
			//
			this.historyTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.historyTreeView.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.historyTreeView.FocusNode = null;
			this.historyTreeView.HotBackColor = System.Drawing.Color.Empty;
			this.historyTreeView.HotForeColor = System.Drawing.Color.Empty;
			this.historyTreeView.LabelEdit = true;
			this.historyTreeView.Location = new System.Drawing.Point(0, 0);
			this.historyTreeView.Name = "historyTreeView";
			this.historyTreeView.SelectedNode = null;
			this.historyTreeView.Size = new System.Drawing.Size(75, 73);
			this.historyTreeView.TabStop = true;
			this.historyTreeView.TabIndex = 0;
			this.historyTreeView.IgnoreEnsureDisplayedH = true;
			this.historyTreeView.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.historyTreeView_AfterSelect);
			this.historyTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.historyTreeView_MouseUp);
			this.historyTreeView.AfterDeselect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.historyTreeView_AfterDeselect);
			this.historyTreeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.historyTreeView_KeyUp);
			this.historyTreeView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.historyTreeView_KeyPress);
			this.historyTreeView.BeforeLabelEdit += new Crownwood.DotNetMagic.Controls.LabelEditEventHandler(this.historyTreeView_BeforeLabelEdit);
			this.historyTreeView.AfterLabelEdit += new Crownwood.DotNetMagic.Controls.LabelEditEventHandler(this.historyTreeView_AfterLabelEdit);
			this.historyTreeView.LostFocus += new System.EventHandler(this.historyTreeView_LostFocus);
			//
			// lbResultDescription
			//
			this.lbResultDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbResultDescription.Location = new System.Drawing.Point(8, 4);
			this.lbResultDescription.Name = "lbResultDescription";
			this.lbResultDescription.Size = new System.Drawing.Size(56, 16);
			this.lbResultDescription.TabIndex = 0;
			//
			// pnResultDescription
			//
			this.pnResultDescription.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnResultDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pnResultDescription.Size = new System.Drawing.Size(690, 24);
			this.pnResultDescription.Controls.Add(this.lbResultDescription);
			this.pnResultDescription.Name = "pResultDescription";
			this.pnResultDescription.TabIndex = 0;
			this.pnResultDescription.TabStop = false;
			//
			// lbShowSql
			//
			this.lbShowSql.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbShowSql.Location = new System.Drawing.Point(40, 5);
			this.lbShowSql.Name = "lbShowSql";
			this.lbShowSql.Size = new System.Drawing.Size(56, 16);
			this.lbShowSql.TabIndex = 0;
			this.lbShowSql.Text = "SQL query:";
			//
			// viewerSplitterControl
			//
			this.viewerSplitterControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.viewerSplitterControl.Name = "viewerSplitterControl";
			this.viewerSplitterControl.Size = new System.Drawing.Size(24, 24);
			this.viewerSplitterControl.TabIndex = 2;
			this.viewerSplitterControl.TabStop = false;
			this.viewerSplitterControl.ExpandCollapseClick += new System.ComponentModel.HandledEventHandler(this.viewerSplitterControl_Toggle);
			this.viewerSplitterControl.Controls.Add(this.lbShowSql);
			this.viewerSplitterControl.Collapsed = true;
			//
			// scProfilerData
			//
			this.scProfilerData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scProfilerData.Location = new System.Drawing.Point(131, 0);
			this.scProfilerData.Name = "scProfilerData";
			this.scProfilerData.Horizontal = false;
			this.scProfilerData.Size = new System.Drawing.Size(341, 336);
			this.scProfilerData.SplitterPosition = 200;
			this.scProfilerData.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.scProfilerData.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.scProfilerData.TabIndex = 1;
			this.scProfilerData.TabStop = true;
			this.scProfilerData.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel1;
			this.scProfilerData.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
			this.scProfilerData.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
			//
			// scProfilerMain
			//
			this.scProfilerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scProfilerMain.Horizontal = true;
			this.scProfilerMain.Panel1.Padding = new System.Windows.Forms.Padding(0);
			this.scProfilerMain.TabIndex = 0;
			this.scProfilerMain.TabStop = true;
			this.scProfilerMain.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.scProfilerMain.Panel1.Controls.Add(this.historyTreeView);
			this.scProfilerMain.Panel1.Controls.Add(this.barDockControlTop);
			this.scProfilerMain.Panel1.MinSize = 50;
			this.scProfilerMain.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel1;
			this.scProfilerMain.Panel2.Controls.Add(this.scProfilerData);
			this.scProfilerMain.SplitterPosition = 230;
			//
			// SqlProfilerControl
			//
			this.Controls.Add(this.scProfilerMain);
			this.Name = "SqlProfilerControl";
			this.Size = new System.Drawing.Size(472, 336);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			this.barDockControlTop.ResumeLayout(false);
			this.scProfilerData.ResumeLayout(false);
			this.scProfilerMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void InitializeStrings() {
			this.lbShowSql.Text = ProviderRes.SqlProfilerControl_lbShowSql_Text;
			btGetNewResults.Hint = ProviderRes.SqlProfilerControl_btGetNewResults_Hint;
			btRemove.Hint = ProviderRes.SqlProfilerControl_btRemove_Hint;
			btClearHistory.Hint = ProviderRes.SqlProfilerControl_btClearHistory_Hint;
			btComparison.Hint = ProviderRes.SqlProfilerControl_btComparison_Hint;
			btComparisonNo.Caption = ProviderRes.SqlProfilerControl_btComparisonNo_Caption;
			btComparisonTwoResults.Caption = ProviderRes.SqlProfilerControl_btComparisonTwoResults_Caption;
			btComparisonThreeResults.Caption = ProviderRes.SqlProfilerControl_btComparisonThreeResults_Caption;
			btComparisonFourResults.Caption = ProviderRes.SqlProfilerControl_btComparisonFourResults_Caption;
			btComparisonFiveResults.Caption = ProviderRes.SqlProfilerControl_btComparisonFiveResults_Caption;
		}
	}
}
