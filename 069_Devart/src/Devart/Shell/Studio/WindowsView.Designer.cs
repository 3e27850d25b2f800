using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;

using Devart.Shell.Common;

namespace Devart.Shell.Studio
{
    partial class WindowsView
    {
        private TableLayoutPanel tlpMain;
        private SimpleButton btnCloseWindow;
        private SimpleButton btnSave;
        private DevExpress.XtraGrid.GridControl gcMain;
        private GridView gvMain;
        private SimpleButton btnActivate;
        private SimpleButton btnClose;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeControls()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.btnCloseWindow = new DevExpress.XtraEditors.SimpleButton();
            this.btnSave = new DevExpress.XtraEditors.SimpleButton();
            this.gcMain = new DevExpress.XtraGrid.GridControl();
            this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnActivate = new DevExpress.XtraEditors.SimpleButton();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.gcMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).BeginInit();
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
            this.btnCloseWindow.Click += new System.EventHandler(this.OnCloseWindowClick);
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
            this.btnSave.Click += new System.EventHandler(this.OnSaveClick);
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
            this.gvMain.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.OnRowSelectionChanged);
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
            ((System.ComponentModel.ISupportInitialize) (this.gcMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).EndInit();
            this.ResumeLayout(false);
        }
        
        void LocalizeControls()
        {
            this.btnCloseWindow.Text = ShellRes.WindowsView_btnCloseWindow_Text;
            this.btnSave.Text = ShellRes.WindowsView_btnSave_Text;
            this.btnActivate.Text = ShellRes.WindowsView_btnActivate_Text;
            this.btnClose.Text = ShellRes.WindowsView_btnClose_Text;
        }
        
        WindowItem GetWindowItem(int rowIndex)
        {
            return (WindowItem) gvMain.GetRow(rowIndex);
        }
    }
}
