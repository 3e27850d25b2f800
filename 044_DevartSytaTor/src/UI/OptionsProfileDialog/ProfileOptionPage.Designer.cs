#region Using Directives

using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using Devart.Shell.Controls;

#endregion
namespace Devart.SytaTor.UI.OptionsProfileDialog
{
  partial class ProfileOptionPage
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components;
    private MVVMContext profilesMvvmContext;
    private TableLayoutPanel tlpMainPanel;
    private LabelControl lbWarning;
    private CustomGridControl gcProfiles;
    private CustomGridView gvProfiles;
    private GridColumn colName;
    private GridColumn colFilePath;
    private GridColumn colType;
    private SimpleButton btNew;
    private SimpleButton btAdd;
    private SimpleButton btEdit;
    private SimpleButton btActivate;
    private BarManager barManager1;
    private PopupMenu popupMenu;
    private BarButtonItem miOpen;
    private BarButtonItem miNew;
    private BarButtonItem miAdd;
    private BarButtonItem miActivate;
    private BarButtonItem miRename;
    private BarButtonItem miResetToDefaults;
    private BarButtonItem miCopyFilePath;
    private BarButtonItem miShowInFolder;
    private BarButtonItem miDelete;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.profilesMvvmContext = new DevExpress.Utils.MVVM.MVVMContext(this.components);
      this.tlpMainPanel = new System.Windows.Forms.TableLayoutPanel();
      this.gcProfiles = new Devart.Shell.Controls.CustomGridControl();
      this.gvProfiles = new Devart.Shell.Controls.CustomGridView();
      this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
      this.miOpen = new DevExpress.XtraBars.BarButtonItem();
      this.miNew = new DevExpress.XtraBars.BarButtonItem();
      this.miAdd = new DevExpress.XtraBars.BarButtonItem();
      this.miActivate = new DevExpress.XtraBars.BarButtonItem();
      this.miRename = new DevExpress.XtraBars.BarButtonItem();
      this.miResetToDefaults = new DevExpress.XtraBars.BarButtonItem();
      this.miShowInFolder = new DevExpress.XtraBars.BarButtonItem();
      this.miCopyFilePath = new DevExpress.XtraBars.BarButtonItem();
      this.miDelete = new DevExpress.XtraBars.BarButtonItem();
      this.lbWarning = new DevExpress.XtraEditors.LabelControl();
      this.btNew = new DevExpress.XtraEditors.SimpleButton();
      this.btAdd = new DevExpress.XtraEditors.SimpleButton();
      this.btEdit = new DevExpress.XtraEditors.SimpleButton();
      this.btActivate = new DevExpress.XtraEditors.SimpleButton();
      this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
      this.colFilePath = new DevExpress.XtraGrid.Columns.GridColumn();
      this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
      this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.profilesMvvmContext)).BeginInit();
      this.tlpMainPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gcProfiles)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvProfiles)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
      this.SuspendLayout();
      // 
      // profilesMvvmContext
      // 
      this.profilesMvvmContext.ContainerControl = this;
      // 
      // tlpMainPanel
      // 
      this.tlpMainPanel.ColumnCount = 4;
      this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tlpMainPanel.Controls.Add(this.gcProfiles, 0, 0);
      this.tlpMainPanel.Controls.Add(this.btNew, 0, 1);
      this.tlpMainPanel.Controls.Add(this.btAdd, 1, 1);
      this.tlpMainPanel.Controls.Add(this.btEdit, 2, 1);
      this.tlpMainPanel.Controls.Add(this.btActivate, 3, 1);
      this.tlpMainPanel.Controls.Add(this.lbWarning, 0, 2);
      this.tlpMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMainPanel.Location = new System.Drawing.Point(0, 0);
      this.tlpMainPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tlpMainPanel.Name = "tlpMainPanel";
      this.tlpMainPanel.RowCount = 3;
      this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMainPanel.Size = new System.Drawing.Size(471, 314);
      this.tlpMainPanel.TabIndex = 0;
      // 
      // gcProfiles
      // 
      this.gcProfiles.CurrentPageOffset = 0;
      this.tlpMainPanel.SetColumnSpan(this.gcProfiles, 4);
      this.gcProfiles.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gcProfiles.EditImmediatelly = false;
      this.gcProfiles.Location = new System.Drawing.Point(0, 0);
      this.gcProfiles.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
      this.gcProfiles.MainView = this.gvProfiles;
      this.gcProfiles.Margin = new System.Windows.Forms.Padding(0);
      this.gcProfiles.MenuManager = this.barManager1;
      this.gcProfiles.Name = "gcProfiles";
      this.gcProfiles.PopupMenu = null;
      this.gcProfiles.Size = new System.Drawing.Size(471, 283);
      this.gcProfiles.TabIndex = 0;
      this.gcProfiles.UseDisabledStatePainter = false;
      this.gcProfiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvProfiles});
      // 
      // gvProfiles
      // 
      this.gvProfiles.AllowEditorNullInput = false;
      this.gvProfiles.AllowReorderingDuringCustomization = false;
      this.gvProfiles.AlwaysShowHint = true;
      this.gvProfiles.BestFitMaxColumnsCount = 0;
      this.gvProfiles.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
      this.gvProfiles.DoubleClickSupressesClick = false;
      this.gvProfiles.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.gvProfiles.GridControl = this.gcProfiles;
      this.gvProfiles.KeepSelection = false;
      this.gvProfiles.Name = "gvProfiles";
      this.gvProfiles.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvProfiles.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvProfiles.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
      this.gvProfiles.OptionsCustomization.AllowColumnMoving = false;
      this.gvProfiles.OptionsCustomization.AllowFilter = false;
      this.gvProfiles.OptionsCustomization.AllowGroup = false;
      this.gvProfiles.OptionsCustomization.AllowQuickHideColumns = false;
      this.gvProfiles.OptionsFilter.AllowColumnMRUFilterList = false;
      this.gvProfiles.OptionsFilter.AllowFilterEditor = false;
      this.gvProfiles.OptionsFilter.AllowMRUFilterList = false;
      this.gvProfiles.OptionsMenu.EnableFooterMenu = false;
      this.gvProfiles.OptionsMenu.EnableGroupPanelMenu = false;
      this.gvProfiles.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
      this.gvProfiles.OptionsMenu.ShowGroupSortSummaryItems = false;
      this.gvProfiles.OptionsNavigation.AutoMoveRowFocus = false;
      this.gvProfiles.OptionsNavigation.UseOfficePageNavigation = false;
      this.gvProfiles.OptionsNavigation.UseTabKey = false;
      this.gvProfiles.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gvProfiles.OptionsSelection.MultiSelect = false;
      this.gvProfiles.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gvProfiles.OptionsView.ShowGroupPanel = false;
      this.gvProfiles.OptionsView.ShowIndicator = false;
      this.gvProfiles.UseGdiPlusPainter = false;
      this.gvProfiles.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GvProfiles_CustomDrawCell);
      this.gvProfiles.CustomDrawGroupRow += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(this.GvProfiles_CustomDrawGroupRow);
      this.gvProfiles.RowClick += new DevExpress.XtraGrid.Views.Grid.RowClickEventHandler(this.GvProfiles_RowClick);
      this.gvProfiles.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gv_RowStyle);
      this.gvProfiles.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gv_PopupMenuShowing);
      this.gvProfiles.GroupRowCollapsing += new DevExpress.XtraGrid.Views.Base.RowAllowEventHandler(this.GvProfiles_GroupRowCollapsing);
      this.gvProfiles.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.GvProfiles_ShowingEditor);
      this.gvProfiles.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(this.GvProfiles_CustomRowFilter);
      this.gvProfiles.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.GvProfiles_ValidatingEditor);
      // 
      // barManager1
      // 
      this.barManager1.Form = this;
      this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.miOpen,
            this.miNew,
            this.miAdd,
            this.miActivate,
            this.miRename,
            this.miResetToDefaults,
            this.miShowInFolder,
            this.miCopyFilePath,
            this.miDelete});
      this.barManager1.MaxItemId = 9;
      this.barManager1.ShortcutItemClick += new DevExpress.XtraBars.ShortcutItemClickEventHandler(this.GlobalHotKey);
      // 
      // miOpen
      // 
      this.miOpen.Caption = "Open Selected...";
      this.miOpen.Id = 0;
      this.miOpen.Name = "miOpen";
      // 
      // miNew
      // 
      this.miNew.Caption = "Create New...";
      this.miNew.Id = 1;
      this.miNew.Name = "miNew";
      // 
      // miAdd
      // 
      this.miAdd.Caption = "Add Existing...";
      this.miAdd.Id = 2;
      this.miAdd.Name = "miAdd";
      // 
      // miActivate
      // 
      this.miActivate.Caption = "Set as Active";
      this.miActivate.Id = 3;
      this.miActivate.Name = "miActivate";
      // 
      // miRename
      // 
      this.miRename.Caption = "Rename";
      this.miRename.Id = 4;
      this.miRename.Name = "miRename";
      // 
      // miResetToDefaults
      // 
      this.miResetToDefaults.Caption = "Reset to Defaults";
      this.miResetToDefaults.Id = 5;
      this.miResetToDefaults.Name = "miResetToDefaults";
      // 
      // miShowInFolder
      // 
      this.miShowInFolder.Caption = "Show in Folder";
      this.miShowInFolder.Id = 6;
      this.miShowInFolder.Name = "miShowInFolder";
      // 
      // miCopyFilePath
      // 
      this.miCopyFilePath.Caption = "Copy File Path";
      this.miCopyFilePath.Id = 7;
      this.miCopyFilePath.Name = "miCopyFilePath";
      // 
      // miDelete
      // 
      this.miDelete.Caption = "Delete";
      this.miDelete.Id = 8;
      this.miDelete.Name = "miDelete";
      // 
      // lbWarning
      // 
      this.lbWarning.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lbWarning.Appearance.Options.UseImageAlign = true;
      this.lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.tlpMainPanel.SetColumnSpan(this.lbWarning, 4);
      this.lbWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
      this.lbWarning.Location = new System.Drawing.Point(16, 288);
      this.lbWarning.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbWarning.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbWarning.Name = "lbWarning";
      this.lbWarning.Size = new System.Drawing.Size(231, 26);
      this.lbWarning.TabIndex = 5;
      this.lbWarning.Text = "Settings have been changed. To save the changes, press the \'OK\' button.";
      this.lbWarning.Visible = false;
      // 
      // btNew
      // 
      this.btNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.btNew.Location = new System.Drawing.Point(0, 291);
      this.btNew.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
      this.btNew.Name = "btNew";
      this.btNew.Size = new System.Drawing.Size(113, 23);
      this.btNew.TabIndex = 1;
      this.btNew.Text = "Create &New...";
      // 
      // btAdd
      // 
      this.btAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.btAdd.Location = new System.Drawing.Point(121, 291);
      this.btAdd.Margin = new System.Windows.Forms.Padding(4, 8, 4, 0);
      this.btAdd.Name = "btAdd";
      this.btAdd.Size = new System.Drawing.Size(109, 23);
      this.btAdd.TabIndex = 2;
      this.btAdd.Text = "&Add Existing...";
      // 
      // btEdit
      // 
      this.btEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.btEdit.Location = new System.Drawing.Point(238, 291);
      this.btEdit.Margin = new System.Windows.Forms.Padding(4, 8, 4, 0);
      this.btEdit.Name = "btEdit";
      this.btEdit.Size = new System.Drawing.Size(109, 23);
      this.btEdit.TabIndex = 3;
      this.btEdit.Text = "&Open Selected...";
      // 
      // btActivate
      // 
      this.btActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.btActivate.Location = new System.Drawing.Point(355, 291);
      this.btActivate.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      this.btActivate.Name = "btActivate";
      this.btActivate.Size = new System.Drawing.Size(116, 23);
      this.btActivate.TabIndex = 4;
      this.btActivate.Text = "&Set as Active";
      // 
      // colName
      // 
      this.colName.Caption = "Name";
      this.colName.Name = "colName";
      this.colName.Visible = true;
      this.colName.VisibleIndex = 0;
      // 
      // colFilePath
      // 
      this.colFilePath.Caption = "File Path";
      this.colFilePath.Name = "colFilePath";
      this.colFilePath.Visible = true;
      this.colFilePath.VisibleIndex = 1;
      // 
      // colType
      // 
      this.colType.Caption = "Kind";
      this.colType.Name = "colType";
      this.colType.Visible = true;
      this.colType.VisibleIndex = 2;
      // 
      // popupMenu
      // 
      this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.miNew),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAdd),
            new DevExpress.XtraBars.LinkPersistInfo(this.miActivate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miRename),
            new DevExpress.XtraBars.LinkPersistInfo(this.miResetToDefaults),
            new DevExpress.XtraBars.LinkPersistInfo(this.miShowInFolder, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miCopyFilePath),
            new DevExpress.XtraBars.LinkPersistInfo(this.miDelete, true)});
      this.popupMenu.Manager = this.barManager1;
      this.popupMenu.Name = "popupMenu";
      // 
      // ProfileOptionPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tlpMainPanel);
      this.Name = "ProfileOptionPage";
      this.Size = new System.Drawing.Size(471, 314);
      ((System.ComponentModel.ISupportInitialize)(this.profilesMvvmContext)).EndInit();
      this.tlpMainPanel.ResumeLayout(false);
      this.tlpMainPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gcProfiles)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvProfiles)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
      this.ResumeLayout(false);

    }

    private void FixInitializeComponent()
    {
      this.btActivate.Text = UIRes.ProfileOptionPage_btActivate_Text;
      this.btAdd.Text = UIRes.ProfileOptionPage_btAdd_Text;
      this.btEdit.Text = UIRes.ProfileOptionPage_btOpen_Text;
      this.btNew.Text = UIRes.ProfileOptionPage_btNew_Text;
      this.miActivate.Caption = UIRes.ProfileOptionPage_miActivate_Caption;
      this.miAdd.Caption = UIRes.ProfileOptionPage_miAdd_Caption;
      this.miCopyFilePath.Caption = UIRes.ProfileOptionPage_miCopyFilePath_Caption;
      this.miDelete.Caption = UIRes.ProfileOptionPage_miDelete_Caption;
      this.miOpen.Caption = UIRes.ProfileOptionPage_miOpen_Caption;
      this.miNew.Caption = UIRes.ProfileOptionPage_miNew_Caption;
      this.miRename.Caption = UIRes.ProfileOptionPage_miRename_Caption;
      this.miResetToDefaults.Caption = UIRes.ProfileOptionPage_miResetToDefaults_Caption;
      this.miShowInFolder.Caption = UIRes.ProfileOptionPage_miShowInFolder_Caption;
      this.lbWarning.Text = UIRes.ProfileOptionPage_lbWarning_Text;
      this.colName.Caption = UIRes.ProfileOptionPage_colName_Caption;
      this.colFilePath.Caption = UIRes.ProfileOptionPage_colFilePath_Caption;
      this.colType.Caption = UIRes.ProfileOptionPage_colType_Caption;
    }
  }
}
