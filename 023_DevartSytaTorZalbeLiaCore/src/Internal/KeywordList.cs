/*
 * Collects keyword completion items together with the set of their token types and hints about
 * what the parser expects next. Ordering depends on the relevance option, which is read once at
 * construction. When it is on, items are inserted at the front, and groups or the whole list are
 * reordered. When it is off, items are appended and the whole list is sorted by the resolved item
 * comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal sealed class KeywordList : List<KeywordItem>, IKeywordList, ICollection, IEnumerable
	{
		public KeywordList(IIocContainer container, ZalbeLiaOptionGroup optionGroup, IComparer<int> comparer)
		{
			this.tokenComparer = comparer;
			this.itemComparer = container.Resolve<IComparer<ICompletionItem>>(new object[0]);
			this.sortByRelevance = optionGroup.SortKeywordsByRelevance;
		}

		public bool ContainsToken(int tokenType)
		{
			return this.tokens.Contains(tokenType);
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

		/// <summary>
		/// In relevance mode the newest item goes first, so the list runs in reverse insertion
		/// order. The token is recorded in either mode, and duplicate tokens collapse in the set.
		/// </summary>
		public void AddKeyword(KeywordItem item)
		{
			if (this.sortByRelevance)
			{
				base.Insert(0, item);
			}
			else
			{
				base.Add(item);
			}
			this.tokens.Add(item.Token);
		}

		public void BeginGroup()
		{
			if (this.sortByRelevance)
			{
				this.groupStart = base.Count;
			}
		}

		public void SortGroup()
		{
			if (this.sortByRelevance && base.Count > this.groupStart)
			{
				// Items added since BeginGroup sit at the front because AddKeyword inserts at
				// index 0. For example, groupStart 5 and Count 8 sorts indexes 0 to 2, the three
				// newest items.
				base.Sort(0, base.Count - this.groupStart, this.itemComparer);
			}
		}

		/// <summary>
		/// Relevance mode uses a stable sort by token, so equal tokens keep their order; it does
		/// nothing when no token comparer was given.
		/// </summary>
		public void SortKeywords()
		{
			if (this.sortByRelevance)
			{
				if (this.tokenComparer != null)
				{
					Algorithms.StableSortInPlace<KeywordItem>(this, new Comparison<KeywordItem>(this.CompareByToken));
				}
			}
			else
			{
				base.Sort(this.itemComparer);
			}
		}

		public void RemoveKeywords(Predicate<KeywordItem> match)
		{
			if (match != null)
			{
				// Walks backward so removals do not shift indexes still to be visited; a null
				// predicate removes nothing.
				for (int i = base.Count - 1; i >= 0; i--)
				{
					if (match(base[i]))
					{
						this.RemoveAt(i);
					}
				}
			}
		}

		private int CompareByToken(KeywordItem l, KeywordItem r)
		{
			return this.tokenComparer.Compare(l.Token, r.Token);
		}

		private readonly IComparer<int> tokenComparer;

		private readonly IComparer<ICompletionItem> itemComparer;

		private readonly bool sortByRelevance;

		private int groupStart;

		private int expectedDataTypesNumber;

		private int expectedFunctionsNumber;

		private bool isDeclarationExpected;

		private bool isIdentifierExpected;

		private readonly SortedSet<int> tokens = new SortedSet<int>();
	}
}
