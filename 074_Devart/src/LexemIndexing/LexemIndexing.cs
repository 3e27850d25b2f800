/*
 * Indexes a list of lexem lines for comparison: each line becomes an entry holding its position
 * and hash, and entries with equal hashes are grouped in one bucket. Later, text blocks write a
 * comparison state onto the entries of the lines they cover, and Dispose empties both collections.
 * Also defines a lexicographic comparer for index keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.TextCompare;
using ComplexComparers;
using HashBuckets;
using IndexKeys;
using LexemEntries;
using TextBlocks;

namespace LexemIndexing
{
	internal sealed class LexemIndexer : IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LexemIndexer(List<LexemsString> text, bool isTarget)
		{
			int index = 0;
			foreach (LexemsString line in text)
			{
				int hashCode = line.GetHashCode();
				LexemEntry entry = new LexemEntry(index, hashCode, line);
				this.Entries.Add(entry);
				HashBucket bucket;
				// Buckets are created lazily on the first line with a given hash, so each hash
				// maps to one bucket and its members keep line order.
				if (!this.BucketsByHash.TryGetValue(hashCode, out bucket))
				{
					this.BucketsByHash[hashCode] = bucket = new HashBucket();
				}
				bucket.Members.Add(entry);
				index++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			this.BucketsByHash.Clear();
			this.Entries.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyResult(TextBlock block, bool isTarget)
		{
			int startLine = isTarget ? block.TargetStartLine : block.SourceStartLine;
			int endLine = isTarget ? block.TargetEndLine : block.SourceEndLine;
			// The end line is exclusive, and both bounds must be valid indexes into Entries.
			for (int i = startLine; i < endLine; i++)
			{
				this.Entries[i].State = block.State;
			}
		}

		/// <summary>
		/// The key is the line's hash, so distinct lines with the same hash share a bucket.
		/// </summary>
		public Dictionary<int, HashBucket> BucketsByHash = new Dictionary<int, HashBucket>();

		public List<LexemEntry> Entries = new List<LexemEntry>();
	}
}

namespace LexemEntries
{
	internal sealed class LexemEntry
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LexemEntry(int index, int hash, LexemsString text)
		{
			this.Index = index;
			this.Hash = hash;
			this.Text = text;
		}

		public int Index;

		public int Hash;

		public ComparisonState State;

		public int Mark;

		public int Position;

		public LexemsString Text;
	}
}

namespace HashBuckets
{
	internal sealed class HashBucket
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HashBucket()
		{
			this.Members = new List<LexemEntry>();
		}

		public List<LexemEntry> Members;
	}
}

namespace SortComparers
{
	internal sealed class IndexKeyComparer : IComparer<IndexKey>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(IndexKey x, IndexKey y)
		{
			// Orders by Primary, then by Secondary only when Primary ties.
			if (x.Primary > y.Primary)
			{
				return 1;
			}
			if (x.Primary < y.Primary)
			{
				return -1;
			}
			if (x.Secondary > y.Secondary)
			{
				return 1;
			}
			if (x.Secondary < y.Secondary)
			{
				return -1;
			}
			return 0;
		}
	}
}
