/*
 * Describes one column by name, CLR and SSIS data types, nullability, size, and source and target
 * ordinals, which start at -1.
 */
using System;

namespace Devart.SSIS.SqlShim
{
  public class ColumnDescriptor
  {
    public string ColumnName;
    public Type ClrType;
    public Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType DtsDataType;
    public bool IsNullable;
    public int Size;
    public int SourceOrdinal = -1;
    public int TargetOrdinal = -1;
  }
}
