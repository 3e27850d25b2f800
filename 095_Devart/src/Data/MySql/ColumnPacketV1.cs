/*
 * Converts a column description with this layout into ColumnMetadata. It passes empty original and
 * schema names and character set id 0, and clamps the unsigned lengths before they become ints.
 */
using System;

namespace Devart.Data.MySql
{
    internal struct ColumnPacketV1
    {
        public string ColumnName;
        public string TableName;
        public IntPtr NamePointer;
        public IntPtr TablePointer;
        public string DefaultValue;
        public uint RawDisplayLength;
        public uint RawDecimals;
        public int Flags;
        public int Length;
        public MySqlFieldType FieldType;

        internal ColumnMetadata ToColumnMetadata()
        {
            // A raw value above int.MaxValue becomes uint.MaxValue, which the default unchecked
            // cast turns into -1. So 3000000000 gives -1 rather than -1294967296.
            return new ColumnMetadata(ColumnName, string.Empty, TableName, string.Empty, string.Empty, FieldType, DefaultValue, Length,
                (int)(RawDisplayLength > 2147483647u ? uint.MaxValue : RawDisplayLength),
                (int)(RawDecimals > 2147483647u ? uint.MaxValue : RawDecimals),
                Flags, 0);
        }
    }
}
