/*
 * Holds one column's name, CLR and SSIS types, nullability and length; precision and scale default
 * to -1.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim
{
  public class ColumnInfo
  {
    public string Name;
    public System.Type ClrType;
    public DataType DataType;
    public bool IsNullable;
    public int Length;
    public int Precision = -1;
    public int Scale = -1;
  }
}
