/*
 * Loads one XML schema collection by name and schema into a SqlXmlSchemaCollectionModel, with the
 * collection's content as its XML text.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace SqlServer.XmlSchemaCollections
{
    internal class XmlSchemaCollectionLoader : SchemaObjectLoaderBase
    {
        public XmlSchemaCollectionLoader(string collectionName, string schemaName)
			: base("XmlCollection", collectionName, schemaName)
        {
        }

        public override string GetQuery(string schemaObjectTypeSelection)
        {
            // XML_SCHEMA_NAMESPACE, given the schema and collection names, returns the whole
            // collection, which is read as the text column. Collections in the schema with id 4
            // are left out.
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
  schema_name, name", Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
        }

        public override void Read(IDataReader reader)
        {
            SqlXmlSchemaCollectionModel model = new SqlXmlSchemaCollectionModel(new ObjectModelName(Context.NameConverter), GetProviderFactory());
            model.Name = reader.GetString(reader.GetOrdinal("name"));
            // text is read without a DBNull check, so each row must carry the collection content.
            model.XmlData = reader.GetString(reader.GetOrdinal("text"));
			AddUdsMembers(model, reader.GetString(reader.GetOrdinal("schema_name")), null);
        }
    }
}
