/*
 * Indexes a list of lexem lines for comparison. Each line gets an entry with its position and hash
 * code, and entries with the same hash are grouped in a bucket, so candidate matches can be found
 * without scanning every line. ApplyBlockStates stamps a diff block's state onto the entries in
 * its range, and LexemEntryComparer orders index pairs by First, then by Second.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.TextCompare;

internal sealed class LexemEntry
{
	public int ordinal;
	public int hash;
	public ComparisonState state;
	public int matchIndex;
	public int matchLength;
	public LexemsString lexem;

	public LexemEntry(int ordinal, int hash, LexemsString lexem)
	{
		this.ordinal = ordinal;
		this.hash = hash;
		this.lexem = lexem;
	}
}

internal sealed class HashBucket
{
	public List<LexemEntry> entries;

	public HashBucket()
	{
		entries = new List<LexemEntry>();
	}
}

internal sealed class LexemHashIndex : IDisposable
{
	public Dictionary<int, HashBucket> bucketsByHash = new Dictionary<int, HashBucket>();
	public List<LexemEntry> entries = new List<LexemEntry>();

	public LexemHashIndex(List<LexemsString> lines, bool dividedBySyntax)
	{
		int index = 0;
		foreach (var item in lines)
		{
			int hash = item.GetHashCode();
			var entry = new LexemEntry(index, hash, item);
			entries.Add(entry);
			HashBucket bucket;
			// A shared bucket means equal hash codes, not necessarily equal lines.
			if (!bucketsByHash.TryGetValue(hash, out bucket))
				bucketsByHash[hash] = bucket = new HashBucket();
			bucket.entries.Add(entry);
			index++;
		}
	}

	/// <summary>
	/// <see cref="IDisposable.Dispose"/>
	/// </summary>
	public void Dispose()
	{
		bucketsByHash.Clear();
		entries.Clear();
	}

	public void ApplyBlockStates(DiffBlock block, bool source)
	{
		int start = source ? block.SourceStartLine : block.TargetStartLine;
		int end = source ? block.SourceEndLine : block.TargetEndLine;
		// Block lines index entries directly, so they must be zero-based positions in the list
		// given to the constructor; the end line is excluded.
		for (int i = start; i < end; i++)
		{
			entries[i].state = ((ITextBlock)block).State;
		}
	}
}

internal sealed class LexemEntryComparer : IComparer<IndexPair>
{
	public int Compare(IndexPair x, IndexPair y)
	{
		if (x.First > y.First)
			return 1;
		if (x.First < y.First)
			return -1;
		if (x.Second > y.Second)
			return 1;
		if (x.Second < y.Second)
			return -1;
		return 0;
	}
}
