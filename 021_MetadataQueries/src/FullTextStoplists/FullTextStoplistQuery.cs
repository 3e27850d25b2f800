/*
 * Lists full-text stoplists with the name of their owning principal, sorted by stoplist name, and
 * turns each row into a stoplist model that the base reader fills.
 */
namespace FullTextStoplists
{
	using System;
	using AuthorizableQueries;
	using System.Data;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.SqlServer;

	internal class FullTextStoplistQuery : AuthorizableQueryBase
	{
		public FullTextStoplistQuery()
			: base("FulltextStoplist")
		{
		}

		public override string GetQuery(string filter)
		{
			// The catalog view sys.fulltext_stoplists exists only from SQL Server 2008, so older
			// servers are rejected here.
			if (!IsSqlServer2008OrNewer())
				throw new NotSupportedException();

			return @"SELECT
  sl.name,
  principals.name AS owner
FROM sys.fulltext_stoplists AS sl WITH (NOLOCK)
INNER JOIN sys.database_principals AS principals WITH (NOLOCK) ON principals.principal_id = sl.principal_id
ORDER BY sl.name";
		}

		public override void Read(IDataReader reader)
		{
			SqlFullTextStoplistModel info = new SqlFullTextStoplistModel(new ObjectModelName(this.Context.NameConverter), this.GetNamespace());
			base.Read(info, reader);
		}
	}
}
