using System;
using System.ComponentModel;
using System.Threading;

namespace Devart.Shell.Common.AsyncOperation
{
  /// <summary>
  /// Base of the operations that run on a worker thread. Subclasses put the work in DoWork and
  /// check CancelRequested while it runs. Start runs the work (on a new thread, or in the calling
  /// thread); when it ends, Failed, Canceled or (when the work ran to its end) Completed, and then
  /// Done in every case, are raised, on the thread of Target when one is set.
  /// </summary>
  public abstract class AsyncOperation : IAsyncOperation
  {
    private readonly ManualResetEvent finished = new ManualResetEvent(true);
    private readonly bool isBackground;
    private volatile bool cancelRequested;
    private volatile bool isDone = true;
    private volatile bool isRunning;
    private volatile bool hasCompleted;
    /// <summary>The name set through Name; null while none is set.</summary>
    protected string name;
    /// <summary>Whether the work runs through Invoke, in the main thread (events are raised there directly).</summary>
    protected bool inMainThread;
    private volatile bool failed;
    /// <summary>Whether the work runs in the thread that started it (Start(true) or Invoke).</summary>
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

    /// <summary>Whether the last run ended by its work finishing (neither failed nor canceled).</summary>
    public bool HasCompleted
    {
      get { return this.hasCompleted; }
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
      this.hasCompleted = false;
      this.inCurrentThread = inCurrentThread;
      this.isDone = false;
      this.isRunning = true;
      this.finished.Reset();
      this.failed = false;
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

    /// <summary>Runs the work synchronously in the calling (main) thread; Invoke returns when it is over.</summary>
    public void Invoke()
    {
      this.inMainThread = true;
      try
      {
        this.Start(true);
      }
      finally
      {
        this.inMainThread = false;
      }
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

    /// <summary>Blocks until the work is over; true when it ended neither failed nor canceled.</summary>
    public bool WaitUntilDone()
    {
      this.finished.WaitOne();
      return !this.failed && !this.cancelRequested;
    }

    #endregion

    /// <summary>Called by the work when it stops on a cancel that it met itself: the run ends as canceled.</summary>
    protected void AcknowledgeCancel()
    {
      this.cancelRequested = true;
    }

    /// <summary>Calls <paramref name="method"/> (if any) on the thread of Target and waits for its result.</summary>
    protected object ExecuteInMainThread(Delegate method, object[] args)
    {
      if (method == null)
        return null;
      ISynchronizeInvoke target = this.Target;
      if (target != null && target.InvokeRequired)
        return target.Invoke(method, args);
      return method.DynamicInvoke(args);
    }

    /// <summary>Calls <paramref name="method"/> (if any) on the thread of Target without waiting; null when it ran at once.</summary>
    protected IAsyncResult FireAsync(Delegate method, params object[] args)
    {
      if (method == null)
        return null;
      ISynchronizeInvoke target = this.Target;
      if (target != null && target.InvokeRequired)
        return target.BeginInvoke(method, args);
      method.DynamicInvoke(args);
      return null;
    }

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
      this.failed = failure != null && !(failure is OperationCanceledException);
      this.InvokeOnTarget(delegate
      {
        try
        {
          if (failure != null && !(failure is OperationCanceledException))
            this.OnFailed(new AsyncExceptionEventArgs(this, failure));
          else if (this.cancelRequested || failure != null)
            this.OnCanceled(new AsyncOperationEventArgs(this));
          else
          {
            this.hasCompleted = true;
            this.OnCompleted(new AsyncOperationEventArgs(this));
          }
        }
        finally
        {
          this.isRunning = false;
          this.isDone = true;
          try
          {
            this.OnDone(new AsyncOperationEventArgs(this));
          }
          finally
          {
            this.finished.Set();
          }
        }
      });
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
