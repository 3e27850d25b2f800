/*
 * Configures the generic table loader for BigQuery: returning keys are not supported, and column
 * identifiers are quoted with BigQueryReservedWords.
 */
using System;
using System.Linq;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.BigQuery
{
	internal class BigQueryLoader : TableLoader
	{
		#region Constructors
		public BigQueryLoader(string tableName, DataConnection connection) : base(tableName, connection) { }
		public BigQueryLoader(string tableName) : base(tableName) { }
		public BigQueryLoader() { }
		#endregion

		#region Properties
		protected override bool SupportsReturningKey
		{
			get { return false; }
		}
		protected override string QuoteColumnName(string identifier)
		{
			// Each dot-separated part is quoted on its own and rejoined, so a path like a.b keeps
			// its dots outside the quotes.
			string[] splitted = identifier.Split('.');
			return string.Join(".", splitted.Select(s => BigQueryReservedWords.Quote(s, false)).ToArray());
		}
		#endregion
	}
}
