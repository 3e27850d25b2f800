/*
 * Collects keyword completion items and records each token in a sorted set so ContainsToken can
 * test membership. With relevance sorting on in the options, new keywords go to the front of the
 * list; otherwise they are appended and SortKeywords sorts the whole list with the keyword
 * comparer.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;

namespace CompletionModel
{
	internal class KeywordSortList : List<KeywordItem>
	{
		private IComparer<int> tokensPriorityComparer;
		private KeywordComparer keywordComparer;
		private bool sortByRelevance;
		private SortedSet<int> tokens = new SortedSet<int>();
		private int sortStart;

		public bool DeclarationExpected
		{
			get => declarationExpected;
			set => declarationExpected = value;
		}

		public bool GetPending()
		{
			return pending;
		}

		public void SetPending(bool value)
		{
			pending = value;
		}

		private bool pending;
		private bool declarationExpected;

		public KeywordSortList(IZalbeLiaFactory connectionContext, 
			IComparer<int> tokensPriorityComparer)
		{
			this.tokensPriorityComparer = tokensPriorityComparer;
			keywordComparer = connectionContext.CreateObject(
				ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
			sortByRelevance = (connectionContext.Options as 
				ZalbeLiaOptionGroup).SortKeywordsByRelevance;
		}
		
		public bool ContainsToken(int token)
		{
			return tokens.Contains(token);
		}

		/// <summary>
		/// The list keeps duplicate keywords, but the token set holds each token only once.
		/// </summary>
		public void AddKeyword(KeywordItem keyword)
		{
			if (sortByRelevance)
				base.Insert(0, keyword);
			else
				base.Add(keyword);
			tokens.Add(keyword.Token);
		}

		public void MarkSortStart()
		{
			sortStart = Count;
		}

		/// <summary>
		/// Items added since MarkSortStart sit at the front. For example, with sortStart 5 and
		/// three insertions, Count is 8 and indexes 0 to 2 are sorted.
		/// </summary>
		public void SortNewKeywords()
		{
			if (sortByRelevance == true && Count > sortStart)
				Sort(0, Count - sortStart, keywordComparer);
		}

		public void SortKeywords()
		{
			if (sortByRelevance == true)
			{
				if (tokensPriorityComparer != null)
					Wintellect.PowerCollections.Algorithms.StableSortInPlace(this,
						(x, y) => tokensPriorityComparer.Compare(x.Token, y.Token));
				return;
			}
			Sort(keywordComparer);
		}
	}
}
