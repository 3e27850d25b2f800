#pragma warning disable 108,162,219,429,437,464,649,693,8073
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LexemeBuckets
{
	/// <summary>
	/// 	Aggregate of lines with the same hash
	/// </summary>
	internal sealed class LexemeBucket
	{
		public List<LexemeEntry> Items;
		
		
		/// <summary>
		/// 	Creates an empty list of lines with the same hashcode
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LexemeBucket()
		{
			// Starts empty; LexemeIndex adds each line whose hash matches this bucket.
			this.Items = new List<LexemeEntry>();
		}
	}
}
