using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Sql.ZalbeLia
{
    partial class CodeSnippetsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            this.hierarchyControl = new Devart.Shell.Controls.HierarchyControl();
            this.barManager = new DevExpress.XtraBars.BarManager();
            this.toolBar = new Devart.Shell.UI.XtraBars.DBar();
            this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.btDelete = new DevExpress.XtraBars.BarButtonItem();
            this.btNewFolder = new DevExpress.XtraBars.BarButtonItem();
            this.btPreview = new DevExpress.XtraBars.BarButtonItem();
            this.btSnippetManager = new DevExpress.XtraBars.BarButtonItem();
            this.edChooseLanguage = new DevExpress.XtraBars.BarEditItem();
            this.styledBarAndDockingController = new Devart.Shell.Controls.StyledBarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.previewControl = new System.Windows.Forms.UserControl();
            this.lblPreview = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.styledBarAndDockingController)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // hierarchyControl
            // 
            this.hierarchyControl.AllowDefaultAction = false;
            this.hierarchyControl.AllowDrop = true;
            this.hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
            this.hierarchyControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hierarchyControl.LabelEdit = true;
            this.hierarchyControl.Location = new System.Drawing.Point(0, 0);
            this.hierarchyControl.Name = "hierarchyControl";
            this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.MultiSelect;
            this.hierarchyControl.TabIndex = 0;
            this.hierarchyControl.NodeDoubleClick += new System.EventHandler<Devart.Shell.NodeEventArgs>(this.OnNodeDoubleClick);
            // 
            // previewControl
            // 
            this.previewControl.Name = "previewControl";
            this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewControl.TabIndex = 2;
            this.previewControl.TabStop = true;
            this.previewControl.Controls.Add(this.lblPreview);
            // 
            // splitContainer
            // 
            this.splitContainer.CollapsePanel = SplitCollapsePanel.Panel2;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Horizontal = false;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
            this.splitContainer.Panel1.MinSize = 30;
            this.splitContainer.Panel2.Controls.Add(this.previewControl);
            this.splitContainer.Panel2.MinSize = 30;
            this.splitContainer.SplitterMoved += this.OnSplitterMoved;
            this.splitContainer.SplitGroupPanelCollapsed += this.OnPanelCollapsed;
            this.splitContainer.Paint += OnParentPaint;
            this.splitContainer.TabIndex = 1;
            // 
            // lblPreview
            // 
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.lblPreview.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            this.lblPreview.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            this.lblPreview.AutoSize = false;
            this.lblPreview.Text = "Select code snippet to preview.";
            // 
            // barManager
            // 
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
                                                      this.toolBar});
            this.barManager.Controller = this.styledBarAndDockingController;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                                                        this.btRefresh,
                                                        this.btDelete,
                                                        this.btNewFolder,
                                                        this.btPreview,
                                                        this.btSnippetManager});
            this.barManager.MaxItemId = 6;
            // 
            // toolBar
            // 
            this.toolBar.BarName = "toolBar";
            this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.toolBar.DockCol = 0;
            this.toolBar.DockRow = 0;
            this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                           new LinkPersistInfo(this.btRefresh),
                                                           new LinkPersistInfo(this.btDelete),
                                                           new LinkPersistInfo(this.btNewFolder),
                                                           new LinkPersistInfo(this.btPreview),
                                                           new LinkPersistInfo(this.btSnippetManager)});
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
            this.toolBar.OptionsBar.DisableClose = true;
            this.toolBar.OptionsBar.DisableCustomization = true;
            this.toolBar.OptionsBar.DrawDragBorder = false;
            this.toolBar.OptionsBar.UseWholeRow = true;
            // 
            // btRefresh
            // 
            this.btRefresh.AccessibleName = "btRefresh";
            this.btRefresh.Enabled = false;
            this.btRefresh.Id = 1;
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Hint = "Refresh";
            this.btRefresh.ItemClick += this.OnRefreshClick;
            // 
            // btDelete
            // 
            this.btDelete.AccessibleName = "btDelete";
            this.btDelete.Enabled = false;
            this.btDelete.Id = 2;
            this.btDelete.Name = "btDelete";
            this.btDelete.Hint = "Delete";
            this.btDelete.ItemClick += this.OnDeleteClick;
            // 
            // btNewFolder
            // 
            this.btNewFolder.AccessibleName = "btNewFolder";
            this.btNewFolder.Enabled = false;
            this.btNewFolder.Id = 3;
            this.btNewFolder.Name = "btNewFolder";
            this.btNewFolder.Hint = "New Folder";
            this.btNewFolder.ItemClick += this.OnNewFolderClick;
            // 
            // btPreview
            // 
            this.btPreview.AccessibleName = "btPreview";
            this.btPreview.Enabled = true;
            this.btPreview.Id = 4;
            this.btPreview.Name = "btPreview";
            this.btPreview.Hint = "Toggle preview";
            this.btPreview.ButtonStyle = BarButtonStyle.Check;
            this.btPreview.ItemClick += this.OnTogglePreviewClick;
            // 
            // btSnippetManager
            // 
            this.btSnippetManager.AccessibleName = "btSnippetManager";
            this.btSnippetManager.Enabled = true;
            this.btSnippetManager.Id = 5;
            this.btSnippetManager.Name = "btSnippetManager";
            this.btSnippetManager.Hint = "Open Snippets Manager";
            this.btSnippetManager.ItemClick += this.OnSnippetManagerClick;
            // 
            // edChooseLanguage
            // 
            this.edChooseLanguage.Width = 100;
            this.edChooseLanguage.Name = "edChooseLanguage";
            this.edChooseLanguage.Hint = "Snippet provider";
            this.edChooseLanguage.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            // 
            // CodeSnippetsControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                     this.splitContainer,
                                     this.barDockControlLeft,
                                     this.barDockControlRight,
                                     this.barDockControlBottom,
                                     this.barDockControlTop});
            this.Name = "CodeSnippetsControl";
            this.Size = new System.Drawing.Size(262, 427);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.styledBarAndDockingController)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initializes resource.
        /// </summary>
        private void InitializeResource()
        {
            this.lblPreview.Text = SytaTor.ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
            this.btRefresh.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
            this.btDelete.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
            this.btNewFolder.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
            this.btPreview.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
            this.btSnippetManager.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
            this.edChooseLanguage.Hint = SytaTor.ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
        }
        #endregion
    }
}
