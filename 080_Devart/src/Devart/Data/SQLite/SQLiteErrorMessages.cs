/*
 * Holds string constants for the SQLite provider: keys of the kind passed to
 * ErrorMessages.GetString, for invalid settings and a missing parameter, plus lowercase type
 * names.
 */
namespace Devart.Data.SQLite
{
    using Devart.Common.Devart.Data.SQLite1141465;

    internal class SQLiteErrorMessages : ErrorMessages
    {
        internal const string InvalidAutoVacuum = "InvalidAutoVacuum";
        internal const string InvalidLocking = "InvalidLocking";
        internal const string InvalidSynchronous = "InvalidSynchronous";
        internal const string InvalidTempStore = "InvalidTempStore";
        /// <summary>
        /// The value spells WAL in capitals, unlike the constant's name, and any lookup by this
        /// constant uses the value.
        /// </summary>
        internal const string InvalidWalCheckpoin = "InvalidWALCheckpoin";
        internal const string InvalidEncryption = "InvalidEncryption";
        internal const string InvalidDateTimeFormat = "InvalidDateTimeFormat";
        internal const string InvalidForeignKeyConstraints = "InvalidForeignKeyConstraints";
        internal const string InvalidSecureDelete = "InvalidSecureDelete";
        /// <summary>
        /// Lowercase type names, kept as plain strings beside the message keys.
        /// </summary>
        internal const string Int16Type = "int16";
        internal const string IntType = "int";
        internal const string Int64Type = "int64";
        internal const string BlobType = "blob";
        internal const string DateTimeType = "datetime";
        internal const string TimeType = "time";
        internal const string GuidType = "guid";
        internal const string DoubleType = "double";
        internal const string NullType = "null";
        internal const string TextType = "text";
        internal const string ParameterMissing = "ParameterMissing";
    }
}
