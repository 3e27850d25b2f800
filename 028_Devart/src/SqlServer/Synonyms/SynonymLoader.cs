/*
 * Builds a SqlSynonymModel for one named synonym and turns its possibly multi-part base object
 * name into a chain of referenced models, running from the target object up through schema,
 * database and server.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace SqlServer.Synonyms
{
	internal class SynonymLoader : SchemaObjectLoaderBase
	{
		/// <summary>
		/// Indexed by distance from the last name part: the last part gets SchemaLevelObjects, the
		/// one before it Schema, then Database, then Server.
		/// </summary>
		private static readonly DbObjectType[] baseTypes = new DbObjectType[] { DbObjectType.SchemaLevelObjects, DbObjectType.Schema, DbObjectType.Database, DbObjectType.Server };

		public SynonymLoader(string name, string schemaName)
			: base("Synonym", name, schemaName)
		{
		}

		public override string GetQuery(string schemaObjectTypeSelection)
		{
			return string.Format(
@"SELECT
  syn.name,
  schemas.name AS schema_name,
  syn.base_object_name,
  OBJECTPROPERTYEX(syn.object_id, N'BaseType') AS base_object_type
FROM sys.synonyms AS syn WITH (NOLOCK)
INNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = syn.schema_id
WHERE syn.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, syn.name", Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
		}

		public override void Read(IDataReader reader)
		{
			SqlSynonymModel model = new SqlSynonymModel(new ObjectModelName(Context.NameConverter), GetProviderFactory());
			model.Name = reader.GetString(reader.GetOrdinal("name"));
			
			var target = model;

			string[] baseObjNames = Context.NameConverter.Split(reader.GetString(reader.GetOrdinal("base_object_name")), true, false);
			DbObjectType targetObjType = GetTargetObjectType(reader);
			var last = baseObjNames.Length - 1;
			IDbObjectReference lastCreated = null;

			// For the base name srv.db.dbo.t the loop visits t, dbo, db and srv in that order. t
			// becomes the Target and takes the looked-up object type. Each later reference becomes
			// the Parent of the one before, because the left-hand lastCreated is evaluated before
			// the right-hand assignment replaces it.
			for (int i = last; i >= 0; i--)
			{
				var objName = baseObjNames[i];
				var idbObjectReference = GetOrCreateReferencedModel(objName, baseTypes[last - i], null);
				if (lastCreated == null)
				{
					idbObjectReference.Type = targetObjType;
					target.Target = lastCreated = idbObjectReference;
				}
				else
					lastCreated.Parent = lastCreated = idbObjectReference;
			}

			AddUdsMembers(model, reader.GetString(reader.GetOrdinal("schema_name")), null);
		}

		private DbObjectType GetTargetObjectType(IDataReader reader)
		{
			// When the server gives no base type, or gives one that maps to Unknown, the type
			// falls back to the generic SchemaLevelObjects.
			if (reader.IsDBNull(reader.GetOrdinal("base_object_type")))
				return DbObjectType.SchemaLevelObjects;
			var type = SqlLoaderBase.GetDbObjectTypeByDbTypeName(reader.GetString(reader.GetOrdinal("base_object_type")), false);
			if (type != DbObjectType.Unknown)
				return type;
			return DbObjectType.SchemaLevelObjects;
		}
	}
}
