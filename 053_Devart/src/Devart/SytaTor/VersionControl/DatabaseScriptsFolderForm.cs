/*
 * Shows a dialog where the user browses a version-control repository's folders as a lazily loaded
 * tree, and can pick one folder or create a new one. LoadSubfolders stores the node being filled
 * in loadSubfolderNode, locks the UI and asks the async helper for that folder's subfolders.
 * OnGetSubfoldersDone fills that node when the helper reports back, then unlocks the UI. Each
 * node's Tag holds its version-control path, and SelectedFolder reads it from the focused node.
 * Only one pending load is tracked at a time, because loadSubfolderNode holds a single node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using GSh7ompThVUs5l9x7G;

namespace Devart.SytaTor.VersionControl
{
  public class DatabaseScriptsFolderForm : SizeableDialog
  {
    private DevExpress.XtraEditors.LabelControl lbTree;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private DevExpress.XtraEditors.SimpleButton btCreateFolder;
    private DevExpress.XtraEditors.SimpleButton btOK;
    private DevExpress.XtraEditors.LabelControl lbPath;
    private DevExpress.XtraEditors.LabelControl lbWarning;
    private Devart.Shell.Controls.WaitControl waitControl;
    private Devart.Shell.Controls.CustomRegularTreeList treeView;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn;
    /// <summary>
    /// Node whose subfolders are being fetched. It is set before the async request and cleared in
    /// OnGetSubfoldersDone's finally block, so the completion handler knows where to append.
    /// </summary>
    private DevExpress.XtraTreeList.Nodes.TreeListNode loadSubfolderNode;
    /// <summary>
    /// Path of a folder just created. AppendNodes selects the child whose path matches it
    /// ordinally, and the value is cleared when a load completes.
    /// </summary>
    private string nodeToSelect;
    private DevExpress.XtraEditors.TextEdit edPath;
    private TableLayoutPanel tlpMain;
    private TableLayoutPanel tlpButtons;
    /// <summary>
    /// Started when a load begins. Its first 1000 ms tick shows waitControl, so loads that finish
    /// within a second never show the indicator.
    /// </summary>
    private Timer refreshButtonsTimer;
    private System.ComponentModel.IContainer components;
    private IVersionControlPath _vcPath;
    private VersionControlAsyncHelper _helper;
    /// <summary>
    /// True when the client cannot create folders on the server. New folders are then added to the
    /// tree only locally, and a warning is shown.
    /// </summary>
    private bool _invalidVCRepository;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public DatabaseScriptsFolderForm(IIocContainer container, IRepositoryInfo repositoryInfo )
    {
      InitializeComponent();
      InitializeResources();

      treeView.StateImageList = ServiceManager.Images.ImageList;

      // The wait control sits over the tree and stays hidden until refreshButtonsTimer ticks.
      waitControl = WaitControl.PlaceStandardWaitControl(treeView, CommonServicesSR.PleaseWait);
      waitControl.Visible = false;

      _vcPath = VersionControlFactory.CreatePath( repositoryInfo, null );
      _helper = new VersionControlAsyncHelper(repositoryInfo);
      _helper.GetSubfoldersDone += new VersionControlAsyncHelper.GetSubfoldersAsyncDoneEventHandler(OnGetSubfoldersDone);
      _invalidVCRepository = !VersionControlUtils.IsCreateFolderSupportedByClient(repositoryInfo.VersionControl);
      lbWarning.Appearance.Image = ServiceManager.Images.GetImage(ImagesIndex.Warning);
      // Passing false enables the tree, path box and OK, and stops the timer. Create Folder stays
      // disabled because no node is focused yet.
      RefreshButtons( false );
      UpdateLayout();
    }

    public string SelectedFolder
    {
      // Returns the focused node's Tag, or the repository root in no-translation form when nothing
      // is focused.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return treeView.FocusedNode != null ? Convert.ToString(treeView.FocusedNode.Tag) : _vcPath.TranslatePath( String.Empty, RepositoryPathType.VersionControlNoTranslation ); }
    }

    protected override string HelpKeyword
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return HelpTopics.DatabaseScriptsFolderFormName; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { base.HelpKeyword = value; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      // Only a cancelled close cancels the pending subfolder request and waits for it.
      if (DialogResult == DialogResult.Cancel)
        _helper.CancelAndWait();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The root node displays the server-relative root but carries the no-translation root as its
      // Tag, which all child paths are built from. Loading starts at once, so the root expands
      // after the first fetch.
      LoadSubfolders( treeView.AppendNode( new object[] { _vcPath.TranslatePath( string.Empty, RepositoryPathType.ServerRelative ) }, null, _vcPath.TranslatePath( String.Empty, RepositoryPathType.VersionControlNoTranslation ) ) );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LoadSubfolders(DevExpress.XtraTreeList.Nodes.TreeListNode node)
    {
      Guard.ArgumentNotNull(node, "node");

      RefreshButtons(true);

      // Recorded before the request is made, because OnGetSubfoldersDone appends to this node.
      // Clearing the children keeps a reload after folder creation from adding duplicates.
      loadSubfolderNode = node;
      node.Nodes.Clear();
      node.ImageIndex = ServiceManager.Images.GetImageIndex(ImagesIndex.ClosedFolderAction);
      _helper.GetSubfoldersAsync(Convert.ToString(node.Tag));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AppendNodes(DevExpress.XtraTreeList.Nodes.TreeListNode node, string[] folderNames)
    {
      Guard.ArgumentNotNull(node, "node");

      // Each child's path is its parent's Tag plus its name. HasChildren is set to true so the
      // expand arrow shows and BeforeExpand loads the child lazily.
      foreach (string folderName in folderNames )
      {
        string folderRel = FolderRel( Convert.ToString(node.Tag), folderName );
        DevExpress.XtraTreeList.Nodes.TreeListNode newNode = treeView.AppendNode( new object[] { folderName }, node, folderRel );
        newNode.StateImageIndex = ServiceManager.Images.GetImageIndex(ImagesIndex.ClosedFolderAction);
        newNode.HasChildren = true;
        newNode.Selected = !String.IsNullOrEmpty(nodeToSelect) && String.Equals(folderRel, nodeToSelect, StringComparison.Ordinal);
      }
      // An empty result removes the parent's expand arrow.
      node.HasChildren = folderNames.Length > 0;
    }

    private string FolderRel(string folder, string subfolder )
    {
      // Splits the parent path into segments, appends the new name and recombines the segments.
      // For example, segments A and B plus C give the path of A, B, C.
      IList<string> paths = _vcPath.SplitPath( folder);
      paths.Add(subfolder);

      return _vcPath.CombinePaths( paths, RepositoryPathType.VersionControlNoTranslation );
    }

    private void RefreshButtons( bool? wait = null )
    {
      // A null argument leaves the lock state and timer untouched, and only Create Folder is
      // recomputed. True locks the tree, path box and OK and starts the timer. False hides the
      // wait indicator, stops the timer and returns focus to the tree.
      if (wait != null)
      {
        treeView.Enabled = edPath.Enabled = btOK.Enabled =
          !wait.Value;
        if (wait.Value)
          refreshButtonsTimer.Start();
        else
        {
          waitControl.Visible = false;
          refreshButtonsTimer.Stop();

          treeView.Select();
        }
      }

      // Create Folder needs a focused node and no load in progress, meaning the timer is stopped
      // and the wait indicator is hidden.
      btCreateFolder.Enabled = treeView.FocusedNode != null && 
        !refreshButtonsTimer.Enabled && 
        !waitControl.Visible;
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateLayout()
    {
      StringBuilder builder = new StringBuilder();

      if ( _invalidVCRepository )
        builder.AppendLine( VersionControlRes.DatabaseScriptsFolderForm_lbWarning_Text );
      // Zero path segments means the root is selected. For TFS, that triggers the project-folder
      // warning.
      if ( _helper.RepositoryInfo.VersionControl == VersionControlType.Tfs && _vcPath.SplitPath(SelectedFolder).Count == 0 )
        builder.AppendLine(VersionControlSR.CreateTfsProjectFolderWarning);
      

      lbWarning.Text = builder.ToString();
      // An empty builder hides the label, and UpdateRowHeight then collapses its row.
      lbWarning.Visible = builder.Length > 0;

      UpdateRowHeight();
    }
    
    private void UpdateRowHeight()
    {
      // A visible label gets a fixed row height equal to its height plus its top and bottom
      // margins. A hidden label gets the default AutoSize row style.
      tlpMain.RowStyles[ tlpMain.GetRow(lbWarning) ] = lbWarning.Visible ?
        new RowStyle( SizeType.Absolute, lbWarning.Height + lbWarning.Margin.Top + lbWarning.Margin.Bottom) : new RowStyle();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnGetSubfoldersDone(object sender, Exception exception, string[] folders )
    {
      try
      {
        // On success the node is filled and expanded.
        if ( exception == null )
        {
          AppendNodes( loadSubfolderNode, folders );
          loadSubfolderNode.Expanded = true;
        }
        else
        {
          // On failure the node keeps its arrow but is collapsed with no children, so expanding it
          // again passes the BeforeExpand check and retries.
          loadSubfolderNode.HasChildren = true;
          loadSubfolderNode.Expanded = false;
          ServiceManager.HandleException( this, exception );
        }
      }
      finally
      {
        // Runs even if appending throws, so the UI is always unlocked and the pending state is
        // reset.
        RefreshButtons(false);
        nodeToSelect = null;
        loadSubfolderNode = null;
      }
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btCreateFolder_Click(object sender, EventArgs e)
    {
      using ( CreateFolderForm createFolder = new CreateFolderForm( _helper.RepositoryInfo, SelectedFolder, null, null ) )
      {
        if ( createFolder.ShowDialog() != DialogResult.OK )
          return;

        // Computed before reloading so that the new folder gets selected when it appears.
        nodeToSelect = FolderRel( SelectedFolder, createFolder.FolderName );
        if ( !_invalidVCRepository )
        {
          // A supported client reloads the focused node from the server.
          LoadSubfolders(treeView.FocusedNode);
        }
        else
        {
          AppendNodes( treeView.FocusedNode, new string[] { createFolder.FolderName } );
          // In this branch the flag is true, so the tree, path box and Create Folder are all
          // disabled, leaving only OK and Cancel.
          treeView.Enabled = edPath.Enabled = btCreateFolder.Enabled = !_invalidVCRepository;
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void treeView_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
    {
      // Loads only nodes that claim children but have none loaded: a first expansion or a retry
      // after a failure. Already-loaded nodes expand from what they hold.
      if (e.Node.HasChildren && e.Node.Nodes.Count == 0)
        LoadSubfolders(e.Node);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void treeView_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
    {
      RefreshButtons();
      
      // The TFS root warning depends on the selection, so the layout is refreshed here.
      edPath.Text = SelectedFolder;
      UpdateLayout();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void treeView_GetStateImage(object sender, DevExpress.XtraTreeList.GetStateImageEventArgs e)
    {
      // An open-folder icon is shown for expanded nodes and for leaves.
      e.NodeImageIndex = ServiceManager.Images.GetImageIndex(
        ( e.Node.Expanded || ! e.Node.HasChildren ) ? ImagesIndex.OpenFolderAction : ImagesIndex.ClosedFolderAction );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void refreshButtonsTimer_Tick(object sender, EventArgs e)
    {
      // The timer keeps running until RefreshButtons(false) stops it, so this is set again on
      // every tick.
      waitControl.Visible = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void lbWarning_ClientSizeChanged(object sender, EventArgs e)
    {
      // The label sizes vertically, so wrapped text changes its height and the row must follow.
      UpdateRowHeight();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.lbTree = new DevExpress.XtraEditors.LabelControl();
      this.treeView = new Devart.Shell.Controls.CustomRegularTreeList();
      this.treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
      this.lbPath = new DevExpress.XtraEditors.LabelControl();
      this.edPath = new DevExpress.XtraEditors.TextEdit();
      this.lbWarning = new DevExpress.XtraEditors.LabelControl();
      this.btCreateFolder = new DevExpress.XtraEditors.SimpleButton();
      this.btOK = new DevExpress.XtraEditors.SimpleButton();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
      this.refreshButtonsTimer = new System.Windows.Forms.Timer( this.components );
      this.tlpMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.treeView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPath)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPath.Properties)).BeginInit();
      this.tlpButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlpMain
      // 
      this.tlpMain.ColumnCount = 2;
      this.tlpMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
      this.tlpMain.Controls.Add(this.lbTree, 0, 0);
      this.tlpMain.Controls.Add(this.treeView, 0, 1);
      this.tlpMain.Controls.Add(this.lbPath, 0, 3);
      this.tlpMain.Controls.Add(this.edPath, 1, 3);
      this.tlpMain.Controls.Add(this.lbWarning, 0, 2);
      this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point(8, 8);
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 4;
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.Size = new System.Drawing.Size(390, 365);
      this.tlpMain.TabIndex = 0;
      this.lbTree.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
      this.tlpMain.SetColumnSpan(this.lbTree, 2);
      this.lbTree.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbTree.Location = new System.Drawing.Point(0, 0);
      this.lbTree.Margin = new System.Windows.Forms.Padding(0);
      this.lbTree.Name = "lbTree";
      this.lbTree.Size = new System.Drawing.Size(218, 13);
      this.lbTree.TabIndex = 0;
      this.lbTree.Text = "&Select or create folder to link to the database";
      // 
      // treeView
      // 
      this.treeView.Columns.AddRange( new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn} );
      this.tlpMain.SetColumnSpan(this.treeView, 2);
      this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeView.Location = new System.Drawing.Point(0, 21);
      this.treeView.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.treeView.Name = "treeView";
      this.treeView.OptionsBehavior.Editable = false;
      this.treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.treeView.OptionsView.ShowColumns = false;
      this.treeView.OptionsView.ShowHorzLines = false;
      this.treeView.OptionsView.ShowIndicator = false;
      this.treeView.OptionsView.ShowVertLines = false;
      this.treeView.Size = new System.Drawing.Size(390, 295);
      this.treeView.TabIndex = 1;
      this.treeView.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
      this.treeView.UseDisabledStatePainter = false;
      this.treeView.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeView_GetStateImage);
      this.treeView.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.treeView_BeforeExpand);
      this.treeView.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeView_FocusedNodeChanged);
      // 
      // treeListColumn
      // 
      this.treeListColumn.FieldName = "treeListColumn";
      this.treeListColumn.Name = "treeListColumn";
      this.treeListColumn.Visible = true;
      this.treeListColumn.VisibleIndex = 0;
      // 
      // lbPath
      // 
      this.lbPath.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lbPath.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
      this.lbPath.Location = new System.Drawing.Point(0, 348);
      this.lbPath.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbPath.Name = "lbPath";
      this.lbPath.Size = new System.Drawing.Size(70, 13);
      this.lbPath.TabIndex = 5;
      this.lbPath.Text = "Selected &path:";
      // 
      // edPath
      // 
      this.edPath.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edPath.Location = new System.Drawing.Point(74, 345);
      this.edPath.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      this.edPath.Name = "edPath";
      this.edPath.Size = new System.Drawing.Size(316, 20);
      this.edPath.TabIndex = 6;
      // 
      // lbWarning
      // 
      this.lbWarning.AutoEllipsis = true;
      this.lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.tlpMain.SetColumnSpan(this.lbWarning, 2);
      this.lbWarning.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
      this.lbWarning.Location = new System.Drawing.Point(0, 324);
      this.lbWarning.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbWarning.Name = "lbWarning";
      this.lbWarning.Size = new System.Drawing.Size(390, 13);
      this.lbWarning.TabIndex = 7;
      this.lbWarning.Text = "New folder will be created after commit.";
      this.lbWarning.ClientSizeChanged += new EventHandler(this.lbWarning_ClientSizeChanged);
      // 
      // btCreateFolder
      // 
      this.btCreateFolder.Location = new System.Drawing.Point(0, 8);
      this.btCreateFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.btCreateFolder.Name = "btCreateFolder";
      this.btCreateFolder.Size = new System.Drawing.Size(100, 23);
      this.btCreateFolder.TabIndex = 7;
      this.btCreateFolder.Text = "Create &Folder...";
      this.btCreateFolder.Click += new System.EventHandler(this.btCreateFolder_Click);
      // 
      // btOK
      // 
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.Location = new System.Drawing.Point(232, 8);
      this.btOK.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 23);
      this.btOK.TabIndex = 3;
      this.btOK.Text = "OK";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(315, 8);
      this.btCancel.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 4;
      this.btCancel.Text = "Cancel";
      // 
      // tlpButtons
      // 
      this.tlpButtons.AutoSize = true;
      this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpButtons.ColumnCount = 4;
      this.tlpButtons.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpButtons.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
      this.tlpButtons.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpButtons.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpButtons.Controls.Add(this.btCreateFolder, 0, 0);
      this.tlpButtons.Controls.Add(this.btOK, 2, 0);
      this.tlpButtons.Controls.Add(this.btCancel, 3, 0);
      this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.tlpButtons.Location = new System.Drawing.Point(8, 373);
      this.tlpButtons.Name = "tlpButtons";
      this.tlpButtons.RowCount = 1;
      this.tlpButtons.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpButtons.Size = new System.Drawing.Size(390, 31);
      this.tlpButtons.TabIndex = 1;
      // 
      // refreshButtonsTimer
      // 
      this.refreshButtonsTimer.Interval = 1000;
      this.refreshButtonsTimer.Tick += new System.EventHandler(this.refreshButtonsTimer_Tick);
      // 
      // DatabaseScriptsFolderForm
      // 
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(406, 412);
      this.Controls.Add(this.tlpMain);
      this.Controls.Add(this.tlpButtons);
      this.HelpButton = true;
      this.MinimumSize = new System.Drawing.Size(350, 300);
      this.Name = "DatabaseScriptsFolderForm";
      this.Padding = new System.Windows.Forms.Padding(8);
      this.Text = "Select Database Scripts Folder";
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.treeView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPath.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPath)).EndInit();
      this.tlpButtons.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeResources()
    {
      // These run after InitializeComponent and replace the designer's literal texts with resource
      // strings. UpdateLayout later overwrites lbWarning's text.
      btCreateFolder.Text = VersionControlRes.DatabaseScriptsFolderForm_btCreateFolder_Text;
      btCancel.Text = VersionControlRes.DatabaseScriptsFolderForm_btCancel_Text;
      lbTree.Text = VersionControlRes.DatabaseScriptsFolderForm_lbTree_Text;
      btOK.Text = VersionControlRes.DatabaseScriptsFolderForm_btOK_Text;
      lbPath.Text = VersionControlRes.DatabaseScriptsFolderForm_lbPath_Text;
      Text = VersionControlRes.DatabaseScriptsFolderForm_this_Text;
      lbWarning.Text = VersionControlRes.DatabaseScriptsFolderForm_lbWarning_Text;
    }
  }
}
