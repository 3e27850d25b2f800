using System;
using System.Collections.Generic;
using Devart.Shell;
using ksqU;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// A container that stores text compare results.
	/// </summary>
	internal sealed class TextCompareResults : List<ITextBlock>, ITextCompareResults
	{
		/// <summary>
		/// Adds result to the proper index, shifting any existing results to the right, if needed
		/// </summary>
		public void AddResult(nsaE block)
		{
			int index1 = Ks1J.rs17<ITextBlock, int>(this,
				block.SourceStartLine, bl => bl.SourceStartLine) + 1;
			int index2 = Ks1J.rs17<ITextBlock, int>(this,
				block.TargetStartLine, bl => bl.TargetStartLine) + 1;
			// The block is inserted at the smaller of the two positions found by source and by
			// target start line.
			int res = Math.Min(index1, index2);

			base.Insert(res, block);
		}
	}
}
