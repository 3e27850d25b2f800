/*
 * Holds FreshBooks-specific column metadata: name, optional parent path for nested JSON
 * properties, display name, key flag, default value and a FilterCollection of type information.
 */
using System.ComponentModel;
using Devart.Data.FreshBooks;

namespace Devart.Data.FreshBooks
{
    internal sealed class ColumnDefinition : Devart.Data.ColumnDefinition
    {
        string columnName;

        string[] parentPath;

        string displayName;

        bool isKey;

        string defaultValue;

        FilterCollection typeInfo;

        internal ColumnDefinition()
        {
            // TypeInfo starts as an empty collection rather than null.
            TypeInfo = new FilterCollection();
        }

        /// <summary>
        /// False for both a null and an empty path. When true, RecordJsonExporter keys the column
        /// by its path parts joined with dots: ParentPath ["address"] with ColumnName "city" gives
        /// "address.city".
        /// </summary>
        internal bool HasParentPath
        {
            get { return ParentPath != null ? ParentPath.Length > 0 : false; }
        }

        internal string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }

        internal string[] ParentPath
        {
            get { return parentPath; }
            set { parentPath = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        internal bool IsKey
        {
            get { return isKey; }
            set { isKey = value; }
        }

        internal string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public FilterCollection TypeInfo
        {
            get { return typeInfo; }
            set { typeInfo = value; }
        }
    }
}
