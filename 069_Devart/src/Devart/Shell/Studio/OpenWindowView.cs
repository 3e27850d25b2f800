/*
 * Grid view of the windows held by an OpenWindowController, with Activate, Save, Close Window(s)
 * and Close buttons beside it. The grid is bound to the controller's Windows collection, and each
 * selection change is passed to the controller as the selected OpenWindowEntry rows. The Enabled
 * state of three buttons is bound to controller properties, so the controller alone decides when
 * they are usable. Activate returns DialogResult.OK and Close returns Cancel to the hosting form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Devart.Shell.Common;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace Devart.Shell.Studio
{
	class OpenWindowView : ViewBase
	{
		private OpenWindowController _controller;
		private IContainer components;
		private TableLayoutPanel tlpMain;
		private DevExpress.XtraGrid.GridControl gcMain;
		private DevExpress.XtraGrid.Views.Grid.GridView gvMain;
		private SimpleButton btnCloseWindow;
		private SimpleButton btnSave;
		private SimpleButton btnActivate;
		private SimpleButton btnClose;

		public OpenWindowView()
		{
			InitializeComponent();
			ApplyResources();
			
			// Must follow InitializeComponent, because it needs gcMain and gvMain to exist before
			// binding them.
			InitializeUI();
		}
		
		/// <summary>
		/// Delegates to the controller, which receives the current selection through
		/// gvMain_SelectionChanged.
		/// </summary>
		public IWindow GetWindow()
		{
			return _controller.GetWindow();
		}
		
		#region UI
		
		private void InitializeUI()
		{
			_controller = new OpenWindowController();
			
			// Data Binding
			gcMain.DataSource = _controller.Windows;
			
			// Hides every column generated from the data source and makes it unfocusable and
			// read-only, so only the Name and Path columns enabled below are shown.
			foreach (GridColumn col in gvMain.Columns)
			{
				col.OptionsColumn.AllowFocus = false;
				col.OptionsColumn.ReadOnly = true;
				col.Visible = false;	
			}
			
			GridColumn col1 = gvMain.Columns["Name"];
			col1.Caption = ShellRes.OpenWindowView_columnName_Caption;
			col1.VisibleIndex = 0;
			col1.Visible = true;
			
			GridColumn col2 = gvMain.Columns["Path"];
			col2.Caption = ShellRes.OpenWindowView_columnPath_Caption;
			col2.VisibleIndex = 1;
			col2.Visible = true;
			
			// Each button's Enabled property follows the named controller property instead of
			// being set here.
			btnSave.DataBindings.Add("Enabled", _controller, "SaveEnabled");
			btnCloseWindow.DataBindings.Add("Enabled", _controller, "CloseWinodwsEnabled");
			btnActivate.DataBindings.Add("Enabled", _controller, "ActivateEnabled");
		}
		
		private void Save_Click(object sender, EventArgs e)
		{
			_controller.Save();
		}
		
		private void CloseWinodws_Click(object sender, EventArgs e)
		{
			_controller.Close();
		}
		
		private void gvMain_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			// Maps each selected row handle to its OpenWindowEntry through SelectLindex; Select is
			// deferred, so the mapping runs only when the controller enumerates the sequence.
			_controller.SelectChanged(gvMain.GetSelectedRows().Select(SelectLindex));
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			
			base.Dispose(disposing);
		}
		#region Designer generated code

		private void InitializeComponent() {
			this.tlpMain = new TableLayoutPanel();
			this.btnCloseWindow = new SimpleButton();
			this.btnSave = new SimpleButton();
			this.gcMain = new DevExpress.XtraGrid.GridControl();
			this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.btnActivate = new SimpleButton();
			this.btnClose = new SimpleButton();
			this.tlpMain.SuspendLayout();
			((ISupportInitialize)(this.gcMain)).BeginInit();
			((ISupportInitialize)(this.gvMain)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 2;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.Controls.Add(this.btnCloseWindow, 1, 2);
			this.tlpMain.Controls.Add(this.btnSave, 1, 1);
			this.tlpMain.Controls.Add(this.gcMain, 0, 0);
			this.tlpMain.Controls.Add(this.btnActivate, 1, 0);
			this.tlpMain.Controls.Add(this.btnClose, 1, 4);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Margin = new Padding(0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 5;
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(568, 358);
			this.tlpMain.TabIndex = 0;
			// 
			// btnCloseWindow
			// 
			this.btnCloseWindow.AutoWidthInLayoutControl = true;
			this.btnCloseWindow.Dock = DockStyle.Fill;
			this.btnCloseWindow.Location = new System.Drawing.Point(468, 54);
			this.btnCloseWindow.Margin = new Padding(12, 4, 0, 0);
			this.btnCloseWindow.Name = "btnCloseWindow";
			this.btnCloseWindow.Size = new System.Drawing.Size(100, 23);
			this.btnCloseWindow.TabIndex = 3;
			this.btnCloseWindow.Text = "&Close Window(s)";
			this.btnCloseWindow.Click += CloseWinodws_Click;
			// 
			// btnSave
			// 
			this.btnSave.AutoWidthInLayoutControl = true;
			this.btnSave.Dock = DockStyle.Fill;
			this.btnSave.Location = new System.Drawing.Point(468, 27);
			this.btnSave.Margin = new Padding(12, 4, 0, 0);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(100, 23);
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "&Save";
			this.btnSave.Click += Save_Click;
			// 
			// gcMain
			// 
			this.gcMain.Dock = DockStyle.Fill;
			this.gcMain.Location = new System.Drawing.Point(0, 0);
			this.gcMain.MainView = this.gvMain;
			this.gcMain.Margin = new Padding(0);
			this.gcMain.Name = "gcMain";
			this.tlpMain.SetRowSpan(this.gcMain, 5);
			this.gcMain.Size = new System.Drawing.Size(456, 358);
			this.gcMain.TabIndex = 0;
			this.gcMain.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																								  this.gvMain});
			// 
			// gvMain
			// 
			this.gvMain.GridControl = this.gcMain;
			this.gvMain.Name = "gvMain";
			this.gvMain.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
			this.gvMain.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
			this.gvMain.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
			this.gvMain.OptionsCustomization.AllowGroup = false;
			this.gvMain.OptionsMenu.EnableColumnMenu = false;
			this.gvMain.OptionsMenu.EnableFooterMenu = false;
			this.gvMain.OptionsSelection.MultiSelect = true;
			this.gvMain.OptionsView.ShowDetailButtons = false;
			this.gvMain.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gvMain.OptionsView.ShowGroupExpandCollapseButtons = false;
			this.gvMain.OptionsView.ShowGroupPanel = false;
			this.gvMain.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gvMain.OptionsView.ShowIndicator = false;
			this.gvMain.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gvMain.SelectionChanged += gvMain_SelectionChanged;
			// 
			// btnActivate
			// 
			this.btnActivate.AutoWidthInLayoutControl = true;
			this.btnActivate.DialogResult = DialogResult.OK;
			this.btnActivate.Dock = DockStyle.Fill;
			this.btnActivate.Location = new System.Drawing.Point(468, 0);
			this.btnActivate.Margin = new Padding(12, 0, 0, 0);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(100, 23);
			this.btnActivate.TabIndex = 0;
			this.btnActivate.Text = "&Activate";
			// 
			// btnClose
			// 
			this.btnClose.AutoWidthInLayoutControl = true;
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Dock = DockStyle.Fill;
			this.btnClose.Location = new System.Drawing.Point(468, 335);
			this.btnClose.Margin = new Padding(12, 0, 0, 0);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(100, 23);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "C&lose";
			// 
			// OpenWindowView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.tlpMain);
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "WindowsView";
			this.Size = new System.Drawing.Size(568, 358);
			this.tlpMain.ResumeLayout(false);
			((ISupportInitialize)(this.gcMain)).EndInit();
			((ISupportInitialize)(this.gvMain)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
		
		/// <summary>
		/// Replaces the designer's button captions with localized strings.
		/// </summary>
		private void ApplyResources()
		{
			this.btnCloseWindow.Text = ShellRes.WindowsView_btnCloseWindow_Text;
			this.btnSave.Text = ShellRes.WindowsView_btnSave_Text;
			this.btnActivate.Text = ShellRes.WindowsView_btnActivate_Text;
			this.btnClose.Text = ShellRes.WindowsView_btnClose_Text;
		}
		
		private OpenWindowEntry SelectLindex(int index)
		{
			return (OpenWindowEntry)gvMain.GetRow(index);
		}
		
	}
}
