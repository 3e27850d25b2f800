/*
 * Base for presenters that run a batch of database actions behind a WinForms view and report their
 * progress through events. ExecuteActions marks a run as started and raises ActionsStarted;
 * OnExecutionDone ends it and raises ActionsDone, so IsRunning is true between the two. Pausing is
 * cooperative: Pause only sets IsPaused, and ProcessPauseReason asks CancelRequested handlers
 * whether to go on and aborts the run if they say no. The constructor subscribes to
 * connection-service events and Dispose unsubscribes them. While subscribed, the presenter refuses
 * changes to its connection and disposes its view when that connection is removed.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  public abstract class DatabaseActionPresenter: IDisposable, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Handlers of CancelRequested set CanContinueExecution to false to stop the run; it starts as
    /// true, so if no handler answers, the run continues.
    /// </summary>
    public class DatabaseActionCancelEventArgs : System.EventArgs
    {
      public DatabaseActionCancelEventArgs()
      {
        CanContinueExecution = true;
      }

      public bool CanContinueExecution { get; set; }
    }

    public abstract Control View { get; }

    public event EventHandler<Devart.Shell.EventArgs<bool>> Modified;
    public event EventHandler<EventArgs> ActionExecuted;
    public event EventHandler<EventArgs> ActionsStarted;
    public event EventHandler<Devart.Shell.EventArgs<bool>> ActionsDone;
    public event EventHandler<Devart.Shell.EventArgs<bool>> CustomObjectsListChanged;
    public event EventHandler<DatabaseActionCancelEventArgs> CancelRequested;
    public event EventHandler OnClose;
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string name) { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }
    protected void Close() { if (OnClose != null) OnClose(this, EventArgs.Empty); } // the dialog that hosts the view closes on OnClose

    #region Constructors

    public DatabaseActionPresenter()
    {   
	    // The handlers are attached only once IDataConnectionService exists, which may be later
	    // than construction; Dispose detaches the same two handlers.
	    MiscUtils.DoWhenServiceCreated<IDataConnectionService>(delegate(IDataConnectionService service)
      {
        service.ConnectionRemoving += OnConnectionRemoving;
        service.ConnectionModifying += OnConnectionModifying;
      });
    }

    #endregion

    #region Properties
    public bool IsRunning { get; private set; }

    protected bool IsPaused { get; private set; }

    public IDataConnectionSupport ConnectionSupport { get; set; }
    #endregion Properties

    #region IDisposable Members

    public virtual void Dispose()
    {
      IDataConnectionService dataConnectionService = ServiceManager.TryGetService<IDataConnectionService>();
      if (dataConnectionService != null)
      {
        dataConnectionService.ConnectionRemoving -= OnConnectionRemoving;
        dataConnectionService.ConnectionModifying -= OnConnectionModifying;
      }
    }

    #endregion IDisposable Members

    #region ReadOnlySettings Properties
    protected internal virtual bool AllowGettingSql
    {
      get { return true; }
    }
    protected internal virtual string ExecutionButtonText
    {
      get { return string.Empty; }
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Nothing opens when GetScript returns null or empty. If the current support has no
    /// DataConnection, a temporary connection is built from its provider and connection string.
    /// That connection is stored back into ConnectionSupport, so later calls reuse it.
    /// </summary>
    public void ScriptToDocument()
    {      
      string sqlText = GetScript();

      if (!string.IsNullOrEmpty(sqlText))
      {
        IDataConnectionSupport newConnectionSupport = (ConnectionSupport.DataConnection != null) ?
          ConnectionSupport : SytaTorUtils.CreateConnection(ConnectionSupport.Provider,
          Guid.Empty, "DatabaseActionPresenter", null, ConnectionSupport.ConnectionString,
          string.Empty, ConnectionCreationOptions.Temporary, false).ConnectionSupport;
        ConnectionSupport = newConnectionSupport;
        DocumentUtils.OpenNewSqlDocument(sqlText, ConnectionSupport);
      }
    }
    public void ScriptToBuffer()
    {
      MiscUtils.SetDataToClipboard(GetScript(), DataFormats.Text);
    }
    public abstract string GetScript();
    public virtual void ExecuteActions()
    {
      IsRunning = true;
      if (ActionsStarted != null)
        ActionsStarted(this, EventArgs.Empty);
    }
    public abstract void CancelAction();
    protected virtual bool CanExecuteAction() { return true; } // whether the actions may run now; the attach, detach and encryption presenters answer from their lists
    /// <summary>
    /// With no CancelRequested subscriber, IsPaused stays false and this returns false, because
    /// ProcessPauseReason would have nobody to ask.
    /// </summary>
    public bool Pause()
    {
      IsPaused = (CancelRequested != null);
      return IsPaused;
    }
    #endregion Methods

    #region Processing Events

    protected void OnModified(bool modified)
    {
      if (Modified != null)
        Modified(this, new Devart.Shell.EventArgs<bool>(modified));
    }
    protected void OnActionExecuted()
    {
      if (ActionExecuted != null)
        ActionExecuted(this, EventArgs.Empty);
    }
    /// <summary>
    /// hasObjectsToAction travels to ActionsDone subscribers as the event's value; it defaults to
    /// false.
    /// </summary>
    protected virtual void OnExecutionDone(bool hasObjectsToAction = false)
    {
      IsRunning = false;
      if (ActionsDone != null)
        ActionsDone(this, new Shell.EventArgs<bool>(hasObjectsToAction));
    }
    protected void OnCustomObjectsListChanged(object sender, Devart.Shell.EventArgs<bool> e)
    {
      if (CustomObjectsListChanged != null)
        CustomObjectsListChanged(sender, e);
    }
    /// <summary>
    /// CancelRequested is invoked without a null check, so a handler must be attached first; a true
    /// result from Pause means one was. When a handler refuses to continue, the action is
    /// cancelled, IsRunning is cleared and OperationAbortedException is thrown. On that path
    /// ActionsDone is not raised.
    /// </summary>
    protected void ProcessPauseReason()
    {
      DatabaseActionCancelEventArgs e = new DatabaseActionCancelEventArgs();
      CancelRequested(this, e);
      IsPaused = false;
      if (!e.CanContinueExecution)
      {
        CancelAction();
        IsRunning = false;
        throw new OperationAbortedException();
      }
    }

    #endregion Processing Events

    #region Support functions
    /// <summary>
    /// The handler acts only if no earlier handler has already cancelled the removal and the
    /// removed set contains this presenter's connection.
    /// </summary>
    private void OnConnectionRemoving(object sender, ConnectionsCancelEventArgs e)
    {
      if (!e.Cancel && (ConnectionSupport != null) && e.Connections.Contains(ConnectionSupport.DataConnection))
      {
        CancelAction();
        View.Dispose();
      }
    }
    private void OnConnectionModifying(object sender, ConnectionCancelEventArgs e)
    {
      if ((ConnectionSupport == null) || (ConnectionSupport.DataConnection != e.Connection))
        return;
      // The loop climbs to the top-level control, so the warning is owned by the hosting window
      // and can quote its caption through Text.
      Control parent = View;
      for (; parent.Parent != null; parent = parent.Parent)
      {
      }
      ServiceManager.Messages.ShowWarning(parent, string.Format(UISR.CannotModifyConnectionUsedBy, parent.Text));
      // Modification of the connection this presenter uses is refused while it lives; the handler
      // is removed in Dispose.
      e.Cancel = true; //cancel connection modification
    }
    #endregion support functions
  }
}
