#pragma warning disable 108,162,219,429,437,464,649,693,8073
using Devart.Shell.TextCompare;
using LexemeBuckets;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LexemeIndexing
{
	// A classification of "equivalent" lines to speed up comparison

	internal sealed class LexemeIndex : IDisposable
	{
		/// <summary>
		/// Groups entries whose lines share a hash code. Lines with equal hashes need not be equal,
		/// so a bucket only narrows the search.
		/// </summary>
		public Dictionary<int, LexemeBucket> BucketsByHash;
		
		/// <summary>
		/// Holds one entry per input line in input order, so index i matches line i.
		/// </summary>
		public List<LexemeEntry> Entries;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LexemeIndex(List<LexemsString> lines, bool flag)
		{
			BucketsByHash = new Dictionary<int, LexemeBucket>();
			Entries = new List<LexemeEntry>();
			
			int num = 0;
            foreach (var item in lines)
            {
                var str = item;

				// Equal lines are expected to share a bucket only if LexemsString gives equal hash
				// codes for equal content.
				int hashCode = str.GetHashCode();
				
				// num is the zero-based line index that ApplyLineChange later uses to reach this
				// entry through Entries.
				var key = new LexemeEntry(num, hashCode, str);
				Entries.Add(key);
				LexemeBucket value;
				if (!BucketsByHash.TryGetValue(hashCode, out value))
				{
					// The first line with a given hash creates the bucket, and later lines with
					// that hash append to it.
					BucketsByHash[hashCode] = value = new LexemeBucket();
				}
				value.Items.Add(key);
				num++;
            }
		}
				
		
		/// <summary>
		/// 	Sets the state of every line covered by the change,
		/// 	on the target side or on the source side.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyLineChange(LineChange change, bool target)
		{
			
			// The change's start and end lines are used as a half-open range; an end equal to the
			// start changes nothing.
			int num = target ? change.TargetStartLine : change.SourceStartLine;
			int num2 = target ? change.TargetEndLine : change.SourceEndLine;
			for (int i = num; i < num2; i++)
			{
				// The indices come straight from the change, so they must lie within Entries on
				// the chosen side.
				Entries[i].OHJG2U6Dfg = change.State;
			}
		}
		
		
		/// <summary>
		/// 	Clears any remembered per-line state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			BucketsByHash.Clear();
			Entries.Clear();
		}

    }

}
