/*
 * A dialog for browsing the remote folders of a repository and picking one or creating one. OnLoad
 * adds a root node, and AsyncInitializeTreeView fills a node with subfolders fetched through a
 * leased version control client. Expanding an unloaded node loads it the same way. Each node's Tag
 * holds its remote path, built by CombinePath, and SelectedFolder reads that path back. During a
 * load, UpdateTreeDependentStates locks the controls and a one-second timer shows a wait overlay.
 * A cancelled close trips the shared token source, so pending loads leave the controls alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms.Utils;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl.ViewModels;

namespace Devart.SytaTor.VersionControl
{
    public class DatabaseScriptsFolderForm : SizeableDialog
    {
        #region Constructors
        public DatabaseScriptsFolderForm(IIocContainer container, IRepositoryInfo repositoryInfo)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitializeText();

            treeView.StateImageList = ServiceManager.Images.ImageList;

            // VersionControlPath and _repositoryInfo must be set before UpdateHints runs, because
            // UpdateHints reads both, and SelectedFolder falls back to VersionControlPath while no
            // node is focused.
            VersionControlPath = VersionControlFactory.CreatePath(repositoryInfo, null);
            _repositoryInfo = repositoryInfo;
            
            // btCreateFolder_Click uses this flag to choose between reloading from the server and
            // adding a local node, and UpdateHints uses it to choose whether to show the warning.
            FolderRemoveSupported = VersionControlUtils.IsCreateFolderSupportedByClient(repositoryInfo.VersionControl);

            lbWarning.Appearance.Image = ServiceManager.Images.GetImage(21);
            // Unlocks the controls. Create Folder stays disabled because no node is focused yet.
            UpdateTreeDependentStates(false);
            UpdateHints();
        }
        #endregion

        #region Properties

        public string SelectedFolder
        {
            get
            {
                // Uses the focused node's Tag path. With no focused node it falls back to the
                // repository root in remote form.
                return treeView.FocusedNode != null ? Convert.ToString(treeView.FocusedNode.Tag) : VersionControlPath.TranslatePath(string.Empty, RepositoryPathType.Remote);
            }
        }

        protected override string HelpKeyword
        {
            get { return "HID_START_DBSCRIPTS_FOLDER_DIALOG"; }
            set { base.HelpKeyword = value; }
        }
        #endregion

        #region Fields

        /// <summary>
        /// A single token is shared by every folder load. It is cancelled only when the dialog
        /// closes with Cancel, and it is disposed in Dispose.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private WaitOverlayControlHandle _waitOverlay;
        /// <summary>
        /// Holds the path of a folder just created so that AddFolders can select its node. It is
        /// cleared after any load that finishes without cancellation.
        /// </summary>
        private string _highlightedPath;
        private IRepositoryInfo _repositoryInfo;
        private IVersionControlPath VersionControlPath { get; set; }
        private bool FolderRemoveSupported { get; set; }
        #endregion

        #region Overrides

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            // Only a Cancel result stops pending loads. Their finally blocks then skip touching
            // the controls of the closing form.
            if (DialogResult == DialogResult.Cancel)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The root shows the absolute path as its text, while its Tag carries the remote path
            // used for fetching and combining.
            TreeListNode root = treeView.AppendNode(new object[] { VersionControlPath.TranslatePath(string.Empty, RepositoryPathType.Absolute) }, null, VersionControlPath.TranslatePath(string.Empty, RepositoryPathType.Remote));
            AsyncInitializeTreeView(root, _cancellationTokenSource.Token);
        }

        #endregion

        #region Tree list methods

        /// <summary>
        /// This is async void, so callers do not wait for it. The node's children are cleared
        /// first, which leaves Nodes.Count at 0.
        /// </summary>
        private async void AsyncInitializeTreeView(TreeListNode node, CancellationToken cancellationToken)
        {
            Argument.VerifyNotNull(node, "node");

            UpdateTreeDependentStates(true);
            node.Nodes.Clear();
            node.ImageIndex = ServiceManager.Images.GetImageIndex(31, SkinColors.Ultramarine);

            IVersionControlClientManager versionControlClientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();

            try
            {
                string[] nodes;
                // The lease is released right after the fetch. ConfigureAwait(true) resumes on the
                // UI thread, which the node updates that follow need.
                using (ILease<IVersionControlClient> lease = await versionControlClientManager.LeaseClientAsync(_repositoryInfo, false, cancellationToken).ConfigureAwait(true))
                {
                    nodes = await lease.Value.GetSubfoldersAsync(cancellationToken, Convert.ToString(node.Tag)).ConfigureAwait(true);
                }

                AddFolders(node, nodes);
                node.Expanded = true;
            }
            catch (Exception ex)
            {
                // On failure the node is left collapsed, childless and marked HasChildren. The
                // next expand therefore passes the OnBeforeExpand check and retries the load.
                node.HasChildren = true;
                node.Expanded = false;
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                // When cancellation was requested, the controls and the overlay timer stay as they
                // are.
                if (!cancellationToken.IsCancellationRequested)
                {
                    UpdateTreeDependentStates(false);
                    _highlightedPath = null;
                }
            }
        }

        private void AddFolders(TreeListNode node, string[] nodes)
        {
            Argument.VerifyNotNull(node, "node");

            // Each subfolder is marked HasChildren without being fetched, so it shows an expander
            // and loads lazily on its first expand.
            foreach (string folder in nodes)
            {
                string currentFolderPath = CombinePath(Convert.ToString(node.Tag), folder);
                TreeListNode newNode = treeView.AppendNode(new object[] { folder }, node, currentFolderPath);
                newNode.StateImageIndex = ServiceManager.Images.GetImageIndex(31, SkinColors.Ultramarine);
                newNode.HasChildren = true;
                // Matching is by ordinal, case-sensitive comparison of full remote paths.
                newNode.Selected = !string.IsNullOrEmpty(_highlightedPath) && string.Equals(currentFolderPath, _highlightedPath, StringComparison.Ordinal);
            }

            // if there are child nodes, set the appropriate property to true
            node.HasChildren = nodes.Length > 0;
        }

        /// <summary>
        /// Splits the base path into segments, appends the name and recombines in remote form. For
        /// example, segments [a, b] with name c recombine [a, b, c].
        /// </summary>
        private string CombinePath(string basePath, string nodeName)
        {
            var splittedPath = VersionControlPath.SplitPath(basePath);
            splittedPath.Add(nodeName);
            return VersionControlPath.CombinePaths(splittedPath, RepositoryPathType.Remote);
        }

        private void UpdateTreeDependentStates(bool? updating = null)
        {
            if (updating is bool _)
            {
                // True disables the tree, OK and the path box. False enables them again.
                treeView.Enabled = btOK.Enabled = edPath.Enabled = !updating.Value;
                if (updating.Value)
                {
                    _waitOverlayTimer.Start();
                }
                else
                {
                    WaitOverlayControl.Close(ref _waitOverlay);
                    _waitOverlayTimer.Stop();
                    treeView.Select();
                }
            }

            // Create Folder needs a focused node and no load in progress, meaning the overlay
            // timer is stopped and no overlay is shown.
            btCreateFolder.Enabled = treeView.FocusedNode != null && !_waitOverlayTimer.Enabled && _waitOverlay is null;
        }

        #endregion

        #region Event handlers

        private void btCreateFolder_Click(object sender, EventArgs e)
        {
            // The currently selected folder is passed in as the parent of the new folder.
            using (CreateFolderForm folderForm = new CreateFolderForm(_repositoryInfo, SelectedFolder, null, null))
            {
                if (folderForm.ShowDialog() != DialogResult.OK)
                    return;
                _highlightedPath = CombinePath(SelectedFolder, folderForm.FolderName);
                if (FolderRemoveSupported)
                {
                    // Reloads the focused node from the server. The new folder then appears there
                    // and is selected through _highlightedPath.
                    AsyncInitializeTreeView(treeView.FocusedNode, _cancellationTokenSource.Token);
                }
                else
                {
                    AddFolders(treeView.FocusedNode, new[] { folderForm.FolderName });
                    // Without folder creation on the client, the tree and path box stay locked after one
                    // local folder is added, so the picked folder cannot change.
                    treeView.Enabled = edPath.Enabled = FolderRemoveSupported;
                }
            }
        }

        /// <summary>
        /// Only nodes that are marked HasChildren and have nothing loaded fetch from the server.
        /// Nodes that are already loaded expand locally.
        /// </summary>
        private void OnBeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            if (e.Node.HasChildren && e.Node.Nodes.Count == 0)
            {
                AsyncInitializeTreeView(e.Node, _cancellationTokenSource.Token);
            }
        }

        private void OnFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            UpdateTreeDependentStates();
            edPath.Text = SelectedFolder;
            UpdateHints();
        }

        private void OnGetStateImage(object sender, GetStateImageEventArgs e)
        {
            // One image index is used for expanded nodes and leaves, another for collapsed nodes
            // that have children.
            e.NodeImageIndex = ServiceManager.Images.GetImageIndex(e.Node.Expanded || !e.Node.HasChildren ? 32 : 31, SkinColors.Ultramarine);
        }

        private void OnWaitOverlayTimerTick(object sender, EventArgs e)
        {
            // The overlay appears only if a load is still running when the timer ticks, and it is
            // shown at most once until closed.
            if (_waitOverlay is null)
                _waitOverlay = WaitOverlayControl.Show(treeView, 0);
        }
        private void lbWarning_ClientSizeChanged(object sender, EventArgs e)
        {
            // treeView height autoresize
            TreeLayoutWarningHeight();
        }
        #endregion

        #region UI

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The token source is owned by this form and is disposed together with it.
                _cancellationTokenSource.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private TreeList treeView;
        private TreeListColumn treeListColumn;
        private DevExpress.XtraEditors.SimpleButton btCreateFolder;
        private DevExpress.XtraEditors.SimpleButton btCancel;
        private DevExpress.XtraEditors.LabelControl lbTree;
        private DevExpress.XtraEditors.SimpleButton btOK;
        private DevExpress.XtraEditors.LabelControl lbPath;
        private DevExpress.XtraEditors.TextEdit edPath;
        private TableLayoutPanel tlpButtons;
        private IContainer components;
        private System.Windows.Forms.Timer _waitOverlayTimer;
        private DevExpress.XtraEditors.LabelControl lbWarning;

        private void InitializeComponent()
        {
            components = new Container();
            tlpMain = new TableLayoutPanel();
            lbTree = new DevExpress.XtraEditors.LabelControl();
            treeView = new TreeList();
            treeListColumn = new TreeListColumn();
            lbPath = new DevExpress.XtraEditors.LabelControl();
            edPath = new DevExpress.XtraEditors.TextEdit();
            lbWarning = new DevExpress.XtraEditors.LabelControl();
            btCreateFolder = new DevExpress.XtraEditors.SimpleButton();
            btOK = new DevExpress.XtraEditors.SimpleButton();
            btCancel = new DevExpress.XtraEditors.SimpleButton();
            tlpButtons = new TableLayoutPanel();
            _waitOverlayTimer = new System.Windows.Forms.Timer(components);
            tlpMain.SuspendLayout();
            ((ISupportInitialize)treeView).BeginInit();
            ((ISupportInitialize)edPath.Properties).BeginInit();
            tlpButtons.SuspendLayout();
            SuspendLayout();
            // 
            // tlpMain
            // 
            tlpMain.ColumnCount = 2;
            tlpMain.ColumnStyles.Add(new ColumnStyle());
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpMain.Controls.Add(lbTree, 0, 0);
            tlpMain.Controls.Add(treeView, 0, 1);
            tlpMain.Controls.Add(lbPath, 0, 3);
            tlpMain.Controls.Add(edPath, 1, 3);
            tlpMain.Controls.Add(lbWarning, 0, 2);
            tlpMain.Dock = DockStyle.Fill;
            tlpMain.Location = new System.Drawing.Point(8, 8);
            tlpMain.Name = "tlpMain";
            tlpMain.RowCount = 4;
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.Size = new System.Drawing.Size(390, 365);
            tlpMain.TabIndex = 0;
            // 
            // lbTree
            // 
            lbTree.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            tlpMain.SetColumnSpan(lbTree, 2);
            lbTree.Dock = DockStyle.Fill;
            lbTree.Location = new System.Drawing.Point(0, 0);
            lbTree.Margin = new Padding(0);
            lbTree.Name = "lbTree";
            lbTree.Size = new System.Drawing.Size(218, 13);
            lbTree.TabIndex = 0;
            lbTree.Text = "&Select or create folder to link to the database";
            // 
            // treeView
            // 
            treeView.Columns.AddRange(new TreeListColumn[] { treeListColumn });
            tlpMain.SetColumnSpan(treeView, 2);
            treeView.Dock = DockStyle.Fill;
            treeView.Location = new System.Drawing.Point(0, 21);
            treeView.Margin = new Padding(0, 8, 0, 0);
            treeView.Name = "treeView";
            treeView.OptionsBehavior.Editable = false;
            treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            treeView.OptionsView.ShowColumns = false;
            treeView.OptionsView.ShowHorzLines = false;
            treeView.OptionsView.ShowIndicator = false;
            treeView.OptionsView.ShowVertLines = false;
            treeView.Size = new System.Drawing.Size(390, 295);
            treeView.TabIndex = 1;
            treeView.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            treeView.UseDisabledStatePainter = false;
            treeView.GetStateImage += OnGetStateImage;
            treeView.BeforeExpand += OnBeforeExpand;
            treeView.FocusedNodeChanged += OnFocusedNodeChanged;
            // 
            // treeListColumn
            // 
            treeListColumn.FieldName = "treeListColumn";
            treeListColumn.Name = "treeListColumn";
            treeListColumn.Visible = true;
            treeListColumn.VisibleIndex = 0;
            // 
            // lbPath
            // 
            lbPath.Anchor = AnchorStyles.Left;
            lbPath.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
            lbPath.Location = new System.Drawing.Point(0, 348);
            lbPath.Margin = new Padding(0, 8, 0, 0);
            lbPath.Name = "lbPath";
            lbPath.Size = new System.Drawing.Size(70, 13);
            lbPath.TabIndex = 5;
            lbPath.Text = "Selected &path:";
            // 
            // edPath
            // 
            edPath.Dock = DockStyle.Fill;
            edPath.Location = new System.Drawing.Point(74, 345);
            edPath.Margin = new Padding(4, 8, 0, 0);
            edPath.Name = "edPath";
            edPath.Size = new System.Drawing.Size(316, 20);
            edPath.TabIndex = 6;
            // 
            // lbWarning
            // 
            lbWarning.AutoEllipsis = true;
            lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            tlpMain.SetColumnSpan(lbWarning, 2);
            lbWarning.Dock = DockStyle.Fill;
            lbWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            lbWarning.Location = new System.Drawing.Point(0, 324);
            lbWarning.Margin = new Padding(0, 8, 0, 0);
            lbWarning.Name = "lbWarning";
            lbWarning.Size = new System.Drawing.Size(390, 13);
            lbWarning.TabIndex = 7;
            lbWarning.Text = "New folder will be created after commit.";
            lbWarning.ClientSizeChanged += lbWarning_ClientSizeChanged;
            // 
            // btCreateFolder
            // 
            btCreateFolder.Location = new System.Drawing.Point(0, 8);
            btCreateFolder.Margin = new Padding(0, 8, 0, 0);
            btCreateFolder.Name = "btCreateFolder";
            btCreateFolder.Size = new System.Drawing.Size(100, 23);
            btCreateFolder.TabIndex = 7;
            btCreateFolder.Text = "Create &Folder...";
            btCreateFolder.Click += btCreateFolder_Click;
            // 
            // btOK
            // 
            btOK.DialogResult = DialogResult.OK;
            btOK.Location = new System.Drawing.Point(232, 8);
            btOK.Margin = new Padding(0, 8, 0, 0);
            btOK.Name = "btOK";
            btOK.Size = new System.Drawing.Size(75, 23);
            btOK.TabIndex = 3;
            btOK.Text = "OK";
            // 
            // btCancel
            // 
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new System.Drawing.Point(315, 8);
            btCancel.Margin = new Padding(8, 8, 0, 0);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(75, 23);
            btCancel.TabIndex = 4;
            btCancel.Text = "Cancel";
            // 
            // tlpButtons
            // 
            tlpButtons.AutoSize = true;
            tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpButtons.ColumnCount = 4;
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.Controls.Add(btCreateFolder, 0, 0);
            tlpButtons.Controls.Add(btOK, 2, 0);
            tlpButtons.Controls.Add(btCancel, 3, 0);
            tlpButtons.Dock = DockStyle.Bottom;
            tlpButtons.Location = new System.Drawing.Point(8, 373);
            tlpButtons.Name = "tlpButtons";
            tlpButtons.RowCount = 1;
            tlpButtons.RowStyles.Add(new RowStyle());
            tlpButtons.Size = new System.Drawing.Size(390, 31);
            tlpButtons.TabIndex = 1;
            // 
            // _waitOverlayTimer
            // 
            _waitOverlayTimer.Interval = 1000;
            _waitOverlayTimer.Tick += OnWaitOverlayTimerTick;
            // 
            // DatabaseScriptsFolderForm
            // 
            AcceptButton = btOK;
            CancelButton = btCancel;
            ClientSize = new System.Drawing.Size(406, 412);
            Controls.Add(tlpMain);
            Controls.Add(tlpButtons);
            MinimumSize = new System.Drawing.Size(350, 300);
            Name = "DatabaseScriptsFolderForm";
            Padding = new Padding(8);
            Text = "Select Database Scripts Folder";
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ((ISupportInitialize)treeView).EndInit();
            ((ISupportInitialize)edPath.Properties).EndInit();
            tlpButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// Runs after InitializeComponent and replaces the designer's literal texts with resource
        /// strings.
        /// </summary>
        private void InitializeText()
        {
            btCreateFolder.Text = VersionControlRes.DatabaseScriptsFolderForm_btCreateFolder_Text;
            btCancel.Text = VersionControlRes.DatabaseScriptsFolderForm_btCancel_Text;
            lbTree.Text = VersionControlRes.DatabaseScriptsFolderForm_lbTree_Text;
            btOK.Text = VersionControlRes.DatabaseScriptsFolderForm_btOK_Text;
            lbPath.Text = VersionControlRes.DatabaseScriptsFolderForm_lbPath_Text;
            Text = VersionControlRes.DatabaseScriptsFolderForm_this_Text;
            lbWarning.Text = VersionControlRes.DatabaseScriptsFolderForm_lbWarning_Text;
        }

        /// <summary>
        /// Builds the warning text from up to two lines. The first appears when the client cannot
        /// create folders. The second appears for TFS when the selected path splits into zero
        /// segments, which is the root. An empty result hides the label.
        /// </summary>
        private void UpdateHints()
        {
            var hints = new StringBuilder();

            if (!FolderRemoveSupported)
            {
                hints.AppendLine(VersionControlRes.DatabaseScriptsFolderForm_lbWarning_Text);
            }

            if (_repositoryInfo.VersionControl == VersionControlType.TFS && VersionControlPath.SplitPath(SelectedFolder).Count == 0)
            {
                hints.AppendLine(VersionControlSR.CreateTfsProjectFolderWarning);
            }

            lbWarning.Text = hints.ToString();
            lbWarning.Visible = hints.Length > 0;

            TreeLayoutWarningHeight();
        }

        private void TreeLayoutWarningHeight()
        {
            // A visible warning gets a fixed row height equal to the label height plus its
            // vertical margins. For example, 13 + 8 gives 21. A hidden warning falls back to an
            // auto-sized row.
            tlpMain.RowStyles[tlpMain.GetRow(lbWarning)] = lbWarning.Visible ? new RowStyle(SizeType.Absolute, lbWarning.Height + lbWarning.Margin.Vertical) : new RowStyle();
        }
        #endregion
    }
}
