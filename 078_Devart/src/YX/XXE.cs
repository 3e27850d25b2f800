/*
 * Keeps a set of output panes and a set of UI contexts that show or hide command bars and tool
 * windows as they are switched on and off. InheritedOutputService builds its panes from the
 * machine registry when saving to a cache stream, rebuilds them from that stream on load, and
 * orders them by Position; per-user visibility and the active pane live under the current-user
 * registry. Group start and end requests are marshalled through the shell's synchronizing object
 * when called off its thread. InheritedUIContext uses each item's Visibility marker to remember
 * its state across activations, and InheritedUIContextCollection keeps context names unique.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using EnvDTE;
using Cursor = System.Windows.Forms.Cursor;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace YX
{
  class InheritedOutputService : IOutputService
  {
    /// <summary>
    /// Group actions are dropped while this is null; Unload resets it to null.
    /// </summary>
    protected IToolWindow FToolWindow;
    protected PaneDelegate FPaneDelegate;
    /// <summary>
    /// Makes Initialize run only once, on the first LoadFromCache.
    /// </summary>
    private bool FInitialized;
    private ISynchronizeInvoke FSyncObject;
    /// <summary>
    /// FPanes looks panes up by name, and FOrderedPanes holds the same pane objects in display
    /// order, so both must be filled and cleared together.
    /// </summary>
    protected Dictionary<string, OutputPane> FPanes;
    protected List<OutputPane> FOrderedPanes;

    public InheritedOutputService() : base()
    {
      FPanes = new Dictionary<string, OutputPane>();
      FOrderedPanes = new List<OutputPane>();
    }

    protected ISynchronizeInvoke SyncObject
    {
      get
      {
        return FSyncObject;
      }
    }

    /// <summary>
    /// Every pane, whether read from the cache stream or the registry, is built here, so a subclass
    /// can override this to supply its own pane type.
    /// </summary>
    protected virtual OutputPane CreateOutputPane(string Name, string Caption, int IconId, int Position, bool ShowTime, bool CanContainErrors)
    {
      return new OutputPane(this, Name, Caption, IconId, Position, ShowTime, CanContainErrors);
    }

    internal OutputPane FindOutputPane(string PaneName)
    {
      // Returns early because Dictionary.TryGetValue throws on a null key, and a null PaneName is
      // normal when no active pane was saved.
      if (string.IsNullOrEmpty(PaneName))
        return null;
      OutputPane outputPane = null;
      if (FPanes.TryGetValue(PaneName, out outputPane))
        return outputPane;
      else
        return null;
    }

    protected virtual void Initialize()
    {
      // Until this runs, SyncObject and FPaneDelegate are null, so StartGroup and EndGroup call
      // OnOutputAction directly on the caller's thread.
      FSyncObject = ServiceManager.SyncInvoke;
      FPaneDelegate = new PaneDelegate(OnOutputAction);
    }

    protected virtual void OnOutputAction(OutputAction Action, string PaneName, object[] Parameters)
    {
      if (FToolWindow == null)
        return;
      // Parameters is the two-element array packed by StartGroup or EndGroup: [0] is the text and
      // [1] is the NewLine flag. Any other action is ignored.
      if (Action == OutputAction.StartGroup)
        DoStartGroup(PaneName, (string) Parameters[0], (bool) Parameters[1]);
      else
        if (Action == OutputAction.EndGroup)
          DoEndGroup(PaneName, (string) Parameters[0], (bool) Parameters[1]);
    }

    protected void LoadPanesVisibilities()
    {
      RegistryKey rootKey = null;
      try
      {
        // The key is opened read-only. If opening it throws, the method returns before ActivePane
        // is assigned.
        rootKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Output", false);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
        return;
      }
      string PaneName = null;
      if (rootKey != null)
      {
        try
        {
          foreach (OutputPane OutputPane in FPanes.Values)
          {
            RegistryKey key = null;
            try
            {
              // A pane with no subkey of its own keeps its current Visible value.
              key = rootKey.OpenSubKey(OutputPane.Name);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
              continue;
            }
            if (key != null)
            {
              try
              {
                // Visible is stored as the text written by bool.ToString. If the value is missing,
                // the default true is a bool, so the cast gives null and Parse throws; the
                // exception is traced and the pane keeps its current visibility.
                OutputPane.Visible = Boolean.Parse(key.GetValue("Visible", true) as string);
                continue;
              }
              catch (Exception e)
              {
                Tracer.WriteException(e);
                continue;
              }
              finally
              {
                key.Close();
              }
            }
          }
          try
          {
            PaneName = rootKey.GetValue("ActivePane", null) as string;
          }
          catch (Exception e)
          {
            Tracer.WriteException(e);
          }
        }
        finally 
        {
          rootKey.Close();
        }
      }
      // When no saved name matches a loaded pane, for example because nothing was saved, the first
      // pane in display order becomes active. With no panes at all, the saved name is passed on
      // unchanged.
      if (FindOutputPane(PaneName) == null && FOrderedPanes.Count > 0)
        PaneName = FOrderedPanes[0].Name;
      ActivePane = PaneName;
    }

    protected void SavePanesVisibilities()
    {
      RegistryKey rootKey = null;
      try
      {
        // CreateSubKey creates the Output key on first save, so a null result or an exception
        // means nothing can be written.
        rootKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Output");
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      if (rootKey == null)
        return;
      try
      {
        foreach (OutputPane OutputPane in FPanes.Values)
        {
          RegistryKey key = null;
          try
          {
            key = rootKey.CreateSubKey(OutputPane.Name);
          } 
          catch (Exception e)
          {
            Tracer.WriteException(e);
          }
          if (key != null)
          {
            try
            {
              // Written as "True" or "False" so that Boolean.Parse in LoadPanesVisibilities can
              // read it back.
              key.SetValue("Visible", OutputPane.Visible.ToString());
              continue;
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
              continue;
            }
            finally
            {
              key.Close();
            }
          }
        }
        try
        {
          // A null active pane leaves any earlier ActivePane value in the registry untouched.
          if (ActivePane != null)
            rootKey.SetValue("ActivePane", ActivePane);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }
      }
      finally
      {
        rootKey.Close();
      }
    }

    /// <summary>
    /// The field order here is the cache format, and LoadPane must read the fields in exactly this
    /// order.
    /// </summary>
    protected virtual void SavePane(OutputPane Pane, Stream Stream)
    {
      StreamHelper.WriteString(Stream, Pane.Name);
      StreamHelper.WriteString(Stream, Pane.Caption);
      StreamHelper.WriteInt(Stream, Pane.Position);
      StreamHelper.WriteInt(Stream, Pane.IconId);
      StreamHelper.WriteBool(Stream, Pane.ShowTime);
      StreamHelper.WriteBool(Stream, Pane.CanContainErrors);
      StreamHelper.WriteImage(Stream, Pane.Image);
    }

    /// <summary>
    /// Position is read before IconId to match the stream order, even though CreateOutputPane takes
    /// IconId first.
    /// </summary>
    protected virtual OutputPane LoadPane(Stream Stream)
    {
      string Name = StreamHelper.ReadString(Stream);
      string Caption = StreamHelper.ReadString(Stream);
      int Position = StreamHelper.ReadInt(Stream);
      int IconId = StreamHelper.ReadInt(Stream);
      bool ShowTime = StreamHelper.ReadBool(Stream);
      bool CanContainErrors = StreamHelper.ReadBool(Stream);
      OutputPane OutputPane = CreateOutputPane(Name, Caption, IconId, Position, ShowTime, CanContainErrors);
      OutputPane.Image = StreamHelper.ReadImage(Stream);
      return OutputPane;
    }

    /// <summary>
    /// Called when a group action names a pane that is not in FPanes; the action is then skipped.
    /// </summary>
    protected void HandleNonRegisteredOutputPane(string PaneName)
    {
      Tracer.WriteInfoLine("Unregistered pane activation");
    }

    public virtual string ActivePane
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    public virtual IWindow Window
    {
      get
      {
        return FToolWindow;
      }
    }

    public virtual void OutputString(string PaneName, string Text)
    {
      // The two-argument overload writes with Silent set to false.
      OutputString(PaneName, Text, false);
    }

    public virtual void OutputString(string PaneName, string Text, bool Silent)
    {
    }

    public virtual void OutputErrorString(string PaneName, string Text, IError Error)
    {
    }

    public virtual void Clear(string PaneName)
    {
    }

    public virtual void SetScroll(string PaneName, bool Scroll)
    {
    }

    public void StartGroup(string PaneName, string Text, bool NewLine)
    {
      // BeginInvoke is asynchronous, so when marshalled the group may start after this method
      // returns. Both arguments are packed in the order OnOutputAction casts them.
      if (SyncObject != null && SyncObject.InvokeRequired)
      {
        SyncObject.BeginInvoke(FPaneDelegate, new Object[] {OutputAction.StartGroup, PaneName, new Object[] {Text, NewLine}});
      }
      else
        OnOutputAction(OutputAction.StartGroup, PaneName, new Object[] {Text, NewLine});
    }

    public void EndGroup(string PaneName, string Text, bool NewLine)
    {
      if (SyncObject != null && SyncObject.InvokeRequired)
      {
        SyncObject.BeginInvoke(FPaneDelegate, new Object[] {OutputAction.EndGroup, PaneName, new Object[] {Text, NewLine}});
      }
      else
        OnOutputAction(OutputAction.EndGroup, PaneName, new Object[] {Text, NewLine});
    }

    public virtual void Unload()
    {
      // Clearing the tool window first makes any group action still queued by BeginInvoke return
      // early in OnOutputAction.
      FToolWindow = null;
      DiscardLoadedData();
    }

    private void DoStartGroup(string PaneName, string Text, bool NewLine)
    {
      OutputPane OutputPane = FindOutputPane(PaneName);
      if (OutputPane == null)
      {
        HandleNonRegisteredOutputPane(PaneName);
        return;
      }
      // The caption text is written before the pane's group is opened; DoEndGroup likewise writes
      // its text before closing the group.
      OutputString(PaneName, Text, NewLine);
      OutputPane.StartGroup();
    }

    private void DoEndGroup(string PaneName, string Text, bool NewLine)
    {
      OutputPane OutputPane = FindOutputPane(PaneName);
      if (OutputPane == null)
      {
        HandleNonRegisteredOutputPane(PaneName);
        return;
      }
      OutputString(PaneName, Text, NewLine);
      OutputPane.EndGroup();
    }

    /// <summary>
    /// Each pane is disposed, and then both collections are emptied so no disposed pane can be
    /// found again.
    /// </summary>
    public virtual void DiscardLoadedData()
    {
      FOrderedPanes.Clear();
      foreach (OutputPane OutputPane in FPanes.Values)
        OutputPane.Dispose();
      FPanes.Clear();
    }

    public virtual void LoadFromCache(Stream Stream)
    {
      // Lazy one-time setup, so the sync object and delegate are available before any pane is
      // used.
      if (!FInitialized)
      {
        FInitialized = true;
        Initialize();
      }
      // The stream starts with the pane count written by SaveToCache. Dictionary.Add throws if two
      // panes in the stream share a name, or if a name is already loaded.
      int n = StreamHelper.ReadInt(Stream);
      for (int i = 0; i < n; i++)
      {
        OutputPane OutputPane = LoadPane(Stream);
        FPanes.Add(OutputPane.Name, OutputPane);
      }
      SortPanes();
    }

    public virtual void SaveToCache(Stream Stream)
    {
      // Builds the pane list from the registry, writes it out, and then discards it, so after
      // saving the service holds no panes until LoadFromCache runs.
      LoadRegisteredPanes();
      ICollection OutputPanes = FPanes.Values;
      StreamHelper.WriteInt(Stream, OutputPanes.Count);
      foreach (OutputPane OutputPane in OutputPanes)
        SavePane(OutputPane, Stream);
      DiscardLoadedData();
    }

    private void LoadRegisteredPanes()
    {
      RegistryKey rootKey = null;
      try
      {
        // Pane registrations are read from the machine hive, one subkey per pane, with the subkey
        // name used as the pane name.
        rootKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Output", false);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      if (rootKey == null)
        return;
      string[] OutputPaneNames = null;
      try
      {
        OutputPaneNames = rootKey.GetSubKeyNames();
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      try
      {
        if (OutputPaneNames != null)
          foreach (string OutputPaneName in OutputPaneNames)
            {
              RegistryKey key = null;
              try
              {
                key = rootKey.OpenSubKey(OutputPaneName, false);
              }
              catch (Exception e)
              {
                Tracer.WriteException(e);
              }
              if (key != null)
              {
                try
                {
                  string Name = OutputPaneName;
                  // IconId is stored as a string, but ShowTime and Position are cast straight to
                  // int, so they must be DWORD values. A value of the wrong kind throws, and that
                  // pane is skipped after tracing.
                  int IconId = int.Parse(key.GetValue("IconId", "-1") as string);
                  int ShowTime = (int) key.GetValue("ShowTime", 0);
                  int Position = (int) key.GetValue("Position", -1);
                  // The value name here starts with a lowercase c, and a missing value parses as
                  // false.
                  bool CanContainErrors = Boolean.Parse((string) key.GetValue("canContainErrors", false.ToString()));
                  string Caption = MiscUtils.GetStringResource(key, "Name", Name);
                  // The indexer replaces an existing pane with the same name instead of throwing,
                  // unlike LoadFromCache.
                  FPanes[Name] = CreateOutputPane(Name, Caption, IconId, Position, ShowTime != 0, CanContainErrors);
                  continue;
                }
                catch (Exception e)
                {
                  Tracer.WriteException(e);
                  continue;
                }
                finally
                {
                  key.Close();
                }
              }
            }
      }
      finally
      {
        rootKey.Close();
      }
      SortPanes();
    }

    private void SortPanes()
    {
      // Insertion sort into FOrderedPanes. A pane with Position >= 0 goes after every earlier
      // non-negative pane whose Position is less than or equal to its own; a negative Position
      // goes to the end. For enumeration order 3, 1, -1, 2 the list grows to [3], then [1,3], then
      // [1,3,-1], then [1,2,3,-1].
      foreach (OutputPane pane in FPanes.Values)
      {
        int i = 0;
        if (pane.Position >= 0)
          while (i < FOrderedPanes.Count && FOrderedPanes[i].Position >= 0 && pane.Position >= FOrderedPanes[i].Position)
            i++;
        else
          i = FOrderedPanes.Count;
        FOrderedPanes.Insert(i, pane);
      }
    }
  }

  /// <summary>
  /// Placeholder collection: the indexer returns null, Contains returns false, IndexOf returns -1,
  /// and Add and Remove store nothing.
  /// </summary>
  class InheritedCommandBarCollection : CollectionBase, ICommandBarCollection
  {
    public InheritedCommandBarCollection() : base()
    {
    }

    public ICommandBar this[int index]
    {
      get
      {
        return null;
      }
    }

    public void Add(ICommandBar commandBar)
    {
    }

    public void Remove(ICommandBar commandBar)
    {
    }

    public bool Contains(ICommandBar commandBar)
    {
      return false;
    }

    public int IndexOf(string barName)
    {
      return -1;
    }
  }

  /// <summary>
  /// Visibility serves as a per-item memory across context switches. VisibleActive marks an item
  /// that was already shown when the context activated, and HiddenInactive marks one the user had
  /// hidden while it was active.
  /// </summary>
  class InheritedUIContext : IUIContext
  {
    private string FName;
    private Guid FId;
    private InheritedCommandBarCollection FCommandBars;
    private InheritedToolWindowCollection FToolWindows;
    private InheritedUIContextCollection FParentCollection;
    private bool FIsActive;

    public InheritedUIContext(InheritedUIContextCollection ParentCollection, string Name, Guid Id)
    {
      FParentCollection = ParentCollection;
      FName = Name;
      FId = Id;
    }

    public InheritedUIContextCollection ParentCollection
    {
      get
      {
        return FParentCollection;
      }
    }

    protected virtual void Activate()
    {
      if (FIsActive)
        return;

      // A visible bar that no active context claims is marked VisibleActive so that Deactivate
      // will leave it shown. A hidden bar is shown unless it was marked HiddenInactive at the last
      // deactivation.
      ICommandBarCollection ActiveCommandBars = this.CommandBars;
      for (int i = 0; i < ActiveCommandBars.Count; i++)
      {
        ICommandBar CommandBar = ActiveCommandBars[i];
        if (CommandBar.Visible)
        {
          if (!IsCommandBarActive(CommandBar))
            CommandBar.Visibility = Visibility.VisibleActive;
        }
        else
        {
          if (CommandBar.Visibility != Visibility.HiddenInactive)
            CommandBar.Visible = true;
        }
      }

      IToolWindowCollection ActiveToolWindows = this.ToolWindows;
      for (int i = 0; i < ActiveToolWindows.Count; i++)
      {
        IToolWindow ToolWindow = ActiveToolWindows[i];
        if (ToolWindow.Visible)
        {
          if (!IsToolWindowActive(ToolWindow))
            ToolWindow.Visibility = WindowVisibility.VisibleActive;
        }
        else
        {
          if (ToolWindow.Visibility != WindowVisibility.HiddenInactive)
            ChangeToolWindowVisibility(ToolWindow, true);
        }
      }
      // Set only after the loops run, so a repeated IsActive = true call returns early at the
      // guard above.
      FIsActive = true;
    }

    protected virtual void Deactivate()
    {
      if (!FIsActive)
        return;
      // Cleared before the loops run, which makes a nested or repeated Deactivate return early.
      FIsActive = false;

      ICommandBarCollection ActiveCommandBars = this.CommandBars;
      // A bar the user hid is marked HiddenInactive so the next Activate keeps it hidden. A
      // visible bar is hidden only if it was not shown before activation and no active context
      // still needs it.
      foreach (ICommandBar CommandBar in ActiveCommandBars)
        if (!CommandBar.Visible)
          CommandBar.Visibility = Visibility.HiddenInactive;
        else
          if (CommandBar.Visibility != Visibility.VisibleActive && !IsCommandBarActive(CommandBar))
            CommandBar.Visible = false;

      IToolWindowCollection ActiveToolWindows = this.ToolWindows;
      foreach (IToolWindow ToolWindow in ActiveToolWindows)
        if (!ToolWindow.Visible)
          ToolWindow.Visibility = WindowVisibility.HiddenInactive;
        else
          if (ToolWindow.Visibility != WindowVisibility.VisibleActive && !IsToolWindowActive(ToolWindow))
            ChangeToolWindowVisibility(ToolWindow, false);
    }

    /// <summary>
    /// Auto-hiding windows are shown by setting Visible; other windows use ShowNoActivate so focus
    /// does not move. Hiding always goes through Close.
    /// </summary>
    protected virtual void ChangeToolWindowVisibility(IToolWindow ToolWindow, bool Visible)
    {
      if (Visible)
      {
        if (ToolWindow.AutoHides)
          ToolWindow.Visible = true;
        else
          ToolWindow.ShowNoActivate();
      }
      else
        ToolWindow.Close();
    }

    public ICommandBarCollection CommandBars
    {
      get
      {
        // Created on first access, so callers never see a null collection.
        if (FCommandBars == null)
          FCommandBars = new InheritedCommandBarCollection();
        return FCommandBars;
      }
    }

    public IToolWindowCollection ToolWindows
    {
      get
      {
        if (FToolWindows == null)
          FToolWindows = new InheritedToolWindowCollection();
        return FToolWindows;
      }
    }

    public virtual Guid Id
    {
      get
      {
        return FId;
      }
      set
      {
        FId = value;
      }
    }

    public virtual bool IsActive
    {
      get
      {
        return FIsActive;
      }
      // Delegates to Activate or Deactivate, and both return early when the state already matches.
      set
      {
        if (value)
          Activate();
        else
          Deactivate();
      }
    }

    public string Name
    {
      get
      {
        return FName;
      }
    }

    /// <summary>
    /// Scans every command bar of every active context and compares by reference; break only leaves
    /// the inner loop, so the scan goes on but the result stays true.
    /// </summary>
    public static bool IsCommandBarActive(ICommandBar CommandBar)
    {
      bool Result = false;
      foreach (IUIContext UIContext in ServiceManager.UIContexts.ActiveContexts)
        foreach (ICommandBar tmpCommandBar in UIContext.CommandBars)
          if (tmpCommandBar == CommandBar)
          {
            Result = true;
            break;
          }
      return Result;
    }

    public static bool IsToolWindowActive(IToolWindow ToolWindow)
    {
      bool Result = false;
      foreach (IUIContext UIContext in ServiceManager.UIContexts.ActiveContexts)
        foreach (IToolWindow tmpToolWindow in UIContext.ToolWindows)
          if (tmpToolWindow == ToolWindow)
          {
            Result = true;
            break;
          }
      return Result;
    }
  }

  class InheritedToolWindowCollection : CollectionBase, IToolWindowCollection
  {
    public InheritedToolWindowCollection() : base()
    {
    }

    public IToolWindow this[int index]
    {
      get
      {
        return null;
      }
    }

    public void Add(IToolWindow toolWindow)
    {
    }

    public void Remove(IToolWindow toolWindow)
    {
    }

    public bool Contains(IToolWindow toolWindow)
    {
      return false;
    }

    public int IndexOf(Guid toolWindowId)
    {
      return -1;
    }
  }

  /// <summary>
  /// UI contexts kept in insertion order, with a unique name per context checked on each Add.
  /// </summary>
  class InheritedUIContextCollection : CollectionBase, IUIContextCollection
  {
    private InheritedService FService;

    public InheritedUIContextCollection(InheritedService Service)
    {
      FService = Service;
    }

    /// <summary>
    /// Linear scan with case-sensitive string equality; returns -1 when no context has the name.
    /// </summary>
    private int IndexOfUIContext(string UIContextName)
    {
      int Result = -1;
      for (int i = 0; i < Count; i++)
        if (this[i].Name == UIContextName)
        {
          Result = i;
          break;
        }
      return Result;
    }

    public int Add(IUIContext UIContext)
    {
      // Duplicate names throw, so looking a context up by name always finds at most one.
      if (IndexOfUIContext(UIContext.Name) > -1)
        throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", UIContext.Name));
      return base.List.Add(UIContext);
    }

    public IUIContext Add(string Name, Guid Id)
    {
      if (IndexOfUIContext(Name) > -1)
        throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", Name));
      // The owning service builds the context and receives this collection as its parent.
      IUIContext UIContext = FService.CreateContext(this, Name, Id);
      base.List.Add(UIContext);
      return UIContext;
    }

    public void Remove(IUIContext UIContext)
    {
      base.List.Remove(UIContext);
    }

    public IUIContext this[int index]
    {
      get
      {
        return (IUIContext) base.List[index];
      }
    }

    public IUIContext this[string UIContextName]
    {
      get
      {
        // An unknown name returns null instead of throwing.
        int UIContextIndex = IndexOfUIContext(UIContextName);
        if (UIContextIndex > -1)
          return this[UIContextIndex];
        return null;
      }
    }
  }
}
