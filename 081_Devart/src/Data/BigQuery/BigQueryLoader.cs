extern alias SH;

using System;
using System.Linq;
using SH::Devart.Common.Devart.Data.SqlShim1285591;

namespace Devart.Data.BigQuery
{
	internal class BigQueryLoader : BigQueryQuoterBase
	{
		#region Constructors
		public BigQueryLoader(string tableName, SqlShimConnection connection) : base(tableName, connection) { }
		public BigQueryLoader(string tableName) : base(tableName) { }
		public BigQueryLoader() { }
		#endregion

		#region Properties
		protected override bool SupportsQuotedNames
		{
			get { return false; }
		}
		/// <summary>
		/// Each dot-separated part is quoted on its own, so a qualified name keeps its dots as
		/// separators.
		/// </summary>
		protected override string QuoteName(string identifier)
		{
			string[] splitted = identifier.Split('.');
			return string.Join(".", splitted.Select(s => BigQueryReservedWords.Quote(s, false)).ToArray());
		}
		#endregion
	}
}
