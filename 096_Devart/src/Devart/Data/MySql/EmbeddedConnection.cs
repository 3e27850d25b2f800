/*
 * Runs MySQL through the embedded-server C API reached via bk.b, with each instance holding its
 * own native connection handle in bfk. The first constructor call starts the process-wide embedded
 * server once and stores a holder object in ayi, whose finalizer shuts the server down. Most
 * members call al() before a native call and base.a(SyntaxNode.a) in a finally block afterwards.
 * ExecuteQuery either moves to the next pending result or sends a new query, then records
 * warnings, affected rows and row count before wrapping the native result in cd. Native failures
 * become MySqlException through ThrowLastError.
 */
namespace Devart.Data.MySql
{
  using System;
  using System.Runtime.InteropServices;

  internal class EmbeddedConnection : cq
  {
    /// <summary>
    /// Only its finalizer matters: once the instance stored in ayi is collected, mysql_server_end
    /// shuts down the embedded server for the whole process.
    /// </summary>
    private class EmbeddedServerHandle
    {
      public EmbeddedServerHandle()
      {
      }

      ~EmbeddedServerHandle()
      {
        bk.b.mysql_server_end(); // Should always be called.
      }
    }



    public EmbeddedConnection(string[] args)
    {
      // Double-checked locking, so concurrent first constructions initialize the server only once;
      // later instances skip straight to mysql_init.
      if (ayi == null)
      {
        lock (typeof(EmbeddedServerHandle))
        {
          if (ayi == null)
          {
            string appName = AppDomain.CurrentDomain.FriendlyName;

            // A null args array is treated like an empty one, so the argument vector then holds
            // only the application name.
            int _count = args == null ? 0 : args.Length;
            // The vector is argv-style with the program name first: args {"--datadir=x"} becomes
            // {appName, "--datadir=x"}, and the length passed is 2.
            string[] _params = new string[_count + 1];
            _params[0] = appName;
            for (int i = 0; i < _count; i++)
            {
              _params[i + 1] = args[i];
            }

            // The trailing null ends the list of option-file groups, as mysql_server_init expects.
            string[] groups = { "embedded",
                            "server",
                          appName,
                          null
                         };

            if (bk.b.mysql_server_init(_params.Length, _params, groups) != 0)
            {
              throw new MySqlException(-1, "Error occurred while initializing embedded server.");
            }
            // ayi is set only after a successful init, so a failed init throws and the next
            // constructor tries again.
            ayi = new EmbeddedServerHandle();
          }
        }
      }

      // Each instance gets its own handle even when the server was already running; this handle is
      // used by every later call.
      if ((bfk = bk.b.mysql_init(IntPtr.Zero)) == IntPtr.Zero)
      {
        throw new MySqlException(-1, "There was insufficient memory to allocate a new object.");
      }
    }

    public override void Connect(string host, string user, string password, string database, int port, string unixSocket, int clientFlags, c8 securityOptions, db tunnelOptions, global::Devart.Common.bw proxyOptions, o protocolOptions, global::Devart.Common.df commonOptions, int reserved)
    {
      if (bk.b.mysql_real_connect(bfk, host, user, password, database, port, unixSocket, clientFlags) == IntPtr.Zero)
      {
        ThrowLastError(bfk);
      }

      // Records the connecting thread so AttachCurrentThread can tell when a later query runs on a
      // different thread.
      ayj = System.Threading.Thread.CurrentThread.ManagedThreadId;
    }


    public override void CloseConnection()
    {

      this.al();
      /* End the connection */
      bk.b.mysql_close(bfk);
      base.a(SyntaxNode.f);
      GC.SuppressFinalize(this);

    }

    public override void KillThread(int threadId)
    {
      this.al();

      try
      {
        if (bk.b.mysql_kill(bfk, threadId) != 0) ThrowLastError(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override bool IsThreadSafe()
    {
      return true;
    }

    public override void ChangeDatabase(string database)
    {
      this.al();

      try
      {
        if (bk.b.mysql_select_db(bfk, database) != 0)
        {
          ThrowLastError(bfk);
        }
        else
        {
          this.ads = database;
        }
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override cw CreateRawReader(byte[] query, int length)
    {
      return new c0(bk.b.a(bfk, query, length, this.p()), this);
    }

    public override b8 ExecuteQuery(byte[] query, int length, bool storeResult, string commandText)
    {
      this.al();
      this.AttachCurrentThread();

      // When a multi-statement query still has results pending, this call advances to the next one
      // and query is not sent. mysql_next_result returns a positive value only on error.
      if (this.HasMoreResults())
      {
        if (bk.b.mysql_next_result(bfk) > 0)
        {
          ThrowLastError(bfk);
        }
      }
      else if (bk.b.mysql_real_query(bfk, query, length) != 0)
        ThrowLastError(bfk);

      if (this.b >= 40100)
      {
        this.h(bk.b.mysql_warning_count(bfk));
      }

      adq = bk.b.mysql_affected_rows(bfk);
      // Zero affected rows is reported as -1 when the check on commandText returns true.
      adq = (adq == 0 && global::Devart.Data.MySql.Devart.Data.MySql211667.d.a(commandText)) ? -1 : adq;
      IntPtr res = storeResult ? bk.b.mysql_store_result(bfk) : bk.b.mysql_use_result(bfk);
      // A row count is known only for a stored result; a streamed result from mysql_use_result
      // leaves adr at 0.
      adr = storeResult && res != IntPtr.Zero ? bk.b.mysql_num_rows(res) : 0;

      // A null result is normal when the statement returns no columns (the method then returns
      // null). With columns present, a null result means the fetch failed.
      if (res == IntPtr.Zero)
      {
        if (bk.b.mysql_field_count(bfk) == 0)
        {
          return null;
        }
        ThrowLastError(bfk);
      }

      try
      {
        return new cd(res, this);
      }
      catch (NotSupportedException ex)
      {
        // For this one exception the native result is freed and this.d(true) is called before
        // rethrowing; other NotSupportedExceptions pass through unchanged.
        if (ex.Message == global::Devart.Common.Devart.Data.MySql211667.d.a("GeometryException"))
        {
          bk.b.mysql_free_result(res);
          this.d(true);
        }
        throw;
      }
    }

    public override void FlushResults(bool ignoreErrors)
    {
      try
      {
        int more = 0;
        // mysql_next_result returns 0 while another result exists, -1 when none remain and a
        // positive value on error. Each pending result is fetched and freed until the loop stops.
        while ((more = bk.b.mysql_next_result(bfk)) == 0)
        {
          bk.b.mysql_free_result(bk.b.mysql_use_result(bfk));
        }

        // Only a positive return is an error; -1 is the normal end of the results.
        if ((more > 0) && !ignoreErrors)
        {
          ThrowLastError(bfk);
        }

      }
      finally
      {
        base.a(SyntaxNode.a);
        base.d(ignoreErrors);
      }
    }

    protected override void CloseStatements()
    {
      // All closes are tried first, and any failure is thrown only after the count is reset. The
      // lock on the array's SyncRoot keeps other users of bfl out meanwhile.
      lock (bfl.SyncRoot)
      {
        try
        {
          if (adp > 0)
          {
            bool failed = false;
            for (int i = 0; i < adp; i++)
            {
              // A failure on one statement is recorded and reported after every statement has been
              // closed and the count reset.
              if (bk.b.mysql_stmt_close(bfl[i]) != 0)
              {
                failed = true;
              }
            }

            // An array that has grown to 128 or more slots is replaced by a fresh 8-slot one;
            // smaller arrays are kept for reuse.
            if (bfl.Length >= 128)
            {
              bfl = new IntPtr[8];
            }
            adp = 0;
            if (failed)
            {
              ThrowLastError(bfk);
            }
          }
        }
        finally
        {
          GC.SuppressFinalize(this);
        }
      }
    }

    public override void ChangeUser(string user, string password, string database)
    {
      if (bk.b.mysql_change_user(bfk, user, password, database) != 0)
      {
        ThrowLastError(bfk);
      }
    }

    /// <summary>
    /// Always throws, carrying the native error number and two further values read from the same
    /// handle.
    /// </summary>
    public static void ThrowLastError(IntPtr handle)
    {
      throw new MySqlException(bk.b.mysql_errno(handle), bk.b.g(handle), bk.b.a(handle));
    }

    public override long LastInsertId()
    {
      this.al();

      try
      {
        return bk.b.mysql_insert_id(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string MySqlInfo()
    {
      this.al();

      try
      {
        return bk.b.f(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override int ThreadId()
    {
      this.al();

      try
      {
        return bk.b.mysql_thread_id(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string ServerVersion()
    {
      this.al();

      try
      {
        return Marshal.PtrToStringAnsi(bk.b.mysql_get_server_info(bfk));
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string CharacterSet()
    {
      this.al();

      try
      {
        return bk.b.ayh(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string ClientVersion()
    {
      this.al();

      try
      {
        return bk.b.a();
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string ServerHost()
    {
      this.al();

      try
      {
        return bk.b.d(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override string ConnectionInfo()
    {
      this.al();

      try
      {
        return bk.b.c(bfk);
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override int GetMaxPacketSize()
    {
      // -1 is returned because the packet size is not tracked here; SetMaxPacketSize accordingly
      // does nothing.
      return -1;
    }

    public override void SetMaxPacketSize(int size)
    {
      // not supported
    }

    public override void SetProtocol(r protocolType)
    {
      try
      {
        int protocol = (int)protocolType;

        if (bk.b.mysql_options(bfk, MySqlOption.MYSQL_OPT_PROTOCOL, ref protocol) != 0)
        {
          throw new NotSupportedException(string.Format("Unknown option {0}.", MySqlOption.MYSQL_OPT_PROTOCOL));
        }
        // For the protocol value r.d, the named-pipe option is also set, through bk.a rather than
        // bk.b.
        if (protocolType == global::Devart.Data.MySql.r.d)
        {
          if (bk.a.mysql_options(bfk, MySqlOption.MYSQL_OPT_NAMED_PIPE, IntPtr.Zero) != 0)
          {
            throw new NotSupportedException(string.Format("Unknown option {0}.", MySqlOption.MYSQL_OPT_NAMED_PIPE));
          }
        }
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override void SetCompression(bool enabled)
    {
      try
      {
        int option = (enabled) ? 1 : 0;

        if (bk.b.mysql_options(bfk, MySqlOption.MYSQL_OPT_COMPRESS, ref option) != 0)
        {
          throw new NotSupportedException(
            string.Format("Unknown option: {0}.", MySqlOption.MYSQL_OPT_COMPRESS));
        }
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override void SetConnectTimeout(int timeout)
    {
      try
      {
        int option = timeout;

        if (bk.b.mysql_options(bfk, MySqlOption.MYSQL_OPT_CONNECT_TIMEOUT, ref option) != 0)
        {
          throw new NotSupportedException(
            string.Format("Unknown option: {0}.", MySqlOption.MYSQL_OPT_CONNECT_TIMEOUT));
        }
      }
      finally
      {
        base.a(SyntaxNode.a);
      }
    }

    public override bool HasMoreResults()
    {
      return bk.b.mysql_more_results(bfk) != 0;
    }

    // switch between the threads
    private void AttachCurrentThread()
    {
      System.Threading.Thread t = System.Threading.Thread.CurrentThread;
      // Only when this.b is above 50100. The thread id is updated only if mysql_thread_init
      // returns 0, so a failed init is retried on the next query.
      if (this.b > 50100 && ayj != t.ManagedThreadId)
      {
        if (bk.b.mysql_thread_init() == 0)
        {
          ayj = t.ManagedThreadId;
        }
      }
    }
  }
}
