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

    private readonly System.Collections.Generic.List<OracleDbLoader> loaders = new System.Collections.Generic.List<OracleDbLoader>();

    /// <summary>A loader takes this connection for its load (OracleDbLoader.PrepareInsert).</summary>
    internal void RegisterLoader(OracleDbLoader loader)
    {
      lock (loaders)
      {
        if (!loaders.Contains(loader))
          loaders.Add(loader);
      }
    }

    /// <summary>A loader's load ends (its CloseCommand): it gives the connection back.</summary>
    internal void CheckConnectionLoader(OracleDbLoader loader)
    {
      lock (loaders)
        loaders.Remove(loader);
    }

    /// <summary>Closing ends the loads still open on the connection first, so that their rows are committed.</summary>
    partial void CloseSession()
    {
      OracleDbLoader[] open;
      lock (loaders)
        open = loaders.ToArray();
      foreach (OracleDbLoader loader in open)
        loader.CloseCommand();
      if (session != null)
        session.Close();
      session = null;
    }
  }
}
