/*
 * Collects completion keywords in display order and keeps their tokens in a set for quick
 * membership checks. When relevance sorting is on, new keywords are inserted at the front. Calling
 * MarkSortStart before a batch lets SortNewKeywords order just that batch, and SortAll stably
 * reorders everything by token priority. Otherwise keywords are appended and SortAll sorts them
 * all with the keyword comparer.
 */
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace KeywordOrdering;

internal class SortedKeywordList : List<KeywordItem>
{
    private IComparer<int> tokensPriorityComparer;

    private KeywordComparer keywordComparer;

    private SortedSet<int> tokens = new SortedSet<int>();

    private bool sortByRelevance;

    private int sortStartCount;

    private bool declarationExpected;

    private bool sortSuspended;

    public SortedKeywordList(IZalbeLiaFactory factory, IComparer<int> tokensPriorityComparer)
    {
        this.tokensPriorityComparer = tokensPriorityComparer;
        keywordComparer = (factory as ZalbeLiaFactory)?.CreateObject(ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
        sortByRelevance = (factory.Options as ZalbeLiaOptionGroup).SortKeywordsByRelevance;
    }

    public bool DeclarationExpected
    {
        get
        {
            return declarationExpected;
        }
        set
        {
            declarationExpected = value;
        }
    }

    public bool GetSortSuspended()
    {
        return sortSuspended;
    }

    public void SetSortSuspended(bool value)
    {
        sortSuspended = value;
    }

    public bool ContainsToken(int token)
    {
        return tokens.Contains(token);
    }

    /// <summary>
    /// Inserting at index 0 keeps each new batch at the front, where SortNewKeywords expects it.
    /// </summary>
    public void AddKeyword(KeywordItem keyword)
    {
        if (sortByRelevance)
        {
            Insert(0, keyword);
        }
        else
        {
            Add(keyword);
        }
        tokens.Add(keyword.Token);
    }

    public void MarkSortStart()
    {
        sortStartCount = Count;
    }

    /// <summary>
    /// Example: with 5 items at the mark and 3 added since, indices 0 to 2 are sorted and the
    /// earlier 5 keep their order.
    /// </summary>
    public void SortNewKeywords()
    {
        if (sortByRelevance && Count > sortStartCount)
        {
            Sort(0, Count - sortStartCount, (IComparer<KeywordItem>)keywordComparer);
        }
    }

    public void SortAll()
    {
        if (sortByRelevance)
        {
            if (tokensPriorityComparer != null)
            {
                // A stable sort keeps the relevance order among keywords of equal token priority;
                // without a priority comparer the order stays as built.
                Algorithms.StableSortInPlace(this, CompareByTokenPriority);
            }
        }
        else
        {
            Sort((IComparer<KeywordItem>)keywordComparer);
        }
    }

    private int CompareByTokenPriority(KeywordItem first, KeywordItem second)
    {
        return tokensPriorityComparer.Compare(first.Token, second.Token);
    }
}
