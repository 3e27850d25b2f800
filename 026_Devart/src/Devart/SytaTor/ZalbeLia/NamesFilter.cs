/*
 * Scores how a candidate name matches a typed filter pattern in a single left-to-right pass.
 * Compile turns the pattern into case-insensitive items with fallback links to shorter prefixes,
 * similar to a prefix-function table. GetMatchType then runs four trackers side by side: a
 * contiguous entry match whose first character must pass IsIgnored(), a word-initials match, a
 * letter-sequence match, and a contiguous match whose first character must fail IsIgnored(). It
 * combines their flags into a MatchType. When nothing matches completely and PartialEntry is set,
 * DetectPartialMatch reports the longest prefix any tracker reached.
 */
using Wintellect.PowerCollections;
using CaseMatching;
using CharacterMatching;
using MatchTracking;
using PositionalMatching;
using PriorityMatching;

namespace Devart.SytaTor.ZalbeLia
{
	public class NamesFilter
	{
		public const char Space                   = ' ';
		public const char Underline               = '_';
		
		private FilterOptions options;
		/// <summary>
		/// Built once by Compile and read by every later call, so one filter serves many names.
		/// </summary>
		private CaseInsensitiveChar[] patternItems;
		
		public NamesFilter(string filterText, FilterOptions options)
		{
			this.options = options;
			Compile(filterText);
		}
		
		/// <summary>
		/// Separator characters are skipped only when the matching option flag is set. Otherwise
		/// they count as ordinary mismatches.
		/// </summary>
		bool IsWhiteSpaceOrUnderline(CharacterInfo item)
		{
			return (item.IsSpace && options.HasFlag(FilterOptions.IgnoreWhiteSpaces)) ||
				   (item.IsUnderscore && options.HasFlag(FilterOptions.IgnoreUnderlines));
		}
		
		/// <summary>
		/// Advances one contiguous tracker by one character and returns true only when the last
		/// pattern item has been matched.
		/// </summary>
		bool ProcessCharacter(PositionalMatchTracker state, CharacterInfo[] characters, int position, bool isCapital, System.Predicate<PositionalMatchTracker> ProcessBadCharacter)
		{
			CharacterInfo currentChar = characters[position];
			if (state.State.Matches(currentChar.Character))
			{
				bool firstMatch = state.CurrentMatchCount == 0;
				// Only the first matched character is tested with IsIgnored(). It must pass the
				// test for the capital-first tracker and fail it for the lower-first tracker.
				if (!firstMatch || (isCapital ? currentChar.IsIgnored() : !currentChar.IsIgnored()))
				{
					if (firstMatch)
						state.CurrentPosition = state.SearchOffset;
						
					// Positions go into MatchPositions in scan order, so the current match
					// occupies the slots from CurrentPosition onward.
					state.MatchPositions[state.SearchOffset++] = position;
					state.CurrentPriority = position;
					
					if (++state.CurrentMatchCount < patternItems.Length)
						state.State = patternItems[state.CurrentMatchCount];
						
					if (state.CurrentMatchCount == patternItems.Length)
						return true;
				}
			}
			else if (!IsWhiteSpaceOrUnderline(currentChar))
			{
				// A mismatched character that is not an ignorable separator is still recorded,
				// which keeps slot offsets consistent for the fallback below.
				state.MatchPositions[state.SearchOffset++] = position;
				
				// The predicate decides whether to recover or give up. The lower-first search
				// always recovers, while the capital-first search gives up unless AnyEntry is set.
				if (ProcessBadCharacter(state))
				{
					if (state.CurrentMatchCount > 0)
					{
						// Walks ParentState links to find the longest pattern prefix that the
						// mismatching character can extend, as in prefix-function matching.
						int startState = state.State.ParentState;
						int newStatesQueue = state.CurrentPosition;
						
						while (startState >= 0)
						{
							CaseInsensitiveChar patternItem = patternItems[startState];
                            
							if (!patternItem.Matches(currentChar.Character))
							{
								startState = patternItem.ParentState;
								continue;
							}
						
							// Finds the slot where the shorter prefix would begin, so its first
							// character can be checked against the same IsIgnored() rule.
							newStatesQueue = state.CurrentPosition + (state.CurrentMatchCount - startState);
							
							int itemPosition = state.MatchPositions[newStatesQueue];
							CharacterInfo itemChar = characters[itemPosition];
							if (isCapital ? itemChar.IsIgnored() : !itemChar.IsIgnored())
								break;
								
							// When that start character fails the rule, the search steps to
							// OriginalIndex, which Compile sets for a leading run of repeated
							// characters.
							startState = patternItem.OriginalIndex;
						}
						// The abandoned attempt is saved so a partial-match report can still use
						// it.
						state.Save();
						// startState is -1 when no prefix fits, so the increment resets the count
						// to zero and keeps CurrentPosition. Otherwise the new count is the
						// fallback index plus one.
						if (++startState != 0)
							state.CurrentPosition = newStatesQueue;
						state.CurrentMatchCount = startState;
						state.State = patternItems[startState];
					}
				}
			}
			return false;
		}

		public FilterMatchResult GetMatchType(string name)
		{
			FilterMatchResult resultMatch = new FilterMatchResult(MatchType.StartEntry, -1);
            
			// An empty or null pattern yields the StartEntry result without looking at the name.
			int patternLength = patternItems.Length;
			if (patternLength == 0)
				return resultMatch;

			int nameLength = name.Length;
			bool searchEntry = options.HasFlag(FilterOptions.StartEntry);
			bool searchAny = options.HasFlag(FilterOptions.AnyEntry);
			bool searchFirstSymbols = options.HasFlag(FilterOptions.CapitalLetters);
			bool searchCapitalLetters = searchFirstSymbols;
			bool searchAnyEntry = searchAny;

			PositionalMatchTracker entrySearchCapital = new PositionalMatchTracker(nameLength, patternItems[0]);
			PriorityMatchTracker searchByFirstSymbols = new PriorityMatchTracker();
			BestMatchTracker searchByCapitalLetters = new BestMatchTracker();
			PositionalMatchTracker entrySearchLower = new PositionalMatchTracker(nameLength, patternItems[0]);

			ResultType resultType = ResultType.MatchNotFound;
			bool isNextItemStart = false;
            
			CharacterInfo[] nameCharacters = new CharacterInfo[nameLength];
			
			// Used by the capital-first tracker: without AnyEntry, the first bad character saves
			// progress and turns off the entry search for the rest of the name.
			var processAnyChar = new System.Predicate<PositionalMatchTracker>(searchState =>
			{
				if (searchAny)
					return true;
				
				searchState.Save();
				searchState.ResetCurrent();
				searchEntry = false;
				return false;
			});
			for (int i = 0; i < nameLength; i++)
			{
				CharacterInfo currentChar = new CharacterInfo(name[i], i, isNextItemStart);
				nameCharacters[i] = currentChar;
				
				// A full capital-first entry match ends the scan at once, so the other trackers
				// keep whatever they reached by that character.
				if (searchEntry && ProcessCharacter(entrySearchCapital, nameCharacters, i, true, processAnyChar))
				{
					resultType |= ResultType.EntryMatchCapitalFirst;
					break;
				}
				
				if (searchFirstSymbols || searchCapitalLetters)
				{
					if (searchFirstSymbols)
					{
						// Separators turn on the word-initials check for the next character.
						// Leading separators only raise Priority. A later separator that is not
						// the last character disables the letter-sequence search and drops its
						// flag. For example, in "_ab_cd" the '_' at 0 sets Priority to 1, and the
						// '_' at 3 gives 3 - 1 > 0, so the letter search stops.
						if (currentChar.IsUnderscore || currentChar.IsSpace)
						{
							searchByFirstSymbols.IsEnabled = true;
							if (i - searchByFirstSymbols.Priority > 0 && i < nameLength - 1)
							{
								searchCapitalLetters = false;
								searchByCapitalLetters.Reset(true);
								resultType &= ~ResultType.MatchByCapital;
							}
							else
								searchByFirstSymbols.Priority++;
						}
						else if (i == 0 || searchByFirstSymbols.IsEnabled)
						{
							// Only the first character of the name and the character right after a
							// separator are compared. A mismatch saves progress and ends this
							// search.
							searchByFirstSymbols.IsEnabled = false;
							CaseInsensitiveChar patternItem = patternItems[searchByFirstSymbols.CurrentMatchCount];
							if (patternItem.Matches(currentChar.Character))
							{
								searchByFirstSymbols.CurrentMatchCount++;
								searchByFirstSymbols.CurrentPriority = i;
								if (searchByFirstSymbols.CurrentMatchCount == patternLength)
								{
									searchFirstSymbols = false;
									resultType |= ResultType.MatchByFirstLetters;

									// The scan can end early only when the entry search is no
									// longer running.
									if (!searchEntry)
										break;
								}
							}
							else
							{
								searchByFirstSymbols.Save();
								searchByFirstSymbols.ResetCurrent();
								searchFirstSymbols = false;
							}
						}
					}
				}

				// Every letter is compared in turn with the next pattern item. The first mismatch
				// saves progress and stops this search for good.
				if (searchCapitalLetters && currentChar.IsLetter)
				{
					CaseInsensitiveChar entry = patternItems[searchByCapitalLetters.CurrentMatchCount];
					if (entry.Matches(currentChar.Character))
					{
						searchByCapitalLetters.CurrentMatchCount++;
						searchByCapitalLetters.CurrentPriority = i;
						if (searchByCapitalLetters.CurrentMatchCount == patternLength)
						{
							searchCapitalLetters = false;
							resultType |= ResultType.MatchByCapital;
						}
					}
					else
					{
						searchByCapitalLetters.Save();
						searchByCapitalLetters.ResetCurrent();
						searchCapitalLetters = false;
					}
				}
					
				if (searchAnyEntry)
				{
					// Recovers through fallback links on every mismatch and stops being called
					// once it has matched fully.
					if (ProcessCharacter(entrySearchLower, nameCharacters, i, false, state => true))
					{
						resultType |= ResultType.EntryMatchLowerFirst;
						searchAnyEntry = false;
					}
				}
				// Tells the next CharacterInfo whether it begins a new word.
				isNextItemStart = currentChar.IsUnderscore || currentChar.IsSpace;
			}

			// Capital-first entry results take precedence, and lower-first results are used only
			// when no capital-first entry match was found. isWholeEntry holds only when the
			// pattern and the name have the same length.
			resultMatch.MatchType = MatchType.None;
			if ((resultType & ResultType.EntryMatchCapitalFirst) != 0)
				resultMatch.MatchType |= GetMiddleEntryMatchType(entrySearchCapital, name, patternLength == nameLength, true, MatchType.MiddleEntryCapitalFirst);
			else if ((resultType & ResultType.EntryMatchLowerFirst) != 0)
				resultMatch.MatchType |= GetMiddleEntryMatchType(entrySearchLower, name, patternLength == nameLength, true, MatchType.MiddleEntryLowerFirst);

			if ((resultType & ResultType.MatchByFirstLetters) != 0)
				resultMatch.MatchType |= searchByFirstSymbols.CurrentMatchType | MatchType.FirstLetters;
			if ((resultType & ResultType.MatchByCapital) != 0)
				resultMatch.MatchType |= searchByCapitalLetters.CurrentMatchType | MatchType.CapitalLetters;
			// The partial-match fallback runs only when no full match of any kind was found and
			// the option allows it.
			if (resultMatch.MatchType == MatchType.None && options.HasFlag(FilterOptions.PartialEntry))
				resultMatch = DetectPartialMatch(entrySearchCapital, searchByFirstSymbols, searchByCapitalLetters, entrySearchLower, name);
			
			return resultMatch;
		}

		FilterMatchResult DetectPartialMatch(PositionalMatchTracker searchCapital, PriorityMatchTracker searchByFirstSymbols, BestMatchTracker searchByCapitalLetters, PositionalMatchTracker searchLower, string name)
		{
			FilterMatchResult result = new FilterMatchResult(MatchType.None, -1);

			// The winning count is the largest of all current and saved counts across the four
			// trackers.
			int matchItemsCount = Max(searchCapital.CurrentMatchCount, searchCapital.GetBestMatchCount(), searchByFirstSymbols.CurrentMatchCount, searchByFirstSymbols.GetBestMatchCount(), searchByCapitalLetters.CurrentMatchCount, searchByCapitalLetters.GetBestMatchCount(), searchLower.CurrentMatchCount, searchLower.GetBestMatchCount());
			if (matchItemsCount > 0)
			{
				// Only the capital-first tracker sets this limit. Initials and letter-sequence
				// results are added only if their last matched index comes before it. If the
				// lower-first result wins, the limit stays at MaxValue.
				int lastMatchPosition = int.MaxValue;
				if (searchCapital.GetBestMatchCount() == matchItemsCount)
				{
					result.MatchType |= GetMiddleEntryMatchType(searchCapital, name, false, false, MatchType.MiddleEntryCapitalFirst);
					lastMatchPosition = searchCapital.GetBestPriority();
				}
				else if (searchCapital.CurrentMatchCount == matchItemsCount)
				{
					result.MatchType |= GetMiddleEntryMatchType(searchCapital, name, false, true, MatchType.MiddleEntryCapitalFirst);
					lastMatchPosition = searchCapital.CurrentPriority;
				}
				else if (searchLower.GetBestMatchCount() == matchItemsCount)
					result.MatchType |= GetMiddleEntryMatchType(searchLower, name, false, false, MatchType.MiddleEntryLowerFirst);
				else if (searchLower.CurrentMatchCount == matchItemsCount)
					result.MatchType |= GetMiddleEntryMatchType(searchLower, name, false, true, MatchType.MiddleEntryLowerFirst);

				if (searchByFirstSymbols.GetBestMatchCount() == matchItemsCount && searchByFirstSymbols.GetBestPriority() < lastMatchPosition)
					result.MatchType |= searchByFirstSymbols.GetBestMatchType() | MatchType.FirstLetters;
				else if (searchByFirstSymbols.CurrentMatchCount == matchItemsCount && searchByFirstSymbols.CurrentPriority < lastMatchPosition)
					result.MatchType |= searchByFirstSymbols.CurrentMatchType | MatchType.FirstLetters;

				if (searchByCapitalLetters.GetBestMatchCount() == matchItemsCount && searchByCapitalLetters.GetBestPriority() < lastMatchPosition)
					result.MatchType |= searchByCapitalLetters.GetBestMatchType() | MatchType.CapitalLetters;
				else if (searchByCapitalLetters.CurrentMatchCount == matchItemsCount && searchByCapitalLetters.CurrentPriority < lastMatchPosition)
					result.MatchType |= searchByCapitalLetters.CurrentMatchType | MatchType.CapitalLetters;

				// The same count is reported whichever tracker supplied it.
				result.MatchedLettersCount = matchItemsCount;
			}
			
			if (result.MatchType != MatchType.None)
				result.MatchType |= MatchType.PartialMatch;

			return result;
		}

		/// <summary>
		/// Picks the largest value through PowerCollections' Algorithms.Maximum.
		/// </summary>
		int Max(params int[] items)
		{
			return Algorithms.Maximum(items);
		}

		/// <summary>
		/// isPartialMatch picks the tracker's current attempt when true and its saved best attempt
		/// when false.
		/// </summary>
		MatchType GetMiddleEntryMatchType(PositionalMatchTracker searchState, string name, bool isWholeEntry, bool isPartialMatch, MatchType matchType)
		{
			int queuePos, count;
			MatchType lastMatchInfo;
			if (isPartialMatch)
			{
				queuePos = searchState.CurrentPosition;
				count = searchState.CurrentMatchCount;
				lastMatchInfo = searchState.CurrentMatchType;
			}
			else
			{
				queuePos = searchState.GetBestPosition();
				count = searchState.GetBestMatchCount();
				lastMatchInfo = searchState.GetBestMatchType();
			}
			int startIndex = searchState.MatchPositions[queuePos];
			int endIndex = searchState.MatchPositions[queuePos + count - 1];

			// A match at index 0 is a start match: StartEntry when it covers the whole name,
			// otherwise MatchEntryStart.
			if (startIndex == 0)
				lastMatchInfo |= isWholeEntry ? MatchType.StartEntry : MatchType.MatchEntryStart;
			else
				lastMatchInfo |= matchType;

			// Gaps between the first and last matched indexes mean separators were skipped. For
			// example, positions 0 and 2 for two items give 2 - 0 ≠ 1.
			if (endIndex - startIndex != (count - 1))
				lastMatchInfo |= MatchType.ContainsIgnoredSymbols;

			return lastMatchInfo;
		}

		/// <summary>
		/// Builds the fallback link for each item by following earlier links until a prefix ends
		/// with the previous character. Pattern "aab" gives item 1 the parent of item 0 and
		/// OriginalIndex 0. Item 2 gets parent 1, which ends the repeat run.
		/// </summary>
		void Compile(string pattern)
		{
			patternItems = new CaseInsensitiveChar[string.IsNullOrEmpty(pattern) ? 0 : pattern.Length];
			if (patternItems.Length == 0)
				return;

			patternItems[0] = new CaseInsensitiveChar(pattern[0], -1);
			int startState = -1;
			bool repeatCaptureNext = true;
			
			for (int i = 1; i < pattern.Length; i++)
			{
				while (startState >= 0 && patternItems[i-1].UpperChar != patternItems[startState].UpperChar)
					startState = patternItems[startState].ParentState;
					
				startState++;
				CaseInsensitiveChar entryInfo = new CaseInsensitiveChar(pattern[i], -1);
				CaseInsensitiveChar startItem = patternItems[startState];
				// An item equal to its fallback target inherits that target's link, so a fallback
				// does not retry the same character twice.
				if (entryInfo.UpperChar == startItem.UpperChar)
					entryInfo.ParentState = startItem.ParentState;
				else
					entryInfo.ParentState = startState;
					
				// OriginalIndex is set only while the pattern's leading characters repeat. The
				// first differing character turns it off for good.
				if (repeatCaptureNext && entryInfo.UpperChar == patternItems[i-1].UpperChar)
					entryInfo.OriginalIndex = i - 1;
				else
					repeatCaptureNext = false;
					
				patternItems[i] = entryInfo;
			}
		}
	}
}
