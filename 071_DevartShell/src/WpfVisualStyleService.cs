/*
 * Wraps another visual style service and passes its style, darkness and colors through unchanged,
 * while applying the matching DevExpress theme to WPF content. WPF windows are tracked through
 * class handlers for their Loaded and Unloaded events. WinForms ElementHost controls are tracked
 * through a call-window-procedure hook that sees creation and destruction messages on the
 * constructing thread. All tracked elements share one list; when the wrapped service reports a
 * style change, every element in it is re-themed before this service raises its own StyleChanged.
 * Theming is limited to elements whose assembly sits in the same directory as this one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Devart.Common;
using Devart.Shell.Interfaces;
using Devart.Shell.Interfaces.IoC;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.Xpf.Core;
using System.IO;

namespace Devart.Shell {
  public class WpfVisualStyleService : IVisualStyleService, IService {
    /// <summary>
    /// Handle returned when the hook is installed; it is passed to CallNextHookEx on each call and
    /// to UnhookWindowsHookEx in Unload.
    /// </summary>
    private nint hookProcId = IntPtr.Zero;

    /// <summary>
    /// Runs once per process. It builds the three VS2013 themes with their assembly names, maps
    /// each VisualStyle to a DevExpress theme, and registers the custom themes so DevExpress can
    /// resolve them.
    /// </summary>
    static WpfVisualStyleService() {
      VS2013Blue = new DevExpress.Xpf.Core.Theme("VS2013Blue", "Visual Studio 2013 Blue", "VS2013 Themes", null, null) {
        AssemblyName = "DevExpress.Xpf.Themes.VS2013Blue.v13.2"
      };

      VS2013Dark = new DevExpress.Xpf.Core.Theme("VS2013Dark", "Visual Studio 2013 Dark", "VS2013 Themes", null, null) {
        AssemblyName = "DevExpress.Xpf.Themes.VS2013Dark.v13.2"
      };

      VS2013Light = new DevExpress.Xpf.Core.Theme("VS2013Light", "Visual Studio 2013 Light", "VS2013 Themes", null, null) {
        AssemblyName = "DevExpress.Xpf.Themes.VS2013Light.v13.2"
      };

      styleToTheme = new Dictionary<VisualStyle, DevExpress.Xpf.Core.Theme> {
        { VisualStyle.Office2010Silver, DevExpress.Xpf.Core.Theme.Office2010Silver },
        { VisualStyle.Office2010Blue, DevExpress.Xpf.Core.Theme.Office2010Blue },
        { VisualStyle.Office2010Black, DevExpress.Xpf.Core.Theme.Office2010Black },
        { VisualStyle.Office2013, DevExpress.Xpf.Core.Theme.Office2013 },
        { VisualStyle.Office2013LightGray, DevExpress.Xpf.Core.Theme.Office2013LightGray },
        { VisualStyle.Office2013DarkGray, DevExpress.Xpf.Core.Theme.Office2013DarkGray },
        { VisualStyle.Office2007Black, DevExpress.Xpf.Core.Theme.Seven },
        { VisualStyle.VisualStudio2010, DevExpress.Xpf.Core.Theme.VS2010 },
        { VisualStyle.MetropolisLight, DevExpress.Xpf.Core.Theme.MetropolisLight },
        { VisualStyle.MetropolisDark, DevExpress.Xpf.Core.Theme.MetropolisDark },
        { VisualStyle.VisualStudio2013Blue, VS2013Blue },
        { VisualStyle.VisualStudio2013Dark, VS2013Dark },
        { VisualStyle.VisualStudio2013Light, VS2013Light }
      };

      DevExpress.Xpf.Core.Theme.RegisterTheme(VS2013Blue);
      DevExpress.Xpf.Core.Theme.RegisterTheme(VS2013Dark);
      DevExpress.Xpf.Core.Theme.RegisterTheme(VS2013Light);
    }

    public WpfVisualStyleService(IVisualStyleService styleService) {
      internalStyleService = styleService;
      internalStyleService.StyleChanged += InternalStyleService_StyleChanged;

      elements = new List<ElementInfo>();

      // Class handlers fire for every Window of any subclass, so windows need no explicit
      // registration.
      EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnWindowLoaded));
      EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnWindowUnloaded));
      // Keeping the delegate in a field keeps it reachable while native code still calls it; a
      // delegate held only in a local could be garbage-collected.
      HookProc = new UnsafeNativeMethods.Hook(WinFormLifecycleHookProc);

      // Passing the current thread id limits the hook to windows created on this thread.
      hookProcId = UnsafeNativeMethods.SetWindowsHookEx(UnsafeNativeMethods.WH_CALLWNDPROC, HookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
    }

    private static DevExpress.Xpf.Core.Theme VS2013Blue;
    private static DevExpress.Xpf.Core.Theme VS2013Dark;
    private static DevExpress.Xpf.Core.Theme VS2013Light;

    private static Dictionary<VisualStyle, DevExpress.Xpf.Core.Theme> styleToTheme;

    private IVisualStyleService internalStyleService;
    private List<ElementInfo> elements;
    private UnsafeNativeMethods.Hook HookProc;

    public bool IsDark {
      get {
        return internalStyleService.IsDark;
      }
    }

    public VisualStyle Style {
      get {
        return internalStyleService.Style;
      }
    }

    public event EventHandler StyleChanged;

    public Color GetColor(SkinColors color) {
      return internalStyleService.GetColor(color);
    }

    /// <summary>
    /// Removes the hook, ignoring any exception, and then unloads the wrapped service if it
    /// supports unloading.
    /// </summary>
    public void Unload() {
      try {
        UnsafeNativeMethods.UnhookWindowsHookEx(this.hookProcId);
      }
      catch {
      }
      if (internalStyleService is IService) {
        (internalStyleService as IService).Unload();
      }
    }

    /// <summary>
    /// Re-themes every tracked element first, so StyleChanged subscribers see the new style already
    /// applied.
    /// </summary>
    private void InternalStyleService_StyleChanged(object sender, EventArgs e) {
      foreach (var element in elements) {
        SetElementTheme(element.Element);
      }
      if (StyleChanged != null) {
        StyleChanged(this, e);
      }
    }

    /// <summary>
    /// Non-Window sources are ignored. A window is stored with a null host, because it is not
    /// inside an ElementHost.
    /// </summary>
    private void OnWindowLoaded(object sender, RoutedEventArgs e) {
      var win = e.Source as Window;
      if (win == null) {
        return;
      }

      elements.Add(new ElementInfo(win, null));
      SetElementTheme(win);
    }

    private void OnWindowUnloaded(object sender, RoutedEventArgs e) {
      var win = e.Source as Window;
      if (win == null) {
        return;
      }
      // Removes only the first entry for this window.
      var index = elements.FindIndex(element => element.Element == win);
      if (index >= 0) {
        elements.RemoveAt(index);
      }

    }

    /// <summary>
    /// Subscribing to ChildChanged lets the stored element follow the host when its Child is
    /// replaced.
    /// </summary>
    private void AddHostControl(ElementHost hostControl) {
      hostControl.ChildChanged += HostControl_ChildChanged;
      elements.Add(new ElementInfo(hostControl.Child, hostControl));
    }


    private void RemoveHostControl(ElementHost hostControl) {
      hostControl.ChildChanged -= HostControl_ChildChanged;
      var index = elements.FindIndex(element => element.Host == hostControl);
      if(index >= 0) {
        elements.RemoveAt(index);
      }
    }

    /// <summary>
    /// Replaces the stored element with the host's new Child and themes it; a sender not in the
    /// list is ignored.
    /// </summary>
    private void HostControl_ChildChanged(object sender, ChildChangedEventArgs e) {
      var index = elements.FindIndex(element => element.Host == sender);
      if (index >= 0) {
        var elementInfo = elements[index];
        elementInfo.Element = elementInfo.Host.Child;
        SetElementTheme(elementInfo.Element);
      }
    }

    /// <summary>
    /// Pairs a themed WPF element with the ElementHost that contains it. Host is null for top-level
    /// windows, and Element is settable because a host's child can change.
    /// </summary>
    private class ElementInfo {
      public ElementInfo(UIElement wpfElement, ElementHost host) {
        Element = wpfElement;
        Host = host;
      }

      public UIElement Element { get; set; }

      public ElementHost Host { get; private set; }
    }

    /// <summary>
    /// The next hook is called first and its result is returned unchanged in every path. Only
    /// HC_ACTION calls are inspected. Control.FromHandle yields no ElementHost for other windows,
    /// so only WM_CREATE and WM_DESTROY for ElementHost controls change the tracked list.
    /// </summary>
    private int WinFormLifecycleHookProc(int ncode, nint wParam, nint lParam) {
      var result = UnsafeNativeMethods.CallNextHookEx(this.hookProcId, ncode, wParam, lParam);

      if (ncode == UnsafeNativeMethods.HC_ACTION) {
        var msg = (NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));

        if(msg.message == UnsafeNativeMethods.WM_CREATE) {
          var host = System.Windows.Forms.Control.FromHandle(msg.hWnd) as ElementHost;
          if (host != null) {
            AddHostControl(host);
            SetElementTheme(host.Child);
            return result;
          }
        } else if (msg.message == UnsafeNativeMethods.WM_DESTROY) {
          var host = System.Windows.Forms.Control.FromHandle(msg.hWnd) as ElementHost;
          if (host != null) {
            RemoveHostControl(host);
          }
        }
      }
      return result;
    }


    /// <summary>
    /// A style with no entry in the map falls back to Theme.Default.
    /// </summary>
    private DevExpress.Xpf.Core.Theme GetCurrentTheme() {
      DevExpress.Xpf.Core.Theme theme = null;

      if (!styleToTheme.TryGetValue(Style, out theme)) {
        theme = DevExpress.Xpf.Core.Theme.Default;
      }

      return theme;
    }

    /// <summary>
    /// A host that has no child yet passes null here, and it is skipped.
    /// </summary>
    private void SetElementTheme(UIElement element) {
      if (element != null && NeedProcessUiElelment(element)) {
        DevExpress.Xpf.Core.ThemeManager.SetTheme(element, GetCurrentTheme());
      }
    }

    /// <summary>
    /// Compares the directory of the element type's assembly with this assembly's directory,
    /// ignoring case. For example, a control from an assembly loaded from the application folder
    /// matches, while one loaded from another folder does not.
    /// </summary>
    private bool NeedProcessUiElelment(UIElement control) {
      return Path.GetDirectoryName(control.GetType().Assembly.Location).Equals(Path.GetDirectoryName(this.GetType().Assembly.Location), StringComparison.InvariantCultureIgnoreCase);
    }
  }
}
