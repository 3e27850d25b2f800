/*
 * Keeps per-user option groups and the option page tree. Option groups are found through MEF
 * exports of IOptionGroup. Each group is read from and written to a registry key named
 * Options\<group name> under the shell's registry root. The page tree is built once from
 * IOptionPage exports and their OptionPageCategoryAttribute markings, then pruned and written to a
 * cache stream; LoadFromCache replaces it with a stored tree. Single groups can also be exported,
 * imported or reset through XML, and each of these except export saves the group at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core;
using Devart.Shell.Core.Win32;
using Devart.Shell.UI;
using Devart.Shell.Utils;
using Microsoft.Win32;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Devart.Shell.Options
{
  internal class Options : OptionsService, ICacheable, IUserSettings
  {
    /// <summary>
    /// Registers each exported group under its "Name" metadata, with its type and container id;
    /// LoadGroup below does nothing while a holder's OptionGroup is still null.
    /// </summary>
    protected override void LoadGroups()
    {
      IEnumerable<IExportDefinition> exportDefinitions = ServiceManager.GetService<IMefService>().GetExports<IOptionGroup>();
      foreach (IExportDefinition exportDef in exportDefinitions)
      {
        string name = exportDef.GetProperty<string>("Name");
        this.AddGroup(name, exportDef.Type, exportDef.ContainerId);
      }
    }

    protected override void LoadGroup(OptionGroupHolder optionHolder)
    {
      if (optionHolder.OptionGroup == null)
        return;

      try
      {
        // The base load runs first; values from the registry, when the key exists, are applied
        // after it.
        base.LoadGroup(optionHolder);

        RegistryKey settingsKey = null;

        try
        {
          // The key is opened writable; if it is missing the result is null, Load is skipped and
          // the group keeps what the base load gave it.
          settingsKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + @"Options\" + optionHolder.Name, true);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }

        if (settingsKey != null)
        {
            try
            {
                // A failure inside the group's own Load is only traced, so the key below is still
                // closed.
                optionHolder.OptionGroup.Load(settingsKey);
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
            }
            settingsKey.Close();
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    protected override void SaveGroup(OptionGroupHolder optionHolder)
    {
      if (optionHolder.OptionGroup == null)
        return;

      try
      {
        string optionGroupName = ServiceManager.Shell.GetRegistryRoot() + @"Options\" + optionHolder.Name;

        // Every existing value under the group key is deleted first, so names the group no longer
        // writes do not linger; subkeys are left alone and failed deletes are ignored.
        using( RegistryKey rk = Registry.CurrentUser.OpenSubKey( optionGroupName, true ) )
        {
          if( rk != null )
          {
            foreach (string valueName in rk.GetValueNamesSafe())
            {
              try
              {
                rk.DeleteValue(valueName, false);
              }
              catch
              {
              }
            }
          }
        }

        // CreateSubKey opens the key or creates it, so a group saved for the first time still gets
        // a key.
        using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(optionGroupName))
        {
          if (registryKey != null)
          {
            try
            {
              optionHolder.OptionGroup.Save(registryKey);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
            }
          }
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    /// <summary>
    /// Persists one group, then raises OnGroupSaved with its name; ImportSettings and ResetSettings
    /// call this after changing a group.
    /// </summary>
    private void SaveCategory(string category)
    {
      OptionGroupHolder optionHolder = this.GetGroupHolder(category);
      this.SaveGroup(optionHolder);
      this.OnGroupSaved(optionHolder.Name, optionHolder.OptionGroup);
    }

    /// <summary>
    /// Returns true only when the dialog ends with OK; a null parent falls back to the main window.
    /// </summary>
    public override bool EditOptions(object parent, string title, IOptionGroup optionGroup, bool showIcon)
    {
      using( frmOptions optionController = new frmOptions() )
      {
        optionController.Title = title;
        optionController.ShowIcon = showIcon;
        optionController.SelectCategory(optionGroup);

        if (optionController.ShowDialog((IWin32Window)parent ?? ServiceManager.MainWindow) == DialogResult.OK)
        {
          // установить фокус и активное окно сразу после OK
          if (ServiceManager.Windows.ActiveWindow != null &&
            (ServiceManager.Shell.IdeType == IdeType.Standalone || ServiceManager.Shell.IdeType == IdeType.VisualStudio))
            ServiceManager.Windows.ActiveWindow.Activate();

          // Save is called only on OK, after the active window has been reactivated.
          this.Save();
          return true;
        }

        return false;
      }
    }
    #region ICacheable implementation

    /// <summary>
    /// Root node of the page tree; it has an empty Guid, null id and type, an empty display name
    /// and order -1 when created here.
    /// </summary>
    private CustomOptionCategory rootCategory;
    /// <summary>
    /// Set on the first build so the exports are walked only once; DiscardLoadedData and
    /// LoadFromCache do not change it.
    /// </summary>
    private bool initialized = false;

    internal CustomOptionCategory RootCategory
    {
      get { return this.rootCategory; }
    }

    /// <summary>
    /// Only the children are cleared; the root object and the initialized flag are kept.
    /// </summary>
    public void DiscardLoadedData()
    {
      if (this.rootCategory != null)
        this.rootCategory.Categories.Clear();
    }

    public void LoadFromCache(Stream stream)
    {
      this.rootCategory = CustomOptionCategory.Load(stream);
    }

    public void SaveToCache(Stream stream)
    {
      // The order matters: build the tree if needed, prune empty nodes, then serialize.
      EnsureOptionPageTreeInitialized();
      this.CleanCategories(this.rootCategory);
      this.rootCategory.Save(stream);
    }

    /// <summary>
    /// Works in two passes over the page exports: first it builds category nodes from the
    /// attributes, then it attaches one leaf node for each page.
    /// </summary>
    private void EnsureOptionPageTreeInitialized()
    {
      if (this.rootCategory == null)
        this.rootCategory = new CustomOptionCategory(Guid.Empty, null, null, string.Empty, -1);
      if (this.initialized)
        return;

      this.initialized = true;

      // unassignedCategories holds categories whose parent was not yet created, keyed by id;
      // pageCategories maps each created category id to its node.
      var unassignedCategories = new Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>>();
      var pageCategories = new Dictionary<string, CustomOptionCategory>();
      IEnumerable<IExportDefinition> exportDefinitions = ServiceManager.GetService<IMefService>().GetExports<IOptionPage>();

      //create option category tree for option pages
      foreach (IExportDefinition exportDef in exportDefinitions)
      {
        // The attributes are read from the page type resolved by name, without inherited
        // attributes.
        foreach (OptionPageCategoryAttribute pageCategory in Type.GetType(exportDef.Type).GetCustomAttributes(typeof (OptionPageCategoryAttribute), false))
        {
          if (pageCategory.Parent == null)
          {
            if (!pageCategories.ContainsKey(pageCategory.Id))
            {
              var optionCategory = new CustomOptionCategory(exportDef.ContainerId, pageCategory.Id, null, pageCategory.GetValue(), pageCategory.Order);
              pageCategories.Add(pageCategory.Id, optionCategory);
              // A category first queued with a parent is dropped from the queue once another page
              // declares it at the top level.
              unassignedCategories.Remove(pageCategory.Id);
              this.rootCategory.AddCategory(optionCategory);
            }
          }
          else
          {
            //it is not created category
            if (!pageCategories.ContainsKey(pageCategory.Id))
            {
              CustomOptionCategory parentCategory;
              // If the parent is already known, the node is attached now; if not, it is queued,
              // and only the first attribute seen for an id is kept.
              if (pageCategories.TryGetValue(pageCategory.Parent, out parentCategory))
              {
                var optionCategory = new CustomOptionCategory(exportDef.ContainerId, pageCategory.Id, null, pageCategory.GetValue(), pageCategory.Order);
                parentCategory.AddCategory(optionCategory);
                pageCategories.Add(pageCategory.Id, optionCategory);
                unassignedCategories.Remove(pageCategory.Id);
              }
              else if (!unassignedCategories.ContainsKey(pageCategory.Id))
              {
                unassignedCategories.Add(pageCategory.Id, new Tuple<Guid, OptionPageCategoryAttribute>(exportDef.ContainerId, pageCategory));
              }
            }
          }
        }
      }
      //create all option categories
      while (CreateIntermediateCategories(unassignedCategories, pageCategories))
      {
      }

      //check that all categories are created.
      if (unassignedCategories.Count > 0)
      {
        var errorMessage = new StringBuilder();
        foreach (Tuple<Guid, OptionPageCategoryAttribute> pageCategory in unassignedCategories.Values)
        {
          errorMessage
            .Append("Cannot find parent option category for ")
            .Append((pageCategory.Item2).Name)
            .Append(':')
            .Append(pageCategory.Item2.Id)
            .AppendLine();
        }
        // Drops the trailing newline; at least one line was appended because Count is above zero.
        errorMessage.Remove(errorMessage.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        throw new InvalidOperationException(errorMessage.ToString());
      }


      //add option pages into tree
      foreach (IExportDefinition exportDef in exportDefinitions)
      {
        string id = exportDef.GetProperty<string>("Id");
        int order = exportDef.GetProperty<int>("Order");
        string categoryString = exportDef.GetProperty<string>("Category");
        string resource = exportDef.GetProperty<string>("Resource");
        string name = exportDef.GetProperty<string>("Name");
        var optionCategory = new CustomOptionCategory(exportDef.ContainerId, id, exportDef.Type, StringResourceAttribute.GetValue(resource, name), order);
        CustomOptionCategory parentOptionCategory;
        if (!string.IsNullOrEmpty(categoryString))
        {
          if (pageCategories.TryGetValue(categoryString, out parentOptionCategory))
            parentOptionCategory.AddCategory(optionCategory);
          else
            throw new InvalidOperationException("Page " + name + " can't be added to the category " + categoryString + " because it doesn't exist.");
        }
        else
          this.rootCategory.AddCategory(optionCategory);
      }
    }

    /// <summary>
    /// Places every queued category whose parent now exists and reports whether the pass placed at
    /// least one.
    /// </summary>
    private bool CreateIntermediateCategories(Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>> unassignedCategories, Dictionary<string, CustomOptionCategory> categoryIdMap)
    {
      if (unassignedCategories.Count == 0)
        return false;

      int initCategoryCount = unassignedCategories.Count;


      // The keys are copied to an array because entries are removed from the dictionary inside the
      // loop.
      foreach (string id in unassignedCategories.Keys.ToArray())
      {
        Tuple<Guid, OptionPageCategoryAttribute> kvp = unassignedCategories[id];
        Guid packageId = kvp.Item1;
        OptionPageCategoryAttribute pageCategory = kvp.Item2;
        if (!categoryIdMap.ContainsKey(pageCategory.Id))
        {
          CustomOptionCategory parentOptionCategory;
          if (categoryIdMap.TryGetValue(pageCategory.Parent, out parentOptionCategory))
          {
            var optionCategory = new CustomOptionCategory(packageId, pageCategory.Id, null, pageCategory.GetValue(), pageCategory.Order);
            parentOptionCategory.AddCategory(optionCategory);
            categoryIdMap.Add(pageCategory.Id, optionCategory);

            unassignedCategories.Remove(id);
          }
        }
      }
      // For example, 3 queued before and 1 after gives true, so the caller tries another pass.
      return initCategoryCount > unassignedCategories.Count;
    }

    /// <summary>
    /// Prunes bottom-up. Children are cleaned first, so a category whose only pages were removed
    /// becomes empty and is then removed itself. Going backwards keeps RemoveAt from shifting
    /// entries not yet visited.
    /// </summary>
    private void CleanCategories(CustomOptionCategory category)
    {
      for (int i = category.Categories.Count - 1; i >= 0; i--)
      {
        CustomOptionCategory subCategory = category.Categories[i];
        this.CleanCategories(subCategory);
        bool hasVisibleData = !string.IsNullOrEmpty(subCategory.Id);
        // A node is removed if it has no display name, or if it has an empty id and no children
        // left.
        if ((subCategory.DisplayName == null)
            || (!hasVisibleData
                && (subCategory.Categories.Count <= 0)))
          category.Categories.RemoveAt(i);
      }
    }

    #endregion

    #region IUserSettings implementation

    /// <summary>
    /// An unknown category throws ArgumentException; otherwise the group writes itself to the XML
    /// writer.
    /// </summary>
    public void ExportSettings(string category, XmlTextWriter writer)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ExportSettings"), "category");

      optionGroup.Save(writer);
    }

    public void ImportSettings(string category, XmlTextReader reader)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ImportSettings"), "category");

      bool isLoaded = false;

      // With a non-empty "General" element, the group loads from its contents; an empty one is
      // skipped and loading falls through to the line below.
      if (reader.Name == "General")
      {
        if (reader.IsEmptyElement)
        {
          reader.Skip();
        }
        else
        {
          reader.ReadStartElement();
          optionGroup.Load(reader);
          isLoaded = true;
          reader.ReadEndElement();
        }
      }

      // A "Specific" element is skipped without being read.
      if (reader.Name == "Specific")
      {
        reader.Skip();
      }

      // Without a "General" element, the group loads from wherever the reader now stands.
      if (!isLoaded)
        optionGroup.Load(reader);

      this.SaveCategory(category);
    }

    /// <summary>
    /// Restores the group's defaults and saves them at once, which raises the saved event.
    /// </summary>
    public void ResetSettings(string category)
    {
      IOptionGroup optionGroup = this.GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ResetSettings"), "category");

      optionGroup.SetDefaults();
      this.SaveCategory(category);
    }
    #endregion
  }
}
