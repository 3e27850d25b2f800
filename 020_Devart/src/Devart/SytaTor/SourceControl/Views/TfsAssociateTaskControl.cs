/*
 * Shows an editable grid of task associations, where each row holds a project, a query, a task and
 * an association type. Setting ViewModel binds its Tasks collection to the grid and then sets up
 * the columns that grid creates. Each of the four combo-box editors refills its list from the view
 * model just before it opens. Query and task choices are narrowed by the cells already filled in
 * the focused row. Edits and deletes that leave a row with a task call AcceptChanges on the view
 * model. The new-item row is hidden while the edited row has no task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.SourceControl.Presenters;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ComboBoxEdit = DevExpress.XtraEditors.ComboBoxEdit;
using Keys = System.Windows.Forms.Keys;

namespace Devart.SytaTor.SourceControl.Views
{
    internal class TfsAssociateTaskControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Change this only through ViewModel, so that rebinding and column setup happen as well.
        /// </summary>
        private TfsAssociatedTasksViewModel fViewModel;

        // ReSharper disable FieldCanBeMadeReadOnly.Local
        private Dictionary<string, string> fColumnCaptions;

        private Dictionary<string, RepositoryItem> fColumnEditors;

        // ReSharper restore FieldCanBeMadeReadOnly.Local

        #region Local menu commands

        private DXMenuItem miDeleteRow;

        #endregion

        #region Designer fields

        private IContainer components;
        private DevExpress.XtraGrid.GridControl gcTasks;
        private TfsAssociateTaskGridView gvTasks;
        private RepositoryItemComboBox riProject;
        private RepositoryItemComboBox riQuery;
        private RepositoryItemComboBox riTask;
        private RepositoryItemComboBox riAssociation;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;

        #endregion
        
        public TfsAssociateTaskControl()
        {
            // InitializeComponent must run first because InitializeColumnEditors stores the
            // repository items it creates. InitializeColumns must also run before the two maps are
            // built, since its ids are their keys.
            InitializeComponent();
            // ReSharper disable LocalizableElement
            this.InitializeColumns();
            this.InitializeColumnCaptions();
            this.InitializeColumnEditors();
            this.InitializeMenu();
        }

        #region Properties

        public TfsAssociatedTasksViewModel ViewModel
        {
            get { return this.fViewModel; }
            set
            {
                // Assigning the same view model again does nothing, so the columns are not set up
                // a second time.
                if (this.ViewModel == value)
                    return;
                this.fViewModel = value;
                this.gcTasks.DataSource = this.fViewModel.Tasks;
                // The grid's columns come from the bound data, so captions and editors can only be
                // applied after the data source is set.
                this.ApplyColumnsToView();
            }
        }

        /// <summary>
        /// Each id is a property name of TfsAssociatedTaskViewModel, so it matches the FieldName of
        /// the column generated for that property.
        /// </summary>
        private string ProjectColumnId { get; set; }

        private string QueryColumnId { get; set; }

        private string TaskColumnId { get; set; }

        private string AssociationColumnId { get; set; }

        #endregion
        
        #region EventHandling Methods
        private void riProject_QueryPopUp(object sender, CancelEventArgs e)
        {
            ComboBoxEdit item = (ComboBoxEdit)sender;
            // The list is cleared and refilled on every open, so it always reflects the view
            // model's current state.
            item.Properties.Items.Clear();
            item.Properties.Items.AddRange(this.ViewModel.GetAvailableProjects());
        }

        private void riQuery_QueryPopUp(object sender, CancelEventArgs e)
        {
            // The focused row's project filters the available queries. The cast expects a string
            // or null in that cell.
            string project = (string)this.gvTasks.GetFocusedRowCellValue(this.ProjectColumnId);
            ComboBoxEdit item = (ComboBoxEdit)sender;
            item.Properties.Items.Clear();
            item.Properties.Items.AddRange(this.ViewModel.GetAvailableQueries(project));
        }

        private void riTask_QueryPopUp(object sender, CancelEventArgs e)
        {
            string project = (string)this.gvTasks.GetFocusedRowCellValue(this.ProjectColumnId);
            // Tasks depend on both earlier cells of the row. Note that the call takes the query
            // first and the project second.
            string query = (string)this.gvTasks.GetFocusedRowCellValue(this.QueryColumnId);
            ComboBoxEdit item = (ComboBoxEdit)sender;
            item.Properties.Items.Clear();
            item.Properties.Items.AddRange(this.ViewModel.GetAvailableTasks(query, project));
        }

        private void riAssociation_QueryPopUp(object sender, CancelEventArgs e)
        {
            ComboBoxEdit item = (ComboBoxEdit)sender;
            item.Properties.Items.Clear();
            item.Properties.Items.AddRange(this.ViewModel.GetAvailableAssociationTypes());
        }
        
        private void gvTasks_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // A row with no task is still incomplete. The new-item row is hidden so another row
            // can't be started, and changes are accepted only once a task is set.
            if (this.gvTasks.GetRowCellValue(e.RowHandle, this.TaskColumnId) == null)
                this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
            else
            {
                this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;    
                this.ViewModel.AcceptChanges();    
            }
        }

        private void gvTasks_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // A right-click outside any row shows no menu at all.
            if (!e.HitInfo.InRow)
            {
                e.Allow = false;
                return;
            }
            (sender as GridView).FocusedRowHandle = e.HitInfo.RowHandle;
            if ((sender as GridView).IsDataRow(e.HitInfo.RowHandle))
                e.Menu.Items.Add(this.miDeleteRow);
        }

        private void miDeleteRow_Click(object sender, EventArgs e)
        {
            // Deleting the last visible row brings back the new-item row, which CellValueChanged
            // may have hidden.
            if (this.gvTasks.IsLastVisibleRow)
                this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            this.gvTasks.DeleteRow(this.gvTasks.FocusedRowHandle);
            this.ViewModel.AcceptChanges();
        }

        private void gvTasks_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Delete on a data row goes through the same handler as the menu item.
            if (e.KeyData == (Keys.Control | Keys.Delete) && gvTasks.IsDataRow(gvTasks.FocusedRowHandle))
                miDeleteRow.GenerateClickEvent();
        }
        
        private void gvTasks_UpdateCurrentRowCanceled(object sender, EventArgs e)
        {
            // Cancelling a row edit brings back the new-item row that an incomplete row may have
            // hidden.
            this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        }

        
        #endregion

        private void ApplyColumnsToView()
        {
            this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            // ToArray takes a snapshot of the visible columns before they are changed. Columns
            // whose field name is not in the maps keep their own caption and editor.
            foreach (var col in gvTasks.VisibleColumns.Cast<GridColumn>().ToArray())
            {
                var id = col.FieldName;
                if (this.fColumnCaptions.ContainsKey(id))
                    col.Caption = this.fColumnCaptions[id];

                if (this.fColumnEditors.ContainsKey(id))
                    col.ColumnEdit = this.fColumnEditors[id];
                
                col.OptionsColumn.AllowShowHide = false;
                col.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
                col.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                col.MinWidth = 0;
                // Width is reset to zero and MinWidth is then set to the best-fit width, so no
                // column can shrink below its content.
                col.Width = 0;
                col.MinWidth = col.GetBestWidth();

                // The association column is fixed at its best-fit width because its maximum equals
                // its minimum.
                if (id == this.AssociationColumnId)
                    col.MaxWidth = col.MinWidth;
            }
        }

        private void InitializeColumns()
        {
            // This instance exists only so nameof can take the property names.
            var vm = new TfsAssociatedTaskViewModel();
            // initialize column Ids
            this.ProjectColumnId = nameof(vm.Project);
            this.QueryColumnId = nameof(vm.Query);
            this.TaskColumnId = nameof(vm.TaskString);
            this.AssociationColumnId = nameof(vm.AssociationTypeString);
        }

        private void InitializeColumnCaptions()
        {
            this.fColumnCaptions = new Dictionary<string, string>();
            this.fColumnCaptions.Add(this.ProjectColumnId, SourceControlSR.TfsAssociateTaskControl_ColumnProjectGridColumnName);
            this.fColumnCaptions.Add(this.QueryColumnId, SourceControlSR.TfsAssociateTaskControl_ColumnQueryGridColumnName);
            this.fColumnCaptions.Add(this.TaskColumnId, SourceControlSR.TfsAssociateTaskControl_ColumnTaskGridColumnName);
            this.fColumnCaptions.Add(this.AssociationColumnId, SourceControlSR.TfsAssociateTaskControl_ColumnAssociationGridColumnName);
        }

        private void InitializeColumnEditors()
        {
            this.fColumnEditors = new Dictionary<string, RepositoryItem>();
            this.fColumnEditors.Add(this.ProjectColumnId, this.riProject);
            this.fColumnEditors.Add(this.QueryColumnId, this.riQuery);
            this.fColumnEditors.Add(this.TaskColumnId, this.riTask);
            this.fColumnEditors.Add(this.AssociationColumnId, this.riAssociation);
        }

        private void InitializeMenu()
        {
            this.miDeleteRow = new DXMenuItem();
            this.miDeleteRow.Caption = SourceControlSR.TfsAssociateTaskControl_DeleteRowMenuItem_Caption;
            // The shortcut is only displayed on the menu item. The key itself is handled in
            // gvTasks_KeyDown.
            this.miDeleteRow.Shortcut = Shortcut.CtrlDel;
            this.miDeleteRow.Click += new EventHandler(miDeleteRow_Click);
        }

        public void CloseUp()
        {
            // Commits the value of any open cell editor to the bound row.
            this.gvTasks.PostEditor();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-built layout: the grid fills the control and the bar manager supplies its
        /// menus. The task editor, unlike the other three, keeps text entry enabled with a numeric
        /// edit format, so a task can be typed as well as picked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gcTasks = new DevExpress.XtraGrid.GridControl();
            this.gvTasks = new TfsAssociateTaskGridView();
            this.barManager = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.riProject = new RepositoryItemComboBox();
            this.riQuery = new RepositoryItemComboBox();
            this.riTask = new RepositoryItemComboBox();
            this.riAssociation = new RepositoryItemComboBox();
            ((ISupportInitialize)(this.gcTasks)).BeginInit();
            this.gcTasks.SuspendLayout();
            ((ISupportInitialize)(this.gvTasks)).BeginInit();
            ((ISupportInitialize)(this.barManager)).BeginInit();
            ((ISupportInitialize)(this.riProject)).BeginInit();
            ((ISupportInitialize)(this.riQuery)).BeginInit();
            ((ISupportInitialize)(this.riTask)).BeginInit();
            ((ISupportInitialize)(this.riAssociation)).BeginInit();
            this.SuspendLayout();
            // 
            // gcTasks
            // 
            this.gcTasks.Dock = DockStyle.Fill;
            this.gcTasks.Location = new System.Drawing.Point(0, 0);
            this.gcTasks.MainView = this.gvTasks;
            this.gcTasks.Margin = new Padding(0);
            this.gcTasks.MenuManager = this.barManager;
            this.gcTasks.Name = "gcTasks";
            this.gcTasks.RepositoryItems.AddRange(new RepositoryItem[] {
                this.riProject,
                this.riQuery,
                this.riTask,
                this.riAssociation});
            this.gcTasks.Size = new System.Drawing.Size(508, 301);
            this.gcTasks.TabIndex = 0;
            this.gcTasks.ViewCollection.AddRange(new BaseView[] {
                this.gvTasks});
            // 
            // gvTasks
            // 
            this.gvTasks.GridControl = this.gcTasks;
            this.gvTasks.Name = "gvTasks";
            this.gvTasks.OptionsCustomization.AllowColumnMoving = false;
            this.gvTasks.OptionsCustomization.AllowFilter = false;
            this.gvTasks.OptionsCustomization.AllowGroup = false;
            this.gvTasks.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvTasks.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvTasks.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            this.gvTasks.OptionsView.ShowGroupPanel = false;
            this.gvTasks.PopupMenuShowing += new PopupMenuShowingEventHandler(this.gvTasks_PopupMenuShowing);
            this.gvTasks.CellValueChanged += new CellValueChangedEventHandler(this.gvTasks_CellValueChanged);
            this.gvTasks.KeyDown += new KeyEventHandler(this.gvTasks_KeyDown);
            this.gvTasks.UpdateCurrentRowCanceled += new EventHandler(this.gvTasks_UpdateCurrentRowCanceled);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this.gcTasks;
            this.barManager.MaxItemId = 0;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(508, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 301);
            this.barDockControlBottom.Size = new System.Drawing.Size(508, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 301);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(508, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 301);
            // 
            // riProject
            // 
            this.riProject.AutoHeight = false;
            this.riProject.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riProject.Name = "riProject";
            this.riProject.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riProject.QueryPopUp += new CancelEventHandler(this.riProject_QueryPopUp);
            // 
            // riQuery
            // 
            this.riQuery.AutoHeight = false;
            this.riQuery.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riQuery.Name = "riQuery";
            this.riQuery.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riQuery.QueryPopUp += new CancelEventHandler(this.riQuery_QueryPopUp);
            // 
            // riTask
            // 
            this.riTask.AutoHeight = false;
            this.riTask.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riTask.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.riTask.Name = "riTask";
            this.riTask.QueryPopUp += new CancelEventHandler(this.riTask_QueryPopUp);
            // 
            // riAssociation
            // 
            this.riAssociation.AutoHeight = false;
            this.riAssociation.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riAssociation.Name = "riAssociation";
            this.riAssociation.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riAssociation.QueryPopUp += new CancelEventHandler(this.riAssociation_QueryPopUp);
            // 
            // TfsAssociateTaskControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gcTasks);
            this.Margin = new Padding(0);
            this.Name = "TfsAssociateTaskControl";
            this.Size = new System.Drawing.Size(508, 301);
            ((ISupportInitialize)(this.gcTasks)).EndInit();
            this.gcTasks.ResumeLayout(false);
            ((ISupportInitialize)(this.gvTasks)).EndInit();
            ((ISupportInitialize)(this.barManager)).EndInit();
            ((ISupportInitialize)(this.riProject)).EndInit();
            ((ISupportInitialize)(this.riQuery)).EndInit();
            ((ISupportInitialize)(this.riTask)).EndInit();
            ((ISupportInitialize)(this.riAssociation)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
