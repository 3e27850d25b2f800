using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.Utils;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    partial class DetachDatabaseView
    {
        #region IWaitControl implementation

        bool Devart.Shell.Controls.IWaitContainer.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private CustomGridControl gridControl;
        private CustomGridView gridView;
        private DevExpress.Utils.ToolTipController toolTipController;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridControl = new CustomGridControl();
            this.gridView = new CustomGridView();
            this.toolTipController = new DevExpress.Utils.ToolTipController(components);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.MainView = this.gridView;
            this.gridControl.TabIndex = 1;
            this.gridControl.ToolTipController = this.toolTipController;
            this.toolTipController.GetActiveObjectInfo += this.toolTipController_GetActiveObjectInfo;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.GridControl = this.gridControl;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.gridView.OptionsDetail.AllowZoomDetail = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsNavigation.UseTabKey = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = true;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView.OptionsSelection.MultiSelect = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.KeyDown += this.gridView_KeyDown;
            // 
            // toolTipController
            // 
            this.toolTipController.ToolTipType = ToolTipType.SuperTip;
            this.toolTipController.Rounded = true;
            this.toolTipController.ShowBeak = true;
            this.toolTipController.AutoPopDelay = 10000;
            this.toolTipController.ToolTipLocation = ToolTipLocation.RightTop;
            // 
            // $this
            // 
            this.Padding = new Padding(8);
            this.Controls.Add(this.gridControl);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
