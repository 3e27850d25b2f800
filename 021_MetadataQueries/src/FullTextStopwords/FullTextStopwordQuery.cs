/*
 * Loads full-text stopwords and attaches them to the stoplist models already in the context.
 * BeforeFetch looks up the stoplist collection and starts an empty buffer, Read buffers each row
 * and flushes the buffer to the previous stoplist when the name changes, and AfterFetch flushes
 * the last group, so BeforeFetch must run before any Read.
 */
namespace FullTextStopwords
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels.SqlServer;
	using Devart.SytaTor.Repository;

	internal class FullTextStopwordQuery : CollectionQueryBase
	{
		private IDescribeModelCollection describes;
		private List<SqlFullTextStopword> currentStopwordsList;
		/// <summary>
		/// Passed by reference on each flush, so the lookup position carries over from one stoplist
		/// to the next.
		/// </summary>
		private int indexOfDescribeCurrent;

		/// <summary>
		/// Null before the first row, so the first Read flushes an empty buffer under a null name.
		/// </summary>
		private string prevName;

		public FullTextStopwordQuery()
			: base("FullTextStopword")
		{
		}

		public override void AfterFetch()
		{
			base.AfterFetch();
			this.AddStopwordsListDescribe();
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.describes = this.Context.GetCollection(this, DbObjectType.FulltextStoplist);
			this.currentStopwordsList = new List<SqlFullTextStopword>();
		}

		public override string GetQuery(string filter)
		{
			if (!IsSqlServer2008OrNewer())
				throw new NotSupportedException();

			return @"SELECT
  sl.name,
  sw.stopword,
  sw.language_id as lang
FROM sys.fulltext_stopwords AS sw WITH (NOLOCK)
INNER JOIN sys.fulltext_stoplists AS sl WITH (NOLOCK) ON sl.stoplist_id = sw.stoplist_id
ORDER BY sl.name, sw.language_id, sw.stopword";
		}

		public override void Read(IDataReader reader)
		{
			string indexName = reader.GetString(reader.GetOrdinal("name"));
			// Grouping relies on rows sorted by stoplist name: for names A, A, B, the B row
			// flushes both A words to A.
			if (indexName != this.prevName)
				this.AddStopwordsListDescribe();

			this.prevName = indexName;

			var stopWord = new SqlFullTextStopword
				{
					Word = reader.GetString(reader.GetOrdinal("stopword")),
					Language = reader.GetInt32(reader.GetOrdinal("lang"))
				};
			currentStopwordsList.Add(stopWord);
		}

		private void AddStopwordsListDescribe()
		{
			SqlFullTextStoplistModel info = DataReaderHelper.ExtractModelFromList(this.describes, this.prevName, ref indexOfDescribeCurrent) as SqlFullTextStoplistModel;
			if (info != null)
			{
				info.Stopwords.AddRange(currentStopwordsList);
			}
			// Cleared even when no model matched, so those words are dropped instead of moving to
			// the next stoplist.
			this.currentStopwordsList.Clear();
		}
	}
}
