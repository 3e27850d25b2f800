/*
 * Builds the driver's description of one result column from raw field data. The constructor
 * normalises the reported field type through a fixed sequence of rewrites (boolean, unsigned, text
 * versus binary, GUID), sizes characters from the character set, and then derives DbType from the
 * final field type. The flag accessors each read one bit of Flags, and GetClrType picks the value
 * type from DbType. Flags, FieldType and DbType are writable fields, so a change made on a copy of
 * the struct does not reach the original.
 */
using System;

namespace Devart.Data.MySql
{
    internal struct ColumnMetadata
    {
        public readonly string ColumnName;
        public readonly string OriginalName;
        public readonly string TableName;
        public readonly string OriginalTableName;
        public readonly string SchemaName;
        public readonly string DefaultValue;
        public readonly int Length;
        public readonly int DisplayLength;
        public readonly int Decimals;
        public readonly int CharacterSetId;
        public readonly int CharacterSize;
        public readonly bool IsUpdatable;
        public int Flags;
        public MySqlFieldType FieldType;
        public MySqlType DbType;

        /// <summary>
        /// Calls the full constructor with binary16AsGuid, tinyOneAsBoolean and char36AsGuid off
        /// and IsUpdatable true, so no GUID or tiny-boolean mapping happens.
        /// </summary>
        public ColumnMetadata(string columnName, string originalName, string tableName, string originalTableName, string schemaName, MySqlFieldType fieldType, string defaultValue, int length, int displayLength, int decimals, int flags, int characterSetId)
            : this(columnName, originalName, tableName, originalTableName, schemaName, fieldType, defaultValue, length, displayLength, decimals, flags, characterSetId, false, false, true, false)
        {
        }

        public ColumnMetadata(string columnName, string originalName, string tableName, string originalTableName, string schemaName, MySqlFieldType fieldType, string defaultValue, int length, int displayLength, int decimals, int flags, int characterSetId, bool binary16AsGuid, bool tinyOneAsBoolean, bool isUpdatable, bool char36AsGuid)
        {
            ColumnName = columnName;
            OriginalName = originalName;
            TableName = tableName;
            OriginalTableName = originalTableName;
            SchemaName = schemaName;
            DefaultValue = defaultValue;
            FieldType = fieldType;
            Length = length;
            DisplayLength = displayLength;
            Decimals = decimals;
            Flags = flags;
            CharacterSetId = characterSetId;
            IsUpdatable = isUpdatable;
            // The rewrites run in this order, and each later one sees the earlier result; the two
            // boolean checks test the fieldType argument rather than the rewritten field.
            if (fieldType == MySqlFieldType.Bit && displayLength == 1)
            {
                FieldType = MySqlFieldType.Boolean;
            }
            if (fieldType == MySqlFieldType.Tiny && displayLength == 1 && tinyOneAsBoolean)
            {
                FieldType = MySqlFieldType.TinyBoolean;
            }
            // ToUnsignedType returns Boolean and TinyBoolean unchanged, so the rewrites above
            // survive; an unsigned flag on a type it does not list, such as Blob, throws
            // NotSupportedException.
            if ((Flags & 32) != 0)
            {
                FieldType = ToUnsignedType(FieldType);
            }
            // With the IsBinary bit clear, the three blob kinds become Text; with it set, only
            // character set id 63 turns VarString and String into VarBinary and Binary.
            if ((Flags & 128) == 0)
            {
                if (FieldType == MySqlFieldType.Blob || FieldType == MySqlFieldType.MediumBlob || FieldType == MySqlFieldType.LongBlob)
                {
                    FieldType = MySqlFieldType.Text;
                }
            }
            else if (characterSetId == 63)
            {
                if (FieldType == MySqlFieldType.VarString)
                {
                    FieldType = MySqlFieldType.VarBinary;
                }
                else if (FieldType == MySqlFieldType.String)
                {
                    FieldType = MySqlFieldType.Binary;
                }
            }
            if (FieldType == MySqlFieldType.Binary && DisplayLength == 16 && binary16AsGuid)
            {
                FieldType = MySqlFieldType.Guid;
            }
            TokenInfo charset = CharsetMap.GetCharsetById(CharacterSetId);
            // An id the map does not find gives a character size of 1.
            CharacterSize = charset != null ? charset.Length : 1;
            // Integer division is used here. A character size of 3 with DisplayLength 108 gives
            // 36, and with char36AsGuid set the column becomes Guid; DisplayLength 109 would also
            // give 36.
            if (FieldType == MySqlFieldType.String && DisplayLength / CharacterSize == 36 && char36AsGuid)
            {
                FieldType = MySqlFieldType.Guid;
            }
            // DbType is computed last, so it reflects every rewrite above.
            DbType = global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.ToMySqlType(FieldType);
        }

        public bool IsNumericOrTimestamp(int timestampLength)
        {
            // Field type ordinals up to 9 or from 32769 upward count, but TimeStamp counts only
            // when timestampLength is 14 or 8; Year counts whatever its ordinal.
            return ((int)FieldType <= 9 || (int)FieldType >= 32769) && (FieldType != MySqlFieldType.TimeStamp || timestampLength == 14 || timestampLength == 8) || FieldType == MySqlFieldType.Year;
        }

        /// <summary>
        /// Maps the signed integer kinds to their unsigned counterparts and returns the other
        /// listed kinds unchanged.
        /// </summary>
        private static MySqlFieldType ToUnsignedType(MySqlFieldType fieldType)
        {
            switch (fieldType)
            {
                case MySqlFieldType.Tiny:
                    return MySqlFieldType.UTiny;
                case MySqlFieldType.Short:
                    return MySqlFieldType.UShort;
                case MySqlFieldType.Long:
                    return MySqlFieldType.ULong;
                case MySqlFieldType.LongLong:
                    return MySqlFieldType.ULongLong;
                case MySqlFieldType.Int24:
                    return MySqlFieldType.UInt24;
                case MySqlFieldType.Decimal:
                case MySqlFieldType.Float:
                case MySqlFieldType.Double:
                case MySqlFieldType.TimeStamp:
                case MySqlFieldType.Year:
                case MySqlFieldType.Bit:
                case MySqlFieldType.NewDecimal:
                case MySqlFieldType.VarString:
                case MySqlFieldType.String:
                case MySqlFieldType.Boolean:
                case MySqlFieldType.TinyBoolean:
                    return fieldType;
                default:
                    throw new NotSupportedException("Not supported unsigned type.");
            }
        }

        /// <summary>
        /// Each accessor tests a single bit of Flags; IsUnsigned and IsBinary read the same bits
        /// that the constructor used to rewrite FieldType.
        /// </summary>
        public bool IsNotNull()
        {
            return (Flags & 1) != 0;
        }

        public bool IsPrimaryKey()
        {
            return (Flags & 2) != 0;
        }

        public bool IsUniqueKey()
        {
            return (Flags & 4) != 0;
        }

        public bool IsMultipleKey()
        {
            return (Flags & 8) != 0;
        }

        public bool IsUnsigned()
        {
            return (Flags & 32) != 0;
        }

        public bool IsZeroFill()
        {
            return (Flags & 64) != 0;
        }

        public bool IsBinary()
        {
            return (Flags & 128) != 0;
        }

        public bool IsAutoIncrement()
        {
            return (Flags & 512) != 0;
        }

        public bool IsEnum()
        {
            return (Flags & 256) != 0;
        }

        public bool IsSet()
        {
            return (Flags & 2048) != 0;
        }

        /// <summary>
        /// Reads FieldType rather than Flags, so it reflects the tinyOneAsBoolean rewrite and not a
        /// flag bit.
        /// </summary>
        public bool IsTinyBoolean()
        {
            return FieldType == MySqlFieldType.TinyBoolean;
        }

        public bool IsStringType()
        {
            // A String column that the constructor rewrote to Binary or Guid is no longer reported
            // as a string type.
            return FieldType == MySqlFieldType.Varchar || FieldType == MySqlFieldType.VarString || FieldType == MySqlFieldType.Text || FieldType == MySqlFieldType.String || FieldType == MySqlFieldType.Json;
        }

        public Type GetClrType()
        {
            // The listed DbTypes map to wrapper types. Every other DbType is resolved by
            // CollationHelper.GetDataType from the sign, the display length and the tiny-boolean
            // state.
            switch (DbType)
            {
                case MySqlType.Blob:
                    return typeof(MySqlBlob);
                case MySqlType.Text:
                    return typeof(MySqlString);
                case MySqlType.Decimal:
                    return typeof(MySqlDecimal);
                case MySqlType.Binary:
                case MySqlType.VarBinary:
                    return typeof(MySqlBinary);
                case MySqlType.Guid:
                    return typeof(MySqlGuid);
                case MySqlType.Date:
                case MySqlType.DateTime:
                case MySqlType.TimeStamp:
                    return typeof(MySqlDateTime);
                default:
                    return global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.GetDataType(DbType, IsUnsigned(), DisplayLength, IsTinyBoolean());
            }
        }
    }
}
