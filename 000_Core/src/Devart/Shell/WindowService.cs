using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// Base of the shell's window services. It keeps the windows in its list, tracks the active
  /// window and the last active document window, raises the window events, and keeps the tool
  /// windows it created in the shell's cache so they are created again on the next start.
  /// Subclasses create the document and tool windows of their main form.
  /// </summary>
  public abstract class WindowService : CollectionBase, IWindowService, ICacheable
  {
    private readonly List<ToolWindowRecord> toolWindowRecords = new List<ToolWindowRecord>();
    private IWindow activeWindow;
    private IWindow activeDocumentWindow;
    private bool isInitialized;
    private int modalLevel;
    private bool suppressedBeforeModal;

    protected WindowService()
    {
    }

    #region Events

    public event WindowEventHandler WindowCreated;

    public event WindowEventHandler WindowReady;

    public event WindowEventHandler WindowActivated;

    public event WindowEventHandler WindowDeactivated;

    public event WindowEventHandler WindowClosed;

    public event DocumentWindowEventHandler WindowActiveViewChanged;

    #endregion

    #region Properties

    public IWindow this[int index]
    {
      get { return (IWindow)this.List[index]; }
    }

    /// <summary>
    /// The active window. Setting it turns the UI contexts of the window that was active off and
    /// those of the new one on, and raises WindowDeactivated and WindowActivated; nothing happens
    /// before the main form is loaded.
    /// </summary>
    public virtual IWindow ActiveWindow
    {
      get { return this.activeWindow; }
      set
      {
        if (ReferenceEquals(this.activeWindow, value) || !this.IsFormLoaded)
          return;
        IWindow previous = this.activeWindow;
        this.activeWindow = value;
        if (value is IDocumentWindow)
          this.activeDocumentWindow = value;
        if (!this.SuppressActivationEvents && previous != null)
        {
          // The old window's contexts go off when the new window brings its own (or there is none).
          if (value == null || CanSetActiveContext(value))
            SetActiveContext(previous, ActiveViewOf(previous), false);
          this.OnWindowDeactivated(previous);
        }
        if (!this.SuppressActivationEvents && value != null)
        {
          SetActiveContext(value, ActiveViewOf(value), true);
          this.OnWindowActivated(value);
        }
      }
    }

    private static IDocumentView ActiveViewOf(IWindow window)
    {
      IDocumentWindow documentWindow = window as IDocumentWindow;
      return documentWindow != null ? documentWindow.ActiveView : null;
    }

    /// <summary>The last active document window; it stays while a tool window is active.</summary>
    public virtual IWindow ActiveDocumentWindow
    {
      get { return this.activeDocumentWindow; }
    }

    /// <summary>
    /// The window to own dialogs: the last focusable form of the calling thread, or the one that
    /// has the focus; before any form is shown, the main window (the main form, while it has no
    /// handle yet to be the main window by).
    /// </summary>
    public IWin32Window DialogOwner
    {
      get
      {
        Form owner = null;
        foreach (Form form in Application.OpenForms)
        {
          if (!form.InvokeRequired && form.CanFocus)
          {
            owner = form;
            if (form.ContainsFocus)
              break;
          }
        }
        if (owner == null && ServiceManager.MainWindow == null && ServiceManager.IsServiceLoaded(typeof(IMainForm)))
          owner = ServiceManager.GetService(typeof(IMainForm)) as Form;
        return owner ?? ServiceManager.MainWindow;
      }
    }

    public virtual WindowsLayout Layout
    {
      get { return WindowsLayout.Default; }
      set { }
    }

    /// <summary>
    /// While set (in modal mode, or while a subclass lays its windows out), changes of the active
    /// window raise no activation events.
    /// </summary>
    protected bool suppressEvents;

    protected bool SuppressActivationEvents
    {
      get { return this.suppressEvents; }
      set { this.suppressEvents = value; }
    }

    protected bool IsInitialized
    {
      get { return this.isInitialized; }
    }

    /// <summary>Whether the main form is loaded; activation waits for it.</summary>
    protected virtual bool IsFormLoaded
    {
      get { return true; }
    }

    #endregion

    #region Windows

    public new IEnumerator<IWindow> GetEnumerator()
    {
      foreach (IWindow window in this.InnerList)
        yield return window;
    }

    IEnumerator<IWindow> IEnumerable<IWindow>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public bool Contains(IWindow window)
    {
      return this.List.Contains(window);
    }

    /// <summary>Removes a window from the service; WindowClosed is raised for it.</summary>
    public void Remove(IWindow window)
    {
      if (this.List.Contains(window))
        this.List.Remove(window);
    }

    public virtual IToolWindow FindToolWindow(Guid id)
    {
      for (int i = 0; i < this.InnerList.Count; i++)
      {
        IToolWindow toolWindow = this.InnerList[i] as IToolWindow;
        if (toolWindow != null && toolWindow.Id == id)
          return toolWindow;
      }
      return null;
    }

    /// <summary>
    /// The window of this service that holds the control (the control itself, a tool window's
    /// hosted control or a document window's active view, or one of their parents), or null.
    /// </summary>
    public virtual IWindow GetWindowFromControl(Control control)
    {
      for (Control parent = control; parent != null; parent = parent.Parent)
      {
        IWindow window = parent as IWindow;
        if (window != null)
          return window;
        foreach (IWindow candidate in this.InnerList)
        {
          IToolWindow toolWindow = candidate as IToolWindow;
          if (toolWindow != null && toolWindow.IsControlCreated && ReferenceEquals(toolWindow.HostedControl, parent))
            return candidate;
          IDocumentWindow documentWindow = candidate as IDocumentWindow;
          if (documentWindow != null && documentWindow.ActiveView != null && ReferenceEquals(documentWindow.ActiveView.Control, parent))
            return candidate;
        }
      }
      return null;
    }

    public abstract IDocumentWindow CreateDocumentWindow(IDocument document);

    /// <summary>
    /// Gives a floating tool window the size its control asks for. The studio's tool windows size
    /// their own floating forms, so here nothing is done.
    /// </summary>
    public virtual void SetFloatingSize(IToolWindow window, System.Drawing.Size size)
    {
    }

    /// <summary>Creates the tool window of a module and adds it to the list.</summary>
    protected abstract IToolWindow CreateToolWindow(Guid windowId, Guid moduleId, string caption, int icon);

    /// <summary>
    /// Creates a tool window of a module (once for each id) and keeps it in the cache, so that it
    /// is created again when the cache is loaded.
    /// </summary>
    public IToolWindow RegisterToolWindow(Guid windowId, Guid moduleId, string caption, int icon)
    {
      // The list's own window: the package's FindToolWindow makes a window of no module for an unknown id.
      foreach (object window in this.InnerList)
        if (window is IToolWindow && ((IToolWindow)window).Id == windowId)
          return (IToolWindow)window;
      this.toolWindowRecords.RemoveAll(r => r.WindowId == windowId);
      this.toolWindowRecords.Add(new ToolWindowRecord(windowId, moduleId, caption, icon));
      return this.CreateToolWindow(windowId, moduleId, caption, icon);
    }

    /// <summary>Takes a window made outside the service into the list (once) and raises WindowCreated.</summary>
    public virtual void RegisterWindow(IWindow window)
    {
      if (window == null || this.Contains(window))
        return;
      this.List.Add(window);
      this.OnWindowCreated(window);
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      base.OnRemoveComplete(index, value);
      IWindow window = value as IWindow;
      if (window == null)
        return;
      if (ReferenceEquals(this.activeDocumentWindow, window))
        this.activeDocumentWindow = null;
      if (ReferenceEquals(this.activeWindow, window))
        this.activeWindow = null;
      this.OnWindowClosed(window);
    }

    #endregion

    #region Lifetime

    protected virtual void Initialize()
    {
      this.isInitialized = true;
    }

    public virtual void Load()
    {
    }

    /// <summary>Disposes the windows and empties the list.</summary>
    public virtual void Unload()
    {
      IWindow[] windows = new IWindow[this.InnerList.Count];
      this.InnerList.CopyTo(windows, 0);
      this.InnerList.Clear();
      foreach (IWindow window in windows)
        window.Dispose();
      this.activeWindow = null;
      this.activeDocumentWindow = null;
    }

    #endregion

    #region Modal mode

    /// <summary>
    /// Enters the modal mode of a dialog shown over the shell. While a dialog is modal, focus
    /// moving into it and back raises no activation events, so the active window, its UI contexts
    /// and command bars stay as they were. Calls nest.
    /// </summary>
    public virtual void EnterModalMode(IntPtr owner)
    {
      if (this.modalLevel == 0)
      {
        this.suppressedBeforeModal = this.SuppressActivationEvents;
        this.SuppressActivationEvents = true;
      }
      this.modalLevel++;
    }

    /// <summary>Leaves the modal mode entered by the last EnterModalMode.</summary>
    public virtual void LeaveModalMode()
    {
      if (this.modalLevel == 0)
        throw new InvalidOperationException();
      this.modalLevel--;
      if (this.modalLevel == 0)
        this.SuppressActivationEvents = this.suppressedBeforeModal;
    }

    #endregion

    #region UI contexts

    /// <summary>
    /// Activates (or deactivates) the UI contexts that the window and its view declare.
    /// </summary>
    public static void SetActiveContext(IWindow window, IDocumentView view, bool active)
    {
      IUIContextsService contexts = ServiceManager.UIContexts;
      if (contexts == null)
        return;
      foreach (string context in GetContexts(window, view))
        contexts.SetUIContextActive(context, active);
    }

    /// <summary>Whether the window (or its active view) declares UI contexts of its own.</summary>
    public static bool CanSetActiveContext(IWindow window)
    {
      if (window == null)
        return false;
      IDocumentWindow documentWindow = window as IDocumentWindow;
      foreach (string context in GetContexts(window, documentWindow != null ? documentWindow.ActiveView : null))
        return true;
      return false;
    }

    private static IEnumerable<string> GetContexts(IWindow window, IDocumentView view)
    {
      HashSet<string> names = new HashSet<string>();
      foreach (object provider in new object[] { window, view })
      {
        IUIContextProvider contextProvider = provider as IUIContextProvider;
        if (contextProvider != null && contextProvider.Contexts != null)
        {
          foreach (string context in contextProvider.Contexts)
          {
            if (!string.IsNullOrEmpty(context) && names.Add(context))
              yield return context;
          }
        }
      }
    }

    #endregion

    #region Cache

    /// <summary>Drops the tool windows created from the cache.</summary>
    public void DiscardLoadedData()
    {
      for (int i = this.InnerList.Count - 1; i >= 0; i--)
      {
        IToolWindow toolWindow = this.InnerList[i] as IToolWindow;
        if (toolWindow == null)
          continue;
        this.InnerList.RemoveAt(i);
        toolWindow.Dispose();
      }
      this.toolWindowRecords.Clear();
    }

    /// <summary>Creates the tool windows kept in the cache.</summary>
    public virtual void LoadFromCache(Stream stream)
    {
      if (!this.isInitialized)
        this.Initialize();
      BinaryReader reader = new BinaryReader(stream);
      int count = reader.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        Guid windowId = new Guid(reader.ReadBytes(16));
        Guid moduleId = new Guid(reader.ReadBytes(16));
        string caption = reader.ReadString();
        int icon = reader.ReadInt32();
        this.RegisterToolWindow(windowId, moduleId, caption, icon);
      }
    }

    /// <summary>
    /// Writes the tool windows to the cache, in the form LoadFromCache reads: those the installer
    /// registers and those created since.
    /// </summary>
    public virtual void SaveToCache(Stream stream)
    {
      this.ReadRegisteredToolWindows();
      BinaryWriter writer = new BinaryWriter(stream);
      writer.Write(this.toolWindowRecords.Count);
      foreach (ToolWindowRecord record in this.toolWindowRecords)
      {
        writer.Write(record.WindowId.ToByteArray());
        writer.Write(record.ModuleId.ToByteArray());
        writer.Write(record.Caption ?? string.Empty);
        writer.Write(record.Icon);
      }
      writer.Flush();
    }

    /// <summary>
    /// The tool windows registered under the shell's ToolWindows key: a subkey per window id, with
    /// the module that creates its control, its caption and its icon id.
    /// </summary>
    private void ReadRegisteredToolWindows()
    {
      using (RegistryKey toolWindows = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "ToolWindows", false))
      {
        if (toolWindows == null)
          return;
        foreach (string name in toolWindows.GetSubKeyNames())
        {
          using (RegistryKey toolWindow = toolWindows.OpenSubKey(name, false))
          {
            try
            {
              Guid windowId = new Guid(name);
              Guid moduleId = new Guid(toolWindow.GetValue("Module", string.Empty) as string);
              int icon = Convert.ToInt32(toolWindow.GetValue("IconId", -1));
              if (!this.toolWindowRecords.Exists(r => r.WindowId == windowId))
                this.toolWindowRecords.Add(new ToolWindowRecord(windowId, moduleId, toolWindow.GetValue("Caption", string.Empty) as string, icon));
            }
            catch (FormatException e)
            {
              Common.Tracer.WriteException(e);
            }
          }
        }
      }
    }

    #endregion

    #region Events raising

    protected void OnWindowCreated(IWindow window)
    {
      WindowEventHandler handler = this.WindowCreated;
      if (handler != null)
        handler(window);
    }

    protected internal virtual void OnWindowReady(IWindow window)
    {
      WindowEventHandler handler = this.WindowReady;
      if (handler != null)
        handler(window);
    }

    protected virtual void OnWindowActivated(IWindow window)
    {
      WindowEventHandler handler = this.WindowActivated;
      if (handler != null)
        handler(window);
    }

    protected virtual void OnWindowDeactivated(IWindow window)
    {
      WindowEventHandler handler = this.WindowDeactivated;
      if (handler != null)
        handler(window);
    }

    protected virtual void OnWindowClosed(IWindow window)
    {
      WindowEventHandler handler = this.WindowClosed;
      if (handler != null)
        handler(window);
    }

    /// <summary>
    /// Called by a document window's host when its active view changed; raises
    /// WindowActiveViewChanged. The views that were visible before are passed for overrides.
    /// </summary>
    public virtual void OnWindowActiveViewChanged(IDocumentWindow window, IDocumentView newView, IDocumentView oldView, IList<IDocumentView> oldVisibleViews)
    {
      this.OnActiveViewChanged(window, oldView, newView);
    }

    protected void OnActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
    {
      DocumentWindowEventHandler handler = this.WindowActiveViewChanged;
      if (handler != null)
        handler(window, oldView, newView);
    }

    #endregion

    private sealed class ToolWindowRecord
    {
      public ToolWindowRecord(Guid windowId, Guid moduleId, string caption, int icon)
      {
        this.WindowId = windowId;
        this.ModuleId = moduleId;
        this.Caption = caption;
        this.Icon = icon;
      }

      public Guid WindowId { get; private set; }

      public Guid ModuleId { get; private set; }

      public string Caption { get; private set; }

      public int Icon { get; private set; }
    }
  }
}
