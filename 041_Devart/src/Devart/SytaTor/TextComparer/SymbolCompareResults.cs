using System;
using System.Collections.Generic;
using ksqU;

namespace Devart.SytaTor.TextComparer
{
	internal sealed class SymbolCompareResults : List<WsaP>
	{
		public SymbolCompareResults()
		{
		}

		/// <summary>
		/// Adds result to the proper index, shifting any existing results to the right, if needed
		/// </summary>
		public void AddResult(WsaP block)
		{
			int index1 = Ks1J.rs17<WsaP, zsX0>(this,
				block.Hsa6, bl => bl.Hsa6) + 1;
			int index2 = Ks1J.rs17<WsaP, zsX0>(this,
				block.csXl, bl => bl.csXl) + 1;
			// Same rule as TextCompareResults.AddResult, keyed by Hsa6 and csXl. The smaller
			// position wins.
			int res = Math.Min(index1, index2);

			base.Insert(res, block);
		}
	}
}
