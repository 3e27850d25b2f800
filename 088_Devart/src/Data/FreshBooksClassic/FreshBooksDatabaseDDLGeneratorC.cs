/*
 * Column and table metadata for an XML-based model. XmlNodeInfo extends a column definition with
 * an XML element name, child names, a collection flag, an allow-zero flag and a lookup key.
 * XmlTableInfo extends an entity definition with a row element name, an auto-bill flag, a table
 * name and a prefix. Its CreateField override makes the base class build XmlNodeInfo instances,
 * which the JSON converter depends on when it casts fields.
 */
namespace Devart.Data.FreshBooksClassic
{

    internal sealed class XmlNodeInfo : ColumnDefinition
    {
        string elementName;
        string[] childNames;
        bool isCollection;
        /// <summary>
        /// In the converter, a non-numeric key names the column or model table whose fields
        /// describe the objects in a JSON array value; an empty or numeric key renders the array as
        /// empty text.
        /// </summary>
        string lookupKey;

        /// <summary>
        /// False both when ChildNames is null and when it is an empty array, so callers need only
        /// this one check.
        /// </summary>
        internal bool HasChildNames
        {
            get
            {
                if (ChildNames != null)
                    return (ChildNames.Length > 0);
                else
                    return false;
            }
        }

        internal string ElementName
        {
            get
            {
                return elementName;
            }
            set
            {
                elementName = value;
            }
        }

        internal string[] ChildNames
        {
            get
            {
                return childNames;
            }
            set
            {
                childNames = value;
            }
        }

        internal bool AllowZero { get; set; }

        internal bool IsCollection
        {
            get
            {
                return isCollection;
            }
            set
            {
                isCollection = value;
            }
        }

        public string LookupKey
        {
            get
            {
                return this.lookupKey;
            }
            set
            {
                this.lookupKey = value;
            }
        }
    }

    internal sealed class XmlTableInfo : EntityDefinition
	{
        /// <summary>
        /// Element name wrapped around each object when the converter expands a JSON array into
        /// nested rows.
        /// </summary>
        string rowName;
        /// <summary>
        /// When true, the select builder reads results with NestedXmlDataReader instead of
        /// XmlDataReader.
        /// </summary>
        bool isAutoBill;
        string tableName;
        string prefix;

        internal XmlTableInfo(FreshBooksModel database)
            : base(database)
        {
        }

        /// <summary>
        /// Fields created through the base class become XmlNodeInfo, so casts of Fields or column
        /// metadata to XmlNodeInfo succeed.
        /// </summary>
        protected override ColumnDefinition CreateField()
        {
            return new XmlNodeInfo();
        }

        internal string RowName
        {
            get
            {
                return rowName;
            }
            set
            {
                rowName = value;
            }
        }

        public bool IsAutoBill
        {
            get
            {
                return isAutoBill;
            }
            set
            {
                isAutoBill = value;
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        internal string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
            }
        }
    }
}
