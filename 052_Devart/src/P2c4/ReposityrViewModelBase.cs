/*
 * Serves as the base for repository view models. It declares an abstract RepositoryInfo and
 * Validate, a bindable existing-link flag with its negation, and a cancellable asynchronous
 * connection test. TestConnectionAsync validates first, runs VersionControlUtils.TestConnection on
 * a task and passes the result to each callback. It then clears the task, so only one test runs at
 * a time. m_isNeedUpdateName is shared state for derived classes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;

namespace P2c4
{
  internal abstract class ReposityrViewModelBase : ViewModelBase
  {
    private bool m_isModifyingExistingLink;
    private IIocContainer m_container;
    private Task m_testTask;
    private CancellationTokenSource m_cts;

    #region Properties

    public abstract IRepositoryInfo RepositoryInfo { get; set; }

    /// <summary>
    /// This stays true from the start of a test until the continuation or CancelTesting clears
    /// TestTask.
    /// </summary>
    public bool IsTestingConnection => m_testTask != null;

    [Bindable(true)]
    public bool IsModifyingExistingLink
    {
      get => m_isModifyingExistingLink;
      set
      {
        if (m_isModifyingExistingLink != value)
        {
          m_isModifyingExistingLink = value;
          // Both names are raised so that bindings to the negated property refresh too.
          OnPropertyChanged(nameof(IsModifyingExistingLink), nameof(IsNotModifyingExistingLink));
          OnIsModifyingExistingLinkPropertyChanged();
        }
      }
    }

    [Bindable(true)]
    public bool IsNotModifyingExistingLink => !IsModifyingExistingLink;

    /// <summary>
    /// It starts true, so a derived view model copies the first chosen folder into an empty name.
    /// </summary>
    protected bool m_isNeedUpdateName = true;

    protected IIocContainer Container
    {
      get => m_container;
      private set => m_container = value;
    }

    private Task TestTask
    {
      get => m_testTask;
      set => m_testTask = value;
    }

    private CancellationTokenSource CancellationTokenSource
    {
      get => m_cts;
      set => m_cts = value;
    }

    #endregion

    /// <summary>
    /// Constructor for a ReposityrViewModelBase class.
    /// </summary>
    /// <param name="container">An IOC container there all services are registered.</param>
    public ReposityrViewModelBase(IIocContainer container)
    {
      Container = container;
    }

    #region Methods

    public abstract bool Validate(ValidationType validationType);


    public virtual void TestConnectionAsync(params Action<bool>[] callbacks)
    {
      // A second call during a running test throws instead of queueing.
      if (IsTestingConnection)
      {
        throw new InvalidOperationException("Connection is testing now");
      }
      // On failure each callback gets false synchronously and no task is created. A null callbacks
      // array is treated as empty.
      var testResult = Validate(ValidationType.TestConnection);
      if (!testResult)
      {
        foreach (var callback in callbacks ?? new Action<bool>[0])
        {
          callback(testResult);
        }
        return;
      }
      CancellationTokenSource = new CancellationTokenSource();
      TestTask = new Task(() => VersionControlUtils.TestConnection(RepositoryInfo, CancellationTokenSource.Token),
        CancellationTokenSource.Token);
      TestTask.ContinueWith(test =>
      {
        // The result is true only if validation passed and the task ended without an exception.
        testResult &= test.Exception == null;
        if (callbacks != null)
        {
          foreach (var callback in callbacks)
          {
            // Callbacks are marshalled through SyncInvoke when it reports that marshalling is
            // needed.
            if (ServiceManager.SyncInvoke.InvokeRequired)
            {
              ServiceManager.SyncInvoke.Invoke(callback, new object[] { testResult });
            }
            else
            {
              callback(testResult);
            }
          }
        }
        // Exceptions are handled only after every callback has run.
        TaskUtils.HandleException(test, this);
        TestTask = null;
      }, CancellationTokenSource.Token, TaskContinuationOptions.AttachedToParent,
        TaskScheduler.FromCurrentSynchronizationContext());
      TestTask.Start();
    }

    public void CancelTesting()
    {
      if (IsTestingConnection)
      {
        // Wait blocks until the task ends. TestConnection stops early only if it observes the
        // token. Every inner exception is traced and marked handled.
        CancellationTokenSource.Cancel();
        try
        {
          TestTask.Wait();
        }
        catch (AggregateException ex)
        {
          ex.Handle(innerEx =>
          {
            Tracer.WriteException(ex);
            return true;
          });
        }
        // Cleared here because the cancelled continuation never runs.
        TestTask = null;
      }
    }

    #endregion

    #region Virtual methods

    /// <summary>
    /// Runs after the flag changes and both notifications are raised.
    /// </summary>
    protected virtual void OnIsModifyingExistingLinkPropertyChanged()
    {
    }

    #endregion
  }
}
