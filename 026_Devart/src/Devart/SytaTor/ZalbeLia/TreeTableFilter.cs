/*
 * Decides, item by item, whether the completion list skips an item, adds it, or clears the list
 * and restarts with it, and whether the selection should move to it. A pass starts with
 * BeforeFiltration, which builds two name filters from the typed text. GetFilterAction then runs
 * for each item and updates the shared matched-letter count and best match type. AfterFiltration
 * reads the best match and resets that state, so each pass needs BeforeFiltration again. Items
 * compete first on matched letter count and then on the rank of their match type.
 */
using System;
using Devart.SytaTor.LanguageService.Properties;
using Devart.SytaTor.DeclarationRepository;
using CompletionFiltration;

namespace Devart.SytaTor.ZalbeLia
{
	public class TreeTableFilter : ICompletionFilter
	{
		private ZalbeLiaOptionGroup options;
		private string filter;

		private NamesFilter replaceFilter;
		private NamesFilter insertFilter;
		/// <summary>
		/// Lowest-ranked match type kept so far among items allowed to be a best match; it decides
		/// selection at the end of the pass.
		/// </summary>
		private MatchType bestMatchType = MatchType.None;

		private bool lettersFound;
		/// <summary>
		/// Starting at -1 lets the first item with zero or more matched letters take over the list.
		/// </summary>
		private int matchedLettersCount = -1;

		#region Constructor

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TreeTableFilter(ZalbeLiaOptionGroup options)
		{
			this.options = options;
		}

		#endregion

		#region Filtering

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BeforeFiltration(string filter)
		{
			this.filter = filter;

			// Declarations and code fragments use the full option set. Every other item uses
			// insertFilter, which forces StartEntry and keeps only the CapitalLetters and
			// PartialEntry options.
			this.replaceFilter = new NamesFilter(this.filter, this.options.FilterOptions);

			this.insertFilter = new NamesFilter(this.filter,
				FilterOptions.StartEntry |
				(this.options.FilterOptions & FilterOptions.CapitalLetters) |
				(this.options.FilterOptions & FilterOptions.PartialEntry));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool AfterFiltration()
		{
			bool shouldBeSelected = ShouldSelectBestMatch(this.bestMatchType);

			this.replaceFilter = null;
			this.insertFilter = null;
			this.bestMatchType = MatchType.None;
			this.matchedLettersCount = -1; 
			this.lettersFound = false;

			return shouldBeSelected;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool CanFilterPrevious(string oldFilter, string newFilter)
		{
			// True only when both strings are non-empty and the new one extends the old: "ab" to
			// "abc" gives true, while "abc" to "ab" or "" to "a" gives false.
			return ((!String.IsNullOrEmpty(oldFilter) && (!String.IsNullOrEmpty(newFilter))) && newFilter.StartsWith(oldFilter));
		}		

		/// <summary>
		/// detect if selection shold go to item with best filtration result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ShouldSelectBestMatch(MatchType value)
		{
			// A partial match never moves the selection. A lower-first middle match moves it only
			// when flags other than ContainsIgnoredSymbols are set as well.
			if ((value & MatchType.PartialMatch) != 0)
				return false;

			// Any result without the lower-first middle match, and without a partial match, moves
			// the selection.
			if ((value & MatchType.MiddleEntryLowerFirst) == 0)
				return true;

			value = value & (~MatchType.ContainsIgnoredSymbols);
			return (value != MatchType.MiddleEntryLowerFirst);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int Compare(MatchType x, MatchType y)
		{
			return GetPriority(x) - GetPriority(y);
		}

		/// <summary>
		/// Starts at 1000 and adjusts it for each flag that is set; a lower number means a better
		/// match. FullMatch with StartEntry gives 1000−600−500 = −100, and adding
		/// ContainsIgnoredSymbols gives +20. None stays at 1000, so any other flag combination
		/// beats it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetPriority(MatchType value)
		{
			if (value == MatchType.None)
				return 1000;

			Array values = Enum.GetValues(typeof(MatchType));
			int priority = 1000;
			foreach (MatchType enumValue in values)
			{
				if ((value & enumValue) == 0)
					continue;

				switch (enumValue)
				{
					case MatchType.FullMatch:
						priority = priority - 600;
						break;
					case MatchType.StartEntry:
						priority = priority - 500;
						break;
					case MatchType.MiddleEntryCapitalFirst:
						priority = priority - 400;
						break;
					case MatchType.CapitalLetters:
						priority = priority - 200;
						break;
					case MatchType.ContainsIgnoredSymbols:
						priority = priority + 120;
						break;
					case MatchType.FirstLetters:
						priority = priority - 50;
						break;
					case MatchType.MiddleEntryLowerFirst:
						priority = priority - 10;
						break;
				}
			}

			return priority;
		}

		/// <summary>
		/// Example with letter counts in order 3, 2, 3, 5: the first 3 is ClearAndAdd, 2 is
		/// skipped, the second 3 is AddItem and 5 is ClearAndAdd again. A result of −1 means only
		/// ignored symbols matched. While the flag is false it clears the list and sets the flag,
		/// after which items with letters are skipped and further −1 results are added.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private FilterAction GetFilterAction(FilterMatchResult filterResult, bool canSelectAsBestMatch, out bool changeBestMatch)
		{
			changeBestMatch = false;
			int lettersCount = filterResult.MatchedLettersCount;
			MatchType matchType = filterResult.MatchType;

			bool matchedOnlyIgnoredSymbols = (lettersCount == -1);

			if ((this.lettersFound && (!matchedOnlyIgnoredSymbols)) ||
				((!this.lettersFound) && (!matchedOnlyIgnoredSymbols) && (this.matchedLettersCount > lettersCount)))
			{
				// actual item has less priority than the previous - just skip it
				return FilterAction.SkipItem;
			}

			if ((!this.lettersFound) && (matchedOnlyIgnoredSymbols) ||
				((!this.lettersFound) && (!matchedOnlyIgnoredSymbols) && (lettersCount > this.matchedLettersCount)))
			{			
				this.lettersFound = matchedOnlyIgnoredSymbols;
				this.matchedLettersCount = lettersCount;

				if (canSelectAsBestMatch)
				{
					this.bestMatchType = matchType;
					changeBestMatch = true;
				}
				else
				{
					this.bestMatchType = MatchType.None;
				}

				return FilterAction.ClearAndAdd;
			}

			// change best match if needed
			if (canSelectAsBestMatch && (Compare(this.bestMatchType, matchType) > 0))
			{
				this.bestMatchType = matchType;
				changeBestMatch = true;
			}

			return FilterAction.AddItem;
		}

		/// <summary>
		/// Every filter part of the item is tried, and each call updates the shared state, so later
		/// parts are compared against earlier ones. ClearAndAdd always wins, AddItem replaces only
		/// SkipItem, and an item with no parts is skipped. The cast throws for items that are not
		/// IFilterableItem.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FilterAction GetFilterAction(object item, out bool shouldBeSelected)
		{
			shouldBeSelected = false;
			FilterAction action = FilterAction.SkipItem;
			IFilterableItem filterableItem = (IFilterableItem)item;

			NamesFilter filter = IsReplaceFilterAllowed(item) ? this.replaceFilter : this.insertFilter;
			for (int i = 0; i < filterableItem.FilterParts.Length; i++)
			{
				FilterMatchResult matchResult = filter.GetMatchType(filterableItem.FilterParts[i]);

				if (matchResult.MatchType == MatchType.None)
					continue;

				bool canSelectAsBestMatch;
				FilterAction op = GetFilterAction(matchResult, filterableItem.CanSelectAsBestMatch, out canSelectAsBestMatch);

				if (op == FilterAction.ClearAndAdd)
				{
					action = op;
					shouldBeSelected = shouldBeSelected || canSelectAsBestMatch;
				}
				else if ((op == FilterAction.AddItem) && (action == FilterAction.SkipItem))
				{
					action = op;
					shouldBeSelected = shouldBeSelected || canSelectAsBestMatch;
				}
			}

			return action;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsReplaceFilterAllowed(object a)
		{
			return ((a is IDeclaration) || (a is ICodeFragment));
		}

		#endregion
	}
}
