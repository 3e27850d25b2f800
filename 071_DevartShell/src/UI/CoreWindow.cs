using System;
using System.ComponentModel;
using System.Collections.Generic;

using Devart.Shell;

namespace Devart.Shell.UI
{
  internal abstract class CoreWindow : IWindow, IDisposable, IUIContextProvider
  {
    #region Fields

    private string caption;
    private EventHandler showed;
    private EventHandler closed;
    private CancelEventHandler closing;
    private EventHandler captionChanged;
    private IHelpContext helpContext;
    private XtraDockingWindows windows;
    private XtraDockManager dockManager;
    private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
    #endregion

    /// <summary>
    /// In subclasses Visible reports the on-screen state and is not a stored flag.
    /// </summary>
    public abstract bool Visible { get; set; }
    public abstract IEnumerable<string> Contexts { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:CoreWindow"/> class.
    /// </summary>
    /// <param name="windows">The windows.</param>
    public CoreWindow(XtraDockingWindows windows)
    {
      this.Windows = windows;
      this.DocumentManager = windows.DocumentManager;
      this.PanelManager = windows.DockManager;
    }

    /// <summary>
    /// Occurs when [showed].
    /// </summary>
    public event EventHandler Showed
    {
      // Explicit accessors keep the delegates in private fields so that the On methods can raise
      // them directly.
      add { this.showed = (EventHandler)Delegate.Combine(this.showed, value); }
      remove { this.showed = (EventHandler)Delegate.Remove(this.showed, value); }
    }

    /// <summary>
    /// Occurs when [closed].
    /// </summary>
    public event EventHandler Closed
    {
      add { this.closed = (EventHandler)Delegate.Combine(this.closed, value); }
      remove { this.closed = (EventHandler)Delegate.Remove(this.closed, value); }
    }

    /// <summary>
    /// Occurs when [closing].
    /// </summary>
    public event CancelEventHandler Closing
    {
      add { this.closing = (CancelEventHandler)Delegate.Combine(this.closing, value); }
      remove { this.closing = (CancelEventHandler)Delegate.Remove(this.closing, value); }
    }

    /// <summary>
    /// Occurs when [caption changed].
    /// </summary>
    public event EventHandler CaptionChanged
    {
      add { this.captionChanged = (EventHandler)Delegate.Combine(this.captionChanged, value); }
      remove { this.captionChanged = (EventHandler)Delegate.Remove(this.captionChanged, value); }
    }

    /// <summary>
    /// Gets or sets the caption.
    /// </summary>
    /// <value>The caption.</value>
    public virtual string Caption
    {
      get { return this.caption; }
      set
      {
        // Raises CaptionChanged on every set, even when the value is unchanged; derived classes
        // may filter.
        this.caption = value;
        this.captionChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Gets or sets the help context.
    /// </summary>
    /// <value>The help context.</value>
    public IHelpContext HelpContext
    {
      get { return this.helpContext; }
      set { this.helpContext = value; }
    }
    /// <summary>
    /// Gets the windows.
    /// </summary>
    /// <value>The windows.</value>
    protected XtraDockingWindows Windows
    {
      get { return this.windows; }
      private set { this.windows = value; }
    }

    /// <summary>
    /// Gets the panel manager.
    /// </summary>
    /// <value>The panel manager.</value>
    protected XtraDockManager PanelManager
    {
      get { return this.dockManager; }
      private set { this.dockManager = value; }
    }

    /// <summary>
    /// Gets the document manager.
    /// </summary>
    /// <value>The document manager.</value>
    protected DevExpress.XtraBars.Docking2010.DocumentManager DocumentManager
    {
      get { return this.documentManager; }
      private set { this.documentManager = value; }
    }

    /// <summary>
    /// Closes this window.
    /// </summary>
    public virtual bool Close()
    {
      // The base close only raises events: Closed fires unless a Closing listener cancels, and the
      // result is false on cancel.
      if (this.OnClosing())
      {
        this.OnClosed();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Shows this window.
    /// </summary>
    public void Show()
    {
      // Marshals to the UI thread through SyncInvoke when called from another thread.
      DispatcherExtensions.InvokeIfRequired(ServiceManager.SyncInvoke, new Action(ShowImpl), true);
    }

    /// <summary>
    /// Shows this window without activating it.
    /// </summary>
    public void ShowNoActivate()
    {
      // Batches layout updates so the show does not cause intermediate redraws; EndUpdate runs
      // even if showing throws.
      Windows.BeginUpdate();
      try
      {
        DispatcherExtensions.InvokeIfRequired(ServiceManager.SyncInvoke, new Action(ShowNoActivateImpl), true);
      }
      finally
      {
        Windows.EndUpdate();
      }
    }

    /// <summary>
    /// Raises Closing event
    /// </summary>
    /// <returns>True if window closed successfully</returns>
    protected virtual bool OnClosing()
    {
      // Every Closing listener sees the same args, so any one of them can veto by setting Cancel.
      CancelEventArgs cancelEventArgs = new CancelEventArgs();
      this.closing?.Invoke(this, cancelEventArgs);
      return !cancelEventArgs.Cancel;
    }

    /// <summary>
    /// Raises Closed Event
    /// </summary>
    protected virtual void OnClosed()
    {
      this.closed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the Showed event.
    /// </summary>
    protected virtual void InternalShow()
    {
      this.showed?.Invoke(this, EventArgs.Empty);
    }

    #region IDisposable Members

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
    }

    #endregion

    private void ShowImpl()
    {
      this.InternalShow();
    }

    private void ShowNoActivateImpl()
    {
      // Remembers the focused handle so that focus can be given back after showing moves it.
      IntPtr focused = Devart.Common.UnsafeNativeMethods.GetFocus();

      this.InternalShow();

      // Focus is restored only when something held it before the show.
      if (focused != IntPtr.Zero)
        Devart.Common.UnsafeNativeMethods.SetFocus(focused);
    }
  }
}
