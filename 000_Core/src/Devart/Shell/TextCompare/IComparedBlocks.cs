using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>The blocks of one compared text, in the order of their lines.</summary>
	public interface IComparedBlocks : IList<IComparedBlock>
	{
		IComparedBlock GetBlockByResult(IComparedBlockResult result);

		int GetBlockIndexByLine(int lineNumber);

		void ModifyBlocks(int caretLine, int lineCountOdds);

		void Sort();

		void Sort(Comparison<IComparedBlock> comparison);

		LineChangeType[] GetChangeMap();
	}
}
