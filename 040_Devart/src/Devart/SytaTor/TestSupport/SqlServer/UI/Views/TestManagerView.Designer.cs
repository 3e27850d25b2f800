namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
    partial class TestManagerView
    {
        private System.ComponentModel.IContainer components;

#region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            this.toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            this.toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.toolBar = new DevExpress.XtraBars.Bar();
            this.btRunCheckedTests = new DevExpress.XtraBars.BarButtonItem();
            this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.btAddTest = new DevExpress.XtraBars.BarButtonItem();
            this.btDeleteTest = new DevExpress.XtraBars.BarButtonItem();
            this.btDeleteTestClass = new DevExpress.XtraBars.BarButtonItem();
            this.cbConnectionList = new DevExpress.XtraBars.BarEditItem();
            this.riConnectionList = new Devart.SytaTor.Controls.RepositoryItemConnectionComboBox();
            this.BarAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.btSelectAll = new DevExpress.XtraBars.BarButtonItem();
            this.btOpenTest = new DevExpress.XtraBars.BarButtonItem();
            this.btRenameClass = new DevExpress.XtraBars.BarButtonItem();
            this.btRunClass = new DevExpress.XtraBars.BarButtonItem();
            this.btRunDatabase = new DevExpress.XtraBars.BarButtonItem();
            this.btRunSelected = new DevExpress.XtraBars.BarButtonItem();
            this.btUninstallFramework = new DevExpress.XtraBars.BarButtonItem();
            this.tlClasses = new Devart.Shell.Controls.CustomTreeList();
            this.mainTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.riTextEdit = new NameEditRepositoryItem();
            this.ToolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.splitter = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridControl = new Devart.Shell.Controls.CustomGridControl();
            this.gvMainView = new Devart.Shell.Controls.CheckColumnGridView();
            this.gridColumnCheck = new DevExpress.XtraGrid.Columns.GridColumn();
            this.riCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnClass = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.testClassMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.testDatabaseMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riConnectionList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarAndDockingController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlClasses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter)).BeginInit();
            this.splitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testClassMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testDatabaseMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
            this.barManager.Controller = this.BarAndDockingController;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRunCheckedTests,
            this.btRefresh,
            this.btAddTest,
            this.btDeleteTest,
            this.btDeleteTestClass,
            this.btSelectAll,
            this.btOpenTest,
            this.btRenameClass,
            this.btRunClass,
            this.btRunDatabase,
            this.btRunSelected,
            this.btUninstallFramework,
            this.cbConnectionList});
            this.barManager.MaxItemId = 1;
            this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riConnectionList});
            // 
            // toolBar
            // 
            this.toolBar.BarName = "toolBar";
            this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.toolBar.DockCol = 0;
            this.toolBar.DockRow = 0;
            this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunCheckedTests),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.btAddTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDeleteTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDeleteTestClass),
            new DevExpress.XtraBars.LinkPersistInfo(this.cbConnectionList)});
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
            this.toolBar.OptionsBar.DisableClose = true;
            this.toolBar.OptionsBar.DisableCustomization = true;
            this.toolBar.OptionsBar.DrawDragBorder = false;
            this.toolBar.OptionsBar.UseWholeRow = true;
            this.toolBar.Text = "toolBar";
            // 
            // btRunCheckedTests
            // 
            this.btRunCheckedTests.Caption = "&Run Checked Test(s)";
            this.btRunCheckedTests.Enabled = false;
            this.btRunCheckedTests.Hint = "Run Checked Tests (Ctrl + R)";
            this.btRunCheckedTests.Id = 1;
            this.btRunCheckedTests.Name = "btRunCheckedTests";
            this.btRunCheckedTests.ShortcutKeyDisplayString = "Ctrl+R";
            superToolTip1.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            this.toolTipTitleItem1.Text = "Run Checked Tests (Ctrl + R)";
            superToolTip1.Items.Add(this.toolTipTitleItem1);
            this.btRunCheckedTests.SuperTip = superToolTip1;
            this.btRunCheckedTests.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunChecked_ItemClick);
            // 
            // btRefresh
            // 
            this.btRefresh.Caption = "R&efresh";
            this.btRefresh.Hint = "Refresh (F5)";
            this.btRefresh.Id = 2;
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.ShortcutKeyDisplayString = "F5";
            this.toolTipTitleItem2.Text = "Refresh (F5)";
            superToolTip2.Items.Add(this.toolTipTitleItem2);
            this.btRefresh.SuperTip = superToolTip2;
            this.btRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRefresh_ItemClick);
            // 
            // btAddTest
            // 
            this.btAddTest.Caption = "&Add New Test...";
            this.btAddTest.Hint = "Add New Test...";
            this.btAddTest.Id = 3;
            this.btAddTest.Name = "btAddTest";
            this.btAddTest.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btAddTest_ItemClick);
            // 
            // btDeleteTest
            // 
            this.btDeleteTest.Caption = "&Delete Test";
            this.btDeleteTest.Enabled = false;
            this.btDeleteTest.Hint = "Delete Test";
            this.btDeleteTest.Id = 4;
            this.btDeleteTest.Name = "btDeleteTest";
            this.btDeleteTest.ShortcutKeyDisplayString = "Delete";
            this.btDeleteTest.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDeleteTests_ItemClick);
            // 
            // btDeleteTestClass
            // 
            this.btDeleteTestClass.Caption = "Delete Test &Class";
            this.btDeleteTestClass.Enabled = false;
            this.btDeleteTestClass.Hint = "Delete Test Class";
            this.btDeleteTestClass.Id = 5;
            this.btDeleteTestClass.Name = "btDeleteTestClass";
            this.btDeleteTestClass.ShortcutKeyDisplayString = "Delete";
            this.btDeleteTestClass.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDeleteTestClass_ItemClick);
            // 
            // cbConnectionList
            // 
            this.cbConnectionList.Edit = this.riConnectionList;
            this.cbConnectionList.Id = 0;
            this.cbConnectionList.Name = "cbConnectionList";
            this.cbConnectionList.Width = 200;
            this.cbConnectionList.EditValueChanged += new System.EventHandler(this.riConnectionText_EditValueChanged);
            this.cbConnectionList.ShowingEditor += new DevExpress.XtraBars.ItemCancelEventHandler(this.riConnectionList_ShowingEditor);
            // 
            // riConnectionList
            // 
            this.riConnectionList.ActiveItem = null;
            this.riConnectionList.AutoHeight = false;
            this.riConnectionList.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Down)});
            this.riConnectionList.DropDownRows = 25;
            this.riConnectionList.DynamicPopupWidth = true;
            this.riConnectionList.Initialized = false;
            this.riConnectionList.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Manage...>", "<Manage...>", -1)});
            this.riConnectionList.Name = "riConnectionList";
            this.riConnectionList.NullValuePrompt = "Choose a connection";
            this.riConnectionList.NullValuePromptShowForEmptyValue = true;
            this.riConnectionList.Provider = new System.Guid("00000000-0000-0000-0000-000000000000");
            // 
            // BarAndDockingController
            // 
            this.BarAndDockingController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            this.BarAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Margin = new System.Windows.Forms.Padding(2);
            this.barDockControlTop.Size = new System.Drawing.Size(667, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 356);
            this.barDockControlBottom.Margin = new System.Windows.Forms.Padding(2);
            this.barDockControlBottom.Size = new System.Drawing.Size(667, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
            this.barDockControlLeft.Margin = new System.Windows.Forms.Padding(2);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 327);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(667, 29);
            this.barDockControlRight.Margin = new System.Windows.Forms.Padding(2);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 327);
            // 
            // btSelectAll
            // 
            this.btSelectAll.Caption = "&Select All";
            this.btSelectAll.Id = 6;
            this.btSelectAll.Name = "btSelectAll";
            this.btSelectAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btSelectAll_ItemClick);
            // 
            // btOpenTest
            // 
            this.btOpenTest.Caption = "O&pen Test";
            this.btOpenTest.Id = 7;
            this.btOpenTest.Name = "btOpenTest";
            this.btOpenTest.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btSelectTest_ItemClick);
            // 
            // btRenameClass
            // 
            this.btRenameClass.Caption = "&Rename Test Class";
            this.btRenameClass.Id = 10;
            this.btRenameClass.Name = "btRenameClass";
            this.btRenameClass.ShortcutKeyDisplayString = "F2";
            this.btRenameClass.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRenameClass_ItemClick);
            // 
            // btRunClass
            // 
            this.btRunClass.Caption = "Run &All Tests";
            this.btRunClass.Id = 8;
            this.btRunClass.Name = "btRunClass";
            this.btRunClass.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunClass_ItemClick);
            // 
            // btRunDatabase
            // 
            this.btRunDatabase.Caption = "Run &All Tests";
            this.btRunDatabase.Id = 9;
            this.btRunDatabase.Name = "btRunDatabase";
            this.btRunDatabase.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunDatabase_ItemClick);
            // 
            // btRunSelected
            // 
            this.btRunSelected.Caption = "Run &Selected Test(s)";
            this.btRunSelected.Id = 10;
            this.btRunSelected.Name = "btRunSelected";
            this.btRunSelected.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunSelected_ItemClick);
            // 
            // btUninstallFramework
            // 
            this.btUninstallFramework.Caption = "&Uninstall Test Framework...";
            this.btUninstallFramework.Id = 11;
            this.btUninstallFramework.Name = "btUninstallFramework";
            this.btUninstallFramework.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btUninstallFramework_ItemClick);
            // 
            // tlClasses
            // 
            this.tlClasses.Appearance.FocusedCell.Options.UseBackColor = true;
            this.tlClasses.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tlClasses.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.mainTreeListColumn});
            this.tlClasses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlClasses.Location = new System.Drawing.Point(0, 0);
            this.tlClasses.Margin = new System.Windows.Forms.Padding(2);
            this.tlClasses.Name = "tlClasses";
            this.tlClasses.OptionsBehavior.ImmediateEditor = false;
            this.tlClasses.OptionsBehavior.MoveOnEdit = false;
            this.tlClasses.OptionsFind.FindMode = DevExpress.XtraTreeList.FindMode.Always;
            this.tlClasses.OptionsLayout.AddNewColumns = false;
            this.tlClasses.OptionsMenu.EnableColumnMenu = false;
            this.tlClasses.OptionsMenu.EnableFooterMenu = false;
            this.tlClasses.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlClasses.OptionsView.ShowCheckBoxes = true;
            this.tlClasses.OptionsView.ShowColumns = false;
            this.tlClasses.OptionsView.ShowHorzLines = false;
            this.tlClasses.OptionsView.ShowIndicator = false;
            this.tlClasses.OptionsView.ShowVertLines = false;
            this.tlClasses.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTextEdit});
            this.tlClasses.Size = new System.Drawing.Size(200, 327);
            this.tlClasses.TabIndex = 0;
            this.tlClasses.ToolTipController = this.ToolTipController;
            this.tlClasses.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            this.tlClasses.CreateCustomNode += new DevExpress.XtraTreeList.CreateCustomNodeEventHandler(this.tlClasses_CreateCustomNode);
            this.tlClasses.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.tlClasses_GetNodeDisplayValue);
            this.tlClasses.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.tlClasses_BeforeExpand);
            this.tlClasses.AfterCollapse += new DevExpress.XtraTreeList.NodeEventHandler(this.tlClasses_AfterCollapse);
            this.tlClasses.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tlClasses_AfterFocusNode);
            this.tlClasses.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tlClasses_AfterCheckNode);
            this.tlClasses.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.riConnectionText_ValidateEditValue);
            this.tlClasses.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.tlClasses_ShowingEditor);
            this.tlClasses.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TestManagerView_KeyDown);
            this.tlClasses.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tlClasses_MouseClick);
            this.tlClasses.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlClasses_MouseDown);
            // 
            // mainTreeListColumn
            // 
            this.mainTreeListColumn.ColumnEdit = this.riTextEdit;
            this.mainTreeListColumn.MinWidth = 32;
            this.mainTreeListColumn.Name = "mainTreeListColumn";
            this.mainTreeListColumn.OptionsColumn.AllowMove = false;
            this.mainTreeListColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.mainTreeListColumn.OptionsColumn.AllowSort = false;
            this.mainTreeListColumn.OptionsFilter.AllowAutoFilter = false;
            this.mainTreeListColumn.OptionsFilter.AllowFilter = false;
            this.mainTreeListColumn.Visible = true;
            this.mainTreeListColumn.VisibleIndex = 0;
            this.mainTreeListColumn.Width = 294;
            // 
            // riTextEdit
            // 
            this.riTextEdit.Name = "riTextEdit";
            // 
            // ToolTipController
            // 
            this.ToolTipController.AutoPopDelay = 10000;
            this.ToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.ToolTipController_GetActiveObjectInfo);
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitter.Location = new System.Drawing.Point(0, 29);
            this.splitter.Margin = new System.Windows.Forms.Padding(2);
            this.splitter.Name = "splitter";
            this.splitter.Panel1.Controls.Add(this.tlClasses);
            this.splitter.Panel2.Controls.Add(this.gridControl);
            this.splitter.Size = new System.Drawing.Size(667, 327);
            this.splitter.SplitterPosition = 200;
            this.splitter.TabIndex = 9;
            // 
            // gridControl
            // 
            this.gridControl.CurrentPageOffset = 0;
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.EditImmediatelly = false;
            this.gridControl.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(2);
            this.gridControl.Location = new System.Drawing.Point(0, 0);
            this.gridControl.MainView = this.gvMainView;
            this.gridControl.Margin = new System.Windows.Forms.Padding(0);
            this.gridControl.MenuManager = this.barManager;
            this.gridControl.Name = "gridControl";
            this.gridControl.PopupMenu = this.gridMenu;
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riCheckEdit});
            this.gridControl.Size = new System.Drawing.Size(462, 327);
            this.gridControl.TabIndex = 0;
            this.gridControl.UseDisabledStatePainter = false;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvMainView});
            this.gridControl.GotFocus += new System.EventHandler(this.TestManagerView_GotFocus);
            this.gridControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TestManagerView_KeyDown);
            this.gridControl.LostFocus += new System.EventHandler(this.TestManagerView_GotFocus);
            // 
            // gvMainView
            // 
            this.gvMainView.AllowEditorNullInput = false;
            this.gvMainView.AllowReorderingDuringCustomization = false;
            this.gvMainView.AlwaysShowHint = true;
            this.gvMainView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gvMainView.BestFitMaxColumnsCount = ((ushort)(0));
            this.gvMainView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnCheck,
            this.gridColumnName,
            this.gridColumnClass});
            this.gvMainView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            this.gvMainView.DoubleClickSupressesClick = false;
            this.gvMainView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gvMainView.GridControl = this.gridControl;
            this.gvMainView.KeepSelection = false;
            this.gvMainView.Name = "gvMainView";
            this.gvMainView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvMainView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.gvMainView.OptionsBehavior.FocusLeaveOnTab = true;
            this.gvMainView.OptionsMenu.EnableColumnMenu = false;
            this.gvMainView.OptionsNavigation.UseTabKey = false;
            this.gvMainView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvMainView.OptionsSelection.MultiSelect = true;
            this.gvMainView.OptionsView.ShowGroupPanel = false;
            this.gvMainView.OptionsView.ShowIndicator = false;
            this.gvMainView.SimulateMultiCheck = true;
            this.gvMainView.UseGdiPlusPainter = false;
            this.gvMainView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gvMainView_SelectionChanged);
            this.gvMainView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvMainView_CellValueChanged);
            this.gvMainView.DoubleClick += new System.EventHandler(this.gvMainView_DoubleClick);
            // 
            // gridColumnCheck
            // 
            this.gridColumnCheck.ColumnEdit = this.riCheckEdit;
            this.gridColumnCheck.FieldName = "IsChecked";
            this.gridColumnCheck.MaxWidth = 20;
            this.gridColumnCheck.Name = "checkColumn";
            this.gridColumnCheck.OptionsColumn.AllowSize = false;
            this.gridColumnCheck.OptionsColumn.FixedWidth = true;
            this.gridColumnCheck.OptionsColumn.ShowCaption = false;
            this.gridColumnCheck.OptionsFilter.AllowAutoFilter = false;
            this.gridColumnCheck.OptionsFilter.AllowFilter = false;
            this.gridColumnCheck.Visible = true;
            this.gridColumnCheck.VisibleIndex = 0;
            this.gridColumnCheck.Width = 20;
            // 
            // riCheckEdit
            // 
            this.riCheckEdit.AutoWidth = true;
            this.riCheckEdit.Caption = "Check";
            this.riCheckEdit.Name = "riCheckEdit";
            this.riCheckEdit.CheckedChanged += new System.EventHandler(this.riCheckEdit_CheckedChanged);
            // 
            // gridColumnName
            // 
            this.gridColumnName.Caption = "Test Name";
            this.gridColumnName.FieldName = "Name";
            this.gridColumnName.Name = "nameColumn";
            this.gridColumnName.OptionsColumn.AllowEdit = false;
            this.gridColumnName.OptionsColumn.ReadOnly = true;
            this.gridColumnName.OptionsFilter.AllowAutoFilter = false;
            this.gridColumnName.OptionsFilter.AllowFilter = false;
            this.gridColumnName.Visible = true;
            this.gridColumnName.VisibleIndex = 1;
            this.gridColumnName.Width = 342;
            // 
            // gridColumnClass
            // 
            this.gridColumnClass.Caption = "Class Name";
            this.gridColumnClass.FieldName = "Class";
            this.gridColumnClass.Name = "classNameColumn";
            this.gridColumnClass.OptionsColumn.AllowEdit = false;
            this.gridColumnClass.OptionsColumn.ReadOnly = true;
            this.gridColumnClass.OptionsFilter.AllowAutoFilter = false;
            this.gridColumnClass.OptionsFilter.AllowFilter = false;
            this.gridColumnClass.Visible = true;
            this.gridColumnClass.VisibleIndex = 2;
            // 
            // gridMenu
            // 
            this.gridMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btAddTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunCheckedTests),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunSelected),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDeleteTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btOpenTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btSelectAll)});
            this.gridMenu.Manager = this.barManager;
            this.gridMenu.Name = "gridMenu";
            this.gridMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.gridMenu_BeforePopup);
            // 
            // testClassMenu
            // 
            this.testClassMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btAddTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunClass),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDeleteTestClass),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRenameClass)});
            this.testClassMenu.Manager = this.barManager;
            this.testClassMenu.Name = "testClassMenu";
            // 
            // testDatabaseMenu
            // 
            this.testDatabaseMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunDatabase),
            new DevExpress.XtraBars.LinkPersistInfo(this.btAddTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btUninstallFramework)});
            this.testDatabaseMenu.Manager = this.barManager;
            this.testDatabaseMenu.Name = "testDatabaseMenu";
            // 
            // TestManagerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TestManagerView";
            this.Size = new System.Drawing.Size(667, 356);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riConnectionList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarAndDockingController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlClasses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitter)).EndInit();
            this.splitter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testClassMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testDatabaseMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private void InitializeView()
        {
            this.btRunCheckedTests.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRunCheckedTests_Caption;
            this.btRefresh.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRefresh_Caption;
            this.btAddTest.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btAddTest_Caption;
            this.btAddTest.Hint = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btAddTest_Hint;
            this.btDeleteTest.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btDeleteTest_Caption;
            this.btDeleteTest.Hint = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btDeleteTest_Hint;
            this.riCheckEdit.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_riCheckEdit_Caption;
            this.gridColumnName.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_nameColumn_Caption;
            this.btDeleteTestClass.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btDeleteTestClass_Caption;
            this.btDeleteTestClass.Hint = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btDeleteTestClass_Hint;
            this.btSelectAll.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btSelectAll_Caption;
            this.btOpenTest.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btOpenTest_Caption;
            this.btRunClass.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRunClass_Caption;
            this.btRunDatabase.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRunDatabase_Caption;
            this.btRenameClass.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRenameClass_Caption;
            this.btUninstallFramework.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btUninstallFramework_Caption;
            this.btRunSelected.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRunSelected_Caption;
            this.toolBar.Text = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_toolBar_Text;
            this.gridColumnClass.Caption = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_classNameColumn_Caption;
            this.toolTipTitleItem1.Text = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_toolTipTitleItem1_Text;
            this.toolTipTitleItem2.Text = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_toolTipTitleItem2_Text;
            this.btRunCheckedTests.Hint = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRunCheckedTests_Hint;
            this.btRefresh.Hint = Devart.SytaTor.SqlServer.TestSupportRes.TestManagerView_btRefresh_Hint;
        }
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarAndDockingController BarAndDockingController;
        private DevExpress.XtraBars.Bar toolBar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem btRunCheckedTests;
        private DevExpress.XtraBars.BarButtonItem btRefresh;
        private DevExpress.XtraBars.BarButtonItem btAddTest;
        private DevExpress.XtraBars.BarButtonItem btDeleteTest;
        private DevExpress.XtraBars.BarButtonItem btDeleteTestClass;
        private DevExpress.XtraBars.BarButtonItem btSelectAll;
        private DevExpress.XtraBars.BarButtonItem btOpenTest;
        private DevExpress.XtraBars.BarButtonItem btRenameClass;
        private DevExpress.XtraBars.BarButtonItem btRunClass;
        private DevExpress.XtraBars.BarButtonItem btRunDatabase;
        private DevExpress.XtraBars.BarButtonItem btRunSelected;
        private DevExpress.XtraBars.BarButtonItem btUninstallFramework;
        private DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1;
        private DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2;
        private Devart.Shell.Controls.CustomTreeList tlClasses;
        private DevExpress.XtraEditors.SplitContainerControl splitter;
        private Devart.Shell.Controls.CustomGridControl gridControl;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCheck;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnName;
        private DevExpress.XtraBars.PopupMenu gridMenu;
        private DevExpress.XtraBars.PopupMenu testClassMenu;
        private DevExpress.XtraBars.PopupMenu testDatabaseMenu;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEdit;
        private Devart.Shell.Controls.CheckColumnGridView gvMainView;
        private DevExpress.XtraBars.BarEditItem cbConnectionList;
        private Devart.SytaTor.Controls.RepositoryItemConnectionComboBox riConnectionList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn mainTreeListColumn;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnClass;
        private DevExpress.Utils.ToolTipController ToolTipController;
        private NameEditRepositoryItem riTextEdit;
    }
}
