using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Vs;
using Devart.SytaTor.Projects;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.SytaTor.Vs
{
  /// <summary>
  /// The IDE's hierarchy of a database project (078's VsProject): its root stands for the DbProject that the shell's
  /// project service makes for the file (the hierarchy property -4011, as VsProjUtil.Hier2Proj reads it), its items
  /// for the project's folders and files, kept as the project adds and deletes nodes. The IDE's commands on an item
  /// go to the shell's commands (078's ProjectUI: Add Folder, Add New File, Add Existing File), which 001's project
  /// menu runs on the item's node; the root saves the project file.
  /// </summary>
  public sealed class VsDbProject : VsProject, ICommandTarget
  {
    private readonly Dictionary<INode, VsHierarchyNode> items = new Dictionary<INode, VsHierarchyNode>();
    private readonly ProjectHierarchyPopupProvider menu = new ProjectHierarchyPopupProvider(null);
    private DbProject project;
    private INode selected;

    public VsDbProject(IServiceProvider sp, VsProjectFactory factory, string fileName, bool load)
      : base(sp, factory, fileName, load)
    {
    }

    public DbProject Project
    {
      get { return project; }
    }

    public override bool Load(string filename, bool fReadOnly)
    {
      return Attach(projectFactory.CreateProject(filename, false) as DbProject);
    }

    public override bool Save(string filename, bool fSaveCopy)
    {
      if (project == null && !Attach(projectFactory.CreateProject(filename, true) as DbProject))
        return false;
      project.Save(filename);
      return true;
    }

    public override bool Save(VSSAVEFLAGS saveFlags)
    {
      return Save(Moniker, false);
    }

    private bool Attach(DbProject dbProject)
    {
      if (dbProject == null)
        return false;
      project = dbProject;
      Name = project.Name;
      INode root = project.GetChild(null, 0);
      items[root] = this;
      foreach (INode node in project.GetChildren(root))
        Add(root, node);
      project.NodeAdded += (sender, e) => Add(e.Parent, e.Node);
      project.NodeDeleted += (sender, e) => items[e.Node].Parent.RemoveItem(items[e.Node], false);
      return true;
    }

    /// <summary>An item for the node (and its children) at the node's place under its parent's item.</summary>
    private void Add(INode parent, INode node)
    {
      VsDbProjectItem item = new VsDbProjectItem(node);
      items[node] = item;
      items[parent].InsertItem(item, project.GetChildren(parent).IndexOf(node));
      foreach (INode child in project.GetChildren(node))
        Add(node, child);
    }

    public override bool GetProperty(VsHIProperty propId, out object pvar)
    {
      if ((int)propId == -4011 || (int)propId == -4012)
      {
        pvar = (int)propId == -4011 ? (object)project : project.GetChild(null, 0);
        return true;
      }
      return base.GetProperty(propId, out pvar);
    }

    /// <summary>
    /// The node search VsProjUtil asks each project for (the item id carries the node's IUnknown, the answer is the
    /// node's item id, nil for none); any other command goes to the shell's commands on the item's node.
    /// </summary>
    public override int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (pguidCmdGroup == CommandSet.SpecialCommandGroup && nCmdID == CommandSet.CmdIdSpecial1)
      {
        foreach (KeyValuePair<INode, VsHierarchyNode> pair in items)
        {
          IntPtr unknown = Marshal.GetIUnknownForObject(pair.Key);
          Marshal.Release(unknown);
          if (unchecked((uint)unknown.ToInt64()) == itemid)
            return (int)pair.Value.ItemId;
        }
        return unchecked((int)VSConstants.VSITEMID_NIL);
      }
      selected = NodeOf(itemid);
      return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, this, null);
    }

    public override int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
    {
      selected = NodeOf(itemid);
      return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, this, null);
    }

    private INode NodeOf(uint itemid)
    {
      VsDbProjectItem item = GetItem(itemid) as VsDbProjectItem;
      return item != null ? item.Node : project.GetChild(null, 0);
    }

    #region ICommandTarget: 001's project menu on the node the IDE's command is for

    string ICommandTarget.ShortcutContext
    {
      get { return menu.ShortcutContext; }
    }

    void ICommandTarget.RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      menu.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    CommandStatus ICommandTarget.UpdateCommand(ICommand command, object instance)
    {
      return menu.UpdateCommand(command, selected);
    }

    CommandStatus ICommandTarget.InvokeCommand(ICommand command, object instance)
    {
      return menu.InvokeCommand(command, selected);
    }

    #endregion
  }
}
