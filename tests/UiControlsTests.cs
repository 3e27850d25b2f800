using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.UI.Tree;
using Xunit;
using TreeNode = Crownwood.DotNetMagic.Controls.Node;

namespace Tests
{
  // 043's shared controls: the hierarchy control (the studio's tree of hierarchies, in the object select controls and the security manager).
  public class UiControlsTests
  {
    private class Item : Devart.SytaTor.UI.Hierarchy.Node
    {
      public Item(string name, bool leaf) : base(name) { IsAlwaysLeaf = leaf; }
      public override string ToString() { return (string)NodeObject; }
    }

    // A hierarchy as a host would hand it to the control: children by parent, loaded on request.
    private class Tree : IHierarchy
    {
      public readonly Dictionary<INode, List<INode>> Children = new Dictionary<INode, List<INode>>();
      public readonly List<INode> Roots = new List<INode>();
      public int Loads;
      public bool Loading;

      public Item Add(Item parent, string name, bool leaf)
      {
        var item = new Item(name, leaf) { ParentNode = parent, ParentHierarchy = this };
        List<INode> list = parent == null ? Roots : (Children.TryGetValue(parent, out var l) ? l : Children[parent] = new List<INode>());
        list.Add(item);
        return item;
      }

      public IList GetChildren(INode parentNode) { Loads++; return parentNode == null ? Roots : (Children.TryGetValue(parentNode, out var l) ? l : new List<INode>()); }
      public INode GetChild(INode parentNode, int childIndex) { return (INode)GetChildren(parentNode)[childIndex]; }
      public int GetChildCount(INode parentNode) { return Loading && parentNode != null ? -1 : parentNode == null ? Roots.Count : (Children.TryGetValue(parentNode, out var l) ? l.Count : 0); }
      public bool IsRefreshing { get { return false; } }
      public void StartRefresh(INode node) { }
      public void StopRefresh() { }
      public void ClearHierarchy() { }
      public void DeleteNode(INode node) { }
      public bool DeleteObject(object instance, bool confirm) { return false; }
      public void UpdateNodeStatus(INode node) { }
      public INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand) { return null; }
      public IHierarchyWindow HierarchyWindow { get; set; }
      public IList GetChildrenRecursive(INode parentNode)
      {
        var all = new List<INode>();
        foreach (INode child in GetChildren(parentNode)) { all.Add(child); all.AddRange(GetChildrenRecursive(child).Cast<INode>()); }
        return all;
      }
      public event EventHandler<NodeAddedEventArgs> NodeAdded;
      public event EventHandler<NodeAddedEventArgs> NodeMoved;
      public event EventHandler<NodeEventArgs> NodeChanged;
      public event EventHandler<NodeEventArgs> NodeDeleted;
      public event EventHandler<NodeEventArgs> NodeChildrenInvalidated;
      public event EventHandler<NodeEventArgs> NodeChildrenRemoved;
      public event EventHandler<NodeEventArgs> RefreshStarted;
      public event EventHandler Refreshed;
      public event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;
      public event EventHandler Canceled;

      // A background load as a server's hierarchy runs it: started, the children read, the node's children invalidated,
      // refreshed; a root node added meanwhile is announced while the load runs.
      public void Load(Item parent, string root, params string[] names)
      {
        RefreshStarted?.Invoke(this, new NodeEventArgs(this, parent));
        foreach (string name in names)
          Add(parent, name, true);
        INode added = Add(null, root, true);
        NodeAdded?.Invoke(this, new NodeAddedEventArgs(this, null, Roots[Roots.Count - 2], added));
        Loading = false;
        NodeChildrenInvalidated?.Invoke(this, new NodeEventArgs(this, parent));
        Refreshed?.Invoke(this, EventArgs.Empty);
      }
    }

    [Fact]
    public void TheHierarchyControlShowsAHierarchyAndLoadsANodesChildrenWhenItIsExpanded()
    {
      var tree = new Tree();
      var db = tree.Add(null, "db", false);
      tree.Add(null, "empty", true);
      var tables = tree.Add(db, "Tables", false);
      tree.Add(tables, "orders", true);
      // The shell's image list, which the control takes its node icons from (ShellBase registers it).
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      using (var form = new Form())
      {
        var control = new HierarchyControl { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        control.AddHierarchy(tree);

        Assert.Same(control, tree.HierarchyWindow);
        Assert.Equal(new[] { "db", "empty" }, control.Nodes.Select(n => n.Text).ToArray());
        Assert.Same(db, control.SelectedNodes.Single());
        Assert.False(control.IsNodeExpanded(db));

        control.ExpandNode(db);
        Assert.True(control.IsNodeExpanded(db));
        TreeNode dbNode = control.Nodes[0];
        Assert.Equal(new[] { "Tables" }, dbNode.Nodes.Select(n => n.Text).ToArray());
        Assert.Same(tables, dbNode.Nodes[0].Tag);

        control.SelectNode(tables, true);
        Assert.Same(tables, control.SelectedNodes.Single());
        Assert.Equal("db\u0001Tables", control.GetNodePath(tables));
      }
    }
  
    [Fact]
    public void CheckingANodeWithItsChildrenMarksTheParentMixedUntilAllAreChecked()
    {
      var tree = new Tree();
      var db = tree.Add(null, "db", false);
      var tables = tree.Add(db, "Tables", false);
      var views = tree.Add(db, "Views", true);
      tree.Add(tables, "orders", true);
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      using (var form = new Form())
      {
        var control = new HierarchyControl { NodeCheckMode = NodeCheckMode.MultiDimensional };
        form.Controls.Add(control);
        form.Show();
        control.AddHierarchy(tree);
        control.ExpandNode(db);
        TreeNode dbNode = control.Nodes[0];

        control.SetNodeChecked(tables, CheckState.Checked);
        Assert.True(control.IsNodeChecked(tables));
        Assert.False(control.IsNodeChecked(views));
        Assert.Equal(Crownwood.DotNetMagic.Controls.CheckState.Mixed, dbNode.CheckState);

        control.SetNodeChecked(db, CheckState.Checked);
        Assert.True(control.IsNodeChecked(views));
        Assert.Equal(Crownwood.DotNetMagic.Controls.CheckState.Checked, dbNode.CheckState);
        control.SetNodeChecked(views, CheckState.Unchecked);
        Assert.Equal(Crownwood.DotNetMagic.Controls.CheckState.Mixed, dbNode.CheckState);

        // A node with its children is checked or not: the mixed state is the tree's own.
        Assert.Throws<ArgumentException>(() => control.SetNodeChecked(db, CheckState.Indeterminate));
      }
    }

    [Fact]
    public void ChildrenLoadedInTheBackgroundAndNodesAddedMeanwhileAreShownWhenTheHierarchyIsRefreshed()
    {
      var tree = new Tree();
      var db = tree.Add(null, "db", false);
      if (ServiceManager.Images == null)
        ServiceManager.AddService(typeof(IImageRepository).GUID, new Devart.Shell.Utils.ImageRepository());
      using (var form = new Form())
      {
        var control = new HierarchyControl();
        form.Controls.Add(control);
        form.Show();
        control.AddHierarchy(tree);
        tree.Loading = true;
        control.ExpandNode(db);
        Assert.False(control.IsNodeExpanded(db));

        tree.Load(db, "db2", "orders", "customers");
        TreeNode dbNode = control.Nodes[0];
        Assert.Equal(new[] { "orders", "customers" }, dbNode.Nodes.Select(n => n.Text).ToArray());
        Assert.True(control.IsNodeExpanded(db));
        // The root node announced during the load was held until the refresh ended, then added after db.
        Assert.Equal(new[] { "db", "db2" }, control.Nodes.Select(n => n.Text).ToArray());
      }
    }

    private class BatchModel : Devart.SytaTor.UI.CommandLineSettingsEditor.CmdEditorBuilderModel
    {
      public BatchModel() : base(null, new BaseCommandLineParameters()) { }
      public override string GetCmdText() { return "\"Studio.exe\" /backup"; }
    }

    // The command line editor's model (013's wizards save their settings as a batch file through it).
    [Fact]
    public void TheCommandLineModelSavesABatchFileInUtf8AndCountsNestedUpdates()
    {
      var model = new BatchModel();
      string file = System.IO.Path.GetTempFileName();
      try
      {
        System.IO.File.WriteAllText(file, "old");
        model.SaveCommandLineToFile(file, model.GetCmdText());
        Assert.Equal("chcp 65001" + Environment.NewLine + "\"Studio.exe\" /backup" + Environment.NewLine, System.IO.File.ReadAllText(file));
      }
      finally { System.IO.File.Delete(file); }

      var changes = new List<string>();
      model.PropertyChanged += (s, e) => changes.Add(e.PropertyName + "=" + model.IsUpdating);
      model.BeginUpdate();
      model.BeginUpdate();
      model.EndUpdate();
      Assert.True(model.IsUpdating);
      model.EndUpdate();
      model.EndUpdate();
      Assert.False(model.IsUpdating);
      Assert.Equal(new[] { "IsUpdating=True", "IsUpdating=False" }, changes.ToArray());
    }
}
}
