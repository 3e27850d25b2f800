/*
 * Gives one shared read-only string for each column name of an ADO.NET schema table, so code can
 * use these fields instead of repeating the literals. The private constructor keeps the class from
 * being created, so it only serves as a holder for these static values.
 */
namespace Devart.Common {
    internal sealed class ColumnNames {
        private ColumnNames() {
        }
        public static readonly string AllowDBNull = "AllowDBNull";
        public static readonly string BaseColumnName = "BaseColumnName";
        public static readonly string BaseSchemaName = "BaseSchemaName";
        public static readonly string BaseTableName = "BaseTableName";
        public static readonly string ColumnName = "ColumnName";
        public static readonly string ColumnOrdinal = "ColumnOrdinal";
        public static readonly string ColumnSize = "ColumnSize";
        public static readonly string DataType = "DataType";
        public static readonly string IsAliased = "IsAliased";
        public static readonly string IsExpression = "IsExpression";
        public static readonly string IsKey = "IsKey";
        public static readonly string IsLong = "IsLong";
        public static readonly string IsUnique = "IsUnique";
        public static readonly string NumericPrecision = "NumericPrecision";
        public static readonly string NumericScale = "NumericScale";
        public static readonly string ProviderType = "ProviderType";
    }
}
