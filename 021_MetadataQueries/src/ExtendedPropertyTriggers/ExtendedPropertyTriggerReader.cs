/*
 * Reads extended properties attached directly to database-level DDL triggers and adds each one
 * under a trigger stub nested in a database stub. GetQuery supports only 2005 or later and throws
 * NotSupportedException otherwise.
 */
namespace ExtendedPropertyTriggers
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;

    internal class ExtendedPropertyTriggerReader : ExtendedPropertyReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExtendedPropertyTriggerReader()
            : base(Devart.SytaTor.DbObjectType.Database | Devart.SytaTor.DbObjectType.Trigger, "DdlTriggerExtendedProperties")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schema)
        {
            if (this.Is2005OrLater())
            {
                // p.class = 1 with minor_id = 0 picks properties on the trigger object itself, and
                // t.parent_class = 0 keeps only database-level triggers. Properties named
                // microsoft_database_tools_support are excluded.
                return @"SELECT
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
  p.name <> 'microsoft_database_tools_support'
ORDER BY
  object_name,
  p.name";
            }

            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            Devart.SytaTor.DbObjectModels.SqlServer.SqlExtendedPropertyModel model = this.CreateExtendedPropertyModel(reader);
            string parent = reader.GetString(reader.GetOrdinal("object_name"));

            string type = reader.GetString(reader.GetOrdinal("type"));

            // Parents are stubs built from names. The trigger stub comes from object_name, and its
            // parent is a database stub named after the context's current database, so the
            // property sits under database, then trigger.
            model.Parent = this.CreateModelStub(parent, Devart.SytaTor.DbObjectType.Trigger, null);
            model.Parent.Parent = this.CreateModelStub(this.Context.GetDatabaseName(), Devart.SytaTor.DbObjectType.Database, null);

            this.Add(model, null);
        }
    }
}
