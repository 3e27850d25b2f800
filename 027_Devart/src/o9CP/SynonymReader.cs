/*
 * Reads one synonym by name and schema and turns its base-object name into a chain of references.
 * GetQuery returns the synonym's base name and the type that OBJECTPROPERTYEX reports for it. Read
 * splits that name into parts, links them from the object up towards the server, and gives the
 * object reference the base type, falling back to SchemaLevelObjects.
 */
namespace o9CP
{
    using System.Data;
    using Devart.SytaTor.Repository;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;

    /// <summary>
    /// Synonym info reader
    /// </summary>
    internal class SynonymReader : t9DA
    {
        /// <summary>
        /// Maps each part of the base name, counted from the right, to a reference type: the last
        /// part is the object, then schema, database and server. A name may therefore have at most
        /// four parts.
        /// </summary>
        private static readonly DbObjectType[] s_referenceTypes = new[]
                                                          {
                                                              DbObjectType.SchemaLevelObjects,
                                                              DbObjectType.Schema,
                                                              DbObjectType.Database,
                                                              DbObjectType.Server
                                                          };

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name">synonym name</param>
        /// <param name="schema">synonym schema name</param>
        public SynonymReader(string name, string schema)
            : base("Synonym", name, schema)
        { }

        /// <summary>
        /// Request Synonym properties for a given object
        /// </summary>
        /// <param name="connType">Connection type</param>
        public override string GetQuery(string connType)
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
ORDER BY schemas.name, syn.name", K9N2(this.P9Dm()), K9N2(this.l9Dc()));
        }

        public override void Read(IDataReader reader)
        {
            var model = new SqlSynonymModel(new ObjectModelName(this.Context.NameConverter), this.w9Ss()) { Name = reader.GetString(reader.GetOrdinal("name")) };
            var sqlSynonymModel = model;

            string[] chunks = this.Context.NameConverter.Split(reader.GetString(reader.GetOrdinal("base_object_name")), true, false);
            DbObjectType baseObjectType = this.GetBaseObjectType(reader);
            int endIdx = chunks.Length - 1;

            IDbObjectReference reference = null;
            // Example: the base name srv.db.dbo.T splits into four chunks with endIdx 3. Index 3
            // gives T as SchemaLevelObjects, index 2 gives dbo as Schema, index 1 gives db as
            // Database, and index 0 gives srv as Server.
            for (int idx = endIdx; idx >= 0; idx--)
            {
                string name = chunks[idx];
                var mdlReference = this.G9SX(name, s_referenceTypes[endIdx - idx], null);

                // The first, rightmost part becomes the synonym's Target with the base type. Each
                // later part is set as Parent of the previous reference, because C# evaluates the
                // receiver of reference.Parent before the inner assignment moves reference to the
                // new part.
                if (reference == null)
                {
                    mdlReference.Type = baseObjectType;
                    sqlSynonymModel.Target = reference = mdlReference;
                }
                else
                    reference.Parent = reference = mdlReference;
            }
            this.N9DF(sqlSynonymModel, reader.GetString(reader.GetOrdinal("schema_name")), null);
        }

        /// <summary>
        /// Fetch base object type
        /// </summary>
        /// <param name="reader">data reader</param>
        private Devart.SytaTor.DbObjectType GetBaseObjectType(IDataReader reader)
        {
            // A NULL base type, or a string that x9N1 maps to Unknown, falls back to
            // SchemaLevelObjects, the same type the array gives the rightmost part.
            if (reader.IsDBNull(reader.GetOrdinal("base_object_type")))
                return Devart.SytaTor.DbObjectType.SchemaLevelObjects;
            var baseObjectType = M9Ni.x9N1(reader.GetString(reader.GetOrdinal("base_object_type")), false);
            return baseObjectType != Devart.SytaTor.DbObjectType.Unknown ? baseObjectType : Devart.SytaTor.DbObjectType.SchemaLevelObjects;
        }
    }
}
