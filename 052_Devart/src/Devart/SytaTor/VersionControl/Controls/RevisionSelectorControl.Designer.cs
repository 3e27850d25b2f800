namespace Devart.SytaTor.VersionControl.Controls
{
  using System.Windows.Forms;
  
  partial class RevisionSelectorControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.filter = new Devart.Shell.Controls.FilterGridControl();
      this.gvHistory = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.gcHistory = new DevExpress.XtraGrid.GridControl();
      this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
      this.btRefresh = new DevExpress.XtraEditors.SimpleButton();
      this.btSelectHead = new DevExpress.XtraEditors.SimpleButton();
      this.btSelect = new DevExpress.XtraEditors.SimpleButton();
      this.riDate = new Devart.SytaTor.UI.Editors.RepositoryItemDateTimeEdit();
      this.tmRvCommentLoad = new System.Windows.Forms.Timer(this.components);
      this.tlpMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gvHistory)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gcHistory)).BeginInit();
      this.tlpButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riDate)).BeginInit();
      this.SuspendLayout();
      // 
      // tlpMain
      // 
      this.tlpMain.ColumnCount = 1;
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpMain.Controls.Add(this.filter, 0, 0);
      this.tlpMain.Controls.Add(this.gcHistory, 0, 1);
      this.tlpMain.Controls.Add(this.tlpButtons, 0, 2);
      this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point(0, 0);
      this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 3;
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.Size = new System.Drawing.Size(358, 250);
      this.tlpMain.TabIndex = 0;
      // 
      // filter
      // 
      this.filter.CellImageSize = new System.Drawing.Size(0, 0);
      this.filter.DrawEntrances = true;
      this.filter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.filter.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.filter.Location = new System.Drawing.Point(0, 0);
      this.filter.Margin = new System.Windows.Forms.Padding(0);
      this.filter.Name = "filter";
      this.filter.NavigateToFirstItemAfterFiltering = false;
      this.filter.ScaleControls = false;
      this.filter.ShowCount = false;
      this.filter.Size = new System.Drawing.Size(358, 20);
      this.filter.TabIndex = 5;
      this.filter.UseCustomActiveControlTracking = false;
      this.filter.View = this.gvHistory;
      // 
      // gvHistory
      // 
      this.gvHistory.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
      this.gvHistory.GridControl = this.gcHistory;
      this.gvHistory.Name = "gvHistory";
      this.gvHistory.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
      this.gvHistory.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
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
      this.gvHistory.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
      this.gvHistory.OptionsView.ShowGroupPanel = false;
      this.gvHistory.OptionsView.ShowIndicator = false;
      this.gvHistory.DoubleClick += new System.EventHandler(this.gvHistory_DoubleClick);
      // 
      // gcHistory
      // 
      this.gcHistory.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gcHistory.Location = new System.Drawing.Point(0, 28);
      this.gcHistory.MainView = this.gvHistory;
      this.gcHistory.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
      this.gcHistory.Name = "gcHistory";
      this.gcHistory.Size = new System.Drawing.Size(358, 191);
      this.gcHistory.TabIndex = 1;
      this.gcHistory.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvHistory});
      this.gcHistory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gcHistory_KeyDown);
      // 
      // tlpButtons
      // 
      this.tlpButtons.AutoSize = true;
      this.tlpButtons.ColumnCount = 4;
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.Controls.Add(this.btRefresh, 1, 0);
      this.tlpButtons.Controls.Add(this.btSelectHead, 3, 0);
      this.tlpButtons.Controls.Add(this.btSelect, 2, 0);
      this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Top;
      this.tlpButtons.Location = new System.Drawing.Point(0, 227);
      this.tlpButtons.Margin = new System.Windows.Forms.Padding(0);
      this.tlpButtons.Name = "tlpButtons";
      this.tlpButtons.RowCount = 1;
      this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.Size = new System.Drawing.Size(358, 23);
      this.tlpButtons.TabIndex = 3;
      // 
      // btRefresh
      // 
      this.btRefresh.Location = new System.Drawing.Point(118, 0);
      this.btRefresh.Margin = new System.Windows.Forms.Padding(0);
      this.btRefresh.MinimumSize = new System.Drawing.Size(70, 23);
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.Size = new System.Drawing.Size(84, 23);
      this.btRefresh.TabIndex = 2;
      this.btRefresh.Text = "&Refresh";
      this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
      // 
      // btSelectHead
      // 
      this.btSelectHead.Location = new System.Drawing.Point(288, 0);
      this.btSelectHead.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
      this.btSelectHead.MinimumSize = new System.Drawing.Size(70, 23);
      this.btSelectHead.Name = "btSelectHead";
      this.btSelectHead.Size = new System.Drawing.Size(70, 23);
      this.btSelectHead.TabIndex = 4;
      this.btSelectHead.Text = "Select &head";
      this.btSelectHead.Click += new System.EventHandler(this.btSelectHead_Click);
      // 
      // btSelect
      // 
      this.btSelect.Location = new System.Drawing.Point(210, 0);
      this.btSelect.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
      this.btSelect.MinimumSize = new System.Drawing.Size(70, 23);
      this.btSelect.Name = "btSelect";
      this.btSelect.Size = new System.Drawing.Size(70, 23);
      this.btSelect.TabIndex = 3;
      this.btSelect.Text = "&Select";
      this.btSelect.Click += new System.EventHandler(this.btSelectClick_Click);
      // 
      // riDate
      // 
      this.riDate.AllowDropDownWhenReadOnly = DevExpress.Utils.DefaultBoolean.False;
      this.riDate.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.riDate.FormatOptionGroupName = null;
      this.riDate.FormatOptionName = null;
      this.riDate.Mask.EditMask = "G";
      this.riDate.Name = "riDate";
      // 
      // tmRvCommentLoad
      // 
      this.tmRvCommentLoad.Interval = 300;
      this.tmRvCommentLoad.Tick += new System.EventHandler(this.tmRvCommentLoad_Tick);
      // 
      // RevisionSelectorControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tlpMain);
      this.Name = "RevisionSelectorControl";
      this.Size = new System.Drawing.Size(358, 250);
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gvHistory)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gcHistory)).EndInit();
      this.tlpButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.riDate.CalendarTimeProperties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riDate)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    private TableLayoutPanel tlpMain;
    private DevExpress.XtraEditors.SimpleButton btRefresh;
    private DevExpress.XtraEditors.SimpleButton btSelect;
    private DevExpress.XtraGrid.GridControl gcHistory;
    private DevExpress.XtraGrid.Views.Grid.GridView gvHistory;
    private DevExpress.XtraEditors.SimpleButton btSelectHead;
    private TableLayoutPanel tlpButtons;
    private Shell.Controls.FilterGridControl filter;
    private Devart.SytaTor.UI.Editors.RepositoryItemDateTimeEdit riDate;
    private Timer tmRvCommentLoad;
  }
}
