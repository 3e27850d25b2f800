using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database provider's live side of a connection: it opens and closes it, lends its IDbConnections,
  /// makes commands, scripts and objects, and tells the server's information.
  /// </summary>
  public interface IDataConnectionSupport : ICloneable, IDisposable
  {
    IDataConnection DataConnection { get; set; }

    Guid Provider { get; }

    string Name { get; }

    string ConnectionString { get; set; }

    string Database { get; }

    IServerInformation ServerInformation { get; }

    SchemaType SchemaType { get; set; }

    int ExecutionTimeout { get; set; }

    IDatabaseProviderObjectFactory Factory { get; }

    string ServerVersion { get; }

    bool SupportKillIDbConnection { get; }

    IDbObjectManager DbObjectManager { get; }

    INodeFactory DbObjectNodeFactory { get; }

    IHierarchy Hierarchy { get; }

    bool InTransaction { get; }

    /// <summary>Ends the open transaction, keeping its work.</summary>
    void Commit();

    /// <summary>Ends the open transaction, undoing its work.</summary>
    void Rollback();

    bool IsBusy { get; }

    bool IsOpen { get; }

    IDbDataTable CreateDataTable();

    IDbScript CreateScript(string scriptText);

    object GetProperty(string propertyName);

    object GetProperty(string propertyName, params object[] args);

    string[] GetDatabaseNames(bool forceUpdate);

    string[] GetDatabaseNames(IDbCommandExtension command, bool forceUpdate);

    IDbObject FindDatabase(string databaseName, IDbCommandExtension command);

    IDbConnectionExtension CreateIDbConnection();

    IDbCommandExtension CreateCommand(string commandText);

    IDbCommandExtension CloneCommand(IDbCommandExtension command);

    bool LoginEquivalentTo(string connectionString);

    IDbObject CreateObjectByType(string fullName, bool cacheObject, bool describe, bool throwError, string parentType, params string[] types);

    IDbObject DescribeDatabaseObject(string name, bool throwError, params string[] types);

    void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation);

    void ChangeDatabase(IDbConnection connection, string databaseName);

    void KillIDbConnectionAsync(IDbConnection connection, Action<object[]> postKillAction, object[] postKillActionArgs);

    void KillIDbConnection(IDbConnection connection);

    void ExecuteNonQuery(string commandText);

    void Open();

    void OpenAsync();

    void OpenAsyncCancel();

    void OpenFromAsyncOperation(IAsyncOperation asyncOperation);

    void Close();

    void CreateDatabaseObject();

    IDbConnectionExtension LockIDbConnection(string database = null);

    void RemoveIDbConnection(IDbConnection connection);

    void UnlockIDbConnection(IDbConnection connection);

    void UnlockIDbConnection(IDbConnection connection, bool doCommit);

    void UnlockIDbConnection(IDbConnection connection, bool doCommit, bool restoreSession);

    void Ping();

    bool IsFatalError(Exception e);

    void CopyTo(IDataConnectionSupport target);

    string[] GetSchemaInfoGroups(IOptionGroup optionGroup);

    System.Windows.Forms.IDataObject CreateDataObject();

    event EventHandler<EventArgs> DbObjectManagerInvalidated;

    event EventHandler Closing;

    event EventHandler StateChange;

    event EventHandler<AsyncCompletedEventArgs> OpenAsyncCompleted;
  }
}
