using System.ComponentModel;
using Devart.Data.FreshBooks;

namespace Devart.Data.FreshBooks
{
    /// <summary>
    /// Column metadata. ParentPath holds the enclosing JSON object names for nested fields.
    /// </summary>
    internal sealed class ColumnDefinition : Devart.Data.ColumnDefinition
    {
        string columnName;

        string[] parentPath;

        string displayName;

        bool isKey;

        string defaultValue;

        ColumnTypeInfo typeInfo;

        internal ColumnDefinition()
        {
            TypeInfo(new ColumnTypeInfo());
        }

        /// <summary>
        /// A null path and an empty path both mean a top-level column.
        /// </summary>
        internal bool HasParentPath()
        {
            return ParentPath() != null ? ParentPath().Length > 0 : false;
        }

        internal string ColumnName()
        {
            return columnName;
        }

        internal void ColumnName(string value)
        {
            columnName = value;
        }

        internal string[] ParentPath()
        {
            return parentPath;
        }

        internal void ParentPath(string[] value)
        {
            parentPath = value;
        }

        public string DisplayName()
        {
            return displayName;
        }

        public void DisplayName(string value)
        {
            displayName = value;
        }

        internal bool IsKey()
        {
            return isKey;
        }

        internal void IsKey(bool value)
        {
            isKey = value;
        }

        internal string DefaultValue()
        {
            return defaultValue;
        }

        internal void DefaultValue(string value)
        {
            defaultValue = value;
        }

        public ColumnTypeInfo TypeInfo()
        {
            return typeInfo;
        }

        void TypeInfo(ColumnTypeInfo value)
        {
            typeInfo = value;
        }
    }
}
