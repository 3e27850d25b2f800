using System;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.Shell
{
  /// <summary>
  /// An operation that works on a worker thread and reports its progress and end on the UI thread (the shell's invoker).
  /// </summary>
  public abstract class AsyncUIOperation : AsyncOperation
  {
    protected AsyncUIOperation()
      : base(ServiceManager.SyncInvoke)
    {
    }

    private string statusText;

    /// <summary>The progress text of the operation, shown in the shell's status bar (set from any thread).</summary>
    public string StatusText
    {
      get { return statusText; }
      set
      {
        statusText = value;
        IStatusBarService statusBar = ServiceManager.StatusBar;
        if (statusBar != null)
          FireAsync(new Action<string>(statusBar.SetText), value ?? string.Empty);
      }
    }
  }
}
