/*
 * Holds one column's name, CLR and SSIS types, nullability and length; precision and code page
 * default to -1.
 */
using System;

namespace Devart.SSIS.SqlShim
{
    public class ColumnDescriptor
    {
        public string Name;
        public Type ClrType;
        public Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType SsisType;
        public bool IsNullable;
        public int Length;
        public int Precision = -1;
        public int CodePage = -1;
    }
}
