/*
 * Abstract wrapper over a provider connection extension. State, events, Close and Dispose pass
 * straight through to the inner connection. Commands are created by the inner connection and then
 * wrapped by the subclass's InstantiateCommand. Each new command gets its text and a timeout read
 * from the supplied delegate at creation time, so a changed setting applies to later commands.
 * ExecuteNonQuery and ExecuteScalar are one-shot helpers that dispose their command after use.
 */
using System;
using System.Data;
using Devart.Common;
using Devart.SytaTor.Connectivity;
using Devart.SytaTor.Data;

#nullable disable
namespace Devart.SytaTor.Provider;

public abstract class DatabaseConnection : IDatabaseConnection, IDisposable
{
  private readonly IDbConnectionExtension _connection;
  private readonly Func<int> _getExecutionTimeout;
  private readonly IServerInformation _serverInformation;

  public DatabaseConnection(
    IDbConnectionExtension connection,
    IServerInformation serverInformation,
    Func<int> getExecutionTimeout)
  {
    this._connection = connection;
    this._serverInformation = serverInformation;
    this._getExecutionTimeout = getExecutionTimeout;
  }

  /// <summary>
  /// The wrapper owns the inner connection and disposes it here.
  /// </summary>
  public void Dispose() => this._connection.Dispose();

  public string ConnectionString => this._connection.ConnectionString;

  public ConnectionState State => this._connection.State;

  public string Database => this._connection.Database;

  public IServerInformation ServerInformation => this._serverInformation;

  public bool LocalFailover
  {
    get => this._connection.LocalFailover;
    set => this._connection.LocalFailover = value;
  }

  internal IDbConnectionExtension InnerConnection => this._connection;

  protected int ExecutionTimeout => this._getExecutionTimeout();

  public void Close() => this._connection.Close();

  public int ExecuteNonQuery(string commandText)
  {
    using (IDatabaseCommand databaseCommand = this.CreateCommand(commandText))
      return databaseCommand.ExecuteNonQuery();
  }

  public object ExecuteScalar(string commandText)
  {
    using (IDatabaseCommand databaseCommand = this.CreateCommand(commandText))
      return databaseCommand.ExecuteScalar();
  }

  public IDatabaseCommand CreateCommand(string commandText = null)
  {
    // The cast expects the inner connection to return an IDbCommandExtension; any other command
    // type throws InvalidCastException.
    IDatabaseCommand databaseCommand = this.InstantiateCommand((IDbCommandExtension) this._connection.CreateCommand());
    databaseCommand.CommandText = commandText;
    databaseCommand.CommandTimeout = this.ExecutionTimeout;
    return databaseCommand;
  }

  /// <summary>
  /// Opening is limited to this assembly and to subclasses, which can override it to wrap the inner
  /// Open.
  /// </summary>
  protected internal virtual void Open() => this._connection.Open();

  /// <summary>
  /// Handlers are attached to the inner connection itself, so the arguments they receive are the
  /// ones the inner connection raises.
  /// </summary>
  public event DbConnectionErrorEventHandler Error
  {
    add => this._connection.Error += value;
    remove => this._connection.Error -= value;
  }

  public event StateChangeEventHandler StateChange
  {
    add => this._connection.StateChange += value;
    remove => this._connection.StateChange -= value;
  }

  internal event ConnectionLostEventHandler ConnectionLost
  {
    add => this._connection.ConnectionLost += value;
    remove => this._connection.ConnectionLost -= value;
  }

  protected abstract IDatabaseCommand InstantiateCommand(IDbCommandExtension innerCommand);
}
