using System;

namespace Devart.Common
{
  /// <summary>
  /// One open session with the server, made by a DbConnectionFactory for a public connection and kept in its pool
  /// between uses: it tells the server's version and when it was made (a pool drops it after the connection
  /// lifetime).
  /// </summary>
  internal abstract class InternalConnection : IDisposable
  {
    private readonly DateTime created = DateTime.UtcNow;

    /// <summary>When the session was opened.</summary>
    internal DateTime Created
    {
      get { return created; }
    }

    /// <summary>Whether the session failed and must not go back to a pool.</summary>
    internal virtual bool IsBroken
    {
      get { return false; }
    }

    public abstract string ServerVersion { get; }

    /// <summary>The server version as a zero-padded "major.minor" that compares as text.</summary>
    public abstract string NormalizedVersion { get; }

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
