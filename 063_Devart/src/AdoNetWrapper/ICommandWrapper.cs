/*
 * Command surface for COM clients. Text, timeout and type are read and written through
 * getter/setter pairs, and the connection, transaction and parameter collection come back as
 * wrapper interfaces. Execution yields a row count, a scalar wrapped in IValueWrapper, or an
 * IDataReaderWrapper to walk.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using Devart.Data;

namespace Devart.AdoNetWrapper
{
  [Guid("5BCD9908-B9FD-40C3-B538-111E8BB73EE3")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ICommandWrapper
  {
    string GetCommandText();

    void SetCommandText(string value);

    int GetCommandTimeout();

    void SetCommandTimeout(int value);

    CommandType GetCommandType();

    void SetCommandType(CommandType value);

    IConnectionWrapper GetConnection();

    void SetConnection(IConnectionWrapper value);

    ITransactionWrapper GetTransaction();

    void SetTransaction(IDbTransaction value);

    IParameterCollectionWrapper GetParameters();

    int ExecuteNonQuery();

    IValueWrapper ExecuteScalar();

    IDataReaderWrapper ExecuteReader();

    IDataReaderWrapper ExecuteReader(CommandBehavior behavior);

    void Prepare();

    void Cancel();

    IParameterWrapper CreateParameter();
  }
}
