/*
 * Reads rows from a result handle of the native MySQL client library. Column metadata comes from
 * mysql_fetch_fields, and each MoveNext copies one fetched row into a managed byte array described
 * by the inherited offsets and lengths. Counting, end detection and seeking are delegated to
 * native calls, and Dispose frees the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Data.MySql
{
  internal class UnbufferedDataReader : BufferedResultBase
  {
    public UnbufferedDataReader(nint result, ConnectionBase connection)
      : base(result, connection, GetFieldDescriptors(result))
    {
    }

    /// <summary>
    /// A zero handle gives null metadata; otherwise the native default character set name is passed
    /// to ReadFields with the field array.
    /// </summary>
    protected static ColumnMetadata[] GetFieldDescriptors(nint result)
    {
      if (result == IntPtr.Zero)
        return null;

      nint fields = NativeBindings.NativeApi.mysql_fetch_fields(result);
      
      string defaultCharacterSetName = NativeBindings.NativeApi.GetDefaultCharacterSetName();

      return BufferedResultBase.ReadFields(
        NativeBindings.NativeApi.mysql_num_fields(result),
        fields,
        defaultCharacterSetName,
        null);
    }

    public override void Dispose()
    {
      NativeBindings.NativeApi.mysql_free_result(statementPointer);
      statementPointer = System.IntPtr.Zero;
      resultPointer = System.IntPtr.Zero;
    }

    public override void SeekRow(int rowIndex)
    {
      NativeBindings.NativeApi.mysql_data_seek(statementPointer, rowIndex);
      isLoaded = false;
    }

    /// <summary>
    /// Returns true once the native fetch yields no row, setting the session to PendingResults.
    /// </summary>
    public override bool MoveNext()
    {
      buffer = null;

      if (isLoaded)
        return true;

      nint num1 = statementPointer;
      nint result = NativeBindings.NativeApi.mysql_fetch_row(num1);

      if (result == IntPtr.Zero)
      {
        isLoaded = true;
        session.SetStatus(RowStatus.PendingResults);
        return true;
      }
      
      int num2 = NativeBindings.NativeApi.mysql_num_fields(num1);
      nint num3 = NativeBindings.NativeApi.mysql_fetch_lengths(num1);
      buffer = this.CopyRow(num2, result, num3);
      return false;
    }

    /// <summary>
    /// Packs non-NULL values back to back. For example, lengths 3, 0 (NULL) and 5 give offsets 0,
    /// -1, 3 and an 8-byte array; NULL columns have a zero native pointer and are not copied.
    /// </summary>
    byte[] CopyRow(int count, nint rowPointer, nint lengthsPointer)
    {
      nint[] dest = new nint[count];
      int[] destination = new int[count];
      
      Marshal.Copy(rowPointer, dest, 0, count);
      Marshal.Copy(lengthsPointer, destination, 0, count);
      
      int num = 0;
      for (int i = 0; i < count; ++i)
      {
        int length = destination[i];
        if (dest[i] == IntPtr.Zero)
          offsets[i] = -1;
        else
          offsets[i] = num;
        lengths[i] = length;
        num += length;
      }
      
      byte[] destination1 = new byte[num];
      for (int i = 0; i < count; ++i)
      {
        if (dest[i] != IntPtr.Zero && offsets[i] != -1)
          Marshal.Copy(dest[i], destination1, offsets[i], lengths[i]);
      }
      return destination1;
    }

    public override int FieldCount()
    {
      return NativeBindings.NativeApi.mysql_num_fields(statementPointer);
    }

    public override bool IsOpen()
    {
      return NativeBindings.NativeApi.mysql_eof(statementPointer) != 0;
    }

    public override int RowCount()
    {
      return (int) NativeBindings.NativeApi.mysql_num_rows(statementPointer);
    }
  }
}
