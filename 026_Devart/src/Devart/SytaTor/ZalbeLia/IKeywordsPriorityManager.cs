using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Defines customized rules for sorting keywords in Intellisense engine.
	/// </summary>
	public interface IKeywordsPriorityManager
	{
		/// <summary>
		/// Return the comparer for keywords
		/// </summary>
		/// <param name="keywordsContextId">Keyword context.</param>
		/// <returns>Comparer.</returns>
		IComparer<int> GetComparer(string keywordsContextId);
	}
}
