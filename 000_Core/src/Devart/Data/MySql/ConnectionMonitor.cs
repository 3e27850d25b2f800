using System;
using System.Threading;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Guards the work a MySQL connection does on its session (Enter, Lock) and decides what an
  /// error in that work leads to (SignalError): inside a section entered for retry, a lost
  /// connection that holds no transaction and is not being copied is opened again once, and the
  /// work is retried; anything else is raised. RaiseError reports an error to the connection's
  /// handlers.
  /// </summary>
  internal sealed class ConnectionMonitor
  {
    private readonly LoaderHost host;
    private readonly object sync = new object();
    [ThreadStatic]
    private static Section current;

    public ConnectionMonitor(LoaderHost host)
    {
      this.host = host;
    }

    public IDisposable Enter()
    {
      return Enter(false);
    }

    public IDisposable Enter(bool allowRetry)
    {
      Monitor.Enter(sync);
      Section section = new Section(this, current, allowRetry);
      current = section;
      return section;
    }

    public IDisposable Lock()
    {
      return Enter(false);
    }

    public ExceptionAction SignalError(object sender, ExceptionGroup group, ExceptionAction action, Exception exception)
    {
      Section section = current;
      if (action == ExceptionAction.Retry && section != null && section.monitor == this && section.allowRetry && !section.retried
        && host.IsRecoverable(exception) && !host.HasActiveTransaction() && !host.IsCopying())
      {
        section.retried = true;
        host.Reconnect();
        return ExceptionAction.Retry;
      }
      return ExceptionAction.Raise;
    }

    public void RaiseError(object sender, ErrorSource source, ErrorSeverity severity, Exception exception)
    {
      host.ReportError(exception);
    }

    private sealed class Section : IDisposable
    {
      public readonly ConnectionMonitor monitor;
      public readonly bool allowRetry;
      public bool retried;
      private readonly Section outer;
      private bool closed;

      public Section(ConnectionMonitor monitor, Section outer, bool allowRetry)
      {
        this.monitor = monitor;
        this.outer = outer;
        this.allowRetry = allowRetry;
      }

      public void Dispose()
      {
        if (closed)
          return;
        closed = true;
        current = outer;
        Monitor.Exit(monitor.sync);
      }
    }
  }
}
