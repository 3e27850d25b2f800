/*
 * Implements the add-in's window service on top of the Visual Studio automation object (DTE2).
 * Init runs from the constructor and takes the DTE and add-in instance from the shell's init
 * parameters; every document and tool window the service creates receives both. Created windows
 * are tracked in one list, which backs enumeration, the active-window lookup, closing and
 * unloading. LoadToolWindowRegistrations caches tool-window descriptions read from the registry,
 * and FindToolWindow turns a cached description into a window the first time it is requested.
 * Document windows report closing through a WindowClosed handler, which also closes their
 * document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.Shell;
using Devart.Shell.Utils;
using DocumentWindows;
using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;
using ToolWindowRegistry;
using AddInToolWindows;
using ToolWindows2;

namespace AddInWindowing
{
  using iDocument = Devart.Shell.IDocument;

  internal class ShellWindowService : IWindowService, IService, ICollection
  {
    private DTE2 m_DTE;
    private AddIn m_AddInInstance;

    public event DocumentWindowEventHandler WindowActiveViewChanged;

    public event WindowEventHandler WindowCreated;

    public event WindowEventHandler WindowReady;

    public event WindowEventHandler WindowActivated;
    
    public event WindowEventHandler WindowDeactivated;

    public event WindowEventHandler WindowClosed;
    
    /// <summary>
    /// Fallback that ActiveWindow returns when neither a document nor a tracked window is active;
    /// it is created on first need and then reused.
    /// </summary>
    private ToolWindowBase m_ViewWindow;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ShellWindowService()
    {
      // Init must run first because it supplies m_DTE and m_AddInInstance, which windows created
      // later depend on.
      Init();
      m_Windows = new List<IWindow>();
    }

    public IWindow ActiveDocumentWindow
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        IDocument document = ServiceManager.Documents.ActiveDocument;
        return document == null ? null : document.Window;
      }
    }

    public IWindow ActiveWindow
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        IWindow activeDocumentWindow = ActiveDocumentWindow;
        if (activeDocumentWindow != null) return activeDocumentWindow;
        EnvDTE.Window dteWindow = m_DTE.ActiveWindow;
        // Matches the DTE's active window against the native window wrapped by each tracked
        // window.
        IWindow wnd = m_Windows.Find(w => ((ToolWindowBase) w).GetWindow() == dteWindow);
        if (wnd != null)
          return wnd;
        return m_ViewWindow ?? (m_ViewWindow = new ToolWindowBase(m_DTE, m_AddInInstance));
      }

      set { throw new NotImplementedException(); }
    }

    public void AttachControl(Control owner)
    { }

    /// <summary>
    /// Create document window for specified document
    /// </summary>
    public IDocumentWindow CreateDocumentWindow(iDocument document)
    {
      if (document == null)
        return null;
      // A document that already has a DocumentWindow gets that window back as is, so a repeated
      // call neither registers the document again nor raises WindowCreated.
      var documentContainer = document.Window as DocumentWindow;
      if (documentContainer == null)
      {
        ((IList)ServiceManager.Documents).Add(document);
        // The document is registered before its window is built. If construction fails, the
        // registration is undone and the document disposed before the exception is rethrown, so no
        // half-created pair remains.
        try
        {
          documentContainer = new DocumentWindow(m_DTE, m_AddInInstance, document);
          documentContainer.WindowClosed += OnDocumentContainerCloseRequest;
        }
        catch
        {
          if (((IList) ServiceManager.Documents).Contains(document))
            ((IList) ServiceManager.Documents).Remove(document);
          ((IDisposable) document).Dispose();
          throw;
        }

        // Only a window that was built successfully is activated, tracked and announced through
        // WindowCreated, in that order.
        documentContainer.Activate();
        m_Windows.Add(documentContainer);

        PerformWindowCreated(documentContainer);
      }
      return documentContainer;
    }

    public IDocumentWindow CreateDocumentWindowPane(iDocument document)
    {
      throw new NotImplementedException();
    }

    public string ServiceName
    {
      get { throw new NotImplementedException(); }
    }

    public IWin32Window DialogOwner
    {
      get
      {
        // Control.FromHandle yields null when the active native window is not a Windows Forms
        // control, and then the DTE main window wrapper set in Init serves as owner.
        var window = Control.FromHandle(UnsafeNativeMethods.GetActiveWindow());

        return window == null ? ServiceManager.MainWindow : window;
      }
    }

    public void EnterModalMode(IntPtr parent)
    { }

    public IToolWindow FindToolWindow(Guid windowId)
    {
      IWindow window = m_Windows.Find(w =>
      {
        var tw = w as ToolWindow;
        return tw != null && tw.Id == windowId;
      });

      if (window != null)
        return (IToolWindow) window;

      // LoadToolWindowRegistrations must have run before a lookup reaches this line, because the
      // cache list is created there. An id with no registration throws InvalidOperationException
      // carrying the GUID text.
      ToolWindowRegistration desc = m_StandaloneWindowCache.Find(d => d.GetWindowId() == windowId);
      if (desc == null)
        throw new InvalidOperationException(windowId.ToString());
      
      // The registration leaves the cache once its window exists, so a second call for the same id
      // is answered from m_Windows by the search above.
      m_StandaloneWindowCache.Remove(desc);
      var wnd = new ToolWindow(m_DTE, m_AddInInstance, windowId, desc);
      m_Windows.Add(wnd);
      return wnd;
    }

    public IWindow GetWindowFromControl(Control control)
    {
      return null;
    }

    public WindowsLayout Layout
    {
      get { throw new NotImplementedException(); }
      set { throw new NotImplementedException(); }
    }

    public void LeaveModalMode()
    { }

    public void ShowDocumentDialog(iDocument document)
    {
      throw new NotImplementedException();
    }

    public void ShowWindowThreadSafe(IWindow window, bool isShow)
    { }

    public void RegisterWindow(IStandaloneWindow window)
    { }

    public VisualStyle VisualStyle
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return default(VisualStyle); }
    }

    internal void RemoveWindow(IWindow window)
    {
      m_Windows.Remove(window);
    }

    private void OnDocumentContainerCloseRequest(object owner, EventArgs e)
    {
      var owner1 = (DocumentWindow)owner;
      // The membership check makes a repeated close notification for the same window do nothing
      // after the first one.
      if (m_Windows.Contains(owner1))
      {
        m_Windows.Remove(owner1);

        owner1.Close();
        owner1.Dispose();
        var docService = ServiceManager.GetService<IDocumentService>();
        if (docService != null)
        {
          // The document's link to the now disposed window is cleared before the document is
          // handed to CloseDocument without saving.
          owner1.Document.Window = null;
          docService.CloseDocument(owner1.Document, SaveOptions.None);
        }
      }
    }

    public void CloseAllWindows()
    {
      m_Windows.ForEach(w => w.Close());
    }

    public void Unload()
    {
      m_Windows.ForEach(w => ((IDisposable) w).Dispose());
    }

    public void CopyTo(Array array, int index)
    {
      throw new NotImplementedException();
    }

    public int Count
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_DTE.Windows.Count; }
    }

    public bool IsSynchronized
    {
      get { throw new NotImplementedException(); }
    }

    public object SyncRoot
    {
      get { throw new NotImplementedException(); }
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return m_Windows.GetEnumerator();
    }

    IEnumerator<IWindow> IEnumerable<IWindow>.GetEnumerator()
    {
      return m_Windows.GetEnumerator();
    }

    void IWindowService.RegisterWindow(IWindow window)
    {
      m_Windows.Add(window);
    }

    private void PerformWindowCreated(IWindow window)
    {
      if (WindowCreated != null)
        WindowCreated(window);
    }

    /// <summary>
    /// Every window this service has created or been given through RegisterWindow. Windows leave it
    /// through RemoveWindow or the document close handler.
    /// </summary>
    private List<IWindow> m_Windows;

    /// <summary>
    /// Registrations that have no window yet, keyed by window GUID.
    /// </summary>
    private List<ToolWindowRegistration> m_StandaloneWindowCache;
    
    private void Init()
    {
      // The shell's init parameters are cast to AddInInitParameters. The DTE main window handle is
      // wrapped as ServiceManager.MainWindow, which DialogOwner falls back to.
      AddInInitParameters p = ((ShellBase)ServiceManager.GetService<IShell>()).InitParameters as AddInInitParameters;

      m_DTE = p.DTE;
      m_AddInInstance = p.AddInInstance;
      ServiceManager.MainWindow = new Win32Window((IntPtr)m_DTE.MainWindow.HWnd);
    }

    public void LoadToolWindowRegistrations()
    {
      // The list is created before any registry access, so it exists after this call even when the
      // key is missing or reading fails.
      m_StandaloneWindowCache = new List<ToolWindowRegistration>();
      try
      {
        // Each subkey under the ToolWindows key names one tool window by its GUID and holds that
        // window's values. The key is opened read-only.
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
          ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"ToolWindows", false))
        {
          if (key == null)
            return;
          string[] subKeyNames = null;
          subKeyNames = key.GetSubKeyNames();
          if (subKeyNames == null)
            return;
          foreach (string s in subKeyNames)
          {
            // A subkey whose name does not parse as a GUID is logged and skipped.
            var id = Guid.Empty;
            try
            {
              id = new Guid(s);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
              continue;
            }
            using (RegistryKey windowsKey = key.OpenSubKey(s, false))
            {
              if (windowsKey == null) continue;
              try
              {
                var desc = new ToolWindowRegistration();
                desc.SetWindowId(id);
                // ClassName and Assembly are cast directly, so a value stored with a non-string
                // type throws and the whole entry is skipped.
                desc.ClassName = (string)windowsKey.GetValue("ClassName");
                desc.Assembly = (string)windowsKey.GetValue("Assembly");
                desc.Caption = MiscUtils.GetStringResource(windowsKey, "Caption", string.Empty);
                // Missing values default to IconId -1 and Tabbed true. A Tabbed value of "1" fails
                // bool.Parse, so that entry is logged and left out of the cache.
                desc.IconId = int.Parse(windowsKey.GetValue("IconId", "-1").ToString());
                desc.Tabbed = bool.Parse(windowsKey.GetValue("Tabbed", "True").ToString());
                m_StandaloneWindowCache.Add(desc);
              }
              catch (Exception e)
              {
                Tracer.WriteException(e);
                continue;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any failure in opening or enumerating the key is logged, and the registrations cached up
        // to that point are kept.
        Tracer.WriteException(e);
      }
    }
  }
}

namespace ToolWindowRegistry
{
  using System;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// Plain holder for one tool window's registry description: its GUID, the assembly and class that
  /// implement it, its caption, icon id and tabbed flag. ToolWindow receives an instance when
  /// FindToolWindow creates the window.
  /// </summary>
  internal class ToolWindowRegistration
  {
    private Guid m_Id;
    private string m_Asm;
    private string m_Class;
    private string m_Cpt;
    private int m_IconId;
    private bool m_Tabbed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Guid GetWindowId()
    {
      return m_Id;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetWindowId(Guid value)
    {
      m_Id = value;
    }

    public string Assembly
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_Asm; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { m_Asm = value; }
    }

    public string ClassName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_Class; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { m_Class = value; }
    }

    public string Caption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_Cpt; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { m_Cpt = value; }
    }

    public int IconId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_IconId; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { m_IconId = value; }
    }

    public bool Tabbed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return m_Tabbed; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { m_Tabbed = value; }
    }
  }
}
