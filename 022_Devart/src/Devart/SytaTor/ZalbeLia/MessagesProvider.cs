using System;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Base of the providers that turn an editor window's input into the completion's events for its
  /// host manager (the native and WPF providers): the keys the completion takes (Escape, Enter, Tab,
  /// Space, Insert, the arrows and pages) and the popups' transparency while Ctrl alone is held.
  /// The keys are read by a message filter of the UI thread, where the Windows keyboard hook of the
  /// hook version (yj's HostInputHook) is not to be had, for the host that has the focus.
  /// </summary>
  internal abstract class MessagesProvider : IMessagesProvider, IMessageFilter
  {
    private const int WM_KEYDOWN = 0x100;
    private const int WM_KEYUP = 0x101;

    protected class HostInfo
    {
      public HostInfo(IntPtr handle, IHostManager manager)
      {
        Handle = handle;
        HostManager = manager;
      }

      public IntPtr Handle { get; private set; }

      public IHostManager HostManager { get; private set; }
    }

    /// <summary>The host that has the focus; keys are raised on it only.</summary>
    protected HostInfo activeHost;
    private bool hooked;
    private bool transparent;
    private Timer transparencyTimer;

    /// <summary>Installs the key filter once, on the thread that makes the provider.</summary>
    protected void InstallHooks()
    {
      if (hooked)
        return;
      Application.AddMessageFilter(this);
      transparencyTimer = new Timer();
      transparencyTimer.Tick += (sender, e) => DoAction(() => { transparencyTimer.Stop(); transparent = true; RiseEvent(activeHost, "TransparentOn"); });
      hooked = true;
    }

    public abstract void AddHost(IHostManager hostManager);

    public abstract void RemoveHost(IHostManager hostManager);

    public virtual void Dispose()
    {
      if (!hooked)
        return;
      Application.RemoveMessageFilter(this);
      transparencyTimer.Dispose();
      hooked = false;
    }

    /// <summary>Events the host raises itself are not raised again; they are then not handled here.</summary>
    protected bool RiseEvent(HostInfo host, ZalbeLiaEventArgs args)
    {
      if (host == null || host.HostManager.Host.IsHostRaiseEvent(args.EventId))
        return false;
      host.HostManager.DoEvent(args);
      return args.Handled;
    }

    protected bool RiseEvent(HostInfo host, string eventId)
    {
      return RiseEvent(host, new ZalbeLiaEventArgs(eventId));
    }

    protected bool RiseEvent(HostInfo host, MouseEventArgs args, string eventId)
    {
      return RiseEvent(host, new ZalbeLiaEventArgs<MouseEventArgs>(args, eventId));
    }

    /// <summary>Runs the action; its exceptions go to the shell's handler, not into the message loop.</summary>
    protected void DoAction(Action action)
    {
      try
      {
        action();
      }
      catch (Exception exception)
      {
        ServiceManager.HandleException(this, exception);
      }
    }

    bool IMessageFilter.PreFilterMessage(ref Message m)
    {
      if (activeHost == null || (m.Msg != WM_KEYDOWN && m.Msg != WM_KEYUP) || !IsHostKey(m.HWnd))
        return false;
      Keys key = (Keys)(int)m.WParam.ToInt64() & Keys.KeyCode;
      bool keyDown = m.Msg == WM_KEYDOWN;
      bool handled = false;
      DoAction(() => handled = keyDown ? OnKeyDown(key, Control.ModifierKeys) : OnKeyUp(key, Control.ModifierKeys));
      return handled;
    }

    /// <summary>
    /// The key is the host's while its window (or one in it) or a completion popup has the focus: activeHost stays
    /// set (no Leave) while another form (a dialog, a dropdown) takes the keyboard, and that form's keys are its own.
    /// </summary>
    private bool IsHostKey(IntPtr window)
    {
      Control target = Control.FromChildHandle(window);
      Control host = Control.FromHandle(activeHost.Handle);
      return target == null || host == null || host == target || host.Contains(target) || target.FindForm() is ILayoutWindow;
    }

    private static bool IsControlKey(Keys key)
    {
      return key == Keys.Control || key == Keys.ControlKey;
    }

    private void ResetTransparency()
    {
      transparencyTimer.Stop();
      if (transparent)
      {
        transparent = false;
        RiseEvent(activeHost, "TransparentOff");
      }
    }

    /// <summary>A lone Ctrl press starts the transparency timer and is left to the editor; any other key ends transparency.</summary>
    private bool OnKeyDown(Keys key, Keys modifiers)
    {
      if (IsControlKey(key) && IsControlKey(modifiers))
      {
        if (!transparent)
          transparencyTimer.Start();
        return false;
      }
      ResetTransparency();
      switch (key)
      {
        case Keys.Escape:
          return RiseEvent(activeHost, "Escape");
        case Keys.Enter:
          return RiseEvent(activeHost, new ZalbeLiaEventArgs<char>('\n', "Enter"));
        case Keys.Tab:
          return RiseEvent(activeHost, new ZalbeLiaEventArgs<char>('\t', "Tab"));
        case Keys.Space:
          return RiseEvent(activeHost, "Space");
        case Keys.Insert:
          return RiseEvent(activeHost, "Insert");
        case Keys.Up:
          return RiseEvent(activeHost, "UpArrow");
        case Keys.Down:
          return RiseEvent(activeHost, "DownArrow");
        case Keys.Left:
          return RiseEvent(activeHost, "LeftArrow");
        case Keys.Right:
          return RiseEvent(activeHost, "RightArrow");
        case Keys.PageUp:
          return RiseEvent(activeHost, "PageUp");
        case Keys.PageDown:
          return RiseEvent(activeHost, "PageDown");
        default:
          return false;
      }
    }

    /// <summary>Transparency ends when Ctrl is released with no other modifier held.</summary>
    private bool OnKeyUp(Keys key, Keys modifiers)
    {
      if (IsControlKey(key) && modifiers == Keys.None)
        ResetTransparency();
      return false;
    }
  }
}
