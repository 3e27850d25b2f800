using System;
using System.Drawing;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.Shell
{
  /// <summary>
  /// An operation that works on a worker thread and reports its progress and end on the UI thread (the shell's invoker).
  /// </summary>
  public abstract class AsyncUIOperation : AsyncOperation, IAsyncUIOperation
  {
    private string statusText = string.Empty;

    protected AsyncUIOperation()
      : base(ServiceManager.SyncInvoke)
    {
      this.ShowStatus = true;
    }

    public virtual int UIPriority
    {
      get { return 0; }
    }

    /// <summary>False for an operation that keeps the status bar to itself.</summary>
    public bool ShowStatus { get; set; }

    /// <summary>The text shown in the status bar while the operation runs.</summary>
    public string StatusText
    {
      get { return this.statusText; }
      set
      {
        if (this.statusText == value)
          return;
        this.statusText = value;
        StatusTextChangedEventHandler handler = this.StatusTextChanged;
        if (handler != null)
          handler(this, value);
      }
    }

    public virtual Bitmap Animation
    {
      get { return null; }
    }

    public event StatusTextChangedEventHandler StatusTextChanged;
  }
}
