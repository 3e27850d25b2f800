/*
 * Fetches the extended properties of one database-level DDL trigger (parent_class = 0), named by
 * GetObjectName, and builds a SqlExtendedPropertyModel for each row. The query also returns the
 * sql_variant metadata of each value. Read sets the model's parent chain to the trigger and then
 * the current database before handing the model to ReadExtendedProperties.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace DdlTriggerQueries
{
	internal class DdlTriggerPropertyReader: JCwH7GOBCuHBkLChDOJ.ExtendedPropertyQuery
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DdlTriggerPropertyReader(string filter)
			: base(DbObjectType.Database | DbObjectType.Trigger, "DdlTriggerExtendedProperties", filter, null)
		{}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string filter)
		{
			if (SupportsCatalogViews())
			{
				#region SQL
				// Properties named microsoft_database_tools_support are excluded, and only
				// properties on the object itself (minor_id = 0) are returned.
				return string.Format(@"SELECT
  t.name AS object_name,
  t.type,
  p.class,
  p.name,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.triggers AS t WITH(NOLOCK) ON p.major_id = t.object_id
WHERE
  p.class = 1 AND
  p.minor_id = 0 AND
  t.parent_class = 0 AND
  p.name <> 'microsoft_database_tools_support' AND
  t.name = N{0}
ORDER BY
  object_name,
  p.name", Context.NameConverter.ValidateString(GetObjectName()));
				#endregion
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlExtendedPropertyModel model = this.ReadModel(reader);
			string childName = reader.GetString(reader.GetOrdinal("object_name"));
			reader.GetString(reader.GetOrdinal("type"));
			// The parent chain is built here rather than taken from the row: the trigger comes
			// from object_name, and above it the database comes from Context.GetDatabaseName.
			model.Parent = this.CreateDbObject(childName, DbObjectType.Trigger, null);
			model.Parent.Parent = this.CreateDbObject(Context.GetDatabaseName(), DbObjectType.Database, null);

			this.ReadExtendedProperties(model, null);
		}
	}
}
