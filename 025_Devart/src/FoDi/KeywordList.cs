/*
 * Ordered keyword list with a side set of tokens and expected-count flags read by code contexts.
 * With SortKeywordsByRelevance, new items go to the front, only the block added since
 * MarkSortBoundary is sorted, and SortAll just stable-sorts by token priority; without it, items
 * are appended and SortAll sorts the whole list with the factory's keyword comparer.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using System.Collections.Generic;
using System.Collections;
using Wintellect.PowerCollections;

namespace FoDi
{
    internal sealed class KeywordList : List<KeywordItem>, IKeywordList
    {
        private readonly SortedSet<int> tokens = new SortedSet<int>();
        private IComparer<int> tokenPriorities;
        private KeywordComparer keywordComparer;
        private readonly bool sortByRelevance;

        private int
            sortBoundary;
        private int
            expectedDataTypesNumber;
        private int
            expectedFunctionsNumber;
        private bool
            isDeclarationExpected;
        private bool
            isIdentifierExpected;

        public KeywordList(IZalbeLiaFactory factory, IComparer<int> tokenPriorities)
        {
            this.tokenPriorities = tokenPriorities;
            keywordComparer = factory.CreateObject(ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
            // factory.Options must be a ZalbeLiaOptionGroup, or this line throws.
            sortByRelevance = (factory.Options as ZalbeLiaOptionGroup).SortKeywordsByRelevance;
        }

        public int ExpectedDataTypesNumber
        {
            get { return expectedDataTypesNumber; }
            set { expectedDataTypesNumber = value; }
        }

        public int ExpectedFunctionsNumber
        {
            get { return expectedFunctionsNumber; }
            set { expectedFunctionsNumber = value; }
        }

        public bool IsDeclarationExpected
        {
            get { return isDeclarationExpected; }
            set { isDeclarationExpected = value; }
        }

        public bool IsIdentifierExpected
        {
            get { return isIdentifierExpected; }
            set { isIdentifierExpected = value; }
        }

        public bool ContainsToken(int token)
        {
            return tokens.Contains(token);
        }

        public void AddKeyword(KeywordItem item)
        {
            if (sortByRelevance)
                Insert(0, item);
            else
                Add(item);
            // tokens only grows; RemoveWhere leaves it untouched, so ContainsToken still reports
            // tokens of removed items.
            tokens.Add(item.Token);
        }

        public void MarkSortBoundary()
        {
            if (sortByRelevance)
                sortBoundary = this.Count;
        }

        public void SortRecentlyAdded()
        {
            if (!sortByRelevance || this.Count <= sortBoundary)
                return;
            // Items added after the mark sit at the front, so sorting the first Count -
            // sortBoundary entries covers exactly them; with boundary 5 and 8 items, indexes 0 to
            // 2 are sorted.
            Sort(0, this.Count - sortBoundary, keywordComparer);
        }

        public void SortAll()
        {
            if (sortByRelevance)
            {
                if (tokenPriorities != null)
                    Algorithms.StableSortInPlace(this, CompareByPriority);
            }
            else
                Sort(keywordComparer);
        }

        public void RemoveWhere(Predicate<KeywordItem> predicate)
        {
            if (predicate == null)
                return;
            // Walking from the end keeps RemoveAt from shifting items not yet tested.
            for (int index = this.Count - 1; index >= 0; --index)
            {
                if (predicate(this[index]))
                    RemoveAt(index);
            }
        }

        private int CompareByPriority(KeywordItem item1, KeywordItem item2)
        {
            return tokenPriorities.Compare(item1.Token, item2.Token);
        }
    }
}
