/*
 * Collects keyword completion items and orders them in one of two modes, chosen by the
 * SortKeywordsByRelevance option. In ranking mode, callers wrap each batch in StartEntry and
 * EndEntry. AddItem puts each item at the front, EndEntry sorts just that batch with the keyword
 * comparer, and Finish then stable-sorts everything by token priority. In the other mode, items
 * are appended and Finish sorts the whole list once with the keyword comparer. A sorted set of
 * added tokens backs IsItemExists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
  internal class KeywordItemList : List<KeywordItem>
  {
    readonly SortedSet<int> _itemTokens = new SortedSet<int>();

    readonly IComparer<int> _tokensPriorityComparer;
    readonly KeywordComparer _itemComparer;
    readonly bool _useRankingSorting;
    int _startIndex;

    bool _declarationExpected;
    bool _functionExpected;
    bool _identifiersAllowed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public KeywordItemList(IZalbeLiaFactory contextFactory, IComparer<int> tokensPriorityComparer)
    {
      _tokensPriorityComparer = tokensPriorityComparer;

      // The constructor expects Options to be a ZalbeLiaOptionGroup. With any other type the
      // as-cast yields null, and reading SortKeywordsByRelevance then throws.
      _itemComparer = contextFactory.CreateObject(ZalbeLiaObjectType.KeywordComparer) as KeywordComparer;
      ZalbeLiaOptionGroup optionGroup = contextFactory.Options as ZalbeLiaOptionGroup;
      _useRankingSorting = optionGroup.SortKeywordsByRelevance;
    }

    public bool DeclarationExpected
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _declarationExpected; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _declarationExpected = value; }
    }

    public bool FunctionExpected
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _functionExpected; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _functionExpected = value; }
    }

    public bool IdentifiersAllowed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _identifiersAllowed; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _identifiersAllowed = value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsItemExists(int token)
    {
      return _itemTokens.Contains(token);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddItem(KeywordItem item)
    {
      if (_useRankingSorting)
      {
        Insert(0, item);
      }
      else
      {
        Add(item);
      }

      // Only tokens added through this method are recorded, so items inserted through the
      // inherited List methods are not seen by IsItemExists.
      _itemTokens.Add(item.Token);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartEntry()
    {
      if (_useRankingSorting)
      {
        _startIndex = Count;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EndEntry()
    {
      if (_useRankingSorting)
      {
        if (Count > _startIndex)
        {
          // The batch sits at the front because AddItem inserted each item at index 0, so it holds
          // Count - _startIndex items. Example: with 5 items at StartEntry and 3 added, Count is 8
          // and indices 0 to 2 are sorted.
          Sort(0, Count - _startIndex, _itemComparer);
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Finish()
    {
      if (_useRankingSorting)
      {
        if (_tokensPriorityComparer != null)
        {
          // A stable sort keeps the relevance order from EndEntry among items whose tokens have
          // equal priority.
          Algorithms.StableSortInPlace(this, (a, c) => _tokensPriorityComparer.Compare(a.Token, c.Token));
        }
      }
      else
      {
        Sort(_itemComparer);
      }
    }
  }
}
