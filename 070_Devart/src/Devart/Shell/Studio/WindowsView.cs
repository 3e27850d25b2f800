/*
 * Shows a grid of open windows with Activate, Save, Close Window(s) and Close buttons, backed by a
 * WindowsViewModel. The grid binds to the model's Windows list and shows only its Name and Path
 * columns. Selection changes pass the selected rows to the model, and the Enabled state of each
 * action button is data-bound to a model property. Activate and Close set the dialog results OK
 * and Cancel, so the hosting form closes when either is pressed.
 */
using System;
using System.Linq;
using DevExpress.Data;
using Devart.Shell.Common;

namespace Devart.Shell.Studio
{
	class WindowsView : ViewBase
	{
		private WindowsViewModel viewModel;

		public WindowsView()
		{
			InitializeComponent();
			InitializeStrings();

			// Must follow InitializeComponent because it configures the grid and buttons created
			// there.
			InitializeView();
		}

		public IWindow WindowToActivate
		{
			get { return viewModel.WindowToActivate; }
		}

		#region Private Methods

		private void InitializeView()
		{
			viewModel = new WindowsViewModel();

			gcMain.DataSource = viewModel.Windows;

			// Columns are created for the bound data; hiding them all and then re-showing two
			// leaves only Name and Path visible, and every column read-only.
			foreach (DevExpress.XtraGrid.Columns.GridColumn column in gvMain.Columns)
			{
				column.OptionsColumn.AllowFocus = false;
				column.OptionsColumn.ReadOnly = true;
				column.Visible = false;
			}

			DevExpress.XtraGrid.Columns.GridColumn colName = gvMain.Columns["Name"];
			colName.Caption = ShellRes.OpenWindowView_columnName_Caption;
			colName.VisibleIndex = 0;
			colName.Visible = true;

			DevExpress.XtraGrid.Columns.GridColumn colPath = gvMain.Columns["Path"];
			colPath.Caption = ShellRes.OpenWindowView_columnPath_Caption;
			colPath.VisibleIndex = 1;
			colPath.Visible = true;

			btnSave.DataBindings.Add("Enabled", viewModel, "SaveEnabled");
			btnCloseWindow.DataBindings.Add("Enabled", viewModel, "CloseWinodwsEnabled");
			btnActivate.DataBindings.Add("Enabled", viewModel, "ActivateEnabled");
		}
		#endregion

		#region Event Handlers

		private void btnSave_Click(object sender, EventArgs e)
		{
			viewModel.SaveDocuments();
		}

		private void btnCloseWindow_Click(object sender, EventArgs e)
		{
			viewModel.CloseWindows();
		}

		private void gvMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Multi-select is on, so every selected row handle is mapped to its WindowViewModel.
			viewModel.SetSelectedWindows(
				gvMain.GetSelectedRows().Select(rowHandle => (WindowViewModel)gvMain.GetRow(rowHandle)));
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.btnCloseWindow = new DevExpress.XtraEditors.SimpleButton();
			this.btnSave = new DevExpress.XtraEditors.SimpleButton();
			this.gcMain = new DevExpress.XtraGrid.GridControl();
			this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.btnActivate = new DevExpress.XtraEditors.SimpleButton();
			this.btnClose = new DevExpress.XtraEditors.SimpleButton();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 2;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpMain.Controls.Add(this.btnCloseWindow, 1, 2);
			this.tlpMain.Controls.Add(this.btnSave, 1, 1);
			this.tlpMain.Controls.Add(this.gcMain, 0, 0);
			this.tlpMain.Controls.Add(this.btnActivate, 1, 0);
			this.tlpMain.Controls.Add(this.btnClose, 1, 4);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 5;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(568, 358);
			this.tlpMain.TabIndex = 0;
			// 
			// btnCloseWindow
			// 
			this.btnCloseWindow.AutoWidthInLayoutControl = true;
			this.btnCloseWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnCloseWindow.Location = new System.Drawing.Point(468, 54);
			this.btnCloseWindow.Margin = new System.Windows.Forms.Padding(12, 4, 0, 0);
			this.btnCloseWindow.Name = "btnCloseWindow";
			this.btnCloseWindow.Size = new System.Drawing.Size(100, 23);
			this.btnCloseWindow.TabIndex = 3;
			this.btnCloseWindow.Text = "&Close Window(s)";
			this.btnCloseWindow.Click += new System.EventHandler(this.btnCloseWindow_Click);
			// 
			// btnSave
			// 
			this.btnSave.AutoWidthInLayoutControl = true;
			this.btnSave.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnSave.Location = new System.Drawing.Point(468, 27);
			this.btnSave.Margin = new System.Windows.Forms.Padding(12, 4, 0, 0);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(100, 23);
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "&Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// gcMain
			// 
			this.gcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gcMain.Location = new System.Drawing.Point(0, 0);
			this.gcMain.MainView = this.gvMain;
			this.gcMain.Margin = new System.Windows.Forms.Padding(0);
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
			this.gvMain.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gvMain_SelectionChanged);
			// 
			// btnActivate
			// 
			this.btnActivate.AutoWidthInLayoutControl = true;
			this.btnActivate.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnActivate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnActivate.Location = new System.Drawing.Point(468, 0);
			this.btnActivate.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(100, 23);
			this.btnActivate.TabIndex = 0;
			this.btnActivate.Text = "&Activate";
			// 
			// btnClose
			// 
			this.btnClose.AutoWidthInLayoutControl = true;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnClose.Location = new System.Drawing.Point(468, 335);
			this.btnClose.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(100, 23);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "C&lose";
			// 
			// WindowsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.tlpMain);
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "WindowsView";
			this.Size = new System.Drawing.Size(568, 358);
			this.tlpMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gcMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private DevExpress.XtraGrid.GridControl gcMain;
		private DevExpress.XtraGrid.Views.Grid.GridView gvMain;
		private DevExpress.XtraEditors.SimpleButton btnCloseWindow;
		private DevExpress.XtraEditors.SimpleButton btnSave;
		private DevExpress.XtraEditors.SimpleButton btnActivate;
		private DevExpress.XtraEditors.SimpleButton btnClose;

		private void InitializeStrings()
		{
			// Replaces the designer's button texts with localized resources.
			this.btnCloseWindow.Text = ShellRes.WindowsView_btnCloseWindow_Text;
			this.btnSave.Text = ShellRes.WindowsView_btnSave_Text;
			this.btnActivate.Text = ShellRes.WindowsView_btnActivate_Text;
			this.btnClose.Text = ShellRes.WindowsView_btnClose_Text;
		}
	}
}
