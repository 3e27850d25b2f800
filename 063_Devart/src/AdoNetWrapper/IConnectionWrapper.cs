/*
 * Connection surface for COM clients. It opens and closes the connection, switches database and
 * starts transactions at a chosen isolation level. It also creates commands and returns schema
 * collections as IDataTableWrapper, optionally narrowed by restriction values.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace Devart.AdoNetWrapper
{
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("58332AFC-B4D9-48F1-AC1F-75A61827443E")]
	public interface IConnectionWrapper
	{
    string GetConnectionString();

    void SetConnectionString(string value);

    int GetConnectionTimeout();

    string GetDatabase();

    System.Data.ConnectionState GetState();

    void Open();

    void Close();

    void ChangeDatabase(string databaseName);

    ITransactionWrapper BeginTransaction();

    ITransactionWrapper BeginTransaction(IsolationLevel il);

    ICommandWrapper CreateCommand();

    IDataTableWrapper GetSchema();

    IDataTableWrapper GetSchema(string collectionName);

    IDataTableWrapper GetSchema(string collectionName, string[] restrictionValues);

    bool IsSchemaPattern(string pattern);
  }
}
