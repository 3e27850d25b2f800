/*
 * Loads one full-text stoplist, chosen by name, together with the name of its owning principal;
 * servers older than 2008 get a NotSupportedException. Read creates an empty stoplist model and
 * lets the base reader fill it from the row.
 */
using System;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	class FullTextStoplistReader : E9O9
	{
		string stoplistName;
		public FullTextStoplistReader(string n)
			: base("FulltextStoplist")
		{
			stoplistName = n;
		}
		public override string GetQuery(string p)
		{
			if (IsVersion2008OrLater())
				return String.Format(@"SELECT
  sl.name,
  principals.name AS owner
FROM sys.fulltext_stoplists AS sl WITH (NOLOCK)
INNER JOIN sys.database_principals AS principals WITH (NOLOCK) ON principals.principal_id = sl.principal_id
WHERE sl.name = N{0}
ORDER BY sl.name",
					stoplistName.Quote().SqlValue);
			throw new NotSupportedException();
		}

		public override void Read(IDataReader r)
		{
			var i = new SqlFullTextStoplistModel(new ObjectModelName(Context.NameConverter), GetUpper());
			base.Read(i, r);
		}
	}
}
