/*
 * Holds one column's bookkeeping as plain public fields: its buffer, output and input positions,
 * names, types, key flag, ordinal and flags.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    public class ColumnInfo
    {
        public int BufferColumnIndex;
        /// <summary>
        /// Output and input indexes default to -1, not 0, so an unassigned index cannot be mistaken
        /// for the first column.
        /// </summary>
        public int OutputColumnIndex = -1;
        public int InputColumnIndex = -1;
        public string ColumnName;
        public string ParameterName;
        public Type RecordType;
        public DataType DtsDataType;
        public bool PrimaryKey;
        public int Ordinal;
        public int Flags;
    }
}
