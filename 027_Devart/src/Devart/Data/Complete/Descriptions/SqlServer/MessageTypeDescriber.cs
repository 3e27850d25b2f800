/*
 * Describes one Service Broker message type by name. GetQuery selects its owner, validation code
 * and any XML schema collection. Read turns a row into a message type model with its validation
 * kind and, when a collection is set, a reference to that collection.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class MessageTypeDescriber : TypedDescriber
	{
		private readonly string _name;

		public MessageTypeDescriber(string name)
			: base("MessageType")
		{
			_name = name;
		}

		public override string GetQuery(string database)
		{
			// Only ids above 65535 pass the filter, so lower-numbered message types are not
			// described.
			return string.Format(
@"SELECT
  mt.name,
  p.name AS owner,
  mt.validation,
  x.name AS xml_schema_collection,
  s.name AS xml_schema_name
FROM sys.service_message_types as mt WITH(NOLOCK)
LEFT JOIN sys.database_principals as p WITH(NOLOCK)
  ON p.principal_id = mt.principal_id
LEFT JOIN sys.xml_schema_collections as x WITH(NOLOCK)
  ON mt.xml_collection_id = x.xml_collection_id
LEFT JOIN sys.schemas as s WITH(NOLOCK)
  ON x.schema_id = s.schema_id
WHERE
  mt.message_type_id > 65535 AND mt.name = N{0}
ORDER BY
  mt.message_type_id",
			TrimName(_name));
		}

		public override void Read(IDataReader reader)
		{
			var model = new SqlMessageTypeModel(new ObjectModelName(Context.NameConverter), GetDescription());
			// The collection comes from a LEFT JOIN and is NULL for types without one. It is read
			// first because both the validation kind and the reference depend on it.
			var xmlSchemaCollection = reader.IsDBNull(reader.GetOrdinal("xml_schema_collection")) ? null : reader.GetString(reader.GetOrdinal("xml_schema_collection"));
			model.ValidationType = GetValidation(reader.GetString(reader.GetOrdinal("validation")), xmlSchemaCollection);
			if (!string.IsNullOrEmpty(xmlSchemaCollection))
			{
				model.AddReference(GetIdentifierModel(
					reader.GetString(reader.GetOrdinal("xml_schema_name")),
					xmlSchemaCollection, DbObjectType.XmlSchemaCollection, "ValidationSchema"));
			}

			Read(model, reader);
		}

		/// <summary>
		/// Maps the trimmed code. X with a collection gives XML, and X without one falls through to
		/// WELL_FORMED. E gives EMPTY, and any other code gives NONE.
		/// </summary>
		private MessageValidationType GetValidation(string source, string xmlSchemaCollection)
		{
			switch (source.Trim())
			{
				case "X":
					if (!string.IsNullOrEmpty(xmlSchemaCollection)) return MessageValidationType.XML;
					break;
				case "E":
					return MessageValidationType.EMPTY;
				default:
					return MessageValidationType.NONE;
			}

			return MessageValidationType.WELL_FORMED;
		}
	}
}
