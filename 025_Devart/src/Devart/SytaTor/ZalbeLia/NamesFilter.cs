using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
    public class NamesFilter
    {
        public const char Space = ' ';
        public const char Underline = '_';

        FilterOptions options;
        LetterInfo[] filterInfo;

        public NamesFilter(string filterText, FilterOptions options)
        {
            this.options = options;
            SetFilter(filterText);
        }

        bool IsIgnoredChar(NameCharacter charInfo)
        {
            // Spaces and underlines are skipped only when the matching option bit is set; every
            // other character can break a match.
            return charInfo.IsSpace && (options & FilterOptions.IgnoreWhiteSpaces) != 0 ||
                   charInfo.IsUnderline && (options & FilterOptions.IgnoreUnderlines) != 0;
        }

        /// <summary>
        /// Advances one entry search by one name character and returns true only when every filter
        /// letter has been matched.
        /// </summary>
        bool CheckEntry(SearchEntryState searchState, NameCharacter[] nameInfo, int index, bool startLetterSearch, Predicate<SearchEntryState> ProcessBadCharacter)
        {
            NameCharacter charInfo = nameInfo[index];

            if (searchState.CurrentFilterLetter.IsEqual(charInfo.Character))
            {
                bool firstCharacter = searchState.CurrentMatchCount == 0;
                // The first filter letter must sit on a start character for a start search and on
                // a non-start character otherwise; later letters may be anywhere.
                bool checkNextLetters = !firstCharacter || (startLetterSearch ? charInfo.IsStartChar : !charInfo.IsStartChar);

                if (checkNextLetters)
                {
                    if (firstCharacter)
                    {
                        searchState.CurrentStartIndex = searchState.ValidCharactesCount;
                    }

                    // CharacterIndexes records every considered name position, matched or not, so
                    // start and count later read back a contiguous slice.
                    searchState.CharacterIndexes[searchState.ValidCharactesCount++] = index;
                    searchState.CurrentLastSymbol = index;

                    if (++searchState.CurrentMatchCount < filterInfo.Length)
                    {
                        searchState.CurrentFilterLetter = filterInfo[searchState.CurrentMatchCount];
                    }

                    if (searchState.CurrentMatchCount == filterInfo.Length)
                    {
                        return true;
                    }
                }
            }
            else if (!IsIgnoredChar(charInfo))
            {
                // A mismatch is still recorded so the slice used for backtracking keeps its
                // positions in step with CurrentMatchCount.
                searchState.CharacterIndexes[searchState.ValidCharactesCount++] = index;

                // The callback decides whether a mismatch ends the search; with no letters matched
                // yet there is nothing to backtrack to.
                if (!ProcessBadCharacter(searchState) || searchState.CurrentMatchCount == 0)
                    return false;

                int prevLetterIndex = searchState.CurrentFilterLetter.NextIndex;
                int newStartIndex = searchState.CurrentStartIndex;

                // search the reasons why string should not match
                while (prevLetterIndex >= 0)
                {
                    LetterInfo prevFilterLetter = filterInfo[prevLetterIndex];

                    if (!prevFilterLetter.IsEqual(charInfo.Character))
                    {
                        prevLetterIndex = prevFilterLetter.NextIndex;
                        continue;
                    }

                    // Moves the match start forward so that the letters kept after backtracking
                    // are the last ones matched before this character.
                    newStartIndex = searchState.CurrentStartIndex + (searchState.CurrentMatchCount - prevLetterIndex);
                    int charIndex = searchState.CharacterIndexes[newStartIndex];
                    NameCharacter prevNameChar = nameInfo[charIndex];

                    // exclude cases like "name: catWhiteCat, filter: tw", because 'w' is in map twice and we should find only second
                    if (startLetterSearch ? prevNameChar.IsStartChar : !prevNameChar.IsStartChar)
                    {
                        // suitable previous letter is found
                        break;
                    }

                    // incomplete result found, try to find something better
                    prevLetterIndex = prevFilterLetter.SameLetterIndex;
                }

                // The match so far is saved as a partial result before the state is rewound.
                searchState.Save();

                // Incrementing turns the found index into the new match count; -1 becomes 0, which
                // restarts from the first filter letter and keeps the old start.
                if (++prevLetterIndex != 0)
                    searchState.CurrentStartIndex = newStartIndex;
                searchState.CurrentMatchCount = prevLetterIndex;
                searchState.CurrentFilterLetter = filterInfo[prevLetterIndex];
            }

            return false;
        }

        /// <summary>
        /// Gets the type of the match.
        /// </summary>
        /// <param name="name">The name to match.</param>
        public FilterMatchResult GetMatchType(string name)
        {
            // An empty filter matches every name as a start entry.
            FilterMatchResult matchResult = new FilterMatchResult(MatchType.StartEntry, -1);
            int filterLength = filterInfo.Length;

            if (filterLength == 0)
                return matchResult;

            int nameLength = name.Length;
            bool searchEntry = (options & FilterOptions.StartEntry) != 0;
            bool searchAny = ((options & FilterOptions.AnyEntry) == FilterOptions.AnyEntry);
            bool needCapitalLetterSearch = ((options & FilterOptions.CapitalLetters) != 0);
            // First-letter search runs only together with the capital-letter option.
            bool searchFirstLetters = needCapitalLetterSearch;
            bool needAnyEntrySearch = searchAny;

            var entryFirstState = new SearchEntryState(nameLength, filterInfo[0]);
            var firstLettersState = new FirstLetterState();
            var capitalState = new SearchState();
            var middleState = new SearchEntryState(nameLength, filterInfo[0]);
            ResultType resultType = ResultType.MatchNotFound;

            bool prevDelimiter = false;
            NameCharacter[] nameChars = new NameCharacter[nameLength];

            // Without AnyEntry, the first mismatch saves the partial start match, clears the state
            // and turns the start search off for the rest of the name.
            var partialMatchLimiter = new Predicate<SearchEntryState>(searchState =>
                {
                    if (searchAny)
                    {
                        return true;
                    }

                    searchState.Save();
                    searchState.Clear();
                    searchEntry = false;

                    return false;
                });

            for (int nameInd = 0; nameInd < nameLength; nameInd++)
            {
                var nameChar = new NameCharacter(name[nameInd], nameInd, prevDelimiter);
                nameChars[nameInd] = nameChar;

                // A full start-entry match stops the scan at once, so searches later in the loop
                // do not look at the rest of the name.
                if (searchEntry && CheckEntry(entryFirstState, nameChars, nameInd, true, partialMatchLimiter))
                {
                    // compute the start entry with matched case
                    resultType |= ResultType.EntryMatchCapitalFirst;
                    break;
                }

                if (needCapitalLetterSearch || searchFirstLetters)
                {
                    if (searchFirstLetters)
                    {
                        if (nameChar.IsUnderline || nameChar.IsSpace)
                        {
                            firstLettersState.PrevIsDelimiter = true;

                            // A delimiter counts as inside the name only when it is neither in the
                            // leading run nor the last character; such a name loses capital and
                            // first-letter matching.
                            if ((nameInd - firstLettersState.StartDelimitersCount) > 0 && nameInd < nameLength - 1)
                            {
                                // a delimiter inside the name: such a name is not matched by its capital letters
                                needCapitalLetterSearch = false;
                                capitalState.Clear(true);
                                resultType &= ~ResultType.MatchByCapital;
                            }
                            else
                            {
                                // move to next character, because space is ignored in the beginning of the string
                                firstLettersState.StartDelimitersCount++;
                            }
                        }
                        else if (nameInd == 0 || firstLettersState.PrevIsDelimiter)
                        {
                            firstLettersState.PrevIsDelimiter = false;

                            // The current match count selects the next filter letter; it stays
                            // below the filter length because the search turns off once it is
                            // reached.
                            LetterInfo firstLettersFilterChar = filterInfo[firstLettersState.CurrentMatchCount];

                            // we may pass the item if it is not a first letter
                            if (firstLettersFilterChar.IsEqual(nameChar.Character))
                            {
                                firstLettersState.CurrentMatchCount++;
                                firstLettersState.CurrentLastSymbol = nameInd;

                                if (firstLettersState.CurrentMatchCount == filterLength)
                                {
                                    // compute the first letters match
                                    searchFirstLetters = false;
                                    resultType |= ResultType.MatchByFirstLetters;

                                    // With the start search already off, nothing more can be
                                    // found, so the scan ends.
                                    if (!searchEntry)
                                        break;
                                }
                            }
                            else
                            {
                                firstLettersState.Save();
                                firstLettersState.Clear();
                                searchFirstLetters = false;
                            }
                        }
                    }
                }

                // Only upper-case characters take part, so "tw" is looked up among the capitals of
                // a name.
                if (needCapitalLetterSearch && nameChar.IsUpperChar)
                {
                    LetterInfo letter = filterInfo[capitalState.CurrentMatchCount];

                    if (letter.IsEqual(nameChar.Character))
                    {
                        capitalState.CurrentMatchCount++;
                        capitalState.CurrentLastSymbol = nameInd;

                        if (capitalState.CurrentMatchCount == filterLength)
                        {
                            // compute the capital letter match
                            needCapitalLetterSearch = false;
                            resultType |= ResultType.MatchByCapital;
                        }
                    }
                    else
                    {
                        capitalState.Save();
                        capitalState.Clear();
                        needCapitalLetterSearch = false;
                    }
                }

                if (needAnyEntrySearch)
                {
                    // The any-entry search never gives up on a mismatch because its callback
                    // always returns true.
                    if (CheckEntry(middleState, nameChars, nameInd, false, currentState => true))
                    {
                        // compute any entry search
                        resultType |= ResultType.EntryMatchLowerFirst;
                        needAnyEntrySearch = false;
                    }
                }

                prevDelimiter = nameChar.IsUnderline || nameChar.IsSpace;
            }

            // The StartEntry default above now applies only to the empty filter; from here the
            // flags are built from what was found.
            matchResult.MatchType = MatchType.None;

            // break depends on search options: [leading search] + [additional searches]
            // leading  searches - break if no entries are found
            // additional searches - never break

            if ((resultType & ResultType.EntryMatchCapitalFirst) != 0)
            {
                // leading search is enabled => process full entry match
                matchResult.MatchType |= GetEntryMatchType(entryFirstState, name, filterLength == nameLength, true, MatchType.MiddleEntryCapitalFirst);
            }
            else if ((resultType & ResultType.EntryMatchLowerFirst) != 0)
            {
                matchResult.MatchType |= GetEntryMatchType(middleState, name, filterLength == nameLength, true, MatchType.MiddleEntryLowerFirst);
            }

            if ((resultType & ResultType.MatchByFirstLetters) != 0)
            {
                matchResult.MatchType |= firstLettersState.CurrentMatchType | MatchType.FirstLetters;
            }

            if ((resultType & ResultType.MatchByCapital) != 0)
            {
                matchResult.MatchType |= capitalState.CurrentMatchType | MatchType.CapitalLetters;
            }

            // Partial matches are tried only when nothing matched fully and the PartialEntry
            // option is on.
            if (matchResult.MatchType == MatchType.None && (options & FilterOptions.PartialEntry) != 0)
            {
                matchResult = MergePartialMatches(entryFirstState, firstLettersState, capitalState, middleState, name);
            }

            return matchResult;
        }

        FilterMatchResult MergePartialMatches(SearchEntryState entryState, FirstLetterState firstLettersState, SearchState capitalState, SearchEntryState middleState, string name)
        {
            // tried to find full matches
            // if nothing is found, showing items that have complete letter sequence of the given filter
            // for example, given filter "Firstname" could not find "FirstName_xxx" because of BestMatch, but it will find it anyway due to PartialMatch
            // e.g. don't break here

            FilterMatchResult matchResult = new FilterMatchResult(MatchType.None, -1);
            // The best partial result is the largest matched letter count of any search, current
            // or saved.
            int maxMatchedLettersCount = GetMaxItem(
                entryState.CurrentMatchCount,
                entryState.PartialMatchCount,
                firstLettersState.CurrentMatchCount,
                firstLettersState.PartialMatchCount,
                capitalState.CurrentMatchCount,
                capitalState.PartialMatchCount,
                middleState.CurrentMatchCount,
                middleState.PartialMatchCount);

            if (maxMatchedLettersCount > 0)
            {
                int maxIndex = int.MaxValue;

                // Entry results are checked first, and their last matched position bounds which
                // first-letter and capital results may be added.
                if (entryState.PartialMatchCount == maxMatchedLettersCount)
                {
                    matchResult.MatchType |= GetEntryMatchType(entryState, name, false, false, MatchType.MiddleEntryCapitalFirst);
                    maxIndex = entryState.PartialLastSymbol;
                }
                else if (entryState.CurrentMatchCount == maxMatchedLettersCount)
                {
                    matchResult.MatchType |= GetEntryMatchType(entryState, name, false, true, MatchType.MiddleEntryCapitalFirst);
                    maxIndex = entryState.CurrentLastSymbol;
                }
                else if (middleState.PartialMatchCount == maxMatchedLettersCount)
                {
                    matchResult.MatchType |= GetEntryMatchType(middleState, name, false, false, MatchType.MiddleEntryLowerFirst);
                }
                else if (middleState.CurrentMatchCount == maxMatchedLettersCount)
                {
                    matchResult.MatchType |= GetEntryMatchType(middleState, name, false, true, MatchType.MiddleEntryLowerFirst);
                }

                // A letter-based result is added only when it ends before the entry result, or
                // when there is no entry result.
                if (firstLettersState.PartialMatchCount == maxMatchedLettersCount && firstLettersState.PartialLastSymbol < maxIndex)
                {
                    matchResult.MatchType |= firstLettersState.PartialMatchType | MatchType.FirstLetters;
                }
                else if (firstLettersState.CurrentMatchCount == maxMatchedLettersCount && firstLettersState.CurrentLastSymbol < maxIndex)
                {
                    matchResult.MatchType |= firstLettersState.CurrentMatchType | MatchType.FirstLetters;
                }

                if (capitalState.PartialMatchCount == maxMatchedLettersCount && capitalState.PartialLastSymbol < maxIndex)
                {
                    matchResult.MatchType |= capitalState.PartialMatchType | MatchType.CapitalLetters;
                }
                else if (capitalState.CurrentMatchCount == maxMatchedLettersCount && capitalState.CurrentLastSymbol < maxIndex)
                {
                    matchResult.MatchType |= capitalState.CurrentMatchType | MatchType.CapitalLetters;
                }

                matchResult.MatchedLettersCount = maxMatchedLettersCount;
            }

            if (matchResult.MatchType != MatchType.None)
            {
                matchResult.MatchType |= MatchType.PartialMatch;
            }

            return matchResult;
        }

        int GetMaxItem(params int[] items)
        {
            return Wintellect.PowerCollections.Algorithms.Maximum(items);
        }

        MatchType GetEntryMatchType(SearchEntryState entryState, string name, bool isFullMatch, bool useCurrent, MatchType middleEntry)
        {
            int start, count;
            MatchType matchType;

            if (useCurrent)
            {
                start = entryState.CurrentStartIndex;
                count = entryState.CurrentMatchCount;
                matchType = entryState.CurrentMatchType;
            }
            else
            {
                start = entryState.PartialStartIndex;
                count = entryState.PartialMatchCount;
                matchType = entryState.PartialMatchType;
            }

            // The recorded slice runs from start for count entries, so its first and last items
            // give the span of the match in the name.
            int firstIndex = entryState.CharacterIndexes[start];
            int lastIndex = entryState.CharacterIndexes[start + count - 1];

            if (firstIndex == 0)
            {
                matchType |= (isFullMatch ? MatchType.FullMatchLowerFirst : MatchType.StartEntry);
            }
            else
            {
                matchType |= middleEntry;
            }

            // If the span is longer than the number of letters, ignored characters lie inside it,
            // e.g. letters at 0 and 3 for a count of 3.
            if (lastIndex - firstIndex != count - 1)
            {
                matchType |= MatchType.ContainsIgnoredSymbols;
            }

            return matchType;

        }

        void SetFilter(string filter)
        {
            // A null or empty filter leaves an empty array, and GetMatchType then accepts every
            // name.
            filterInfo = new LetterInfo[string.IsNullOrEmpty(filter) ? 0 : filter.Length];

            if (filterInfo.Length == 0)
                return;

            // The first letter has no fallback, marked by -1.
            filterInfo[0] = new LetterInfo(filter[0], -1);

            // loop-carried dependency
            int nextLetterIndex = -1;
            bool sameLetters = true;

            for (int charInd = 1; charInd < filter.Length; charInd++)
            {
                // How does it works.
                // (Prefix lowers the significance of the following symbols)
                // (NamesFilter will try to find maximum matches with smallest prefixes.)

                // Suppose we have a filter "love", that is converted to [L, O, V, E] after "SetFilter" routine, 
                // that will be NextIndex for each item respectively. 
                // Given that information we may use array simulated tree of filter to find matched string:
                // S = [L, o, v, e, z, n]

                // One tree branch corresponds to one search variant.
                // 1. Search letter L in S: [{L}, o, v, e, z, n]. The first letter of the filter was found. 
                //    This falue can be also found by "MatchType.StartEntry" search algorithm.
                //    (Some better solution exist: Suffix Arrays.)
                // 2. Search second letter from left to right matching curret state of S.
                //    [L, o, v, e, z, n] -> [L, o, v, e, z, {n}]. o not found, advence to N.
                // 3. Backtrace to previous search point. n not found, backtrace..
                // 4. Start new search branch with NamesFilter.NextIndex and so on

                // Go to NextIndex which is: NextLetter or Ignore
                while (nextLetterIndex >= 0 && filterInfo[charInd - 1].Uppercase != filterInfo[nextLetterIndex].Uppercase)
                {
                    nextLetterIndex = filterInfo[nextLetterIndex].NextIndex;
                }

                nextLetterIndex += 1;

                LetterInfo newLetter = new LetterInfo(filter[charInd], -1);
                LetterInfo prevLetter = filterInfo[nextLetterIndex];

                // A repeated letter inherits the fallback of its match, so backtracking does not
                // land on the same letter again.
                if (newLetter.Uppercase == prevLetter.Uppercase)
                {
                    newLetter.NextIndex = prevLetter.NextIndex;
                }
                else
                {
                    newLetter.NextIndex = nextLetterIndex;
                }

                // SameLetterIndex is set only while the filter starts with a run of one repeated
                // letter, e.g. for "aab" on the second 'a' only.
                if (sameLetters && newLetter.Uppercase == filterInfo[charInd - 1].Uppercase)
                {
                    newLetter.SameLetterIndex = charInd - 1;
                }
                else
                    sameLetters = false;

                filterInfo[charInd] = newLetter;
            }
        }
    }
}
