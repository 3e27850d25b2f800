using System;
using System.ComponentModel;
using System.Threading;

namespace Devart.Shell.Common.AsyncOperation
{
  /// <summary>
  /// Base of the operations that run on a worker thread. Subclasses put the work in DoWork and
  /// check CancelRequested while it runs. Start runs the work (on a new thread, or in the calling
  /// thread); when it ends, Done, Failed or Canceled and then Completed are raised, on the
  /// thread of Target when one is set.
  /// </summary>
  public abstract class AsyncOperation : IAsyncOperation
  {
    private readonly ManualResetEvent finished = new ManualResetEvent(true);
    private readonly bool isBackground;
    private volatile bool cancelRequested;
    private volatile bool isDone = true;
    private volatile bool isRunning;
    protected string name;

    /// <summary>Whether the last Start ran the work in the calling thread.</summary>
    protected bool inCurrentThread;

    protected AsyncOperation()
      : this(null, true)
    {
    }

    /// <param name="target">The object whose thread the events are raised on; null for the worker thread.</param>
    protected AsyncOperation(ISynchronizeInvoke target)
      : this(target, true)
    {
    }

    /// <param name="target">The object whose thread the events are raised on; null for the worker thread.</param>
    /// <param name="isBackground">Whether the worker thread is a background thread, which does not keep the program running.</param>
    protected AsyncOperation(ISynchronizeInvoke target, bool isBackground)
    {
      this.Target = target;
      this.isBackground = isBackground;
    }

    #region Events

    public event EventHandler<AsyncOperationEventArgs> Done;

    public event EventHandler<AsyncExceptionEventArgs> Failed;

    public event EventHandler<AsyncOperationEventArgs> Canceled;

    public event EventHandler<AsyncOperationEventArgs> Completed;

    /// <summary>Raised by Start before the work begins; a handler that sets Cancel keeps it from starting.</summary>
    public event CancelEventHandler StartOperation;

    #endregion

    #region Properties

    public string Name
    {
      get { return this.name ?? this.GetType().Name; }
      set { this.name = value; }
    }

    /// <summary>The object whose thread the events are raised on; null raises them on the worker thread.</summary>
    public ISynchronizeInvoke Target { get; set; }

    /// <summary>Whether Cancel was called since the last Start; the work checks it and stops.</summary>
    public bool CancelRequested
    {
      get { return this.cancelRequested; }
      protected set { this.cancelRequested = value; }
    }

    /// <summary>Whether the operation is not running (it has finished or was never started).</summary>
    public bool IsDone
    {
      get { return this.isDone; }
    }

    public bool IsRunning
    {
      get { return this.isRunning; }
    }

    #endregion

    #region Operations

    public void Start()
    {
      this.Start(false);
    }

    /// <summary>
    /// Starts the work: in the calling thread when <paramref name="inCurrentThread"/> is true
    /// (Start returns when it is over), otherwise on a new thread.
    /// </summary>
    public void Start(bool inCurrentThread)
    {
      if (this.isRunning)
        throw new InvalidOperationException("The operation is already running.");
      CancelEventArgs startArgs = new CancelEventArgs();
      this.OnStart(startArgs);
      CancelEventHandler startHandler = this.StartOperation;
      if (!startArgs.Cancel && startHandler != null)
        startHandler(this, startArgs);
      if (startArgs.Cancel)
        return;
      this.cancelRequested = false;
      this.inCurrentThread = inCurrentThread;
      this.isDone = false;
      this.isRunning = true;
      this.finished.Reset();
      if (inCurrentThread)
      {
        this.Run();
        return;
      }
      Thread thread = new Thread(this.Run);
      thread.IsBackground = this.isBackground;
      thread.Name = this.Name;
      thread.Start();
    }

    /// <summary>Asks the running work to stop.</summary>
    public void Cancel()
    {
      if (!this.isRunning)
        return;
      this.cancelRequested = true;
      this.DoCancel();
    }

    /// <summary>Blocks until the work and its events are over.</summary>
    public void WaitForCompletion()
    {
      this.finished.WaitOne();
    }

    #endregion

    #region Overridables

    /// <summary>The work of the operation; runs on the worker thread.</summary>
    protected abstract void DoWork();

    /// <summary>Called by Cancel, to interrupt the work (for example, to cancel a running command).</summary>
    protected virtual void DoCancel()
    {
    }

    /// <summary>Called by Start before the work begins; setting Cancel keeps it from starting.</summary>
    protected virtual void OnStart(CancelEventArgs e)
    {
    }

    protected virtual void OnDone(AsyncOperationEventArgs e)
    {
      EventHandler<AsyncOperationEventArgs> handler = this.Done;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnFailed(AsyncExceptionEventArgs e)
    {
      EventHandler<AsyncExceptionEventArgs> handler = this.Failed;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnCanceled(AsyncOperationEventArgs e)
    {
      EventHandler<AsyncOperationEventArgs> handler = this.Canceled;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnCompleted(AsyncOperationEventArgs e)
    {
      EventHandler<AsyncOperationEventArgs> handler = this.Completed;
      if (handler != null)
        handler(this, e);
    }

    #endregion

    private void Run()
    {
      Exception failure = null;
      try
      {
        this.DoWork();
      }
      catch (Exception ex)
      {
        failure = ex;
      }
      this.InvokeOnTarget(delegate
      {
        try
        {
          if (failure != null && !(failure is OperationCanceledException))
            this.OnFailed(new AsyncExceptionEventArgs(this, failure));
          else if (this.cancelRequested || failure != null)
            this.OnCanceled(new AsyncOperationEventArgs(this));
          else
            this.OnDone(new AsyncOperationEventArgs(this));
        }
        finally
        {
          this.isRunning = false;
          this.isDone = true;
          try
          {
            this.OnCompleted(new AsyncOperationEventArgs(this));
          }
          finally
          {
            this.finished.Set();
          }
        }
      });
    }

    /// <summary>Whether the caller runs on the thread of Target (or there is no Target).</summary>
    protected bool inMainThread
    {
      get { return this.Target == null || !this.Target.InvokeRequired; }
    }

    /// <summary>Calls the handler on the thread of Target without waiting for it; at once where there is no Target.</summary>
    protected void FireAsync(Delegate handler, params object[] args)
    {
      if (handler == null)
        return;
      ISynchronizeInvoke target = this.Target;
      if (target != null && target.InvokeRequired)
        target.BeginInvoke(handler, args);
      else
        handler.DynamicInvoke(args);
    }

    private void InvokeOnTarget(Action action)
    {
      ISynchronizeInvoke target = this.Target;
      if (target != null && target.InvokeRequired)
        target.Invoke(action, null);
      else
        action();
    }
  }
}
