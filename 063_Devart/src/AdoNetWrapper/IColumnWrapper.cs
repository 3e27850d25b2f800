/*
 * Exposes one column's schema to COM as getter methods rather than properties: nullability,
 * auto-increment seed and step, caption and name, data type, date-time mode, default value,
 * expression, length, ordinal and uniqueness.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace Devart.AdoNetWrapper
{
  [Guid("BA599353-4838-4372-9333-7EB37819AC0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IColumnWrapper
  {
    bool GetAllowDBNull();

    bool GetAutoIncrement();

		long GetAutoIncrementSeed();

		long GetAutoIncrementStep();

    string GetCaption();

    string GetColumnName();

    Type GetDataType();

    DataSetDateTime GetDateTimeMode();

    string GetDefaultValue();

    string GetExpression();

    int GetMaxLength();

    int GetOrdinal();

    string GetPrefix();

    bool GetReadOnly();

    bool GetUnique();
  }
}
