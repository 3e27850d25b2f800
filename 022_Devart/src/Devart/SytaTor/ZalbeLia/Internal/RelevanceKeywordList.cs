/*
 * Collects the keywords expected at a point in the text and orders them either by relevance or
 * with the factory's keyword comparer, as the SortKeywordsByRelevance option chooses. Each added
 * token also goes into a sorted set for IsExpectedToken, and the list carries expected counts and
 * flags that contexts read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia.Internal
{
	internal sealed class RelevanceKeywordList : List<KeywordItem>, IKeywordList, ICollection, IEnumerable
	{
		public RelevanceKeywordList(IZalbeLiaFactory factory, IComparer<int> prioritizer)
		{
			this.prioritizer = prioritizer;
			this.comparer = ((factory as ZalbeLiaFactory)?.CreateObject(ZalbeLiaObjectType.KeywordComparer, new object[0]) as KeywordComparer);
			this.sortKeywordsByRelevance = ((factory.Options as ZalbeLiaOptionGroup).SortKeywordsByRelevance);
		}
		public int ExpectedDataTypesNumber
		{
			get
			{
				return this.expectedDataTypesNumber;
			}
			set
			{
				this.expectedDataTypesNumber = value;
			}
		}
		public int ExpectedFunctionsNumber
		{
			get
			{
				return this.expectedFunctionsNumber;
			}
			set
			{
				this.expectedFunctionsNumber = value;
			}
		}
		public bool IsDeclarationExpected
		{
			get
			{
				return this.isDeclarationExpected;
			}
			set
			{
				this.isDeclarationExpected = value;
			}
		}
		public bool IsIdentifierExpected
		{
			get
			{
				return this.isIdentifierExpected;
			}
			set
			{
				this.isIdentifierExpected = value;
			}
		}
		public bool IsExpectedToken(int token)
		{
			return this.expectedTokens.Contains(token);
		}
		/// <summary>
		/// In relevance mode new keywords go to the front. A repeated token keeps one entry in the
		/// set but two in the list.
		/// </summary>
		public void Add(KeywordItem keyword)
		{
			if (this.sortKeywordsByRelevance)
			{
				base.Insert(0, keyword);
			}
			else
			{
				base.Add(keyword);
			}
			this.expectedTokens.Add(keyword.Token);
		}
		public void BeginSegment()
		{
			if (this.sortKeywordsByRelevance)
			{
				this.segmentBeginIndex = base.Count;
			}
		}
		/// <summary>
		/// Sorts only the keywords added since BeginSegment, which front insertion leaves at the
		/// start. With 3 items, BeginSegment stores 3; two adds make 5, and indices 0 and 1 are
		/// sorted. Later segments end up ahead of earlier ones.
		/// </summary>
		public void End()
		{
			if (this.sortKeywordsByRelevance && base.Count > this.segmentBeginIndex)
			{
				base.Sort(0, base.Count - this.segmentBeginIndex, this.comparer);
			}
		}
		/// <summary>
		/// A stable sort by token priority keeps the segment and comparer order among equal
		/// priorities. A null prioritizer leaves the order unchanged in relevance mode.
		/// </summary>
		public void Sort()
		{
			if (this.sortKeywordsByRelevance)
			{
				if (this.prioritizer != null)
				{
					Algorithms.StableSortInPlace<KeywordItem>(this, new Comparison<KeywordItem>(this.Compare));
				}
			}
			else
			{
				base.Sort(this.comparer);
			}
		}
		public void Filter(Predicate<KeywordItem> excludingPredicate)
		{
			if (excludingPredicate != null)
			{
				// Walks backwards so RemoveAt does not shift unchecked items. Removed tokens stay
				// in the expected-token set.
				for (int i = base.Count - 1; i >= 0; i--)
				{
					if (excludingPredicate(this[i]))
					{
						this.RemoveAt(i);
					}
				}
			}
		}
		private int Compare(KeywordItem keyword1, KeywordItem keyword2)
		{
			return this.prioritizer.Compare(keyword1.Token, keyword2.Token);
		}
		private SortedSet<int> expectedTokens = new SortedSet<int>();
		private IComparer<int> prioritizer;
		private KeywordComparer comparer;
		private bool sortKeywordsByRelevance;
		private int segmentBeginIndex;
		private int expectedDataTypesNumber;
		private int expectedFunctionsNumber;
		private bool isDeclarationExpected;
		private bool isIdentifierExpected;
	}
}
