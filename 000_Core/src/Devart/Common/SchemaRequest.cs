using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// An opened internal (provider-side) connection that the provider factory creates for an owning
  /// connection (InternalConnection derives from it). It carries its options, its owner and the
  /// time it was made, and answers the provider name and server version the metadata provider of
  /// the factory is built for.
  /// </summary>
  internal abstract class SchemaRequest : IDisposable
  {
    private readonly ConnectionStringOptions options;
    private readonly DateTime created;
    private ConnectionContext owner;

    protected SchemaRequest(ConnectionStringOptions options)
    {
      this.options = options;
      created = DateTime.UtcNow;
    }

    /// <summary>The provider's invariant name (the metadata provider's first argument).</summary>
    public abstract string GetConnection();

    /// <summary>The server version (the metadata provider's second argument).</summary>
    public abstract string GetRestrictions();

    public abstract ConnectionState State { get; }

    public abstract void Close();

    public ConnectionStringOptions GetOptions()
    {
      return options;
    }

    public ConnectionContext GetOwner()
    {
      return owner;
    }

    public void SetOwner(ConnectionContext value)
    {
      owner = value;
    }

    public DateTime GetCreated()
    {
      return created;
    }

    public void Dispose()
    {
      Close();
    }
  }
}
