/*
 * Designer-built layout for the picker: a filter box above the history grid, above a row of three
 * buttons, with the grid locked against editing, sorting and grouping. It wires the filter, grid,
 * button and timer events to handlers in the other part of the class and sets the loading timer to
 * 300 ms.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.VersionControl.UI;

partial class RevisionSelectorControl
{
	private IContainer components;

	private TableLayoutPanel tlpMain;

	private SimpleButton btRefresh;

	private SimpleButton btSelect;

	private GridControl gcHistory;

	private GridView gvHistory;

	private SimpleButton btSelectHead;

	private TableLayoutPanel tlpButtons;

	private FilterEdit filter;

	private RepositoryItemDateEdit riDate;

	private System.Windows.Forms.Timer loadingTimer;

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new Container();
		this.tlpMain = new TableLayoutPanel();
		this.filter = new FilterEdit();
		this.gvHistory = new GridView();
		this.gcHistory = new GridControl();
		this.tlpButtons = new TableLayoutPanel();
		this.btRefresh = new SimpleButton();
		this.btSelectHead = new SimpleButton();
		this.btSelect = new SimpleButton();
		this.riDate = new RepositoryItemDateEdit();
		this.loadingTimer = new System.Windows.Forms.Timer(this.components);
		this.tlpMain.SuspendLayout();
		((ISupportInitialize)this.gvHistory).BeginInit();
		((ISupportInitialize)this.gcHistory).BeginInit();
		this.tlpButtons.SuspendLayout();
		((ISupportInitialize)this.riDate).BeginInit();
		((ISupportInitialize)this.riDate.CalendarTimeProperties).BeginInit();
		base.SuspendLayout();
		this.tlpMain.ColumnCount = 1;
		this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tlpMain.Controls.Add(this.filter, 0, 0);
		this.tlpMain.Controls.Add(this.gcHistory, 0, 1);
		this.tlpMain.Controls.Add(this.tlpButtons, 0, 2);
		this.tlpMain.Dock = DockStyle.Fill;
		this.tlpMain.Location = new Point(0, 0);
		this.tlpMain.Margin = new Padding(0);
		this.tlpMain.Name = "tlpMain";
		this.tlpMain.RowCount = 3;
		this.tlpMain.RowStyles.Add(new RowStyle());
		this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		this.tlpMain.RowStyles.Add(new RowStyle());
		this.tlpMain.Size = new Size(358, 250);
		this.tlpMain.TabIndex = 0;
		this.filter.Dock = DockStyle.Fill;
		this.filter.Location = new Point(0, 0);
		this.filter.Margin = new Padding(0);
		this.filter.Name = "filter";
		this.filter.ShowCount = true;
		this.filter.Size = new Size(358, 20);
		this.filter.TabIndex = 5;
		this.filter.ApplyFilter += filter_ApplyFilter;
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
		this.gvHistory.DoubleClick += gvHistory_DoubleClick;
		this.gcHistory.Dock = DockStyle.Fill;
		this.gcHistory.Location = new Point(0, 28);
		this.gcHistory.MainView = this.gvHistory;
		this.gcHistory.Margin = new Padding(0, 8, 0, 8);
		this.gcHistory.Name = "gcHistory";
		this.gcHistory.Size = new Size(358, 191);
		this.gcHistory.TabIndex = 1;
		this.gcHistory.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[1] { this.gvHistory });
		this.gcHistory.KeyDown += gcHistory_KeyDown;
		this.tlpButtons.AutoSize = true;
		this.tlpButtons.ColumnCount = 4;
		this.tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
		this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
		this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
		this.tlpButtons.Controls.Add(this.btRefresh, 1, 0);
		this.tlpButtons.Controls.Add(this.btSelectHead, 3, 0);
		this.tlpButtons.Controls.Add(this.btSelect, 2, 0);
		this.tlpButtons.Dock = DockStyle.Top;
		this.tlpButtons.Location = new Point(0, 227);
		this.tlpButtons.Margin = new Padding(0);
		this.tlpButtons.Name = "tlpButtons";
		this.tlpButtons.RowCount = 1;
		this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		this.tlpButtons.Size = new Size(358, 23);
		this.tlpButtons.TabIndex = 3;
		this.btRefresh.Location = new Point(118, 0);
		this.btRefresh.Margin = new Padding(0);
		this.btRefresh.MinimumSize = new Size(70, 23);
		this.btRefresh.Name = "btRefresh";
		this.btRefresh.Size = new Size(84, 23);
		this.btRefresh.TabIndex = 2;
		this.btRefresh.Text = "&Refresh";
		this.btRefresh.Click += btRefresh_Click;
		this.btSelectHead.Location = new Point(288, 0);
		this.btSelectHead.Margin = new Padding(8, 0, 0, 0);
		this.btSelectHead.MinimumSize = new Size(70, 23);
		this.btSelectHead.Name = "btSelectHead";
		this.btSelectHead.Size = new Size(70, 23);
		this.btSelectHead.TabIndex = 4;
		this.btSelectHead.Text = "Select &head";
		this.btSelectHead.Click += btSelectHead_Click;
		this.btSelect.Location = new Point(210, 0);
		this.btSelect.Margin = new Padding(8, 0, 0, 0);
		this.btSelect.MinimumSize = new Size(70, 23);
		this.btSelect.Name = "btSelect";
		this.btSelect.Size = new Size(70, 23);
		this.btSelect.TabIndex = 3;
		this.btSelect.Text = "&Select";
		this.btSelect.Click += btSelect_Click;
		this.riDate.AllowDropDownWhenReadOnly = DefaultBoolean.False;
		this.riDate.CalendarTimeProperties.Buttons.AddRange(new EditorButton[1]
		{
			new EditorButton(ButtonPredefines.Combo)
		});
		this.riDate.Mask.EditMask = "G";
		this.riDate.Name = "riDate";
		this.loadingTimer.Interval = 300;
		this.loadingTimer.Tick += loadingTimer_Tick;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this.tlpMain);
		base.Name = "RevisionSelectorControl";
		base.Size = new Size(358, 250);
		this.tlpMain.ResumeLayout(false);
		this.tlpMain.PerformLayout();
		((ISupportInitialize)this.gvHistory).EndInit();
		((ISupportInitialize)this.gcHistory).EndInit();
		this.tlpButtons.ResumeLayout(false);
		((ISupportInitialize)this.riDate.CalendarTimeProperties).EndInit();
		((ISupportInitialize)this.riDate).EndInit();
		base.ResumeLayout(false);
	}

	/// <summary>
	/// Runs after InitializeComponent and replaces the designer captions with resource strings.
	/// </summary>
	private void Localize()
	{
		this.btRefresh.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btRefresh_Text;
		this.btSelectHead.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btSelectHead_Text;
		this.btSelect.Text = Devart.SytaTor.VersionControlRes.RevisionSelectorControl_btSelect_Text;
	}
}
