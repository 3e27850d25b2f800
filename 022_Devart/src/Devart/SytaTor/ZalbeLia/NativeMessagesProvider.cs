using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The messages provider of the WinForms editor hosts: it follows the host window's focus, mouse
  /// and place (the work of the hook version's HostWindowHook, done through the control's events)
  /// and raises them on the host manager; the keys come from the base.
  /// </summary>
  internal class NativeMessagesProvider : MessagesProvider
  {
    private sealed class WindowHostInfo : HostInfo
    {
      public WindowHostInfo(IntPtr handle, IHostManager manager, Control control) : base(handle, manager)
      {
        Control = control;
      }

      public Control Control { get; private set; }

      public Form Form { get; set; }
    }

    private readonly Dictionary<Control, WindowHostInfo> hosts = new Dictionary<Control, WindowHostInfo>();

    public NativeMessagesProvider()
    {
      InstallHooks();
    }

    public override void AddHost(IHostManager hostManager)
    {
      IntPtr handle = hostManager.Host.Handle;
      Control control = Control.FromHandle(handle);
      // A host that is no control of this process has no events to follow.
      if (control == null || hosts.ContainsKey(control))
        return;
      WindowHostInfo info = new WindowHostInfo(handle, hostManager, control) { Form = control.FindForm() };
      hosts.Add(control, info);
      Subscribe(info, true);
      if (control.ContainsFocus)
        activeHost = info;
    }

    public override void RemoveHost(IHostManager hostManager)
    {
      Control control = Control.FromHandle(hostManager.Host.Handle);
      WindowHostInfo info;
      if (control == null || !hosts.TryGetValue(control, out info))
        return;
      Subscribe(info, false);
      hosts.Remove(control);
      if (activeHost == info)
        activeHost = null;
    }

    public override void Dispose()
    {
      foreach (WindowHostInfo info in hosts.Values)
        Subscribe(info, false);
      hosts.Clear();
      activeHost = null;
      base.Dispose();
    }

    private void Subscribe(WindowHostInfo info, bool subscribe)
    {
      Control control = info.Control;
      if (subscribe)
      {
        control.Enter += OnEnter;
        control.Leave += OnLeave;
        control.MouseDown += OnMouseDown;
        control.MouseWheel += OnMouseWheel;
        control.MouseMove += OnMouseMove;
        control.MouseLeave += OnMouseLeave;
        control.Resize += OnPositionChanging;
        if (info.Form != null)
        {
          info.Form.Move += OnPositionChanging;
          info.Form.Resize += OnPositionChanging;
        }
      }
      else
      {
        control.Enter -= OnEnter;
        control.Leave -= OnLeave;
        control.MouseDown -= OnMouseDown;
        control.MouseWheel -= OnMouseWheel;
        control.MouseMove -= OnMouseMove;
        control.MouseLeave -= OnMouseLeave;
        control.Resize -= OnPositionChanging;
        if (info.Form != null)
        {
          info.Form.Move -= OnPositionChanging;
          info.Form.Resize -= OnPositionChanging;
        }
      }
    }

    private WindowHostInfo Find(object sender)
    {
      WindowHostInfo info;
      return sender is Control && hosts.TryGetValue((Control)sender, out info) ? info : null;
    }

    private void OnEnter(object sender, EventArgs e)
    {
      WindowHostInfo info = Find(sender);
      if (info != null)
        activeHost = info;
    }

    /// <summary>The host loses the focus: LostFocus is raised on it, and no key goes to it until it has the focus again.</summary>
    private void OnLeave(object sender, EventArgs e)
    {
      DoAction(() =>
      {
        HostInfo info = Find(sender);
        if (info != null && activeHost == info)
        {
          RiseEvent(info, "LostFocus");
          activeHost = null;
        }
      });
    }

    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      DoAction(() => RiseEvent(Find(sender), "MouseButtonDown"));
    }

    private void OnMouseWheel(object sender, MouseEventArgs e)
    {
      DoAction(() => RiseEvent(Find(sender), e, "MouseWheel"));
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      DoAction(() => RiseEvent(Find(sender), e, "MouseMove"));
    }

    private void OnMouseLeave(object sender, EventArgs e)
    {
      DoAction(() => RiseEvent(Find(sender), "MouseLeave"));
    }

    /// <summary>The host or its form moves or changes size: the popups are placed anew.</summary>
    private void OnPositionChanging(object sender, EventArgs e)
    {
      DoAction(() =>
      {
        if (activeHost != null)
          RiseEvent(activeHost, "PositionChanging");
      });
    }
  }
}
