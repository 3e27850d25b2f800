/*
 * Result reader for COM clients: Read advances one row, CurrentRecord exposes that row's fields,
 * NextResult moves to the following result set and Close ends reading.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Data;

namespace Devart.AdoNetWrapper
{
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("093D606A-8AAA-4C1C-B508-68CD18B7B60D")]
  public interface IDataReaderWrapper
  {
    int GetDepth();

    int GetFieldCount();

    bool GetHasRows();

    bool GetIsClosed();

    int GetRecordsAffected();

    int GetVisibleFieldCount();

    IDataTableWrapper GetSchemaTable();

    bool NextResult();

    bool Read();

    IDataRecordWrapper CurrentRecord();

    void Close();
  }
}
