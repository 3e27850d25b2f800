using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's list of connections (the database explorer's roots): it creates, finds, edits, removes
  /// and saves them.
  /// </summary>
  [System.Runtime.InteropServices.Guid("932D990D-90D5-4134-AC6B-201DEC9A6637")]
  public interface IDataConnectionService : IList, IHierarchy
  {
    new IDataConnection this[int index] { get; }

    event ConnectionEventHandler ConnectionAdded;

    event EventHandler<ConnectionCancelEventArgs> ConnectionModifying;

    event ConnectionEventHandler ConnectionModified;

    event EventHandler<ConnectionsCancelEventArgs> ConnectionRemoving;

    event EventHandler<Devart.SytaTor.SourceControl.ConnectionRenamedEventArgs> ConnectionRenamed;

    event ConnectionEventHandler ConnectionRemoved;

    IDataConnection FindConnection(Guid provider, string connectionString, string name);

    IDataConnection FindConnection(Guid provider, string connectionString, string name, Guid category);

    IDataConnection CreateConnection(Guid provider, string connectionString, string name, bool find, bool openEditor = false);

    IDataConnection AddConnection(IDataConnectionSupport connectionSupport);

    IDataConnection DuplicateConnection(IDataConnection connection);

    IDataConnection PromptAndAddConnection(Guid targetProvider, bool expand);

    void ModifyConnection(IDataConnection connection, IWin32Window owner);

    IList<IDataConnection> GetConnectionList(IConnectable connectable);

    IEnumerable<IDataConnection> GetConnections();

    void RemoveConnection(IDataConnection connection);

    IDataConnection ManageConnections(Guid providerId, IDataConnection currentConnection, IWin32Window owner);

    IDataConnection GetDefaultConnection(Guid providerId);

    void SaveConnections();
  }
}
