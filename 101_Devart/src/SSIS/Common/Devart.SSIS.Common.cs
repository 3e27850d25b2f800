/*
 * Holds the mapping data for one column in an SSIS pipeline component, linking its buffer, output
 * and input positions with its name, parameter and DTS type.
 */
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using System;
namespace Devart.SSIS.Common
{
  public class ColumnInfo
  {
    public ColumnInfo() {}
    public int BufferColumnIndex;
    public string ColumnName;
    public string ParameterName;
    public Type RecordType;
    public Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType DtsDataType;
    public bool PrimaryKey;
    public int Ordinal;
    /// <summary>
    /// A value of -1 means that no output or input column has been mapped yet.
    /// </summary>
    public int OutputColumnIndex = -1;
    public int InputColumnIndex = -1;
    public int Flags;
    
  }
}
