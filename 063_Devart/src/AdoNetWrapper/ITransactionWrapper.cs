/*
 * Transaction handle for COM clients, ended by Commit or Rollback, that can report its connection
 * and isolation level.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace Devart.AdoNetWrapper
{
	[Guid("0092DF9D-D0BA-46B6-8912-8F115F45FF7E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ITransactionWrapper
  {
    IConnectionWrapper GetConnection();

    IsolationLevel GetIsolationLevel();

    void Commit();

    void Rollback();
  }
}
