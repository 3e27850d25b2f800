/*
 * Builds the options tree from exported option pages, caches it in a stream, and stores option
 * groups in the registry and in XML. GetTree makes category nodes from the pages' category
 * attributes and links each one under its parent, taking several passes when a child comes before
 * its parent. It then hangs each page leaf under its category. SaveToCache prunes that tree and
 * writes it depth-first, LoadFromCache reads it back in the same field order, and
 * DiscardLoadedData forces a rebuild. Registry loading and saving, XML import and export, and
 * resets all act on groups looked up by name, and Commit saves a group and raises the change
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell.Common;
using Devart.Shell.UI;
using System.IO;
using System.Xml;
using Devart.Shell;
using Microsoft.Win32;

namespace Devart.Shell.Studio.Main
{
  #region Option manager

  internal class OptionManager : Devart.Shell.OptionManager, ICacheable, IUserSettings
  {
    /// <summary>
    /// Root of the options tree, created on demand in GetTree with an empty owner Guid, no id, no
    /// type, an empty display name and order -1.
    /// </summary>
    private OGroup FTree;
    /// <summary>
    /// True once the tree has been built by GetTree or read by LoadFromCache, so later GetTree
    /// calls return it unchanged; DiscardLoadedData clears it.
    /// </summary>
    private bool FTreeIsLoaded;

    /// <summary>
    /// Returns the field as it is without building it, so it is null or unfilled until GetTree or
    /// LoadFromCache has run.
    /// </summary>
    internal OGroup Tree
    {
      get { return FTree; }
    }

    private OGroup GetTree()
    {
      if (FTree == null)
        FTree = new OGroup(Guid.Empty, null, null, string.Empty, -1);

      if (FTreeIsLoaded)
        return FTree;

      // The flag is set before building, so if an exception is thrown below, later calls return
      // the partly built tree instead of trying again.
      FTreeIsLoaded = true;
      Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>> unlinkedNodes =
        new Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>>();
      Dictionary<string, OGroup> nodes = new Dictionary<string, OGroup>();
      IEnumerable<IExportDefinition> pages = ServiceManager.GetService<IMefService>().GetExports<IOptionPage>();
      foreach (var page in pages)
      {
        // When several pages declare the same category id, only the first one seen creates the
        // node; the ContainsKey checks skip the rest.
        foreach (OptionPageCategoryAttribute cat in Type.GetType(page.Type).GetCustomAttributes(typeof(OptionPageCategoryAttribute), false))
        {
          if (cat.Parent == null)
          {
            if (!nodes.ContainsKey(cat.Id))
            {
              var node = new OGroup(page.ContainerId, cat.Id, null, cat.GetValue(), cat.Order);
              nodes.Add(cat.Id, node);
              // An earlier page may have parked this id while waiting for a parent, so that entry
              // is dropped once the node exists.
              unlinkedNodes.Remove(cat.Id);
              FTree.AddChild(node);
            }
          }
          else if (!nodes.ContainsKey(cat.Id))
          {
            OGroup parent = null;
            // If the parent category has not been created yet, the category is parked in
            // unlinkedNodes under its id, and a later declaration of the same id overwrites it.
            if (nodes.TryGetValue(cat.Parent, out parent))
            {
              var node = new OGroup(page.ContainerId, cat.Id, null, cat.GetValue(), cat.Order);
              parent.AddChild(node);
              nodes.Add(cat.Id, node);
              unlinkedNodes.Remove(cat.Id);
            }
            else
              unlinkedNodes[cat.Id] = new Tuple<Guid, OptionPageCategoryAttribute>(page.ContainerId, cat);
          }
        }
      }
      
      // Repeats passes until one links nothing. For example, if C (parent B) and B (parent A) are
      // parked and A is a root, pass one links B, pass two links C, and pass three finds nothing
      // left and stops.
      do
      {
      } while (TryLinkNodes(unlinkedNodes, nodes));
      
      // Anything still parked names a parent that no attribute ever creates, so all such
      // categories are reported in one exception.
      if (unlinkedNodes.Count > 0)
      {
        StringBuilder builder = new StringBuilder();
        foreach (var node in unlinkedNodes.Values)
        {
          builder
            .Append("Cannot find parent option category for ")
            .Append(node.Item2.Name)
            .Append(':')
            .Append(node.Item2.Id)
            .AppendLine();
        }
        
        // Removes the line break added after the last entry.
        builder.Remove(builder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        throw new InvalidOperationException(builder.ToString());
      }

      // Second pass: each page export that has an Id becomes a leaf carrying the page type. Pages
      // without an Id add no node.
      foreach (var page in pages)
      {
        string id = page.GetProperty<string>("Id");
        if (!string.IsNullOrEmpty(id))
        {
          int order = page.GetProperty<int>("Order");
          string category = page.GetProperty<string>("Category");
          string resource = page.GetProperty<string>("Resource");
          string name = page.GetProperty<string>("Name");
          OGroup leaf = new OGroup(page.ContainerId, id, page.Type, StringResourceAttribute.GetValue(resource, name), order);
          OGroup parent = null;
          // An empty Category puts the leaf at the root; a category that names no node is an
          // error.
          if (string.IsNullOrEmpty(category))
            FTree.AddChild(leaf);
          else if (nodes.TryGetValue(category, out parent))
            parent.AddChild(leaf);
          else
            throw new InvalidOperationException("Page " + name + " can't be added to the category " + category + " because it doesn't exist.");
        }
      }

      return FTree;
    }

    /// <summary>
    /// Makes one pass over the parked categories and returns true only if that pass linked at least
    /// one of them.
    /// </summary>
    private bool TryLinkNodes(Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>> unlinkedNodes,
      Dictionary<string, OGroup> nodes)
    {
      if (unlinkedNodes.Count == 0)
        return false;

      int count = unlinkedNodes.Count;
      // The keys are copied first because entries are removed while the loop runs.
      foreach (string key in unlinkedNodes.Keys.ToArray())
      {
        Tuple<Guid, OptionPageCategoryAttribute> pair = unlinkedNodes[key];
        Guid containerId = pair.Item1;
        OptionPageCategoryAttribute cat = pair.Item2;
        if (!nodes.ContainsKey(cat.Id))
        {
          OGroup parent = null;
          if (nodes.TryGetValue(cat.Parent, out parent))
          {
            OGroup node = new OGroup(containerId, cat.Id, null, cat.GetValue(), cat.Order);
            parent.AddChild(node);
            nodes.Add(cat.Id, node);
            unlinkedNodes.Remove(key);
          }
        }
      }

      return count > unlinkedNodes.Count;
    }

    /// <summary>
    /// Prunes depth-first, so a group whose children were all removed can then be removed itself.
    /// The loop walks backwards so that RemoveAt does not skip the next child. The root itself is
    /// never removed.
    /// </summary>
    private void ClearEmptyNodes(OGroup current)
    {
      for (int i = current.Childs.Count - 1; i >= 0; i--)
      {
        OGroup currentChild = current.Childs[i];
        ClearEmptyNodes(currentChild);
        bool containsLeaves = !string.IsNullOrEmpty(currentChild.ViewId);
        // A child is dropped if it has no display name, or if it has no ViewId and no children
        // left.
        if (currentChild.DisplayName == null || (!containsLeaves && currentChild.Childs.Count <= 0))
          current.Childs.RemoveAt(i);
      }
    }

    /// <summary>
    /// Writes the node before its children, with the child count ahead of them; the field order
    /// must match LoadNode exactly.
    /// </summary>
    private void SaveNode(Stream stream, OGroup node)
    {
      StreamHelper.WriteString(stream, node.ViewId);
      StreamHelper.WriteString(stream, node.DisplayName);
      StreamHelper.WriteString(stream, node.TypeName);
      StreamHelper.WriteInt(stream, node.Position);
      StreamHelper.WriteString(stream, node.OwnerId.ToString());
      StreamHelper.WriteInt(stream, node.Childs.Count);
      foreach (OGroup childNode in node.Childs)
        SaveNode(stream, childNode);
    }

    private OGroup LoadNode(Stream stream)
    {
      string viewId = StreamHelper.ReadString(stream);
      string displayName = StreamHelper.ReadString(stream);
      string typeName = StreamHelper.ReadString(stream);
      int position = StreamHelper.ReadInt(stream);
      string ownerId = StreamHelper.ReadString(stream);
      // The owner id was written as a Guid string, and a malformed value makes the Guid
      // constructor throw.
      OGroup result = new OGroup(new Guid(ownerId), viewId, typeName, displayName, position);
      int childCount = StreamHelper.ReadInt(stream);
      for (int i = 0; i < childCount; i++)
      {
        OGroup node = LoadNode(stream);
        // The parent link is set explicitly, then the child is added straight to Childs.
        node.SetParent(result);
        result.Childs.Add(node);
      }

      return result;
    }

    /// <summary>
    /// Flushes the changes to the storage.
    /// </summary>
    /// <param name="category">Group name to commit changes for.</param>
    private void Commit(string category)
    {
      // Writes the group to the registry first, then notifies listeners with the group's name and
      // instance.
      Devart.Shell.OptionGroupHolder group = FindOptionGroup(category);
      this.SaveGroup(group);
      base.RaiseGroupChanged(group.Name, group.OptionGroup);
    }
    
    public override bool EditOptions(object owner, string category, IOptionGroup optionGroup, bool showIcon)
    {
      using (EditOptionsForm editor = new EditOptionsForm())
      {
        editor.ActivateByHeaderName(category);
        editor.ShowIcon = showIcon;
        editor.ShowTree(optionGroup);
        // A null owner makes the main window the dialog parent; settings are saved only when the
        // dialog returns OK.
        if (editor.ShowDialog(owner == null ? ServiceManager.MainWindow : (IWin32Window)owner) == System.Windows.Forms.DialogResult.OK)
        {
          Save();
          return true;
        }
        return false;
      }
    }
    protected override void LoadGroups()
    {
      foreach (var group in ServiceManager.GetService<IMefService>().GetExports<IOptionGroup>())
      {
        string name = group.GetProperty<string>("Name");
        this.RegisterOptionGroup(name, group.Type, group.ContainerId);
      }
    }
    protected override void LoadGroup(OptionGroupHolder group)
    {
      // A group with no instance has nothing to read into, so it is skipped.
      if (group.OptionGroup == null)
        return;   //package options are not loaded yet

      try
      {
        // Base loading runs first, then any values in the registry key are applied over it. A
        // missing key keeps the base result, and open or read failures are only traced.
        base.LoadGroup(group);
        string keyPath = ServiceManager.Shell.GetRegistryRoot() + @"Options\" + group.Name;
        RegistryKey key = null;
        try
        {
          key = Registry.CurrentUser.OpenSubKey(keyPath);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }
        
        if (key != null)
        {
          try
          {
            group.OptionGroup.Load(key);
          }
          catch (Exception e)
          {
            Tracer.WriteException(e);
          }

          key.Close();
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    protected override void SaveGroup(OptionGroupHolder group)
    {
      if (group.OptionGroup == null)
        return;   //package options are not loaded yet

      try
      {
        string keyPath = ServiceManager.Shell.GetRegistryRoot() + @"Options\" + group.Name;
        // Existing values are deleted first so that names the group no longer writes do not
        // remain; subkeys are left alone, and a failure to delete a value is ignored.
        RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true);
        if (key != null)
        {
          string[] names = key.GetValueNames();
          if (names != null)
          {
            foreach (string name in names)
            {
              try
              {
                key.DeleteValue(name, false);
              }
              catch
              {
              }
            }
          }

          key.Close();
        }

        // Opens the key, creating it if needed, and writes the group's current values.
        key = Registry.CurrentUser.CreateSubKey(keyPath);
        if (key != null)
        {
          try
          {
            group.OptionGroup.Save(key);
          }
          catch (Exception e)
          {
            Tracer.WriteException(e);
          }

          key.Close();
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    #region IUserSettings implementation

    /// <summary>
    /// Exports the Studio's user settings for the specified option category.
    /// </summary>
    /// <param name="category">The category name.</param>
    /// <param name="writer">The XmlTextWriter of the output stream.</param>
    public void ExportSettings(string category, XmlTextWriter writer)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", category, "ExportSettings"), "category");

      optionGroup.Save(writer);
    }

    /// <summary>
    /// Imports the Studio's user settings for the specified option category.
    /// </summary>
    /// <param name="category">The category name.</param>
    /// <param name="reader">The XmlTextReader of the input stream.</param>
    public void ImportSettings(string category, XmlTextReader reader)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", category, "ImportSettings"), "category");

      bool loadCommonSettings = false;

      // Expected layout: an optional General element with the common settings, then a Specific
      // element that is skipped. An empty General leaves loadCommonSettings false, so the reader
      // is then read in the flat legacy form at its current position.
      if (reader.Name == "General")
        if (reader.IsEmptyElement)
        {
          reader.Skip();
        }
        else
        {
          reader.ReadStartElement();
          optionGroup.Load(reader);
          loadCommonSettings = true;
          reader.ReadEndElement();
        }

      if (reader.Name == "Specific")
        reader.Skip();

      // Compatible with legacy versions
      if (!loadCommonSettings)
        optionGroup.Load(reader);

      // Import persists to the registry and raises the change event just as a reset does.
      this.Commit(category);
    }

    /// <summary>
    /// Resets the Studio's user settings for the specified option category.
    /// </summary>
    /// <param name="category">The category name.</param>
    public void ResetSettings(string category)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", category, "ResetSettings"), "category");

      optionGroup.SetDefaults();

      this.Commit(category);
    }

    #endregion

    public void DiscardLoadedData()
    {
      // Only the children are cleared, so GetTree builds the tree afresh.
      if (FTree != null)
        FTree.Childs.Clear();
      FTreeIsLoaded = false;
    }

    public void LoadFromCache(System.IO.Stream stream)
    {
      // Replaces the whole root with the cached copy and marks it loaded, so GetTree will not
      // rebuild it from the exports; the stream must be positioned at data written by SaveToCache.
      FTree = LoadNode(stream);
      FTreeIsLoaded = true;
    }

    public void SaveToCache(System.IO.Stream stream)
    {
      // Builds the tree if needed, then prunes the live tree in place, so Tree loses its empty
      // nodes too before it is written.
      GetTree();
      ClearEmptyNodes(FTree);
      SaveNode(stream, FTree);
    }
  }

  #endregion
}
