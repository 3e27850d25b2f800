using System;
using System.Data;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Configures Oracle Trace for a connection.
  /// </summary>
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [Designer("Devart.Data.Oracle.Design.OracleTraceDesigner, Devart.Data.Oracle.Design")]
  [ResourceDescription("OracleTrace_Description")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleTraceSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal partial class OracleTrace : System.ComponentModel.Component
  {
    /// <summary>
    /// Leaves the maximum dump file size of the server unchanged.
    /// </summary>
    public const int NoDumpFileSizeLimit = 0;
    /// <summary>
    /// Sets an unlimited maximum dump file size.
    /// </summary>
    public const int UnlimitedDumpFileSize = -1;

    /// <summary>
    /// Placeholders are replaced in GetTraceFilePath. {_TRACEID} becomes "_" plus the trace id, or
    /// nothing when there is no id. For example, instance "ORCL", spid "1234" and trace id "Run1"
    /// give "orcl_ora_1234_run1.trc".
    /// </summary>
    private const string FileNameFormat = "{SID}_ora_{SPID}{_TRACEID}.trc";
    
    private OracleConnection _conn = null;
    private bool _enabled = false;
    private PlSqlTraceLevel _traceLevel;
    private int _maxFileSize;
    /// <summary>
    /// Session trace (EnabledQueryTiming) and PL/SQL trace (EnabledRun) are tracked as separate
    /// bits. IsTracing reports true only while both bits are set.
    /// </summary>
    private TraceState _state;
    private TraceOptions _traceOptions = TraceOptions.Statistics;
    private bool _statistics = true;
    private string _fileId = "";

    private bool _finalizing = false;

    #region Constructors & Destructors

    /// <summary>
    /// Creates a new instance of the OracleTrace class.
    /// </summary>
    public OracleTrace()
      : this(null) 
    {
      this._finalizing = false;
    }

    private bool IsNoComponentProvider 
    {
      get {
        return this._finalizing || this.Connection != null;
      }
    }

    /// <summary>
    /// Creates a new instance of the OracleTrace class with the specified <see cref="OracleConnection"/>.
    /// </summary>
    /// <param name="conn">A <see cref="OracleConnection"/> that references a connection to a Oracle database.</param>
    public OracleTrace(OracleConnection conn)
    {
      // This goes through the property rather than the field, so the connection gets its Trace
      // back-reference and the StateChange handler.
      this.Connection = conn;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the OracleTrace and optionally
    /// releases the managed resources.
    /// </summary>
    /// 
    /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources;
    /// <b>false</b> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // Any exception from DisposeCore propagates, and base.Dispose is then not reached.
      if (disposing)
        this.DisposeCore();
      base.Dispose(disposing);
    }

    private void DisposeCore()
    {
      try
      {
        // Only the session trace bit and the connection state are checked here. PL/SQL tracing is left as it is.
        if ((_state & TraceState.EnabledQueryTiming) == TraceState.EnabledQueryTiming && this._conn != null && this._conn.State == ConnectionState.Open)
        {
          // StopTrace needs an open connection and throws otherwise. The finally block still
          // detaches the connection.
          this.StopTrace();
        }
      }
      finally
      {
        // Detaching removes the StateChange handler and clears the connection's Trace, so the
        // connection no longer points to this component.
        this.Connection = null;
      }
      
    }
    #endregion

    #region Methods

    /// <summary>
    /// Enables Oracle Trace.
    /// </summary>
    public void StartTrace()
    {
      // Throws when no connection is set or the connection is not open.
      CheckAvailableSessionConnection();

      // With None nothing is sent to the server, and the state bits stay unchanged.
      if (_traceOptions == TraceOptions.None)
        return;

      // Binds adds 4 and Waits adds 8, so both together give level 12.
      int level = 0;
      if ((_traceOptions & TraceOptions.Binds) != 0)
        level = level | 4;
      if ((_traceOptions & TraceOptions.Waits) != 0)
        level = level | 8;

      // Options without Binds or Waits, such as Statistics alone, still need a nonzero level to
      // switch the event on. They get level 1.
      if (level == 0)
        level = 1;

      // ALTER SYSTEM changes the whole instance, not only this session.
      if ((_traceOptions & TraceOptions.Statistics) != 0)
        SetTimedStatistics(_statistics);

      // The identifier and the dump size are set before the event, so they are already in effect
      // when tracing begins.
      SetTracefileIdentifier();

      SetMaxDumpFileSize(_maxFileSize);

      // Enable trace
      OracleCommand cmd = new OracleCommand("ALTER SESSION SET EVENTS '10046 trace name context forever, level " + level.ToString() + "'", this._conn);
      cmd.ExecuteNonQuery();

      // Session trace alone leaves IsTracing false. It becomes true only after StartPlSqlTrace has
      // also set EnabledRun.
      _state |= TraceState.EnabledQueryTiming;
      _enabled = (_state == (TraceState.EnabledRun | TraceState.EnabledQueryTiming));
    }

    /// <summary>
    /// Disables Oracle Trace.
    /// </summary>
    public void StopTrace()
    {
      CheckAvailableSessionConnection();

      // Disable trace
      OracleCommand cmd = new OracleCommand("ALTER SESSION SET EVENTS '10046 trace name context off'", this._conn);
      cmd.ExecuteNonQuery();

      // Only the session bit is cleared and the PL/SQL bit is kept. IsTracing still becomes false,
      // because it needs both bits.
      _state = (TraceState)((int)_state & ~(int)TraceState.EnabledQueryTiming);
      _enabled = false;
    }

    /// <summary>
    /// Returns path for oracle trace file.
    /// </summary>
    public String GetTraceFilePath()
    {
      CheckAvailableSessionConnection();

      string traceSID = "";
      string traceID = "";
      // Reading the v$ views needs matching privileges on the server. When no row is returned, the
      // spid and trace id stay empty.
      OracleCommand cmd = new OracleCommand("SELECT a.spid, a.traceid FROM v$process a, v$session b WHERE a.addr = b.paddr AND b.sid = userenv('sid')", this._conn);
      using (OracleDataReader r = (OracleDataReader)cmd.ExecuteReader())
      {
        if (r.Read())
        {
          traceSID = r.GetString(0);
          traceID = r.IsDBNull(1) ? "" : r.GetString(1);
          if (traceID == null)
            traceID = "";
        }
      }
      // The instance name, lower-cased with the invariant culture, is used as the leading part of
      // the file name.
      cmd.CommandText = "SELECT value FROM v$parameter WHERE name = 'instance_name'";
      string servicename = (string)cmd.ExecuteScalar();
      cmd.CommandText = "SELECT value FROM v$parameter WHERE name = 'user_dump_dest'";
      // The dump destination and the file name are joined with a backslash.
      string dumpDestination = (string)cmd.ExecuteScalar();

      string fileNameFormat = OracleTrace.FileNameFormat.Replace("{SID}", "{0}");
      fileNameFormat = fileNameFormat.Replace("{SPID}", "{1}");
      // A trace id "abc" becomes "_abc". An empty id leaves no separator behind.
      if (traceID != "")
        fileNameFormat = fileNameFormat.Replace("{_TRACEID}", "_{2}");
      else
        fileNameFormat = fileNameFormat.Replace("{_TRACEID}", "{2}");

      return dumpDestination + "\\" + string.Format(fileNameFormat, servicename.ToLower(CultureInfo.InvariantCulture), traceSID, traceID.ToLower(CultureInfo.InvariantCulture));
    }

    private void SetTimedStatistics(bool value)
    {
      CheckAvailableSessionConnection();

      string sql;

      if (value == true)
        sql = "ALTER SYSTEM SET timed_statistics = TRUE";
      else
        sql = "ALTER SYSTEM SET timed_statistics = FALSE";
      OracleCommand cmd = new OracleCommand(sql, _conn);
      cmd.ExecuteNonQuery();
    }

    private void SetTracefileIdentifier()
    {
      CheckAvailableSessionConnection();

      if (_fileId != null && _fileId != string.Empty)
      {
        // Single quotes are doubled so the identifier stays one SQL literal: a'b is sent as
        // 'a''b'.
        OracleCommand cmd = new OracleCommand("ALTER session SET TRACEFILE_IDENTIFIER = '" + this._fileId.Replace("'", "''") + "'", _conn);
        cmd.ExecuteNonQuery();
      }
    }

    private void SetMaxDumpFileSize(int value)
    {
      // A value of 0 leaves the server setting alone and does not even need an open connection. -1
      // maps to UNLIMITED. Any other value is sent as the numeric literal.
      if (value != NoDumpFileSizeLimit)
      {
        CheckAvailableSessionConnection();

        string sql;

        if (value == UnlimitedDumpFileSize)
          sql = "ALTER SYSTEM SET max_dump_file_size = UNLIMITED";
        else
          sql = "ALTER SYSTEM SET max_dump_file_size = " + value.ToString();
        OracleCommand cmd = new OracleCommand(sql, _conn);
        cmd.ExecuteNonQuery();
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Specifies the OracleConnection the Oracle Trace uses.
    /// </summary>
    public OracleConnection Connection
    {
      get { return this._conn; }
      set 
      {
        // Assigning the same connection again does nothing, so the handler is never subscribed
        // twice.
        if (this._conn != value)
        {
          if (this._conn != null)
          {
            // The old connection is unhooked so it stops restarting tracing when it opens.
            this._conn.StateChange -= new StateChangeEventHandler(StateChange);
            this._conn.Trace = null;
          }
          this._conn = value;
          if (this._conn != null)
          {
            this._conn.Trace = this;
            this._conn.StateChange += new StateChangeEventHandler(StateChange);
          }
        }
      }
    }

    /// <summary>
    /// Specifies whether the Oracle Trace enabled.
    /// </summary>
    public bool IsTracing
    {
      get { return this._enabled; }
      set
      {
        if (this._enabled != value)
        {
          // Changing the value needs a connection, even a closed one.
          if (this._conn == null)
            throw new Exception("Connection property has not been initialized.");

          if (this._conn.State == ConnectionState.Open)
          {
            if (value == true)
            {
              StartAllTracing();
            }
            else
            {
              StopAllTracing();
            }
          }
          else 
          {
            // On a closed connection only the wish is recorded. StateChange acts on it when the
            // connection opens.
            this._enabled = value;
          }
        }
      }
    }

    private void StateChange(object sender, StateChangeEventArgs args)
    {
      // This runs on every transition to Open while _enabled is set. A failure is swallowed and
      // tracing is marked off, so opening the connection never fails because of tracing.
      if ((args.CurrentState == ConnectionState.Open) && this._enabled)
      {
        try
        {
          StartAllTracing();
        }
        catch
        {
          this._enabled = false;
        }
      }
    }

    internal void StartAllTracing()
    {
      // Session trace is started first, as StopAllTracing stops it first.
      StartTrace();
      StartPlSqlTrace();
    }

    internal void StopAllTracing()
    {
      // Session trace is stopped first. If that throws, the PL/SQL trace stays on.
      StopTrace();
      StopPlSqlTrace();
    }

    /// <summary>
    /// Gets or sets the kind of information that the Oracle Trace collects.
    /// </summary>
    public TraceOptions TraceOptions
    {
      get { return this._traceOptions; }
      set { this._traceOptions = value; }
    }

    /// <summary>
    /// Gets or sets the maximum size of the trace file produced.
    /// </summary>
    public int MaxDumpFileSize
    {
      get { return this._maxFileSize; }
      set { this._maxFileSize = value; }
    }

    /// <summary>
    /// The trace file identifier. It is appended to the trace file name.
    /// </summary>
    public String TraceFileIdentifier
    {
      get { return this._fileId; }
      set { this._fileId = value; }
    }

    /// <summary>
    /// Gets the kinds of tracing that are currently enabled.
    /// </summary>
    public TraceState TraceState
    {
      get { return _state; }
    }

    /// <summary>
    /// Gets or sets a value indicating how the PL/SQL trace level works.
    /// </summary>
    public PlSqlTraceLevel PlSqlTraceLevel
    {
      get { return this._traceLevel; }
      set { this._traceLevel = value; }
    }
    #endregion

    #region PL/SQL trace

    private bool IsInternalInterface()
    {
      return this.PlSqlTraceLevel != PlSqlTraceLevel.Default;
    }

    private void ClearInterface()
    {
      this.PlSqlTraceLevel = PlSqlTraceLevel.Default;
    }

    /// <summary>
    /// Defines the trace level for PL/SQL program units and starts tracing.
    /// </summary>
    public void StartPlSqlTrace()
    {
      // With the Default level nothing is sent and EnabledRun stays clear, so IsTracing cannot
      // become true.
      if (this._traceLevel != PlSqlTraceLevel.Default)
      {
        CheckAvailableSessionConnection();

        OracleCommand cmd = new OracleCommand("DBMS_TRACE.SET_PLSQL_TRACE", _conn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("trace_level", (int)_traceLevel);
        cmd.ExecuteNonQuery();

        _state |= TraceState.EnabledRun;
        _enabled = (_state == (TraceState.EnabledRun | TraceState.EnabledQueryTiming));
      }
    }

    /// <summary>
    /// Disables tracing for all PL/SQL program units and 
    /// clears all session-specific global values.
    /// </summary>
    public void StopPlSqlTrace()
    {
      CheckAvailableSessionConnection();

      OracleCommand cmd = new OracleCommand("DBMS_TRACE.CLEAR_PLSQL_TRACE", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.ExecuteNonQuery();

      // Only the PL/SQL bit is cleared, and the session trace bit is kept.
      _state = (TraceState)((int)_state & ~(int)TraceState.EnabledRun);
      _enabled = false;
    }

    /// <summary>
    /// Temporarily suspends tracing of PL/SQL program units.
    /// </summary>
    public void PausePlSqlTrace()
    {
      CheckAvailableSessionConnection();

      // Pausing and resuming do not change TraceState or IsTracing.
      OracleCommand cmd = new OracleCommand("DBMS_TRACE.pause_plsql_trace", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Resumes tracing of PL/SQL program units temporarily suspended 
    /// by OracleTrace.PausePlSqlTrace.
    /// </summary>
    public void ResumePlSqlTrace()
    {
      CheckAvailableSessionConnection();

      OracleCommand cmd = new OracleCommand("DBMS_TRACE.resume_plsql_trace", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Inserts a comment in the PL/SQL trace data.
    /// </summary>
    /// <param name="value">The comment text.</param>
    public void CommentPlSqlTrace(string value)
    {
      CheckAvailableSessionConnection();

      OracleCommand cmd = new OracleCommand("DBMS_TRACE.comment_plsql_trace", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.Parameters.AddWithValue("comment", value);
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Limits the PL/SQL trace data collected for each run of the traced
    /// PL/SQL program units to 8192 records.
    /// </summary>
    public void SetDefaultPlSqlTraceLimit()
    {
      LimitPlSqlTrace(8192);
    }

    /// <summary>
    /// Limits the PL/SQL trace data collected for each run of the traced
    /// PL/SQL program units.
    /// </summary>
    /// <param name="value">The maximum number of trace records.</param>
    public void LimitPlSqlTrace(int value)
    {
      CheckAvailableSessionConnection();

      OracleCommand cmd = new OracleCommand("DBMS_TRACE.limit_plsql_trace", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.Parameters.AddWithValue("limit", value);
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Gets the run number for the current PL/SQL trace data.
    /// </summary>
    /// <returns>The run number.</returns>
    public int GetPlSqlTraceRunNumber()
    {
      CheckAvailableSessionConnection();

      OracleCommand cmd = new OracleCommand("DBMS_TRACE.get_plsql_trace_runnumber", _conn);
      cmd.CommandType = CommandType.StoredProcedure;
      OracleParameter result = new OracleParameter("result", OracleDbType.Integer);
      result.Direction = ParameterDirection.ReturnValue;
      cmd.Parameters.Add(result);
      cmd.ExecuteNonQuery();
      return (int)cmd.Parameters["result"].Value;
    }

    #endregion

    /// <summary>
    /// A missing connection throws a plain Exception. A closed connection throws
    /// InvalidOperationException.
    /// </summary>
    private void CheckAvailableSessionConnection()
    {
      if (this._conn == null)
        throw new Exception("Connection property has not been initialized.");

      if (this._conn.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection was not opened.");
    }
  }
}
