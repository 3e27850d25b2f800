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
    // 044's document outline: the outline of an open document (an IOutline that the document's source gives) in the
    // outline window's tree (044 TreeOutlineControl, made by the window for each document).
    private class ScriptNode : IOutlineNode
    {
      public ScriptNode(ScriptNode parent, string text)
      {
        Parent = parent;
        Text = text;
        if (parent != null)
          parent.Nodes.Add(this);
      }

      public string Text { get; set; }
      public int ImageIndex { get { return 0; } }
      public bool Visible { get { return Visibility == VisibilityState.Visible; } }
      public VisibilityState Visibility { get; set; }
      public bool HasChildren { get { return Nodes.Count > 0; } }
      public IOutlineNode Parent { get; private set; }
      public IList<IOutlineNode> Nodes { get; } = new List<IOutlineNode>();
      public TextSpan TextSpan { get { return null; } }
    }

    private class ScriptOutline : IOutline
    {
      public readonly List<string> Navigated = new List<string>();
      public IOutlineNode Root { get; set; }
      public IOutlineNode ActiveNode { get; set; }
      public string Name { get { return "SQL"; } }
      public bool Navigate(IOutlineNode node) { return Navigate(node, false); }
      public bool Navigate(IOutlineNode node, bool activate) { Navigated.Add(node.Text + (activate ? "!" : "")); return true; }
      public void Synchronize(IOutlineNode node) { }
      public event OutlineChangedEventHandler OutlineChanged { add { } remove { } }
      public event OutlineChangingEventHandler OutlineChanging { add { } remove { } }
    }

    [Fact]
    public void TheOutlineTreeFollowsTheScriptAndADoubleClickMovesTheCaretToTheStatement()
    {
      var root = new ScriptNode(null, "script.sql");
      var select = new ScriptNode(root, "SELECT");
      new ScriptNode(select, "FROM orders");
      var batch = new ScriptNode(root, "GO") { Visibility = VisibilityState.NotVisible };
      new ScriptNode(batch, "INSERT");
      var outline = new ScriptOutline { Root = root, ActiveNode = select };
      Type treeType = typeof(Devart.SytaTor.DocumentOutline.OutlineWindowControl).Assembly.GetType("Devart.SytaTor.DocumentOutline.TreeOutlineControl");
      using (var form = new Form())
      {
        var tree = (DevExpress.XtraTreeList.TreeList)Activator.CreateInstance(treeType, true);
        form.Controls.Add(tree);
        form.Show();
        treeType.GetMethod("SetOutline").Invoke(tree, new object[] { outline });

        // The hidden batch node's statement stands under the script in its place; the active statement is focused.
        var top = tree.Nodes[0];
        Assert.Equal(new[] { "SELECT", "INSERT" }, top.Nodes.Select(n => (string)n.GetValue(0)).ToArray());
        Assert.Equal("SELECT", (string)tree.FocusedNode.GetValue(0));

        // The script changed: the tree follows it.
        new ScriptNode(root, "UPDATE");
        treeType.GetMethod("UpdateOutline").Invoke(tree, null);
        Assert.Equal(new[] { "SELECT", "INSERT", "UPDATE" }, tree.Nodes[0].Nodes.Select(n => (string)n.GetValue(0)).ToArray());

        tree.FocusedNode = tree.Nodes[0].Nodes[2];
        treeType.GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tree, new object[] { EventArgs.Empty });
        Assert.Equal("UPDATE!", outline.Navigated.Last());
      }
    }

    [Fact]
    public void AnOutlineWithAHiddenRootListsItsStatementsUnderTheRoot()
    {
      var root = new ScriptNode(null, "script.sql") { Visibility = VisibilityState.NotVisible };
      new ScriptNode(root, "SELECT");
      Type treeType = typeof(Devart.SytaTor.DocumentOutline.OutlineWindowControl).Assembly.GetType("Devart.SytaTor.DocumentOutline.TreeOutlineControl");
      using (var form = new Form())
      {
        var tree = (DevExpress.XtraTreeList.TreeList)Activator.CreateInstance(treeType, true);
        form.Controls.Add(tree);
        form.Show();
        treeType.GetMethod("SetOutline").Invoke(tree, new object[] { new ScriptOutline { Root = root } });
        Assert.Equal(new[] { "SELECT" }, tree.Nodes[0].Nodes.Select(n => (string)n.GetValue(0)).ToArray());
      }
    }

    // 044's grouped list box (035's server list): a heading for each group of the objects getter, empty groups left out;
    // scrolling steps over the headings.
    [Fact]
    public void TheGroupedComboBoxListsEachNonEmptyGroupUnderItsHeadingAndScrollsPastHeadings()
    {
      using (var form = new Form())
      {
        var box = new Devart.SytaTor.Controls.ComboBoxGroupEdit("Searching...");
        form.Controls.Add(box);
        form.Show();
        bool refreshed = false;
        box.GroupedObjectsGetter = force =>
        {
          refreshed = force;
          var groups = new Dictionary<string, ICollection>();
          groups["Recent"] = new[] { "srv1" };
          groups["Network"] = new string[0];
          groups["Local"] = new[] { "(local)", "srv2" };
          return groups;
        };
        box.ForceRefresh = true;
        Assert.True(box.Properties.InitializeObjects());
        Assert.True(refreshed);
        Assert.False(box.ForceRefresh);
        var items = box.Properties.Items.Cast<object>().ToList();
        Assert.Equal(5, items.Count);
        Assert.Equal("Recent", ((Devart.SytaTor.Controls.ComboBoxGroupItem)items[0]).ItemCaption);
        Assert.Equal("Local", ((Devart.SytaTor.Controls.ComboBoxGroupItem)items[2]).ItemCaption);
        Assert.Equal(string.Empty, items[2].ToString());

        var scroll = typeof(Devart.SytaTor.Controls.ComboBoxGroupEdit).GetMethod("GetNewScrollIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        box.SelectedIndex = 1;
        Assert.Equal(3, (int)scroll.Invoke(box, new object[] { 1 }));
        box.SelectedIndex = 1;
        Assert.Equal(1, (int)scroll.Invoke(box, new object[] { -1 }));
      }
    }

    // 043's number cell editor (NumberEdit on RepositoryItemNumberEdit): a double shows all 17 digits only while
    // its option reads "R" (a change in another option group leaves it), typed text becomes the column's number
    // type when the editor is validated, and text that is no number keeps the editor with the reason.
    [Fact]
    public void TheNumberEditorShowsRoundTripDigitsByItsOptionAndReadsTypedTextAsTheColumnsType()
    {
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
      IOptionService before = ServiceManager.Options;
      string format = "R";
      var options = new Moq.Mock<IOptionService>();
      options.Setup(o => o.GetValue("DataEditor", "FloatFormat")).Returns(() => format);
      ServiceManager.RegisterService(typeof(IOptionService).GUID, id => options.Object);
      try
      {
        var item = new Devart.SytaTor.UI.Editors.RepositoryItemNumberEdit("DataEditor", "FloatFormat", typeof(double), TypeCode.Double);
        Assert.Equal("0.10000000000000001", item.GetDisplayText(0.1));
        format = "G";
        options.Raise(o => o.OptionsChanged += null, new OptionsChangedEventArgs("Other", null));
        Assert.Equal("0.10000000000000001", item.GetDisplayText(0.1));
        options.Raise(o => o.OptionsChanged += null, new OptionsChangedEventArgs("DataEditor", null));
        Assert.Equal("0.1", item.GetDisplayText(0.1));

        using (var edit = new Devart.SytaTor.UI.Editors.NumberEdit())
        {
          edit.Properties.Assign(item);
          edit.Text = "2.5";
          Assert.True(edit.DoValidate());
          Assert.Equal(2.5, edit.EditValue);
          edit.Text = "two";
          Assert.False(edit.DoValidate());
          Assert.NotEmpty(edit.ErrorText);
        }
        item.Dispose();
      }
      finally
      {
        ServiceManager.RegisterService(typeof(IOptionService).GUID, id => before);
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    // A number editor made for an option and given another's settings (as a grid column's editor is) follows the
    // option through one handler, so once disposed it no longer reads the option when the option changes.
    [Fact]
    public void ADisposedNumberEditorGivenAnothersSettingsNoLongerFollowsItsOption()
    {
      IOptionService before = ServiceManager.Options;
      int reads = 0;
      var options = new Moq.Mock<IOptionService>();
      options.Setup(o => o.GetValue("DataEditor", "FloatFormat")).Returns(() => { reads++; return "G"; });
      ServiceManager.RegisterService(typeof(IOptionService).GUID, id => options.Object);
      try
      {
        var source = new Devart.SytaTor.UI.Editors.RepositoryItemNumberEdit("DataEditor", "FloatFormat", typeof(double), TypeCode.Double);
        var column = new Devart.SytaTor.UI.Editors.RepositoryItemNumberEdit("DataEditor", "FloatFormat", typeof(double), TypeCode.Double);
        column.Assign(source);
        source.Dispose();
        column.Dispose();
        reads = 0;
        options.Raise(o => o.OptionsChanged += null, new OptionsChangedEventArgs("DataEditor", null));
        Assert.Equal(0, reads);
      }
      finally
      {
        ServiceManager.RegisterService(typeof(IOptionService).GUID, id => before);
      }
    }
}
}
