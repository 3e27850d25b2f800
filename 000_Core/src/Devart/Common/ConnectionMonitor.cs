using System;
using System.Diagnostics;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// A connection's monitor: one thread at a time works on the connection inside a scope (EnterScope), and the errors
  /// its readers and commands meet are traced under the provider's "Devart" trace switch.
  /// </summary>
  internal sealed class ConnectionMonitor
  {
    private static readonly TraceSwitch level = new TraceSwitch("Devart", "The data providers' log");
    private readonly object owner;

    public ConnectionMonitor(object owner)
    {
      this.owner = owner;
    }

    public IDisposable EnterScope()
    {
      Monitor.Enter(owner);
      return new Scope(owner);
    }

    public void TraceError(object sender, TraceCategory category, TraceEventKind kind, Exception e)
    {
      if (level.TraceError)
        Trace.WriteLine(string.Format("{0} {1}: {2}", category, kind, e.Message), "Error");
    }

    private sealed class Scope : IDisposable
    {
      private object owner;

      public Scope(object owner)
      {
        this.owner = owner;
      }

      public void Dispose()
      {
        if (owner != null)
          Monitor.Exit(owner);
        owner = null;
      }
    }
  }
}
