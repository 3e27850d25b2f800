using System;

namespace Devart.Common
{
  /// <summary>One open session with the server, pooled by a DbConnectionFactory and lent to a public connection.</summary>
  internal abstract class InternalConnection : IDisposable
  {
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
  }
}
