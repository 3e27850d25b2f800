/*
 * Holds one column's metadata in public fields: buffer, input and output indexes, name, .NET and
 * SSIS types, key flag, ordinal, flags, parameter name. Input and output indexes start at -1.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    public class ColumnInfo
    { 
        public int BufferColumnIndex;
        public string ColumnName;
        public Type RecordType;
        public DataType DtsDataType;
        public bool PrimaryKey;
        public int OutputColumnIndex = -1;
        public int InputColumnIndex = -1;
        public int Ordinal;
        public int Flags;
        public string ParameterName;
    }
}
