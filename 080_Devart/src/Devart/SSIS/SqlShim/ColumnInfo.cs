/*
 * Describes one mapped column: name, types, nullability, length, and source and target indexes
 * that stay -1 until assigned.
 */
using System;

using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using mrv = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim
{
  public class ColumnInfo
  {
    public int SourceIndex = -1;
    public string ColumnName;
    public Type ColumnType;
    public mrv.DataType DataType;
    public bool IsNullable;
    public int Length;
    public int TargetIndex = -1;
  }
}
