/*
 * Collects keyword completion items and records each added token in a sorted set for IsExists.
 * With SortKeywordsByRelevance on, Add inserts at the front, so newer items precede older ones.
 * StartProcessing marks the current count, and Sorting then sorts only the front block added since
 * that mark. SortAll stable-sorts by the token comparer in relevance mode; otherwise it sorts by
 * the completion comparer.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
    internal sealed class KeywordListProvider : List<KeywordItem>, IKeywordList
    {
        private readonly IComparer<int> _keywordsComparer;
        private readonly IComparer<ICompletionItem> _completionComparer;
        private readonly bool _sortKeywords;
        /// <summary>
        /// Only Add writes to this set. Filter and the inherited List removal methods leave tokens
        /// here after their items are gone.
        /// </summary>
        private readonly SortedSet<int> _tokens = new SortedSet<int>();

        private int _processedCount;
        private int _expectedDataTypesNumber;
        private int _expectedFunctionsNumber;
        private bool _isDeclarationExpected;
        private bool _isIdentifierExpected;

        public KeywordListProvider(IIocContainer container, ZalbeLiaOptionGroup options, IComparer<int> tokenComparer)
        {
            _keywordsComparer = tokenComparer;
            _completionComparer = container.Resolve<IComparer<ICompletionItem>>();
            _sortKeywords = options.SortKeywordsByRelevance;
        }

        public int ExpectedDataTypesNumber
        {
            get { return _expectedDataTypesNumber; }
            set { _expectedDataTypesNumber = value; }
        }

        public int ExpectedFunctionsNumber
        {
            get { return _expectedFunctionsNumber; }
            set { _expectedFunctionsNumber = value; }
        }

        public bool IsDeclarationExpected
        {
            get { return _isDeclarationExpected; }
            set { _isDeclarationExpected = value; }
        }

        public bool IsIdentifierExpected
        {
            get { return _isIdentifierExpected; }
            set { _isIdentifierExpected = value; }
        }
        
        public bool IsExists(int token)
        {
            return _tokens.Contains(token);
        }

        /// <summary>
        /// This hides List.Add rather than overriding it. Calls made through a
        /// List&lt;KeywordItem&gt; or IList reference reach the base Add and skip both front
        /// insertion and token tracking.
        /// </summary>
        public void Add(KeywordItem item)
        {
            if (_sortKeywords)
            {
                base.Insert(0, item);
            }
            else
            {
                base.Add(item);
            }

            _tokens.Add(item.Token);
        }

        /// <summary>
        /// Sets up the state of the beginning of processing the elements already inserted.
        /// </summary>
        public void StartProcessing()
        {
            if (_sortKeywords)
            {
                // Items present now form the tail once later Adds push new ones to the front.
                // Outside relevance mode the mark is never set, and Sorting does nothing.
                _processedCount = Count;
            }
        }

        /// <summary>
        /// Sorts the elements inserted since processing started.
        /// </summary>
        public void Sorting()
        {
            if (_sortKeywords && Count > _processedCount)
            {
                // Example: 5 items at StartProcessing plus 3 added later gives Count 8, so the
                // range starting at index 0 with length 3 (the new items) is sorted and the older
                // 5 stay in place.
                Sort(0, Count - _processedCount, _completionComparer);
            }
        }

        /// <summary>
        /// Sorts all of the elements present.
        /// </summary>
        public void SortAll()
        {
            if (_sortKeywords)
            {
                if (_keywordsComparer != null)
                {
                    // A stable sort keeps equal tokens in their current relative order. With no
                    // token comparer, relevance mode leaves the list in insertion order, newest
                    // first.
                    Algorithms.StableSortInPlace(this, KeywordComparer);
                }
                
                return;
            }

            // List.Sort is not stable, so items the comparer rates equal may change order.
            Sort(_completionComparer);
        }

        /// <summary>
        /// Removes all elements matching the specified predicate.
        /// </summary>
        public void Filter(Predicate<KeywordItem> match)
        {
            if (match != null)
            {
                // Walking from the end keeps indices still to be visited valid after each
                // RemoveAt. A null predicate leaves the list unchanged.
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (match(this[i]))
                    {
                        RemoveAt(i);
                    }
                }
            }
        }

        private int KeywordComparer(KeywordItem x, KeywordItem y)
        {
            return _keywordsComparer.Compare(x.Token, y.Token);
        }
    }
}
