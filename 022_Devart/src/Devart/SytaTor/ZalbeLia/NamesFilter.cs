/*
 * Scores how a filter string matches one part of an item's name. Setting Text builds a
 * per-character table for the filter, with fallback links computed much like a Knuth–Morris–Pratt
 * prefix table. GetMatchType then feeds the part's characters one at a time to a fresh Matcher.
 * The Matcher runs four strategies side by side: capital-first entry, lower-first entry, first
 * letters and capitals. GetResult combines their flags, or reports a partial match instead. Text
 * must be set before GetMatchType is called.
 */
using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using oG1w;

namespace Devart.SytaTor.ZalbeLia
{
	public class NamesFilter
	{
		/// <summary>
		/// Holds the match state for one GetMatchType call; each match* flag says whether a
		/// strategy is still live and is cleared when that strategy completes or gives up, and
		/// resultType gathers the flags of the strategies that completed.
		/// </summary>
		private class Matcher
		{
			private bool matchCapitalFirst;

			private bool matchCapitals;

			private bool matchFirstLetters;

			private bool matchLowerFirst;

			private readonly EDRt capitalFirstState;

			private readonly EDRt lowerFirstState;

			private readonly TDrl firstLettersState;

			private readonly NDRS capitalsState;

			private ResultType resultType;

			private readonly FilterOptions filterOptions;

			private readonly bDRZ[] filterChars;

			public Matcher(FilterOptions options, int partLength, bDRZ[] filterCharInfo)
			{
				matchCapitalFirst = (options & FilterOptions.MatchFirstLetterCase) != 0;
				matchCapitals = (options & FilterOptions.MatchCapital) != 0;
				// First-letter matching runs only when MatchCapital is set.
				matchFirstLetters = matchCapitals;
				// Lower-first entry matching needs every FullEntry bit, not just one of them.
				matchLowerFirst = (options & FilterOptions.FullEntry) == FilterOptions.FullEntry;
				firstLettersState = new TDrl();
				capitalsState = new NDRS();
				// Both entry states start out expecting the first filter character, so
				// filterCharInfo must not be empty; GetMatchType returns before reaching this when
				// the filter is empty.
				capitalFirstState = new EDRt(partLength, filterCharInfo[0]);
				lowerFirstState = new EDRt(partLength, filterCharInfo[0]);
				resultType = ResultType.MatchNotFound;
				filterOptions = options;
				filterChars = filterCharInfo;
			}

			/// <summary>
			/// Returns false only when a capital-first entry has matched the whole filter, which
			/// tells GetMatchType to stop scanning.
			/// </summary>
			public bool ProcessCapitalFirst(OG67[] tested, OG67 c)
			{
				bool isFullEntry = (filterOptions & FilterOptions.FullEntry) == FilterOptions.FullEntry;
				// Without FullEntry the predicate resets the state and drops this strategy at the
				// first non-ignored symbol that fails the expected filter character, even before
				// anything has matched; with FullEntry it returns true and ProcessEntry slides the
				// match forward instead.
				if (matchCapitalFirst && ProcessEntry(capitalFirstState, tested, c, capitalFirst: true, (EDRt currentState) =>
				{
					if (isFullEntry)
					{
						return true;
					}
					currentState.bDu2();
					currentState.xDRb();
					matchCapitalFirst = false;
					return false;
				}))
				{
					resultType |= ResultType.EntryMatchCapitalFirst;
					return false;
				}
				return true;
			}

			/// <summary>
			/// Checks each symbol that starts a word (position 0, or the symbol after an aG6f or
			/// vG6c symbol) against the filter in order; the first such symbol that fails abandons
			/// the strategy. Returns false to stop scanning only when the whole filter has matched
			/// and capital-first matching is no longer live.
			/// </summary>
			public bool ProcessFirstLetters(OG67 c, int maxResultLength, int filterLength)
			{
				if (matchCapitals || matchFirstLetters)
				{
					if (matchFirstLetters)
					{
						if (c.aG6f || c.vG6c)
						{
							firstLettersState.lDr4 = true;
							// nDro counts such symbols only while they run unbroken from position
							// 0, plus one at the last position: with them at positions 0, 1 and 4
							// of a five-symbol part, nDro reaches 3.
							if (c.XG6A - firstLettersState.nDro == 0 || c.XG6A == maxResultLength - 1)
							{
								firstLettersState.nDro++;
							}
						}
						else if (c.XG6A == 0 || firstLettersState.lDr4)
						{
							firstLettersState.lDr4 = false;
							bDRZ filterChar = filterChars[firstLettersState.mDR1];
							if (filterChar.iDRI(c.oG65))
							{
								firstLettersState.mDR1++;
								// gDR5 keeps the position of the last matched symbol, which
								// GetPartialResult compares against capital-first progress.
								firstLettersState.gDR5 = c.XG6A;
								if (firstLettersState.mDR1 == filterLength)
								{
									matchFirstLetters = false;
									resultType |= ResultType.MatchByFirstLetters;
									if (!matchCapitalFirst)
									{
										return false;
									}
								}
							}
							else
							{
								firstLettersState.bDu2();
								firstLettersState.xDRb();
								matchFirstLetters = false;
							}
						}
					}
				}
				return true;
			}

			/// <summary>
			/// Works like capital-first entry matching, except the first matched symbol must fail
			/// XG6K() and the predicate always allows sliding; a full match sets the flag but does
			/// not stop the scan.
			/// </summary>
			public void ProcessLowerFirst(OG67[] tested, OG67 c)
			{
				if (matchLowerFirst)
				{
					bool flag = ProcessEntry(lowerFirstState, tested, c, capitalFirst: false, (EDRt currentState) => true);
					if (flag)
					{
						resultType |= ResultType.EntryMatchLowerFirst;
						matchLowerFirst = false;
					}
				}
			}

			/// <summary>
			/// Only nG61 symbols take part and other symbols are skipped; each nG61 symbol must
			/// match the next filter character in order, and the first one that doesn't ends this
			/// strategy.
			/// </summary>
			public void ProcessCapitals(OG67 c, int filterLength)
			{
				if (matchCapitals && c.nG61)
				{
					bDRZ filterChar = filterChars[capitalsState.mDR1];
					if (filterChar.iDRI(c.oG65))
					{
						capitalsState.mDR1++;
						capitalsState.gDR5 = c.XG6A;
						if (capitalsState.mDR1 == filterLength)
						{
							matchCapitals = false;
							resultType |= ResultType.MatchByCapital;
						}
					}
					else
					{
						capitalsState.bDu2();
						capitalsState.xDRb();
						matchCapitals = false;
					}
				}
			}

			/// <summary>
			/// Capital-first takes precedence over lower-first, so the two are never both reported;
			/// first-letter and capital flags are OR'd on top. The match is full when the part and
			/// filter lengths are equal: a 3-letter filter matched from position 0 of a 3-letter
			/// part gives FullEntry rather than StartEntry.
			/// </summary>
			public FilterMatchResult GetResult(FilterMatchResult result, int maxResultLength, int filterLength)
			{
				result.MatchType = MatchType.None;
				if ((resultType & ResultType.EntryMatchCapitalFirst) != 0)
				{
					result.MatchType |= GetCoverageType(capitalFirstState, maxResultLength == filterLength, isLongestCoverage: true, MatchType.MiddleEntryCapitalFirst);
				}
				else if ((resultType & ResultType.EntryMatchLowerFirst) != 0)
				{
					result.MatchType |= GetCoverageType(lowerFirstState, maxResultLength == filterLength, isLongestCoverage: true, MatchType.MiddleEntryLowerFirst);
				}
				if ((resultType & ResultType.MatchByFirstLetters) != 0)
				{
					result.MatchType |= (firstLettersState.UDRj | MatchType.FirstLetters);
				}
				if ((resultType & ResultType.MatchByCapital) != 0)
				{
					result.MatchType |= (capitalsState.UDRj | MatchType.CapitalLetters);
				}
				// The partial result replaces the incoming result object entirely.
				if (result.MatchType == MatchType.None && (filterOptions & FilterOptions.ContinueNonSequencialSearch) != 0)
				{
					result = GetPartialResult();
				}
				return result;
			}

			/// <summary>
			/// Reports the strategies that got furthest, using the highest of every state's mDR1
			/// and YDRX(); that count becomes MatchedLettersCount. An entry state is picked first.
			/// When it is capital-first, its end position (ODRK() or gDR5) caps which first-letter
			/// and capital results may join, since theirs must end strictly earlier. A maxCount of
			/// 0 leaves None with -1.
			/// </summary>
			private FilterMatchResult GetPartialResult()
			{
				FilterMatchResult filterMatchResult = new FilterMatchResult(MatchType.None, -1);
				int maxCount = Maximum(capitalFirstState.mDR1, capitalFirstState.YDRX(), firstLettersState.mDR1, firstLettersState.YDRX(), capitalsState.mDR1, capitalsState.YDRX(), lowerFirstState.mDR1, lowerFirstState.YDRX());
				if (maxCount > 0)
				{
					// int.MaxValue lets first-letter and capital results join freely when no
					// capital-first state was picked.
					int num = int.MaxValue;
					if (capitalFirstState.YDRX() == maxCount)
					{
						filterMatchResult.MatchType |= GetCoverageType(capitalFirstState, isFullMatch: false, isLongestCoverage: false, MatchType.MiddleEntryCapitalFirst);
						num = capitalFirstState.ODRK();
					}
					else if (capitalFirstState.mDR1 == maxCount)
					{
						filterMatchResult.MatchType |= GetCoverageType(capitalFirstState, isFullMatch: false, isLongestCoverage: true, MatchType.MiddleEntryCapitalFirst);
						num = capitalFirstState.gDR5;
					}
					else if (lowerFirstState.YDRX() == maxCount)
					{
						filterMatchResult.MatchType |= GetCoverageType(lowerFirstState, isFullMatch: false, isLongestCoverage: false, MatchType.MiddleEntryLowerFirst);
					}
					else if (lowerFirstState.mDR1 == maxCount)
					{
						filterMatchResult.MatchType |= GetCoverageType(lowerFirstState, isFullMatch: false, isLongestCoverage: true, MatchType.MiddleEntryLowerFirst);
					}
					if (firstLettersState.YDRX() == maxCount && firstLettersState.ODRK() < num)
					{
						filterMatchResult.MatchType |= (firstLettersState.TDRO() | MatchType.FirstLetters);
					}
					else if (firstLettersState.mDR1 == maxCount && firstLettersState.gDR5 < num)
					{
						filterMatchResult.MatchType |= (firstLettersState.UDRj | MatchType.FirstLetters);
					}
					if (capitalsState.YDRX() == maxCount && capitalsState.ODRK() < num)
					{
						filterMatchResult.MatchType |= (capitalsState.TDRO() | MatchType.CapitalLetters);
					}
					else if (capitalsState.mDR1 == maxCount && capitalsState.gDR5 < num)
					{
						filterMatchResult.MatchType |= (capitalsState.UDRj | MatchType.CapitalLetters);
					}
					filterMatchResult.MatchedLettersCount = maxCount;
				}
				if (filterMatchResult.MatchType != MatchType.None)
				{
					filterMatchResult.MatchType |= MatchType.PartialMatch;
				}
				return filterMatchResult;
			}

			/// <summary>
			/// Advances one entry state by symbol c and returns true once all filter characters
			/// have matched. jDRP logs the positions of accepted and non-ignored symbols, yDRv is
			/// the jDRP slot where the current run starts, mDR1 is the count matched and QDRz is
			/// the filter character expected next.
			/// </summary>
			private bool ProcessEntry(EDRt state, OG67[] tested, OG67 c, bool capitalFirst, Predicate<EDRt> currentStateAdditionalCheck)
			{
				if (state.QDRz.iDRI(c.oG65))
				{
					bool flag = state.mDR1 == 0;
					// XG6K() is checked only on the first character of a run: it must hold for
					// capital-first and must not hold for lower-first.
					if (!flag || (capitalFirst ? c.XG6K() : (!c.XG6K())))
					{
						if (flag)
						{
							state.yDRv = state.PDR6;
						}
						state.jDRP[state.PDR6++] = c.XG6A;
						state.gDR5 = c.XG6A;
						if (++state.mDR1 < filterChars.Length)
						{
							state.QDRz = filterChars[state.mDR1];
						}
						if (state.mDR1 == filterChars.Length)
						{
							return true;
						}
					}
				}
				else if (!IsIgnoredSymbol(c))
				{
					state.jDRP[state.PDR6++] = c.XG6A;
					// The predicate is evaluated before the mDR1 test, so it runs even when
					// nothing has matched yet.
					if (currentStateAdditionalCheck(state) && state.mDR1 > 0)
					{
						// Follows the fallback links to a shorter filter prefix that can end at c,
						// whose run then starts at slot yDRv + mDR1 - num. For example, with 3
						// matched and num 1, the new run is the last matched symbol plus c. That
						// start symbol must still meet the XG6K() rule; otherwise gDRi gives the
						// next candidate.
						int num = state.QDRz.yDRW;
						int num2 = state.yDRv;
						while (num >= 0)
						{
							bDRZ filterChar = filterChars[num];
							if (!filterChar.iDRI(c.oG65))
							{
								num = filterChar.yDRW;
								continue;
							}
							num2 = state.yDRv + (state.mDR1 - num);
							int index = state.jDRP[num2];
							OG67 previous = tested[index];
							if (capitalFirst ? previous.XG6K() : (!previous.XG6K()))
							{
								break;
							}
							num = filterChar.gDRi;
						}
						state.bDu2();
						// A num of -1 becomes 0: nothing carries over, and yDRv waits for the next
						// first character to set it.
						if (++num != 0)
						{
							state.yDRv = num2;
						}
						state.mDR1 = num;
						state.QDRz = filterChars[num];
					}
				}
				return false;
			}

			private int Maximum(params int[] items)
			{
				return Wintellect.PowerCollections.Algorithms.Maximum(items);
			}

			/// <summary>
			/// isLongestCoverage reads the current run (yDRv, mDR1, UDRj); otherwise it uses the
			/// state's XDRx(), YDRX() and TDRO(). A run starting at position 0 is a start or full
			/// entry; any other run gets the caller's middle-entry type.
			/// </summary>
			private MatchType GetCoverageType(EDRt state, bool isFullMatch, bool isLongestCoverage, MatchType coverageType)
			{
				int index;
				int num;
				MatchType matchType;
				if (isLongestCoverage)
				{
					index = state.yDRv;
					num = state.mDR1;
					matchType = state.UDRj;
				}
				else
				{
					index = state.XDRx();
					num = state.YDRX();
					matchType = state.TDRO();
				}
				int first = state.jDRP[index];
				int last = state.jDRP[index + num - 1];
				if (first == 0)
				{
					matchType |= ((!isFullMatch) ? MatchType.StartEntry : MatchType.FullEntry);
				}
				else
				{
					matchType |= coverageType;
				}
				// A gap means ignored symbols were skipped: positions 0, 2 and 3 for 3 letters
				// give 3 against 2, so the flag is set.
				if (last - first != num - 1)
				{
					matchType |= MatchType.ContainsIgnoredSymbols;
				}
				return matchType;
			}

			/// <summary>
			/// Ignored symbols neither advance nor break an entry match and are not logged in jDRP.
			/// </summary>
			private bool IsIgnoredSymbol(OG67 c)
			{
				if (c.vG6c && (filterOptions & FilterOptions.Navigation) != 0)
				{
					return true;
				}
				if (c.aG6f && (filterOptions & FilterOptions.Structure) != 0)
				{
					return true;
				}
				return false;
			}
		}

		public const char Space = ' ';

		public const char Underline = '_';

		private readonly Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup optionGroup;

		private string text;

		private bDRZ[] filterChars;

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				SetFilterText(value);
			}
		}

		/// <summary>
		/// The option group is read again on every GetFilterOptions call, so option changes apply
		/// to the next match.
		/// </summary>
		public NamesFilter()
		{
			optionGroup = (Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup)Devart.Shell.ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
		}

		/// <summary>
		/// Returns StartEntry with -1 at once for an empty filter. For items whose pGtV() returns
		/// dGti.qGt4, the first and last characters are left out, so a 5-character part is scanned
		/// over indices 1 to 3.
		/// </summary>
		public FilterMatchResult GetMatchType(Devart.SytaTor.IFilterableItem item, int partIndex)
		{
			FilterMatchResult result = new FilterMatchResult(MatchType.StartEntry, -1);
			int num = filterChars.Length;
			if (num == 0)
			{
				return result;
			}
			string text = item.FilterParts[partIndex];
			uGtB typedItem = item as uGtB;
			bool flag = typedItem != null && typedItem.pGtV() == dGti.qGt4;
			int num2 = (flag ? (text.Length - 2) : text.Length);
			int num3 = (flag ? 1 : 0);
			// Each symbol is told whether the previous one was aG6f or vG6c; the first symbol gets
			// false.
			bool isNavigationSymbol = false;
			Matcher matcher = new Matcher(GetFilterOptions(item), num2, filterChars);
			OG67[] array = new OG67[num2];
			for (int i = 0; i < num2; i++)
			{
				OG67 symbol = new OG67(text[i + num3], i, isNavigationSymbol);
				array[i] = symbol;
				// Because of short-circuiting, once capital-first ends the scan, first letters are
				// not run for that symbol; neither capitals nor lower-first run for the symbol
				// that ends the scan.
				if (matcher.ProcessCapitalFirst(array, symbol) && matcher.ProcessFirstLetters(symbol, num2, num))
				{
					matcher.ProcessCapitals(symbol, num);
					matcher.ProcessLowerFirst(array, symbol);
					isNavigationSymbol = symbol.aG6f || symbol.vG6c;
					continue;
				}
				break;
			}
			return matcher.GetResult(result, num, num2);
		}

		/// <summary>
		/// Each yDRW is the index to fall back to when matching fails at that character, with -1
		/// meaning start over; a fallback to an equal character takes that character's own link
		/// instead. gDRi is set to i - 1 only along the leading run of equal characters. For uDRE
		/// values a, a, b, the links come out -1, -1, 1, and gDRi is set only on index 1, to 0.
		/// </summary>
		private void SetFilterText(string arg)
		{
			text = arg;
			// Null and empty text both give an empty array, which makes GetMatchType return
			// StartEntry for every item.
			filterChars = new bDRZ[(!string.IsNullOrEmpty(arg)) ? arg.Length : 0];
			if (filterChars.Length == 0)
			{
				return;
			}
			filterChars[0] = new bDRZ(arg[0], -1);
			int num = -1;
			bool flag = true;
			for (int i = 1; i < arg.Length; i++)
			{
				// Walks num back through the links until the character before i equals
				// filterChars[num]; num then grows by one to give the candidate fallback for i.
				for (; num >= 0; num = filterChars[num].yDRW)
				{
					if (filterChars[i - 1].uDRE == filterChars[num].uDRE)
					{
						break;
					}
				}
				bDRZ current = new bDRZ(arg[i], -1);
				bDRZ candidate = filterChars[++num];
				if (current.uDRE == candidate.uDRE)
				{
					current.yDRW = candidate.yDRW;
				}
				else
				{
					current.yDRW = num;
				}
				if (flag && current.uDRE == filterChars[i - 1].uDRE)
				{
					current.gDRi = i - 1;
				}
				else
				{
					flag = false;
				}
				filterChars[i] = current;
			}
		}

		/// <summary>
		/// Items that are not code items get MatchFirstLetterCase plus only the MatchCapital and
		/// ContinueNonSequencialSearch bits of the saved options; code items get the saved options
		/// unchanged.
		/// </summary>
		protected virtual Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions GetFilterOptions(Devart.SytaTor.IFilterableItem item)
		{
			if (!item.IsCodeItem)
			{
				return Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions.MatchFirstLetterCase | (optionGroup.FilterOptions & Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions.MatchCapital) | (optionGroup.FilterOptions & Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions.ContinueNonSequencialSearch);
			}
			return optionGroup.FilterOptions;
		}
	}
}
