using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia.Core
{
	/// <summary>
	/// list of completion items
	/// </summary>
	internal sealed class KeywordList : List<KeywordItem>, IKeywordList
	{
		#region Fields

		private readonly IComparer<int> keywordComparer;
		/// <summary>
		/// Tracks the token of each added keyword so Contains is quick; removals do not update this
		/// set.
		/// </summary>
		private readonly SortedSet<int> knownKeywords = new SortedSet<int>();
		private readonly IComparer<ICompletionItem> itemComparer;
		private readonly bool isSortKeywordsByRelevance;

	    private int keywordInsertionStep;
        private int expectedDataTypesNumber;
	    private int expectedFunctionsNumber;
	    private bool isDeclarationExpected;
	    private bool isIdentifierExpected;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="KeywordList"/>
		/// </summary>
		/// <param name="container">IoC containerS</param>
		/// <param name="options">Provider for ZalbeLia options</param>
		/// <param name="keywordComparer">Standard comparer for keyword token</param>
		public KeywordList(IIocContainer container, ZalbeLiaOptionGroup options, IComparer<int> keywordComparer)
		{
			this.keywordComparer = keywordComparer;
			this.itemComparer = container.Resolve<IComparer<ICompletionItem>>();

			this.isSortKeywordsByRelevance = options.SortKeywordsByRelevance;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// The probability of data type declaration depending on keyword addition
		/// </summary>
		public int ExpectedDataTypesNumber
		{
			get => this.expectedDataTypesNumber;
			set => this.expectedDataTypesNumber = value;
		}

	    /// <summary>
	    /// The probability of functions name depending on keyword addition
	    /// </summary>
	    public int ExpectedFunctionsNumber
	    {
	        get => this.expectedFunctionsNumber;
	        set => this.expectedFunctionsNumber = value;
	    }

	    /// <summary>
	    /// The indicator of expected identifier declaration
	    /// </summary>
	    public bool IsDeclarationExpected
	    {
	        get => this.isDeclarationExpected;
	        set => this.isDeclarationExpected = value;
	    }

	    /// <summary>
	    /// The indicator of expected identifier reference
	    /// </summary>
	    public bool IsIdentifierExpected
	    {
	        get => this.isIdentifierExpected;
	        set => this.isIdentifierExpected = value;
	    }

		#endregion Properties

		#region Methods

		public bool Contains(int token)
		{
			return this.knownKeywords.Contains(token);
		}

		/// <summary>
		/// Add keyword to the list of completion items
		/// </summary>
		/// <param name="item">Completion item</param>
		public void Add(KeywordItem item)
		{
			if (this.isSortKeywordsByRelevance)
			{
				base.Insert(0, item);
			}
			else
			{
				base.Add(item);
			}

		    this.knownKeywords.Add(item.Token);
		}

		/// <summary>
		/// Marks how many items existed before the newest batch. With front insertion, the batch
		/// then takes the first Count - step positions.
		/// </summary>
		public void SetKeywordInsertionStep()
        {
            if (this.isSortKeywordsByRelevance)
            {
                this.keywordInsertionStep = this.Count;
            }
        }

		/// <summary>
		/// Sorts only the items added since SetKeywordInsertionStep; for example, step 10 with
		/// Count 14 sorts positions 0 to 3. Does nothing when sorting by relevance is off.
		/// </summary>
		public void Sort()
		{
			if (this.isSortKeywordsByRelevance)
			{
				if (this.Count > this.keywordInsertionStep)
				{
					base.Sort(0, this.Count - this.keywordInsertionStep, this.itemComparer);
					return;
				}
			}
		}

		public void SortByRelevance()
		{
			if (!this.isSortKeywordsByRelevance)
			{
				base.Sort(this.itemComparer);
			}
			else if (this.keywordComparer != null)
			{
			    // A stable sort keeps the insertion order between keywords the comparer ranks as
			    // equal.
			    Algorithms.StableSortInPlace<KeywordItem>(this, this.CompareInReverse);
			}	
		}

		private int CompareInReverse(KeywordItem item1, KeywordItem item2)
		{
			return this.keywordComparer.Compare(item1.Token, item2.Token);
		}

		/// <summary>
		/// Walks backwards so removals do not shift indexes that are still to be checked.
		/// </summary>
		public void RemoveAll(Predicate<KeywordItem> predicate)
		{
			if (predicate != null)
			{
				for (int i = Count - 1; i >= 0; --i)
				{
					if (predicate(this[i]))
					{
						RemoveAt(i);
					}
				}
			}
		}

		#endregion Methods
	}
}
