/*
 * Adds an owner reference to SQL Server authorizable models, on top of the database-child reading
 * done by the base query.
 */
using MetadataQueries.Base;

namespace AuthorizableQueries
{
	internal abstract class AuthorizableQueryBase : DatabaseChildQuery
	{
		public AuthorizableQueryBase(string typeName)
			: base(typeName)
		{
		}

		protected override void Read(Devart.SytaTor.IDbObjectModel model, System.Data.IDataReader reader)
		{
			base.Read(model, reader);
			// The owner is read only when Is2005() returns true. Otherwise the model keeps
			// whatever base.Read left, and the owner column is never read.
			if (Is2005())
			{
				((Devart.SytaTor.DbObjectModels.SqlServer.ISqlAuthorizableModel)model).Owner = CreateLocalReference(reader.GetString(reader.GetOrdinal("owner")), Devart.SytaTor.DbObjectType.User | Devart.SytaTor.DbObjectType.DatabaseRole | Devart.SytaTor.DbObjectType.ApplicationRole, null);
			}
		}
	}
}
