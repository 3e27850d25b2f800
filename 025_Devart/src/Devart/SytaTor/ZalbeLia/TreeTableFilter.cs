/*
 * Chooses which items of a tree table stay visible while the user types a filter, and which item
 * should be selected. BeforeFiltration builds two name filters for the text: one for declarations
 * and code fragments, and a narrower one for everything else. GetFilterAction is then called once
 * per item. State shared across those calls keeps the strongest match level seen so far, full
 * entry or a count of matched letters, and a stronger match tells the caller to clear the earlier
 * items. AfterFiltration reports whether the best match may be selected and resets that state for
 * the next pass.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
  public class TreeTableFilter : ITreeTableFilter
  {
    private ZalbeLiaOptionGroup options;
    private string filterText;
    private NamesFilter declarationsFilter;
    private NamesFilter keywordsFilter;

    private MatchType bestMatchType = MatchType.None;
    private bool isFullEntry = false;
    /// <summary>
    /// -1 is both the initial value and the letter count that marks a full-entry match.
    /// </summary>
    private int partialLettersCount = -1;

    public TreeTableFilter(ZalbeLiaOptionGroup options)
    {
      this.options = options;
    }

    /// <summary>
    /// Partial matches are never selected, and neither is a match whose only flag is
    /// MiddleEntryLowerFirst. With no best match recorded (None) the result is true.
    /// </summary>
    private bool CanSelectItem(MatchType matchType)
    {
      if ((matchType & MatchType.PartialMatch) != 0)
        return false;
      if ((matchType & MatchType.MiddleEntryLowerFirst) == 0)
        return true;
      matchType = matchType & ~(MatchType)32;
      return matchType != MatchType.MiddleEntryLowerFirst;
    }

    private static int CompareMatches(MatchType match1, MatchType match2)
    {
      return GetMatchPriority(match1) - GetMatchPriority(match2);
    }

    /// <summary>
    /// Lower is better. Example: FullMatch with StartEntry gives 1000 - 600 - 500 = -100;
    /// StartEntry alone gives 500; ContainsIgnoredSymbols adds 120 as a penalty; None stays at
    /// 1000.
    /// </summary>
    private static int GetMatchPriority(MatchType match)
    {
      if (match == MatchType.None)
        return 1000;
      MatchType[] matchTypes = (MatchType[])Enum.GetValues(typeof(MatchType));
      int num = 1000;
      foreach (MatchType mask in matchTypes)
      {
        if ((match & mask) != MatchType.None)
        {
          switch (mask)
          {
            case MatchType.FullMatch:
              num -= 600;
              break;
            case MatchType.StartEntry:
              num -= 500;
              break;
            case MatchType.MiddleEntryCapitalFirst:
              num -= 400;
              break;
            case MatchType.CapitalLetters:
              num -= 200;
              break;
            case MatchType.ContainsIgnoredSymbols:
              num += 120;
              break;
            case MatchType.FirstLetters:
              num -= 50;
              break;
            case MatchType.MiddleEntryLowerFirst:
              num -= 10;
              break;
          }
        }
      }
      return num;
    }

    private FilterAction ProcessMatch(FilterMatchResult match, bool updateBestMatch, out bool isBestMatch)
    {
      isBestMatch = false;

      int matchedLettersCount = match.MatchedLettersCount;
      MatchType matchType = match.MatchType;

      // A matched-letter count of -1 marks a full-entry match.
      bool fullEntry = matchedLettersCount == -1;

      // A weaker match is skipped: a partial one after a full entry, or a partial one with fewer
      // letters than the current best.
      if (this.isFullEntry && !fullEntry || !this.isFullEntry && !fullEntry && this.partialLettersCount > matchedLettersCount)
        return FilterAction.SkipItem;

      // A stronger match than anything kept so far discards the earlier entries, and its type
      // becomes the new best regardless of priority, or no best is kept if it may not be one.
      if (!this.isFullEntry && fullEntry || !this.isFullEntry && !fullEntry && matchedLettersCount > this.partialLettersCount)
      {
        this.isFullEntry = fullEntry;
        this.partialLettersCount = matchedLettersCount;

        if (updateBestMatch)
        {
          this.bestMatchType = matchType;
          isBestMatch = true;
        }
        else
        {
          this.bestMatchType = MatchType.None;
        }

        return FilterAction.ClearAndAdd;
      }

      // At the same level, a match with a lower priority number replaces the best, which starts as
      // None at 1000.
      if (updateBestMatch && CompareMatches(this.bestMatchType, matchType) > 0)
      {
        this.bestMatchType = matchType;
        isBestMatch = true;
      }

      return FilterAction.AddItem;
    }

    private bool UseDeclarationFilter(object item)
    {
      return item is IDeclaration || item is ICodeFragment;
    }

    public void BeforeFiltration(string filter)
    {
      this.filterText = filter;
      this.declarationsFilter = new NamesFilter(this.filterText, this.options.FilterOptions);
      // Keyword filtering always uses StartEntry and adds CapitalLetters and PartialEntry only if
      // the options set them.
      this.keywordsFilter = new NamesFilter(this.filterText, FilterOptions.StartEntry | this.options.FilterOptions & FilterOptions.CapitalLetters | this.options.FilterOptions & FilterOptions.PartialEntry);
    }

    public bool AfterFiltration()
    {
      // Read before the reset below, which clears bestMatchType.
      bool shouldSelect = this.CanSelectItem(this.bestMatchType);

      this.declarationsFilter = null;
      this.keywordsFilter = null;

      this.bestMatchType = MatchType.None;
      this.partialLettersCount = -1;
      this.isFullEntry = false;

      return shouldSelect;
    }

    public bool CanFilterPrevious(string oldFilter, string newFilter)
    {
      // Example: going from "se" to "sel" allows narrowing the previous result; "sel" to "se", or
      // an empty side, does not.
      return !string.IsNullOrEmpty(oldFilter) && !string.IsNullOrEmpty(newFilter) && newFilter.StartsWith(oldFilter);
    }

    public FilterAction GetFilterAction(object item, out bool shouldBeSelected)
    {
      shouldBeSelected = false;

      FilterAction action = FilterAction.SkipItem;
      // Every item must implement IFilterableItem, or the cast throws; BeforeFiltration must have
      // run so the chosen filter is not null.
      IFilterableItem form = (IFilterableItem)item;
      NamesFilter nameFilter = this.UseDeclarationFilter(item) ? this.declarationsFilter : this.keywordsFilter;

      for (int i = 0; i < form.FilterParts.Length; ++i)
      {
        FilterMatchResult match = nameFilter.GetMatchType(form.FilterParts[i]);

        if (match.MatchType != MatchType.None)
        {
          bool isBestMatch;
          FilterAction matchAction = this.ProcessMatch(match, form.CanSelectAsBestMatch, out isBestMatch);

          // ClearAndAdd from any part wins, and a later AddItem does not lower it back;
          // shouldBeSelected stays true once any part sets it.
          if (matchAction == FilterAction.ClearAndAdd)
          {
            action = matchAction;
            shouldBeSelected = shouldBeSelected || isBestMatch;
          }

          else if (matchAction == FilterAction.AddItem && action == FilterAction.SkipItem)
          {
            action = matchAction;
            shouldBeSelected = shouldBeSelected || isBestMatch;
          }
        }
      }
      return action;
    }
  }
}
