/*
 * Shows a database's non-log files in a three-state check tree, grouped as root, file type,
 * filegroup and file, and turns the user's checks into a selection. LoadData builds the tree once.
 * Each node's CheckStateChanged handler pushes a user's check down to all descendants and
 * recomputes every ancestor as Checked, Unchecked or Mixed. The getters read that tree: a fully
 * checked filegroup is reported as a filegroup, while a partly checked one contributes its checked
 * files. The setters only add checks, and OK is disabled while the root is Unchecked.
 */
namespace sytaTor.SqlServer.Components.FilesAndFilegroups
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Crownwood.DotNetMagic.Controls;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.SytaTor;
    using Devart.SytaTor.SqlServer;
    using CheckState = Crownwood.DotNetMagic.Controls.CheckState;

    partial class FilesAndFilegroupsBrowser : SizeableDialog
    {
        private SqlDatabase database;

        /// <summary>
        /// LoadData must run before SetOKButtonEnabled, which reads the root at Nodes[0].
        /// DialogResult starts as Ignore until one of the two buttons sets OK or Cancel.
        /// </summary>
        public FilesAndFilegroupsBrowser(SqlDatabase db)
        {
            InitializeComponent();
            InitializeTexts();
            this.DialogResult = DialogResult.Ignore;
            this.database = db;
            LoadData();
            SetOKButtonEnabled();
            treeFilesAndFilegroups.ExpandAll();
        }

        protected override string HelpKeyword { get { return HelpKeywords.BackupDatabaseGeneralPage; } }

        public List<SqlDbFile> SelectedFiles
        {
            get { return GetSelectedFiles(); }
            set { SetSelectedFiles(value); }
        }

        public List<SqlDbFileGroup> SelectedFileGroups
        {
            get { return GetSelectedFileGroups(); }
            set { SetSelectedFilegroups(value); }
        }

        /// <summary>
        /// Filegroup names come first, then file names, joined with commas, and Union drops
        /// repeated names. Example: PRIMARY fully checked, plus file f2 checked alone in a partly
        /// checked group, gives "PRIMARY,f2".
        /// </summary>
        public string SelectedFilesAndFileGroups
        {
            get
            {
                return string.Join(",", SelectedFileGroups.Select(n => n.Name).Union(SelectedFiles.Select(n => n.Name)).ToArray());
            }
        }

        private void InitializeTexts()
        {
            btOK.Text = MsSqlRes.FilesAndFilegroupsBrowser_btOK_Text;
            btCancel.Text = MsSqlRes.FilesAndFilegroupsBrowser_btCancel_Text;
            this.Text = MsSqlRes.FilesAndFilegroupsBrowser_this_Text;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Returns the index of the first direct child whose text matches exactly, or -1. It only
        /// searches and changes nothing.
        /// </summary>
        private int SelectNodeWithText(string text, Node node)
        {
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                if (node.Nodes[i].Text == text)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True while a recomputed parent state bubbles upward, so the parent's own handler does
        /// not push that state back down onto its children.
        /// </summary>
        private bool isHandling = false;
        /// <summary>
        /// Counts nested handler calls, so the OK button is re-evaluated once, when the outermost
        /// call ends.
        /// </summary>
        int level = 0;
        private void node_CheckStateChanged(object sender, EventArgs e)
        {
            treeFilesAndFilegroups.BeginUpdate();
            level++;

            try
            {
                var node = (Node)sender;

                // Only a change not caused by upward recomputation is copied to all descendants.
                // The flag is set afterwards, so the parent update below, and the handlers it
                // triggers in turn, skip this step.
                if (!isHandling)
                {
                    ProcessTreeNodeCheck(node, node.CheckState);
                    isHandling = true;
                }

                var parent = ((Node)sender).Parent;
                if (parent == null)
                    return;

                var nodes = parent.Nodes.Cast<Node>();

                // Example: a filegroup whose files are A Checked and B Unchecked becomes Mixed.
                // Setting the parent raises its own handler, which recomputes the next level up,
                // and so on to the root.
                if (nodes.All(n => n.CheckState == CheckState.Checked))
                    parent.CheckState = CheckState.Checked;
                else if (nodes.All(n => n.CheckState == CheckState.Unchecked))
                    parent.CheckState = CheckState.Unchecked;
                else
                    parent.CheckState = CheckState.Mixed;
            }
            finally
            {
                // Reset in finally, so an exception here does not stop later user clicks from
                // propagating downward. BeginUpdate and EndUpdate stay paired.
                isHandling = false;
                treeFilesAndFilegroups.EndUpdate();

                level--;
                if (level == 0)
                    SetOKButtonEnabled();
            }
        }

        private void LoadData()
        {
            treeFilesAndFilegroups.BeginUpdate();
            try
            {
                var root = new Node(database.Name);
                root.CheckStateChanged += new EventHandler(node_CheckStateChanged);

                // Log files are skipped. AddNodeSafe reuses a child with the same text, so files
                // that share a type and a filegroup land under one type node and one filegroup
                // node.
                foreach (var file in database.DbFiles)
                {
                    if (file.FileType == DbFileType.LogFile)
                        continue;

                    var typeNode = file.FileType.ToString();

                    var typeNodeFolder = AddNodeSafe(root, typeNode);
                    var fgNodeFolder = AddNodeSafe(typeNodeFolder, file.Filegroup);
                    // Holds the database filegroup with the same name, or null when none matches.
                    // The root is added to the tree only after all its children exist.
                    fgNodeFolder.Tag = database.Filegroups.FirstOrDefault(fg => fg.Name == file.Filegroup);

                    var fileNode = AddNodeSafe(fgNodeFolder, file.Name);
                    fileNode.Tag = file;
                }

                treeFilesAndFilegroups.Nodes.Add(root);
            }
            finally
            {
                treeFilesAndFilegroups.EndUpdate();
            }
        }

        private void SetOKButtonEnabled()
        {
            // Mixed and Checked both enable OK; only a fully unchecked root disables it.
            btOK.Enabled = treeFilesAndFilegroups.Nodes[0].CheckState == CheckState.Unchecked ? false : true;
        }

        /// <summary>
        /// Post-order: children are set before the node itself, and each assignment can raise that
        /// node's handler.
        /// </summary>
        private void ProcessTreeNodeCheck(Node node, CheckState selectionState)
        {
            foreach (Node n in node.Nodes)
            {
                ProcessTreeNodeCheck(n, selectionState);
            }
            node.CheckState = selectionState;
        }

        /// <summary>
        /// Returns the existing child with that text, or creates one wired to the shared handler,
        /// so every node in the tree reports its check changes.
        /// </summary>
        private Node AddNodeSafe(Node parentNode, string nodeText)
        {
            int index = SelectNodeWithText(nodeText, parentNode);
            if (index == -1)
            {
                var newNode = new Node(nodeText);
                newNode.CheckStateChanged += new EventHandler(node_CheckStateChanged);
                parentNode.Nodes.Add(newNode);
                return newNode;
            }
            return parentNode.Nodes[index];
        }

        /// <summary>
        /// Walks the type, filegroup and file levels. Nodes whose Tag is in the list are checked
        /// and the rest are left as they are, so this adds to the current selection. Each check
        /// raises the handler, which updates the ancestors.
        /// </summary>
        private void SetSelectedFiles(List<SqlDbFile> sqlDbFiles)
        {
            foreach (Node level0 in treeFilesAndFilegroups.Nodes[0].Nodes)
            {
                foreach (Node level1 in level0.Nodes)
                {
                    foreach (Node node in level1.Nodes)
                    {
                        if (sqlDbFiles.Contains((SqlDbFile)node.Tag))
                        {
                            node.CheckState = CheckState.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads only partly checked filegroups. A fully checked filegroup is returned by
        /// GetSelectedFileGroups instead, so its files never appear here.
        /// </summary>
        private List<SqlDbFile> GetSelectedFiles()
        {
            var nodes = new List<SqlDbFile>();

            foreach (Node level0 in treeFilesAndFilegroups.Nodes[0].Nodes)
            {
                foreach (Node level1 in level0.Nodes)
                {
                    if (level1.CheckState == CheckState.Mixed)
                    {
                        nodes.AddRange(level1.Nodes.Cast<Node>()
                            .Where(n => n.CheckState == CheckState.Checked)
                            .Select(n => (SqlDbFile)n.Tag));
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Returns the Tag of each fully checked filegroup node, which LoadData set to the matching
        /// filegroup.
        /// </summary>
        private List<SqlDbFileGroup> GetSelectedFileGroups()
        {
            var nodes = new List<SqlDbFileGroup>();

            foreach (Node level0 in treeFilesAndFilegroups.Nodes[0].Nodes)
            {
                foreach (Node file in level0.Nodes)
                {
                    if (file.CheckState == CheckState.Checked)
                    {
                        nodes.Add((SqlDbFileGroup)(file.Tag));
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Checks the filegroup nodes whose Tag is in the list. Through the handler, checking one
        /// pushes Checked down to all of its files.
        /// </summary>
        private void SetSelectedFilegroups(List<SqlDbFileGroup> sqlDbFiles)
        {
            foreach (Node level0 in treeFilesAndFilegroups.Nodes[0].Nodes)
            {
                foreach (Node file in level0.Nodes)
                {
                    if (sqlDbFiles.Contains((SqlDbFileGroup)(file.Tag)))
                    {
                        file.CheckState = CheckState.Checked;
                    }
                }
            }
        }
    }
}
