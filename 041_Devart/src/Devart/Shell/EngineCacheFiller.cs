/*
 * Indexes the lexems of a text range for comparison. TextCache.Create flattens the lexems of lines
 * [start, end) into IndexMap, one IndexPair per lexem in line-then-position order. It also groups
 * the flat positions of each distinct lexem in LexemMap, and CacheDictionary locates each group.
 * UpdateState later stamps a State's comparison value onto the IndexPairs inside its half-open
 * Index range. StateStorage separately keeps one entry per line, buckets those entries by hash
 * code, and lets FillState copy a TextChangeInfo's state onto its line range; Index, a (line,
 * lexem) pair ordered line first, is the position type shared by these types.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.TextComparer;
namespace Devart.Shell
{
	internal static class EngineCacheFiller
	{
		/// <summary>
		/// Orders by IndexValue, then LexemIndex, so (2,9) &lt; (3,0) and (3,0) &lt; (3,1);
		/// CompareTo, ==, &lt; and &gt; all follow that rule, while + and - act on each part
		/// separately.
		/// </summary>
		internal struct Index : IComparable<Index>
		{
			/// <summary>
			/// Starts as the default value (0, 0).
			/// </summary>
			public static Index Empty;

			/// <summary>
			/// In TextCache this holds the line index into the lexem list, and LexemIndex holds the
			/// lexem's position inside that line.
			/// </summary>
			public int IndexValue;

			public int LexemIndex;

			public Index(int index, int lexemIndex)
			{
				IndexValue = index;
				LexemIndex = lexemIndex;
			}

			public static bool operator <(Index left, Index right)
			{
				if (left.IndexValue < right.IndexValue)
				{
					return true;
				}
				return left.IndexValue == right.IndexValue && left.LexemIndex < right.LexemIndex;
			}

			public static bool operator >(Index left, Index right)
			{
				if (left.IndexValue > right.IndexValue)
				{
					return true;
				}
				return left.IndexValue == right.IndexValue && left.LexemIndex > right.LexemIndex;
			}

			public static bool operator ==(Index left, Index right)
			{
				if (left.IndexValue == right.IndexValue)
				{
					return left.LexemIndex == right.LexemIndex;
				}
				return false;
			}

			public static bool operator !=(Index left, Index right)
			{
				if (left.IndexValue == right.IndexValue)
				{
					return left.LexemIndex != right.LexemIndex;
				}
				return true;
			}

			public static Index operator +(Index left, Index right)
			{
				return new Index(left.IndexValue + right.IndexValue, left.LexemIndex + right.LexemIndex);
			}

			public static Index operator -(Index left, Index right)
			{
				return new Index(left.IndexValue - right.IndexValue, left.LexemIndex - right.LexemIndex);
			}

			public int CompareTo(Index other)
			{
				if (this < other)
				{
					return -1;
				}
				if (this > other)
				{
					return 1;
				}
				return 0;
			}

			public override bool Equals(object obj)
			{
				return this == (Index)obj;
			}

			/// <summary>
			/// XOR of both parts, so swapped values collide: (1, 2) and (2, 1) both hash to 3,
			/// though Equals still tells them apart.
			/// </summary>
			public override int GetHashCode()
			{
				return IndexValue.GetHashCode() ^ LexemIndex.GetHashCode();
			}
		}

		/// <summary>
		/// A comparison value with its Index range on each side; UpdateState treats each start as
		/// inclusive and each end as exclusive.
		/// </summary>
		internal sealed class State
		{
			public ComparisonState Value;

			public Index StartSourceIndex;

			public Index EndSourceIndex;

			public Index StartTargetIndex;

			public Index EndTargetIndex;

			public State(ComparisonState state, Index startSourceIndex, Index endSourceIndex, Index startTargetIndex, Index endTargetIndex)
			{
				Value = state;
				StartSourceIndex = startSourceIndex;
				EndSourceIndex = endSourceIndex;
				StartTargetIndex = startTargetIndex;
				EndTargetIndex = endTargetIndex;
			}
		}

		/// <summary>
		/// Per-line store: Results keeps one entry per input line in input order, so Results[i] is
		/// line i, and HashedResults buckets those same entries by the line's hash code.
		/// </summary>
		internal sealed class StateStorage : IDisposable
		{
			public Dictionary<int, HashNode> HashedResults = new Dictionary<int, HashNode>();

			public List<LexemItemPositionState> Results = new List<LexemItemPositionState>();

			public StateStorage(List<LexemsString> sourceFragment, bool isSource)
			{
				int num = 0;
				foreach (LexemsString lexemText in sourceFragment)
				{
					int hashCode = lexemText.GetHashCode();
					LexemItemPositionState lexemItemPositionState = new LexemItemPositionState(num, hashCode, lexemText);
					Results.Add(lexemItemPositionState);
					HashNode value;
					// Lines with equal hash codes share one HashNode, kept in input order; a
					// shared hash does not by itself prove the lines are equal.
					if (!HashedResults.TryGetValue(hashCode, out value))
					{
						HashedResults[hashCode] = (value = new HashNode());
					}
					value.Indexes.Add(lexemItemPositionState);
					num++;
				}
			}

			public void Dispose()
			{
				HashedResults.Clear();
				Results.Clear();
			}

			/// <summary>
			/// Writes the block's state onto lines [start, end) of the chosen side, leaving the end
			/// line untouched; the range must lie within Results or the indexer throws.
			/// </summary>
			public void FillState(TextChangeInfo textBlock, bool isTarget)
			{
				int num = isTarget ? textBlock.TargetStartLine : textBlock.SourceStartLine;
				int num2 = isTarget ? textBlock.TargetEndLine : textBlock.SourceEndLine;
				for (int i = num; i < num2; i++)
				{
					Results[i].State = textBlock.State;
				}
			}
		}

		/// <summary>
		/// StorageIndex is the line's position in the input list and HashCode caches its hash;
		/// State keeps its default until FillState sets it.
		/// </summary>
		internal sealed class LexemItemPositionState
		{
			public int StorageIndex;

			public int HashCode;

			public LexemsString LexemItems;

			public ComparisonState State;

			public LexemItemPositionState(int index, int hashCode, LexemsString lexemText)
			{
				StorageIndex = index;
				HashCode = hashCode;
				LexemItems = lexemText;
			}
		}

		internal sealed class HashNode
		{
			public List<LexemItemPositionState> Indexes;

			public HashNode()
			{
				Indexes = new List<LexemItemPositionState>();
			}
		}

		internal sealed class TextCache : IDisposable
		{
			/// <summary>
			/// One entry per lexem of the range, in line-then-position order, so each entry's
			/// OriginalIndex equals its array slot.
			/// </summary>
			public IndexPair[] IndexMap;

			/// <summary>
			/// Maps each distinct lexem to its slice of LexemMap.
			/// </summary>
			public Dictionary<LexemItem, LexemItemInfo> CacheDictionary;

			/// <summary>
			/// Flat IndexMap positions grouped by distinct lexem, ascending within each group.
			/// </summary>
			public int[] LexemMap;

			public int StartIndex;

			public int EndIndex;

			private TextCache()
			{
			}

			/// <summary>
			/// Two passes: the first sums the lexem count and collects distinct lexems in
			/// first-seen order; the second rescans the whole range once per distinct lexem, so
			/// cost grows with distinct times total lexems. For lines [a b] and [b], IndexMap is
			/// a(0,0), b(0,1), b(1,0) and LexemMap is [0, 1, 2]; a gets Offset 0 with PairCount 1,
			/// and b gets Offset 1 with PairCount 2.
			/// </summary>
			public static TextCache Create(int start, int end, List<LexemsString> list)
			{
				int num = 0;
				Dictionary<LexemItem, bool> dictionary = new Dictionary<LexemItem, bool>();
				int num2 = 0;
				List<LexemItem> list2 = new List<LexemItem>();
				for (int i = start; i < end; i++)
				{
					LexemsString lexemsString = list[i];
					num += lexemsString.Length;
					for (int j = 0; j < lexemsString.Length; j++)
					{
						LexemItem key = lexemsString[j];
						if (!dictionary.ContainsKey(key))
						{
							dictionary[key] = true;
							list2.Add(key);
							num2++;
						}
					}
				}
				Dictionary<LexemItem, LexemItemInfo> dictionary2 = new Dictionary<LexemItem, LexemItemInfo>();
				int[] array = new int[num];
				IndexPair[] array2 = new IndexPair[num];
				int num3 = 0;
				for (int k = 0; k < num2; k++)
				{
					int num4 = 0;
					LexemItem lexemItem = list2[k];
					LexemItemInfo lexemItemInfo = default(LexemItemInfo);
					lexemItemInfo.Offset = num3;
					lexemItemInfo.PairCount = 0;
					for (int l = start; l < end; l++)
					{
						LexemsString lexemsString2 = list[l];
						for (int m = 0; m < lexemsString2.Length; m++)
						{
							LexemItem lexemItem2 = lexemsString2[m];
							// IndexMap is filled only during the first distinct lexem's scan,
							// which visits every position; that scan happens whenever the range
							// holds any lexem.
							if (k == 0)
							{
								array2[num4] = new IndexPair(lexemItem2, new Index(l, m), num4);
							}
							if (lexemItem2.Equals(lexemItem))
							{
								array[num3] = num4;
								lexemItemInfo.PairCount++;
								num3++;
							}
							num4++;
						}
					}
					dictionary2[lexemItem] = lexemItemInfo;
				}
				list2 = null;
				return new TextCache
				{
					CacheDictionary = dictionary2,
					IndexMap = array2,
					LexemMap = array,
					StartIndex = start,
					EndIndex = end
				};
			}

			public void Dispose()
			{
				IndexMap = null;
				CacheDictionary = null;
				LexemMap = null;
			}

			/// <summary>
			/// Relies on IndexMap being sorted by Index: entries before the start are skipped, and
			/// the loop stops at the first entry at or past the end. IndexPair is a class, so
			/// setting State changes the stored entry.
			/// </summary>
			public void UpdateState(State state, bool isTarget)
			{
				Index left = (isTarget ? state.StartTargetIndex : state.StartSourceIndex);
				Index right = (isTarget ? state.EndTargetIndex : state.EndSourceIndex);
				for (int i = 0; i < IndexMap.Length; i++)
				{
					IndexPair indexPair = IndexMap[i];
					if (indexPair.Index.CompareTo(left) < 0)
					{
						continue;
					}
					if (indexPair.Index.CompareTo(right) >= 0)
					{
						break;
					}
					indexPair.State = state.Value;
				}
			}
		}

		/// <summary>
		/// Offset is where the lexem's group starts in LexemMap, and PairCount is how many
		/// positions the group holds.
		/// </summary>
		internal struct LexemItemInfo
		{
			public int Offset;

			public int PairCount;
		}

		/// <summary>
		/// Index is the lexem's (line, position), OriginalIndex is its flat slot in IndexMap, and
		/// State is set by UpdateState.
		/// </summary>
		internal sealed class IndexPair
		{
			public Index Index;

			public int OriginalIndex;

			public ComparisonState State;

			public int LinkedOffset;

			public int LinkedCount;

			public Index LinkedIndex;

			public LexemItem LexemItem;

			public IndexPair(LexemItem lexemItem, Index index, int originalIndex)
			{
				LexemItem = lexemItem;
				Index = index;
				OriginalIndex = originalIndex;
			}
		}
	}
}
