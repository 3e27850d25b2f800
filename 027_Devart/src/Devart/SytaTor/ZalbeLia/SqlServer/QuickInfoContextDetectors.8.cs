/*
 * Two detectors for XML schema collections, both filtered by the name and schema in Referee. The
 * extended-properties detector builds its query only for SQL Server 2008 or Azure. It reads each
 * property through ReadExtendedProperty and attaches it to the collection found by
 * GetParentObject. The other detector reads the collection itself into a
 * SqlXmlSchemaCollectionModel, with the text returned by XML_SCHEMA_NAMESPACE, and adds it under
 * its schema.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;
using Devart.Common.Dml;
using Devart.Data;
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Context;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using SysDbType = System.Data.DbType;
using SqlDbType = System.Data.SqlDbType;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  partial class QuickInfoContextDetectors
  {
    #region Classes (2)

    /// <summary>
    /// XmlSchemaCollection
    /// </summary>
    private sealed class XmlSchemaCollectionExtendedPropertiesQuickInfoDetector : CommonSchemaObjectContext
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="XmlSchemaCollectionExtendedPropertiesQuickInfoDetector"/> class.
      /// </summary>
      public XmlSchemaCollectionExtendedPropertiesQuickInfoDetector(string name, string referee)
        : base(DbObjectType.XmlSchemaCollection, "XmlSchemaCollectionExtendedProperties", name, referee) 
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      /// <summary>
      /// Gets the query.
      /// </summary>
      /// <param name="name">The database object name.</param>
      /// <returns></returns>
      public override string GetQuery(string name)
      {
        // Both values are computed up front. The format call below takes the name as {0} and the
        // schema as {1}, the reverse of the order they are computed in here.
        string schema = SchemaStr(Referee);
        string objectName = NameStr(Referee);

        if ((IsSql2008 || IsSql2008Azure))
        {
          // The class filter and the join on xml_collection_id tie major_id to the collection. The
          // SQL_VARIANT_PROPERTY columns return the base type, precision, scale, collation and
          // maximum length of each sql_variant value alongside it. Sorting by schema, collection
          // and property name delivers the properties of one collection together.
          return string.Format(@"SELECT
  SCHEMA_NAME(t.schema_id) AS schema_name,
  t.name AS object_name,
  p.name,
  p.class,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.xml_schema_collections AS t WITH(NOLOCK) ON p.major_id = t.xml_collection_id
WHERE
  p.class = 10 AND
  t.name = N{0} AND
  SCHEMA_NAME(t.schema_id) = N{1}
ORDER BY
  schema_name,
  t.name,
  p.name",
            objectName, schema);
        }
        
        // Servers for which neither flag holds get NotSupportedException.
        throw new NotSupportedException();
      }

      /// <summary>
      /// Reads the current extended property row.
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        // The property columns are read first. The owning collection is then resolved from
        // schema_name and object_name and set as Parent before the property is passed to
        // AddExtendedProperty with null.
        SqlExtendedPropertyModel property = ReadExtendedProperty(reader);
        string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
        string objectName = reader.GetString(reader.GetOrdinal("object_name"));
        property.Parent = GetParentObject(schemaName, objectName, DbObjectType.XmlSchemaCollection, null);
        AddExtendedProperty(property, null);
      }

      #endregion Methods
    }

    /// <summary>
    /// XML schema definition query
    /// </summary>
    private sealed class XmlSchemaCollectionQuickInfoDetector : CommonDbObjectContext
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="XmlSchemaCollectionQuickInfoDetector"/> class.
      /// </summary>
      public XmlSchemaCollectionQuickInfoDetector(string name, string referee)
        : base("XmlCollection", name, referee)
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      /// <summary>
      /// Gets the query.
      /// </summary>
      /// <param name="name">The Database object name.</param>
      /// <returns></returns>
      public override string GetQuery(string name)
      {
        // The query filters by both the name ({0}) and the schema ({1}). Rows with schema_id 4 are excluded.
        return string.Format(
         @"SELECT
  c.name AS name,
  s.name AS schema_name,
  XML_SCHEMA_NAMESPACE(s.name, c.name) AS text
FROM sys.xml_schema_collections c WITH(NOLOCK)
INNER JOIN sys.schemas s WITH(NOLOCK)
  ON c.schema_id = s.schema_id
WHERE
  s.schema_id <> 4 AND
  c.name = N{0} AND
  s.name = N{1}
ORDER BY
  schema_name, name",
          NameStr(Referee), SchemaStr(Referee));
      }

      /// <summary>
      /// Reads the current row.
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        // Name and text are filled from the row, and the schema name goes to Add separately with
        // null as the last argument. No server version check is made for this query.
        SqlXmlSchemaCollectionModel collection = new SqlXmlSchemaCollectionModel(new ObjectModelName(Context.NameConverter), CommonContext.ModelServerType);
        collection.Name = reader.GetString(reader.GetOrdinal("name"));
        collection.XmlData = reader.GetString(reader.GetOrdinal("text"));
        Add(collection, reader.GetString(reader.GetOrdinal("schema_name")), null);
      }

      #endregion Methods
    }

    #endregion Classes
  }
}
