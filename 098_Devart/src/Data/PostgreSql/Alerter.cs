using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The class wraps a PostgreSQL notify/listen alerter mechanism.
  /// Please see the PostgreSQL documentation for more information.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlAlerterDesigner, Devart.Data.PostgreSql.Design")]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlAlerterSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [LocalizedDescription("PgSqlAlerter_Description")]
  internal partial class Alerter : Component, ISupportInitialize {

    private string _alertNames;
    private bool _isMonitoring;
    private PgSqlConnection _connection;
    private bool _monitoringEnabled;
    private bool _isInitializing;
    private bool _isDesignObject;

    private Alerter(IContainer container)
      : this() {
      // Adding to the container means disposing the container disposes this alerter.
      container.Add(this);
    }

    /// <summary>
    /// Initializes a new instance of the Alerter.
    /// </summary>
    public Alerter() {
      AlertNames = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the Alerter.
    /// </summary>
    /// <param name="connection">An instance of the PgSqlConnection used which waits for notifications.</param>
    /// <param name="alertNames">A list of strings containing the notification event names you want to listen to. All events named in this list will be LISTENed.</param>
    public Alerter(PgSqlConnection connection, string alertNames)
      : this() {
      Connection = connection;
      AlertNames = alertNames;
    }

    #region Destructor

    private bool IsDesignObject() {
      return _isDesignObject || Connection != null;
    }

    /// <summary>
    /// Frees Alerter resources.
    /// </summary>
    protected override void Dispose(bool disposing) {
      Free(disposing);
      base.Dispose(disposing);
    }

    private void Free(bool disposing) {
      if (disposing) {
        // Exceptions from stopping are swallowed so base disposal still runs.
        try {
          Active = false;
        } catch {/*normal exception here !*/}
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a PgSqlConnection instance that the Alerter uses to wait for notifications.
    /// </summary>
    public PgSqlConnection Connection {
      set {
        // Reassigning the same instance is a no-op, so it does not throw even while monitoring.
        if ((object)Connection == (object)value)
          return;
        // StopListening unlistens through Connection, so it must stay the same while monitoring.
        if (_isMonitoring)
          throw new ArgumentException("Now you can not change connection. You should wait until waiting process is finished.");
        _connection = value;
      }
      get {
        return _connection;
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether monitoring (in other words, listening to a notification event) is enabled.
    /// </summary>
    public bool Active {
      set {
        // While sited on a design surface or between BeginInit and EndInit, only the requested
        // state is recorded; EndInit starts listening later if it was requested and the alerter is
        // not sited.
        if (Site != null || _isInitializing) {
          _monitoringEnabled = value;
          return;
        }
        if (_isMonitoring == value)//Unchanged
          return;
        if (!_isInitializing) {
          if (_isMonitoring)
            //Stop waiting for notifications
            StopListening();
          else
            //Start waiting for notifications
            Start();
        }
      }
      get {
        // A sited alerter reports the requested state, not whether it is actually listening.
        if (Site != null)
          return _monitoringEnabled;
        return _isMonitoring;
      }
    }

    /// <summary>
    /// Gets or sets a list of strings containing the notification event names you want to listen to. All events named in this list will be LISTENed.
    /// </summary>
    public string AlertNames {
      set {
        if (value == null)
          value = string.Empty;
        // StopListening splits the current AlertNames to unlisten, so changing them mid-monitoring
        // would unlisten different names.
        if (_isMonitoring)
          throw new ArgumentException("Now you can not change alert names. You should wait until waiting process is finished.");
        _alertNames = value;
      }
      get {
        if (_alertNames == null) {
          return string.Empty;
        }
        return _alertNames;
      }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Stops waiting for notifications.
    /// </summary>
    public void StopListening() {
      if (!_isMonitoring)
        return;
      // The flag is cleared before Unlisten, so if Unlisten throws the alerter still counts as
      // stopped and Executed is not raised.
      _isMonitoring = false;
      Connection.Notifier.Unlisten(GetSplitedAlertNames(AlertNames), new NotificationEventHandler(OnNotification), new ErrorEventHandler(OnError));
      InvokeOnComplete();
    }

    /// <summary>
    /// Sends a NOTIFY command for a notification.
    /// </summary>
    /// <param name="alertNames">The name of the notification to which to send the notification to.</param>
    public void Notify(string alertNames) {
      SendNotification(alertNames, null);
    }

    /// <summary>
    /// Sends a NOTIFY command for a notification.
    /// </summary>
    /// <param name="alertNames">The name of the notification to which to send the notification to.</param>
    /// <param name="sABell">Additional string to the notification.</param>
    public void SendNotification(string alertNames, string sABell) {
      CheckConnection();
      string[] splitedAlertNames = GetSplitedAlertNames(alertNames);
      // Each name runs its own command, so a failure leaves the earlier notifications already
      // sent.
      for (int i = 0; i < splitedAlertNames.Length; i++) {
        // Double quotes are doubled to keep the name a quoted identifier, e.g. a"b becomes "a""b".
        string sSQL = string.Format("NOTIFY \"{0}\"", splitedAlertNames[i].Replace("\"", "\"\""));
        // A null payload sends a bare NOTIFY; an empty string sends an empty payload.
        if (sABell != null)
          sSQL += string.Format(", E'{0}'", sABell.Replace("\\", "\\\\").Replace("'", "''"));
        using (PgSqlCommand nc = new PgSqlCommand(sSQL, Connection))
          nc.ExecuteNonQuery();
      }
    }

    private void CheckConnection() {
      if (Connection == null)
        throw new InvalidOperationException("Connection is null.");
      if (_connection.State != System.Data.ConnectionState.Open)
        Connection.Open();
    }

    private string[] GetSplitedAlertNames(string alertNames) {
      if (alertNames == null)
        throw new ArgumentNullException("AlertNames");
      // Only commas separate names and nothing is trimmed: "a,,b" gives a and b, "a, b" gives a
      // and " b".
      string[] splittedAlertNames = alertNames.Split(new char[] { ',' });
      List<string> result = new List<string>();
      for (int i = 0; i < splittedAlertNames.Length; i++) {
        if (!string.IsNullOrEmpty(splittedAlertNames[i]))
          result.Add(splittedAlertNames[i]);
      }
      return result.ToArray();
    }

    /// <summary>
    /// Raises the Notification event.
    /// </summary>
    /// <param name="sender">The source of the notification.</param>
    /// <param name="e">The notification data.</param>
    protected virtual void OnNotification(object sender, NotificationEventArgs e) {
      if (Notification != null)
        Notification(this, e);
    }

    protected virtual void OnError(object sender, ErrorEventArgs e) {
      if (Error != null)
        Error(this, e);
    }

    protected virtual void OnExecuted(object sender, EmptyEventArgs e) {
      if (Executed != null)
        Executed(this, e);
    }

    private void InvokeOnComplete() {
      EmptyEventArgs alertArgs = new EmptyEventArgs();
      OnExecuted(this, alertArgs);
    }

    /// <summary>
    /// Occurs when a notification event received.
    /// </summary>
    public event NotificationEventHandler Notification;

    /// <summary>
    /// Occurs when an error is reported while listening.
    /// </summary>
    public event ErrorEventHandler Error;

    /// <summary>
    /// Occurs when monitoring stopped.
    /// </summary>
    public event ExecutedEventHandler Executed;
    #endregion

    void ISupportInitialize.BeginInit() {
      if (_isInitializing)
        return;
      _isInitializing = true;
    }

    void ISupportInitialize.EndInit() {
      if (!_isInitializing)
        return;
      try {
        if (_monitoringEnabled && Site == null) {
          Start();
        }
      }
      finally {
        // Flags are reset even if Start throws, so a later BeginInit is not ignored.
        if (Site == null)
          _monitoringEnabled = false;
        _isInitializing = false;
      }
    }
  }
}
