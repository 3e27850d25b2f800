/*
 * Keeps the shell's option groups and a tree of option pages, both read from the registry. At
 * construction the base class registers groups from the machine-wide Options\Groups key. Each
 * group is created on first use through the module named by its GUID, filled with defaults and
 * then with per-user registry values, and written back on edit commit, import, reset and unload.
 * Editing works on a reference-counted clone that is copied back only when the last editor
 * finishes and some editor asked to apply. The page tree is built on first request from
 * Options\Pages, and can be pruned and written to, or replaced from, a binary cache stream in a
 * fixed field order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Utils;

namespace YX {
  /// <summary>
  /// Registry-backed option service that adds the option page tree, a cache of that tree, and
  /// settings import, export and reset on top of the group handling in OptionServiceBase.
  /// </summary>
  internal class OptionService : OptionServiceBase, ICacheable, IUserSettings {
    /// <summary>
    /// Root of the page tree: a placeholder with no name and Guid.Empty ids whose children are the
    /// top-level pages. LoadFromCache replaces it wholesale.
    /// </summary>
    private sXf rootPage;

    /// <summary>
    /// Set as soon as LoadPages starts reading the registry, so the tree is never built twice;
    /// DiscardLoadedData and LoadFromCache do not reset it.
    /// </summary>
    private bool pagesLoaded;

    #region Methods

    /// <summary>
    /// Builds the tree from the registry on first use. After LoadFromCache has set the root, the
    /// cached tree is returned without touching the registry.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal sXf GetRootPage() {
      if (this.rootPage == null)
        LoadPages();
      return rootPage;
    }

    /// <summary>
    /// Each subkey of Options\Groups under the machine-wide root names a group, and its default
    /// value holds the GUID of the module that provides it. Every open, read or parse step is
    /// caught and traced, so one unreadable or malformed entry skips only itself. A duplicate name
    /// makes RegisterGroup throw, which is also traced and skipped.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void LoadGroups() {
      RegistryKey optionsKey = null;
      try {
        optionsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + @"Options\", false);
      }
      catch (Exception e) {
        Tracer.WriteException(e);
      }

      if (optionsKey == null)
        return;
      try {
        RegistryKey groupsKey = null;
        try {
          groupsKey = optionsKey.OpenSubKey("Groups", false);
        }
        catch (Exception e) {
          Tracer.WriteException(e);
        }

        if (groupsKey != null) {
          try {
            string[] groupNames = null;
            try {
              groupNames = groupsKey.GetSubKeyNames();
            }
            catch (Exception e) {
              Tracer.WriteException(e);
            }

            if (groupNames != null) {
              foreach (string groupName in groupNames) {
                Guid moduleId = Guid.Empty;
                RegistryKey moduleKey = null;
                try {
                  moduleKey = groupsKey.OpenSubKey(groupName, false);
                }
                catch (Exception e) {
                  Tracer.WriteException(e);
                }

                if (moduleKey != null) {
                  try {
                    // A missing default value yields null, and new Guid(null) throws, so such a
                    // group is traced and left unregistered.
                    moduleId = new Guid(moduleKey.GetValue(null, null) as string);
                    this.RegisterGroup(moduleId, groupName);
                  }
                  catch (Exception e) {
                    Tracer.WriteException(e);
                  }
                  finally {
                    moduleKey.Close();
                  }
                }
              }
            }
          }
          finally {
            groupsKey.Close();
          }
        }
      }
      finally {
        optionsKey.Close();
      }
    }

    /// <summary>
    /// Applies defaults through the base, then overlays the current user's saved values from
    /// Options\&lt;group id&gt;. Without that key the group keeps its defaults. A failing Load is
    /// only traced; other failures go to ServiceManager.HandleException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void LoadGroup(OptionGroupHolder optionGroupHolder) {
      // A group whose module has not created an instance yet has nothing to load into.
      if (optionGroupHolder.OptionGroup == null)
        return;
      try {
        base.LoadGroup(optionGroupHolder);

        RegistryKey configKey = null;
        try {
          configKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Options\" + optionGroupHolder.Id);
        }
        catch (Exception e) {
          Tracer.WriteException(e);
        }

        if (configKey != null) {
          try {
            optionGroupHolder.OptionGroup.Load(configKey);
          }
          catch (Exception e) {
            Tracer.WriteException(e);
          }

          configKey.Close();
        }
      }
      catch (Exception e) {
        ServiceManager.HandleException(this, e);
      }
    }

    /// <summary>
    /// Rewrites the group's per-user key from scratch. Every existing value is deleted first, so
    /// values the group no longer saves do not linger. The key is then created if needed and the
    /// group saves into it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void SaveGroup(OptionGroupHolder optionGroupHolder) {
      if (optionGroupHolder.OptionGroup == null)
        return;
      try {
        string path = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Options\" + optionGroupHolder.Id;
        // Opened writable only to clear values; it is null when the key does not exist yet, and
        // then there is nothing to delete.
        RegistryKey configKey = Registry.CurrentUser.OpenSubKey(path, true);
        if (configKey != null) {
          string[] names = configKey.GetValueNames();
          if (names != null) {
            foreach (string valueName in names) {
              try {
                // Errors are swallowed per value so the remaining values are still cleared.
                configKey.DeleteValue(valueName, false);
              }
              catch {}
            }
          }
          configKey.Close();
        }

        // CreateSubKey opens the key if it exists or creates it otherwise.
        configKey = Registry.CurrentUser.CreateSubKey(path);
        if (configKey != null) {
          try {
            optionGroupHolder.OptionGroup.Save(configKey);
          }
          catch (Exception e) {
            Tracer.WriteException(e);
          }

          configKey.Close();
        }
      }
      catch (Exception e) {
        ServiceManager.HandleException(this, e);
      }
    }

    /// <summary>
    /// Creates the empty root if needed, then fills it once from Options\Pages under the
    /// machine-wide root. If that key is missing, the root stays without children.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LoadPages() {
      if (this.rootPage == null)
        rootPage = new sXf(null, null, Guid.Empty, Guid.Empty, null, -1, Guid.Empty);
      if (pagesLoaded)
        return;
      pagesLoaded = true;

      RegistryKey configKey = null;
      try {
        configKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + @"Options\", false);
      }
      catch (Exception e) {
        Tracer.WriteException(e);
      }

      if (configKey == null)
        return;

      try {
        RegistryKey pagesKey = null;
        try {
          pagesKey = configKey.OpenSubKey("Pages", false);
        }
        catch (Exception e) {
          Tracer.WriteException(e);
        }

        if (pagesKey != null) {
          try {
            LoadOptionPages(pagesKey, rootPage);
          } finally {
            pagesKey.Close();
          }
        }
      }
      finally {
        configKey.Close();
      }
    }

    /// <summary>
    /// Walks the registry depth-first: each subkey becomes a page under parent, and that subkey's
    /// own subkeys become the page's children. The default value, Module and ContainerId are read
    /// as GUID strings and fall back to Guid.Empty when absent or unparsable. Position falls back
    /// to -1 and the name falls back to the key name. A failure inside one page is traced and skips
    /// that page together with its subtree.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LoadOptionPages(RegistryKey rootKey, sXf parent) {
      string[] subKeys = null;
      try {
        subKeys = rootKey.GetSubKeyNames();
      }
      catch (Exception e) {
        Tracer.WriteException(e);
      }

      if (subKeys == null)
        return;

      foreach (string subKey in subKeys) {
        RegistryKey subKeyInst = null;
        try {
          subKeyInst = rootKey.OpenSubKey(subKey, false);
        }
        catch (Exception e) {
          Tracer.WriteException(e);
        }

        if (subKeyInst != null) {
          try {
            sXf page = null;

            string pageId = subKeyInst.GetValue("PageId", null) as string;
            Guid groupId = Guid.Empty;
            try {
              string guid = subKeyInst.GetValue(null, null) as string;
              if (guid != null)
                groupId = new Guid(guid);
            }
            catch {}
            
            Guid module = Guid.Empty;
            try {
              string guid = subKeyInst.GetValue("Module", null) as string;
              if (guid != null)
                module = new Guid(guid);
            }
            catch {}

            Guid container = Guid.Empty;
            try {
              string guid = subKeyInst.GetValue("ContainerId", null) as string;
              if (guid != null)
                container = new Guid(guid);
            }
            catch {}

            int position = -1;
            try {
              // The cast throws if the value is stored as a non-integer type, and position then
              // stays -1.
              position = (int) subKeyInst.GetValue("Position", -1);
            }
            catch {}


            string name = MiscUtils.GetStringResource(subKeyInst, "Name", subKey);

            page = new sXf(subKey, pageId, groupId, module, name, position, container);

            parent.vA5(page);
            
            // Recursion runs after the page is attached, so its children are added to a page that
            // is already in the tree.
            LoadOptionPages(subKeyInst, page);
          }
          catch (Exception e) {
            Tracer.WriteException(e);
          }
          finally {
            subKeyInst.Close();
          }
        }
      }
    }

    /// <summary>
    /// Prunes bottom-up, iterating backwards so RemoveAt does not shift indexes not yet visited. A
    /// child is dropped when lAV is null, or when VAp is empty or uA2 is Guid.Empty and it has no
    /// children left after its own pruning. For example, a page with a page id and a Guid.Empty
    /// module whose only child gets pruned becomes childless and is then removed too.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RemoveEmptyPages(sXf page) {
      for (int i = page.bAv.Count - 1; i >= 0; i--) {
        sXf child = page.bAv[i];
        RemoveEmptyPages(child);
        if (child.lAV == null || ((string.IsNullOrEmpty(child.VAp) || child.uA2 == Guid.Empty) && child.bAv.Count <= 0))
          page.bAv.RemoveAt(i);
      }
    }

    /// <summary>
    /// Writes the seven fields of a page in the same order ReadPage reads them, then the child
    /// count, then each child recursively in pre-order. Changing the order or adding a field makes
    /// caches written earlier unreadable.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void WritePage(Stream s, sXf page) {
      StreamHelper.WriteString(s, page.HAP);
      StreamHelper.WriteString(s, page.VAp);
      StreamHelper.WriteGuid(s, page.DAF);
      StreamHelper.WriteGuid(s, page.uA2);
      StreamHelper.WriteString(s, page.lAV);
      StreamHelper.WriteInt(s, page.dAe);
      StreamHelper.WriteGuid(s, page.JAd);

      StreamHelper.WriteInt(s, page.bAv.Count);
      foreach (sXf child in page.bAv)
        WritePage(s, child);
    }

    /// <summary>
    /// Rebuilds a subtree from the WritePage format and sets mAN on each child to the page it was
    /// read under; pages loaded from the registry get their children through vA5 instead.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private sXf ReadPage(Stream s) {
      string name = StreamHelper.ReadString(s);
      string pageId = StreamHelper.ReadString(s);
      Guid groupId = StreamHelper.ReadGuid(s);
      Guid module = StreamHelper.ReadGuid(s);
      string shortDescription = StreamHelper.ReadString(s);
      int position = StreamHelper.ReadInt(s);
      Guid containerId = StreamHelper.ReadGuid(s);

      sXf page = new sXf(name, pageId, groupId, module, shortDescription, position, containerId);

      int count = StreamHelper.ReadInt(s);
      for (int i = 0; i < count; i++) {
        sXf child = ReadPage(s);
        child.mAN = page;
        page.bAv.Add(child);
      }

      return page;
    }

    /// <summary>
    /// Persists the group to the registry, then raises OptionsChanged; the id is expected to be
    /// registered.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SaveAndNotify(string groupId) {
      OptionGroupHolder optionGroupHolder = FindGroup(groupId);
      SaveGroup(optionGroupHolder);
      OnOptionsChanged(optionGroupHolder.Id, optionGroupHolder.OptionGroup);
    }

    #endregion Methods

    #region ICacheable Members

    /// <summary>
    /// Drops the loaded page tree but keeps the root object. pagesLoaded stays true, so GetRootPage
    /// does not reread the registry afterwards.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void DiscardLoadedData() {
      if (this.rootPage != null)
        rootPage.bAv.Clear();
    }

    /// <summary>
    /// Replaces the root with the tree read from the stream, which must be positioned at data
    /// written by SaveToCache.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void LoadFromCache(Stream cacheStream) {
      rootPage = ReadPage(cacheStream);
    }

    /// <summary>
    /// Loads the registry tree if needed, prunes it in place and writes it. The pruning also
    /// changes the in-memory tree that GetRootPage returns.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SaveToCache(Stream cacheStream) {
      LoadPages();
      RemoveEmptyPages(rootPage);
      WritePage(cacheStream, rootPage);
    }

    #endregion ICacheable Members

    #region IUserSettings Members

    /// <summary>
    /// Writes the group's values to the XML writer; an unknown or unloadable category throws
    /// ArgumentException. Getting the group may first load its module and its registry values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ExportSettings(string category, XmlTextWriter xmlWriter) {
      IOptionGroup optionGroup = GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { category, "ExportSettings" }), "category");

      optionGroup.Save(xmlWriter);
    }

    /// <summary>
    /// Accepts either a General element wrapping the values, optionally followed by a Specific
    /// element that is skipped, or the values directly at the reader's position. An empty General
    /// element is skipped without loading, so the group then loads from whatever follows. After
    /// import the group is saved and listeners are notified.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ImportSettings(string category, XmlTextReader xmlReader) {
      IOptionGroup optionGroup = GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { category, "ImportSettings" }), "category");

      bool settingsImported = false;
      if (xmlReader.Name == "General") {
        if (xmlReader.IsEmptyElement)
          xmlReader.Skip();
        else {
          xmlReader.ReadStartElement();
          optionGroup.Load(xmlReader);
          settingsImported = true;
          xmlReader.ReadEndElement();
        }
      }
      if (xmlReader.Name == "Specific")
        xmlReader.Skip(); 
      if (!settingsImported)
        optionGroup.Load(xmlReader);

      SaveAndNotify(category);
    }

    /// <summary>
    /// Returns the group to its defaults, then saves and notifies, so the defaults replace the
    /// stored registry values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ResetSettings(string category) {
      IOptionGroup optionGroup = GetOptionGroup(category);
      if (optionGroup == null)
        throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { category, "ResetSettings" }), "category");
      optionGroup.SetDefaults();

      SaveAndNotify(category);
    }

    #endregion IUserSettings Members
  }

  /// <summary>
  /// Holds the registered groups keyed by id and implements option access, lazy group creation,
  /// reference-counted editing and change notification. Subclasses supply where groups are listed,
  /// loaded and saved.
  /// </summary>
  internal abstract class OptionServiceBase : IOptionService, IService {
    /// <summary>
    /// Maps group id to holder. Only RegisterGroup fills it, and the default comparer makes lookups
    /// case-sensitive.
    /// </summary>
    private Dictionary<string, OptionGroupHolder> groups = new Dictionary<string, OptionGroupHolder>(32);

    /// <summary>
    /// Registers groups during construction, which runs before any derived constructor body, so
    /// LoadGroups overrides can rely only on state that is ready at that point.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OptionServiceBase() {
      LoadGroups();
    }

    #region Methods

    protected abstract void LoadGroups();

    /// <summary>
    /// Base loading only resets an existing group to its defaults; overrides add stored values
    /// after this.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void LoadGroup(OptionGroupHolder optionGroupHolder) {
      if (optionGroupHolder.OptionGroup != null) {
        optionGroupHolder.OptionGroup.SetDefaults();
      }
    }

    protected abstract void SaveGroup(OptionGroupHolder optionGroupHolder);

    /// <summary>
    /// Adds a holder for key with the given module GUID; registering the same key twice throws
    /// InvalidOperationException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void RegisterGroup(Guid level, string key) {
      if (groups.ContainsKey(key))
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Option group \"{0}\" already registered.", new object[] { key }));
      groups[key] = new OptionGroupHolder(level, key);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected OptionGroupHolder FindGroup(string key) {
      OptionGroupHolder optionGroup = null;
      if (!groups.TryGetValue(key, out optionGroup))
        return null;
      return optionGroup;
    }

    /// <summary>
    /// Saves every registered group, including ones never created; OptionService.SaveGroup returns
    /// early for those.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SaveGroups() {
      foreach (OptionGroupHolder group in groups.Values) {
        SaveGroup(group);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void OnOptionsChanged(string category, IOptionGroup group) {
      if (OptionsChanged != null) {
        OptionsChanged(this, new OptionsChangedEventArgs(category, group));
      }
    }

    #endregion Methods

    #region IOptionService Members

    /// <summary>
    /// The base implementation shows nothing and returns false; the overloads below all funnel here
    /// with a null parent.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool EditOptions(object parent, string startGroup, IOptionGroup group, bool cloneGroupForEdit) {
      return false; 
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool EditOptions(string startGroup, IOptionGroup group, bool cloneGroupForEdit) {
      return EditOptions(null, startGroup, group, cloneGroupForEdit);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool EditOptions(string startGroup, bool cloneGroupForEdit) {
      return EditOptions(null, startGroup, null, cloneGroupForEdit);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool EditOptions(string startGroup) {
      return EditOptions(null, startGroup, null, false);
    }

    /// <summary>
    /// Creates the group first if needed. Unknown ids and groups whose creation failed both throw
    /// InvalidOperationException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object GetDefaultValue(string key, string name) {
      IOptionGroup optionGroup = GetOptionGroup(key);
      if (optionGroup == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", new object[] { key }));

      return optionGroup.GetDefaultValue(name);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object GetValue(string key, string name) {
      IOptionGroup optionGroup = GetOptionGroup(key);
      if (optionGroup == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", new object[] { key }));
      return optionGroup.GetValue(name);
    }

    /// <summary>
    /// The change goes to the live group and is announced but not saved. Persistence happens on
    /// edit commit, import, reset or unload.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetValue(string key, string name, object value) {
      IOptionGroup optionGroup = GetOptionGroup(key);
      if (optionGroup == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", new object[] { key }));
      optionGroup.SetValue(name, value);
      OnOptionsChanged(key, optionGroup);
    }

    /// <summary>
    /// Creates the group on first use through the module registered for it, then loads defaults and
    /// stored values. A failed creation is remembered through LoadingFailed, so later calls return
    /// null at once instead of loading the module again.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IOptionGroup GetOptionGroup(string key) {
      OptionGroupHolder optionGroupDef = FindGroup(key);
      if (optionGroupDef == null)
        return null;
      if (optionGroupDef.OptionGroup == null && !optionGroupDef.LoadingFailed) {
        IOptionProvider manager = ServiceManager.Modules.LoadModule(optionGroupDef.ModuleId) as IOptionProvider;
        if (manager != null) {
          try {
            optionGroupDef.OptionGroup = manager.CreateOptionGroup(key);
          }
          catch (Exception e) {
            ServiceManager.HandleException(manager, e);
          }
        }
        
        if (optionGroupDef.OptionGroup == null)
          optionGroupDef.LoadingFailed = true;
        else
          LoadGroup(optionGroupDef);
      }
      return optionGroupDef.OptionGroup;
    }

    /// <summary>
    /// Hands out one clone of the group that all concurrent editors share. The first call clones
    /// and clears ApplyChanges; later calls only raise the count and get the same clone. The group
    /// must implement ICloneable or the cast throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IOptionGroup StartEditGroup(string key) {
      if (GetOptionGroup(key) == null)
        return null;
      OptionGroupHolder optionGroupHolder = groups[key];
      if (optionGroupHolder.EditableGroupRefCount++ == 0) {
        optionGroupHolder.EditableGroup = (IOptionGroup) ((ICloneable) optionGroupHolder.OptionGroup).Clone();
        optionGroupHolder.ApplyChanges = false;
      }
      return optionGroupHolder.EditableGroup;
    }

    /// <summary>
    /// Lowers the editor count, and any editor passing true for applyChanges makes the final commit
    /// apply: two editors finishing with true then false still apply. When the count reaches zero
    /// with ApplyChanges set, the clone is copied into the live group, listeners are notified and
    /// the group is saved, and then the clone is released. Returns whether no editors remain. A
    /// call made while the count is already zero only sets ApplyChanges, which the next
    /// StartEditGroup clears.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool FinishEditGroup(string key, bool applyChanges) {
      OptionGroupHolder optionGroupHolder = FindGroup(key);
      if (optionGroupHolder == null)
        throw new ArgumentException("Invalid option group ID", "groupId");
      optionGroupHolder.ApplyChanges |= applyChanges;
      if (optionGroupHolder.EditableGroupRefCount > 0) {
        if (--optionGroupHolder.EditableGroupRefCount == 0) {
          if (optionGroupHolder.ApplyChanges) {
            optionGroupHolder.EditableGroup.CopyTo(optionGroupHolder.OptionGroup);
            OnOptionsChanged(optionGroupHolder.Id, optionGroupHolder.OptionGroup);
            SaveGroup(optionGroupHolder);
          }

          optionGroupHolder.EditableGroup = null;
          optionGroupHolder.ApplyChanges = false;
        }
      }
      return optionGroupHolder.EditableGroupRefCount == 0;
    }

    public event EventHandler<OptionsChangedEventArgs> OptionsChanged;

    #endregion IOptionService Members

    #region IService Members

    /// <summary>
    /// Persists every group when the service is unloaded.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Unload() {
      SaveGroups();
    }

    #endregion IService Members
  }
}
