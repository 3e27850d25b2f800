/*
 * List of completion keyword items that also records their tokens for fast lookup and orders
 * itself according to the relevance option. Callers add items with AddItem, may bracket batches
 * with StartEntry and EndEntry, and call Finish at the end.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	internal class KeywordItemList: List<KeywordItem>
	{
		#region Constructors

		public KeywordItemList(IZalbeLiaFactory contextFactory, IComparer<int> tokensPriorityComparer)
		{
			this.tokensPriorityComparer = tokensPriorityComparer;
			this.comparer = contextFactory.CreateObject(ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
			this.sortByRelevance = (contextFactory.Options as ZalbeLiaOptionGroup).SortKeywordsByRelevance;
		}
		#endregion

		#region Properties

		private SortedSet<int> existingTokens = new SortedSet<int>();
		private IComparer<int> tokensPriorityComparer;
		private KeywordComparer comparer;
		private bool sortByRelevance;
		private int startEntryIndex;

		#endregion

		#region Methods

		public bool DeclarationExpected { get; set; }

		public bool IdentifiersAllowed { get; set; }

		public bool IsItemExists(int token)
		{
			return this.existingTokens.Contains(token);
		}

		/// <summary>
		/// In relevance mode each new item is inserted at the front, so newer items come first.
		/// </summary>
		public void AddItem(KeywordItem item)
		{
			if (this.sortByRelevance)
				this.Insert(0, item);
			else
				this.Add(item);

			this.existingTokens.Add(item.Token);
		}

		public void StartEntry()
		{
			if (this.sortByRelevance)
				this.startEntryIndex = this.Count;
		}

		public void EndEntry()
		{
			// Prepended items occupy indices 0 up to Count minus startEntryIndex. For example,
			// with 3 items before the entry and 5 now, the first 2 are sorted.
			if (this.sortByRelevance && this.Count > this.startEntryIndex)
				this.Sort(0, this.Count - this.startEntryIndex, this.comparer);
		}

		public void Finish()
		{
			// Relevance mode keeps the order built so far and only stable-sorts it by token
			// priority; otherwise the whole list is sorted by the keyword comparer.
			if (this.sortByRelevance)
			{
				if (this.tokensPriorityComparer != null)
					Algorithms.StableSortInPlace(this, (item1, item2) => 
						this.tokensPriorityComparer.Compare(item1.Token, item2.Token));
			}
			else
				this.Sort(this.comparer);
		}
		#endregion
	}
}
