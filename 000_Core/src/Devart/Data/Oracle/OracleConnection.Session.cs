namespace Devart.Data.Oracle
{
  /// <summary>
  /// The connection's session (built with 097, whose OracleSession it is): Open hands the logon to the
  /// direct-mode provider's session, which connects to the listener, agrees the protocol and logs on;
  /// Close logs off. Any failure of the logon has closed the session already (OracleSession.Open).
  /// </summary>
  internal partial class OracleConnection
  {
    private ConnectionContext2 session;

    internal ConnectionContext2 GetSession()
    {
      return session;
    }

    /// <summary>The user the connection logs on as (a queue table's default schema).</summary>
    internal string UserName
    {
      get { return loginInfo.UserId; }
    }

    /// <summary>The trace component that restarts its tracing each time the connection opens (OracleTrace.Connection).</summary>
    internal OracleTrace Trace { get; set; }

    partial void OpenSession(ref bool opened)
    {
      ConnectionContext2 opening = new DirectProvider(loginInfo.Unicode).CreateSession();
      opening.ConnectionTimeout = ConnectionTimeout;
      opening.Open(loginInfo, null);
      session = opening;
      opened = true;
    }

    partial void CloseSession()
    {
      if (session != null)
        session.Close();
      session = null;
    }
  }
}
