using System;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Hands calls from worker threads to the UI thread of a control. A control that is gone (or
  /// whose handle is destroyed) ends the call with OperationCanceledException, which the workers
  /// catch, as they catch ThreadCanceler's cancellation.
  /// </summary>
  public static class SafeInvoker
  {
    private const int HandleWaitInterval = 50;

    /// <summary>
    /// Blocks until the control's window handle exists; throws OperationCanceledException when the
    /// control is disposed meanwhile, or the calling thread is cancelled or being aborted (a worker
    /// that catches the abort of its domain's unload and reports it here would wait for ever).
    /// </summary>
    public static void WaitHandle(Control control)
    {
      if (control == null)
        throw new ArgumentNullException("control");
      while (!control.IsHandleCreated)
      {
        if (control.IsDisposed || control.Disposing || (Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
          throw new OperationCanceledException();
        ThreadCanceler.CheckCancel();
        Thread.Sleep(HandleWaitInterval);
      }
    }

    /// <summary>Runs the method on the control's thread and waits for it.</summary>
    public static object Invoke(Control control, Delegate method, params object[] args)
    {
      WaitHandle(control);
      try
      {
        return control.Invoke(method, args);
      }
      catch (ObjectDisposedException)
      {
        throw new OperationCanceledException();
      }
      catch (InvalidOperationException)
      {
        if (control.IsDisposed || !control.IsHandleCreated)
          throw new OperationCanceledException();
        throw;
      }
    }

    /// <summary>Queues the method on the control's thread and returns at once.</summary>
    public static IAsyncResult BeginInvoke(Control control, Delegate method, params object[] args)
    {
      if (control == null)
        throw new ArgumentNullException("control");
      if (control.IsDisposed || !control.IsHandleCreated)
        throw new OperationCanceledException();
      try
      {
        return control.BeginInvoke(method, args);
      }
      catch (ObjectDisposedException)
      {
        throw new OperationCanceledException();
      }
      catch (InvalidOperationException)
      {
        if (control.IsDisposed || !control.IsHandleCreated)
          throw new OperationCanceledException();
        throw;
      }
    }

    /// <summary>
    /// Queues the method on the UI thread (that of the first open form), so that it runs after
    /// the message being handled now; with no form, through the calling thread's
    /// synchronization context, else on the thread pool.
    /// </summary>
    public static void BeginInvoke(Delegate method, params object[] args)
    {
      if (method == null)
        throw new ArgumentNullException("method");
      Control target = FindUIControl();
      if (target != null)
      {
        BeginInvoke(target, method, args);
        return;
      }
      SynchronizationContext context = SynchronizationContext.Current;
      if (context != null)
        context.Post(delegate { method.DynamicInvoke(args); }, null);
      else
        ThreadPool.QueueUserWorkItem(delegate { method.DynamicInvoke(args); });
    }

    private static Control FindUIControl()
    {
      FormCollection forms = Application.OpenForms;
      for (int i = 0; i < forms.Count; i++)
      {
        Form form = forms[i];
        if (form != null && form.IsHandleCreated && !form.IsDisposed)
          return form;
      }
      return null;
    }
  }
}
