/*
 * Gathers the stopwords of one named stoplist and attaches them to the stoplist model already read
 * into the context. BeforeFetch must run first, since it looks up the stoplist collection and
 * creates the buffer. Rows come sorted by stoplist name, so Read buffers words until the name
 * changes and then flushes them, and AfterFetch flushes the last group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace o9CP
{
	class FullTextStopwordReader : M9Ni
	{
		IDescribeModelCollection stoplists;
		List<SqlFullTextStopword> stopwords;
		int position;
		string currentName;
		string stoplistName;
		public FullTextStopwordReader(string sl)
			: base("FullTextStopword")
		{
			stoplistName = sl;
		}
		public override void AfterFetch()
		{
			base.AfterFetch();
			FlushStopwords();
		}
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			stoplists = Context.GetCollection(this, DbObjectType.FulltextStoplist);
			stopwords = new List<SqlFullTextStopword>();
		}
		public override string GetQuery(string p)
		{
			if (IsVersion2008OrLater())
				return String.Format(@"SELECT
  sl.name,
  sw.stopword,
  sw.language_id as lang
FROM sys.fulltext_stopwords AS sw WITH (NOLOCK)
INNER JOIN sys.fulltext_stoplists AS sl WITH (NOLOCK) ON sl.stoplist_id = sw.stoplist_id
WHERE sl.name = N{0}
ORDER BY sl.name, sw.language_id, sw.stopword",
					stoplistName.Quote().SqlValue);
			throw new NotSupportedException();
		}
		public override void Read(IDataReader r)
		{
			var s = r.GetString(r.GetOrdinal("name"));
			// On the first row currentName is still null and the buffer is empty, so this flush
			// adds nothing.
			if (s != currentName)
				FlushStopwords();
			currentName = s;
			stopwords.Add(new SqlFullTextStopword
				  {
					  Word = r.GetString(r.GetOrdinal("stopword")),
					  Language = r.GetInt32(r.GetOrdinal("lang"))
				  });
		}
		void FlushStopwords()
		{
			// position is a field passed by ref, so its value carries over from one lookup to the
			// next.
			var mdl = stoplists.GetReadObject(currentName, ref position) as SqlFullTextStoplistModel;
			if (mdl != null)
				mdl.Stopwords.AddRange(stopwords);
			// Clearing keeps words from being added to the next stoplist; if no model was found,
			// the buffered words are dropped.
			stopwords.Clear();
		}
	}
}
