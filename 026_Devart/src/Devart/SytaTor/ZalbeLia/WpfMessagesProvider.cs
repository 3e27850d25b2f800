/*
 * Forwards WPF input to the message provider: each registered element gets a Host record, and its
 * focus, mouse, size and window-move events are passed to RiseEvent for the active host. AddHost
 * builds the record, stores it in _elementToHost and subscribes the handlers; RemoveHost
 * unsubscribes and drops it. activeHost is the shared state: set by focus or by the first
 * registration, cleared on lost focus or removal, and each forwarding handler does nothing while
 * it is null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Devart.Shell.Common;
using DbfMouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace Devart.SytaTor.ZalbeLia
{
  internal class WpfMessagesProvider : MessagesProvider
  {
    /// <summary>
    /// Keyed by the WPF element, so an element can be registered only once; a second Add throws
    /// ArgumentException, which AddHost rewraps.
    /// </summary>
    private readonly Dictionary<FrameworkElement, Host> _elementToHost = new Dictionary<FrameworkElement, Host>();

    #region Ctor

    public WpfMessagesProvider()
    {
      InstallHooks();
    }

    #endregion Ctor

    #region Properties

    private Host ActiveHostInfo
    {
      get { return activeHost as Host; }
    }

    #endregion Properties

    #region Functions

    private static Window GetWindow(FrameworkElement element)
    {
      // Falls back to the application's main window when the element has no owning window.
      return Window.GetWindow(element) ?? Application.Current.MainWindow;
    }

    /// <summary>
    /// Buttons come from the global Windows Forms button state rather than from e, clicks is always
    /// 0, and delta is set only for wheel events.
    /// </summary>
    private MouseEventArgs GetEventArgs(System.Windows.Input.MouseEventArgs e)
    {
      DbfMouseButtons buttons = System.Windows.Forms.Control.MouseButtons;

      // Reads the active host, so callers must check ActiveHostInfo first, as OnMouseMove and
      // OnMouseWheel do.
      var position = GetMousePos(e, (IInputElement)ActiveHostInfo.HostElement.Parent);
      var delta = 0;

      if (e is MouseWheelEventArgs)
        delta = ((MouseWheelEventArgs)e).Delta;

      return new MouseEventArgs(buttons, 0, (int)(position.X), (int)(position.Y), delta);
    }

    private Point GetMousePos(System.Windows.Input.MouseEventArgs e, IInputElement relativeTo)
    {
      var p = e.GetPosition(relativeTo);
      // Scales device-independent units to device pixels: at 144 DPI M11 and M22 are 1.5, so (100,
      // 40) becomes (150, 60); with no presentation source the point is left unscaled.
      var source = PresentationSource.FromVisual((System.Windows.Media.Visual)relativeTo);
      if (source != null)
      {
        p.X = p.X * source.CompositionTarget.TransformToDevice.M11;
        p.Y = p.Y * source.CompositionTarget.TransformToDevice.M22;
      }

      return p;
    }

    /// <summary>
    /// The removal branch has to detach every handler the adding branch attaches, or the element
    /// and window keep calling this provider after RemoveHost.
    /// </summary>
    private void SubscribeToElement(Host hostInfo, bool subscribe)
    {
      if (subscribe)
      {
        hostInfo.HostElement.GotKeyboardFocus += OnGotFocus;
        hostInfo.HostElement.LostKeyboardFocus += OnLostFocus;

        hostInfo.HostElement.MouseLeave += OnMouseLeave;
        hostInfo.HostElement.PreviewMouseMove += OnMouseMove;
        hostInfo.HostElement.PreviewMouseDown += OnMouseDown;
        hostInfo.HostElement.PreviewMouseWheel += OnMouseWheel;
        hostInfo.HostElement.SizeChanged += OnHostWindowSizeChanged;
        if (hostInfo.HostWindow != null)
        {
          hostInfo.HostWindow.LocationChanged += OnHostWindowMove;
          hostInfo.HostWindow.SizeChanged += OnHostWindowSizeChanged;
        }
      }
      else
      {
        hostInfo.HostElement.GotKeyboardFocus -= OnGotFocus;
        hostInfo.HostElement.LostKeyboardFocus -= OnLostFocus;
        hostInfo.HostElement.PreviewMouseMove -= OnMouseMove;

        hostInfo.HostElement.MouseLeave -= OnMouseLeave;
        hostInfo.HostElement.PreviewMouseDown -= OnMouseDown;
        hostInfo.HostElement.PreviewMouseWheel -= OnMouseWheel;
        hostInfo.HostElement.SizeChanged -= OnHostWindowSizeChanged;
        if (hostInfo.HostWindow != null)
        {
          hostInfo.HostWindow.LocationChanged -= OnHostWindowMove;
          hostInfo.HostWindow.SizeChanged -= OnHostWindowSizeChanged;
        }
      }
    }
    #endregion Functions

    #region Event Handlers

    private void OnGotFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      var host = sender as FrameworkElement;

      // Focus only switches the active host; nothing is raised here.
      if (host != null && _elementToHost.TryGetValue(host, out var hostInfo))
        activeHost = hostInfo;
    }

    private void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Raises LostFocus for the active host and then clears it, so mouse handlers stay idle until
      // focus lands on a registered element again.
      DoAction(() =>
      {
        if (activeHost != null)
        {
          RiseEvent(activeHost, "LostFocus");
          activeHost = null;
        }
      });
    }

    private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Checked before DoAction so that GetEventArgs is not reached without an active host.
      if (ActiveHostInfo == null)
        return;

      DoAction(() =>
      {
        var args = GetEventArgs(e);
        RiseEvent(activeHost, args, "MouseMove");
      });
    }

    private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      DoAction(() =>
      {
        if (activeHost != null)
          RiseEvent(activeHost, "MouseLeave");
      });
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      DoAction(() =>
      {
        if (activeHost != null)
          RiseEvent(activeHost, "MouseButtonDown");
      });
    }

    private void OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (ActiveHostInfo == null)
        return;

      DoAction(() =>
      {
        var args = GetEventArgs(e);
        // The value returned by RiseEvent decides whether WPF marks the wheel event handled.
        e.Handled = RiseEvent(activeHost, args, "MouseWheel");
      });
    }

    /// <summary>
    /// Used for both element and window SizeChanged; a size change and a window move both raise
    /// PositionChanging.
    /// </summary>
    private void OnHostWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
      DoAction(() =>
      {
        if (activeHost != null)
          RiseEvent(activeHost, "PositionChanging");
      });
    }

    private void OnHostWindowMove(object sender, EventArgs e)
    {
      DoAction(() =>
      {
        if (activeHost != null)
          RiseEvent(activeHost, "PositionChanging");
      });
    }
    #endregion Event Handlers

    public override void AddHost(IHostManager hostManager)
    {
      // The host must implement both IWpfHost and IWin32Window; the guard rejects a null element.
      var element = (hostManager.Host as IWpfHost).HostElement;
      Guard.ArgumentNotNull(element, nameof(element));

      var window = GetWindow(element);
      var handle = ((System.Windows.Forms.IWin32Window)hostManager.Host).Handle;

      var info = new Host(handle, hostManager, element, window);

      Tracer.WriteInfoLine("WpfMessagesProvider.AddHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
        handle, window?.Name, window?.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());

      try
      {
        _elementToHost.Add(element, info);

        // The first registered host becomes active at once, so events are forwarded before any
        // focus change; later ones wait for focus.
        if (activeHost == null)
          activeHost = info;

        SubscribeToElement(info, true);
      }
      catch (ArgumentException ex)
      {
        // Add throws before subscribing, so a duplicate element leaves the first registration
        // unchanged and the exception gains the host details.
        throw new ArgumentException(string.Format("Host already registered:\r\n  Host Handle - {0}\r\n  Window Name - {1}\r\n  Window Title - {2}\r\n  Element Name - {3}",
          handle, window?.Name, window?.Title, element.Name), ex);
      }
    }

    public override void RemoveHost(IHostManager hostManager)
    {
      var element = (hostManager.Host as IWpfHost).HostElement;

      // Null or unknown elements are skipped, so a second removal of the same host does nothing.
      if (element != null && _elementToHost.TryGetValue(element, out var info))
      {
        SubscribeToElement(info, false);
        _elementToHost.Remove(element);

        // Cleared only when the active host belongs to this manager, so another active host stays
        // in place.
        if (activeHost != null && activeHost.HostManager == hostManager)
          activeHost = null;

        var window = GetWindow(element);
        var handle = ((System.Windows.Forms.IWin32Window)hostManager.Host).Handle;

        if (window != null)
        {
          Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
            handle, window.Name, window.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
        }
        else
          Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL",
            handle, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
      }
    }

    /// <summary>
    /// Adds the WPF element whose events are tracked and its window to the base record; both are
    /// fixed at construction and the window may be null.
    /// </summary>
    private class Host : HostInfo
    {
      public Host(IntPtr intPtr, IHostManager hostManager, FrameworkElement element, Window window)
        : base(intPtr, hostManager)
      {
        HostElement = element;
        HostWindow = window;
      }

      public FrameworkElement HostElement { get; }

      public Window HostWindow { get; }
    }

  }
}
