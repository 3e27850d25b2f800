using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Runs calls on the thread that made it (the UI thread, where the shell makes it at start) by
  /// posting them to a control of that thread. A call started with BeginInvoke that throws raises
  /// UnhandledError; Invoke passes the exception to its caller.
  /// </summary>
  public sealed class SynchronizeInvokeEx : ISynchronizeInvokeEx, IDisposable
  {
    private readonly Control control;
    private readonly int threadId;

    public SynchronizeInvokeEx()
    {
      threadId = Thread.CurrentThread.ManagedThreadId;
      control = new Control();
      control.CreateControl();
    }

    public event EventHandler<SyncInvokeCompleteEventArgs> UnhandledError;

    public bool IsDisposed
    {
      get { return control.IsDisposed; }
    }

    public bool InvokeRequired
    {
      get { return Thread.CurrentThread.ManagedThreadId != threadId; }
    }

    public IAsyncResult BeginInvoke(Delegate method, params object[] args)
    {
      if (method == null)
        throw new ArgumentNullException("method");
      return control.BeginInvoke(new Func<object>(() => RunPosted(method, args)));
    }

    public object EndInvoke(IAsyncResult result)
    {
      return control.EndInvoke(result);
    }

    public object Invoke(Delegate method, params object[] args)
    {
      if (method == null)
        throw new ArgumentNullException("method");
      try
      {
        // Mono's Control.Invoke hands the method's exception back wrapped, as DynamicInvoke does.
        return InvokeRequired ? control.Invoke(method, args) : method.DynamicInvoke(args);
      }
      catch (TargetInvocationException e)
      {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
    }

    public void InvokeIfRequired(Action action, bool synchronous)
    {
      if (action == null)
        throw new ArgumentNullException("action");
      if (!InvokeRequired)
        action();
      else if (synchronous)
        Invoke(action);
      else
        BeginInvoke(action);
    }

    public void Dispose()
    {
      control.Dispose();
    }

    private object RunPosted(Delegate method, object[] args)
    {
      try
      {
        return method.DynamicInvoke(args);
      }
      catch (Exception e)
      {
        Exception error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        EventHandler<SyncInvokeCompleteEventArgs> handler = UnhandledError;
        if (handler != null)
          handler(this, new SyncInvokeCompleteEventArgs(method, error));
        else
          ServiceManager.TraceException(this, error);
        return null;
      }
    }
  }
}
