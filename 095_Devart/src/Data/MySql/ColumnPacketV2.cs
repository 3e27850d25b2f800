/*
 * Converts a column description with this layout into ColumnMetadata. It passes the character set
 * id through, so the metadata can size characters and apply its binary rewrites. The pointer and
 * reserved fields are not read by the conversion.
 */
using System;

namespace Devart.Data.MySql
{
    internal struct ColumnPacketV2
    {
        public string ColumnName;
        public string TableName;
        public string OriginalTableName;
        public string SchemaName;
        public IntPtr NamePointer;
        public string DefaultValue;
        public uint RawDisplayLength;
        public uint RawDecimals;
        public int Reserved1;
        public int Reserved2;
        public int Reserved3;
        public int Reserved4;
        public int Reserved5;
        public int Reserved6;
        public int Flags;
        public int Length;
        public int CharacterSetId;
        public MySqlFieldType FieldType;

        internal ColumnMetadata ToColumnMetadata()
        {
            // A display length or decimals value above int.MaxValue is replaced by uint.MaxValue,
            // which becomes -1 after the cast to int; smaller values pass through unchanged.
            return new ColumnMetadata(ColumnName, TableName, OriginalTableName, SchemaName, string.Empty, FieldType, DefaultValue, Length,
                (int)(RawDisplayLength > 2147483647u ? uint.MaxValue : RawDisplayLength),
                (int)(RawDecimals > 2147483647u ? uint.MaxValue : RawDecimals),
                Flags, CharacterSetId);
        }
    }
}
