using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class WaitStatsProfilerView : ScalableControl
    {
        #region Constructors

		public WaitStatsProfilerView()
		{
			InitializeComponent();
		}

        #endregion

        #region Public methods

        public void ShowInfo(System.Data.DataTable waitStats)
        {
            if (gridControl.DataSource == waitStats)
                return;
            gridControl.DataSource = waitStats;
            gridView.PopulateColumns();
            gridView.RefreshData();
            gridView.BestFitColumns();
        }

        #endregion

        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridControl = new CustomGridControl();
            this.gridView = new CustomGridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            this.gridControl.EmbeddedNavigator.Name = "";
            this.gridControl.Location = new System.Drawing.Point(0, 0);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.TabIndex = 0;
            this.gridControl.TabStop = true;
            this.gridControl.Dock = DockStyle.Fill;
            // 
            // gridView
            // 
            this.gridView.BestFitMaxRowCount = -1;
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsBehavior.FocusLeaveOnTab = true;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowColumnResizing = true;
            this.gridView.OptionsCustomization.AllowFilter = true;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowSort = true;
            this.gridView.OptionsHint.ShowCellHints = true;
            this.gridView.OptionsHint.ShowColumnHeaderHints = false;
            this.gridView.OptionsMenu.EnableColumnMenu = true;
            this.gridView.OptionsMenu.EnableFooterMenu = true;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsNavigation.EnterMoveNextColumn = false;
            this.gridView.OptionsNavigation.UseTabKey = false;
            this.gridView.OptionsPrint.PrintHeader = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            this.gridView.OptionsSelection.InvertSelection = true;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
            this.gridView.OptionsView.ShowDetailButtons = true;
            this.gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Default;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            // 
            // WaitStatsProfilerView
            // 
            this.ClientSize = new System.Drawing.Size(536, 565);
            this.Controls.Add(this.gridControl);
            this.Name = "WaitStatsProfilerView";
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private CustomGridControl gridControl;
        private CustomGridView gridView;

        #endregion
    }
}
