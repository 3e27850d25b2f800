using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A dialog that browses the folders a browser provider lists (the local disks or a server's): a folder tree read
  /// level by level as nodes open, and, where files are asked for, a file name box. SelectedPath is the chosen folder.
  /// </summary>
  public class FolderBrowserForm : Form
  {
    private readonly IFileSystemBrowserProvider provider;
    private readonly Label header = new Label { Dock = DockStyle.Top, Height = 32, Padding = new Padding(8, 8, 8, 0) };
    private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
    private readonly TextBox fileBox = new TextBox { Dock = DockStyle.Bottom, Visible = false };
    private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
    private string selectedPath;

    public FolderBrowserForm(IFileSystemBrowserProvider provider, string selectedPath)
    {
      this.provider = provider;
      this.selectedPath = selectedPath;
      Size = new Size(420, 480);
      StartPosition = FormStartPosition.CenterParent;
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
      buttons.Controls.Add(cancel);
      buttons.Controls.Add(ok);
      AcceptButton = ok;
      CancelButton = cancel;
      Controls.Add(tree);
      Controls.Add(fileBox);
      Controls.Add(buttons);
      Controls.Add(header);
      tree.BeforeExpand += (s, e) => Fill(e.Node);
      tree.AfterSelect += (s, e) => { if (TrackSelectedPath || e.Action != TreeViewAction.Unknown) this.selectedPath = PathOf(e.Node); };
    }

    public string HeaderText { get { return header.Text; } set { header.Text = value; } }

    public bool Multiselect { get; set; }

    public string Filter { get; set; }

    public bool AllowCreate { get; set; }

    public bool TrackSelectedPath { get; set; }

    /// <summary>Whether a file is chosen too (typed into the file name box, in the chosen folder).</summary>
    public bool ShowFiles { get { return fileBox.Visible; } set { fileBox.Visible = value; } }

    public string SelectedFile { get { return fileBox.Text; } set { fileBox.Text = value; } }

    /// <summary>The files named in the file name box (several split by ';'), each in the chosen folder; null when none is named.</summary>
    public string[] SelectedFiles
    {
      get
      {
        string[] names = SelectedFile.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        if (names.Length == 0)
          return null;
        string folder = SelectedPath;
        string separator = folder.StartsWith("/", StringComparison.Ordinal) ? "/" : "\\";
        for (int i = 0; i < names.Length; i++)
          names[i] = folder.Length == 0 || folder.EndsWith(separator, StringComparison.Ordinal) ? folder + names[i].Trim() : folder + separator + names[i].Trim();
        return names;
      }
    }

    /// <summary>The chosen folder, in the form the provider's source uses.</summary>
    public string SelectedPath
    {
      get { return provider.FormatSelectedPath(selectedPath ?? string.Empty); }
      set { selectedPath = value; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      List<string> roots = provider.HasDrives ? provider.GetDirectories(null) : new List<string> { provider.Directory };
      foreach (string root in roots ?? new List<string>())
        tree.Nodes.Add(NewNode(root));
      if (string.IsNullOrEmpty(Text))
        Text = provider.SourceName;
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      provider.Cancel();
      base.OnFormClosed(e);
    }

    private static TreeNode NewNode(string text)
    {
      var node = new TreeNode(text);
      node.Nodes.Add(new TreeNode());
      return node;
    }

    /// <summary>Lists a folder's subfolders the first time it opens (the empty child only marks it as openable).</summary>
    private void Fill(TreeNode node)
    {
      if (node.Nodes.Count != 1 || node.Nodes[0].Text.Length != 0)
        return;
      node.Nodes.Clear();
      foreach (string directory in provider.GetDirectories(PathOf(node)) ?? new List<string>())
        node.Nodes.Add(NewNode(directory));
    }

    /// <summary>A node's path: its parents' names joined by the separator the root uses ('/' for a root that starts with it, else '\').</summary>
    private static string PathOf(TreeNode node)
    {
      var parts = new List<string>();
      TreeNode root = node;
      for (TreeNode n = node; n != null; n = n.Parent)
      {
        parts.Insert(0, n.Text.TrimEnd('\\', '/'));
        root = n;
      }
      string separator = root.Text.StartsWith("/", StringComparison.Ordinal) ? "/" : "\\";
      return string.Join(separator, parts) + (parts.Count == 1 ? separator : string.Empty);
    }
  }
}
