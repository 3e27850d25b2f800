using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents the interface for sorting and filtering the list of items according to the priority of declarations.
	/// </summary>
	public interface IDeclarationsPriorityManager
	{
		/// <summary>
		/// Returns the dictionary with declaration priority values.
		/// </summary>
		/// <param name="contextId">The current context.</param>
		/// <returns>Dictionary specifying declaration priority values.</returns>
		IDictionary<BitSet, int> GetPrioritiesDictionary(string contextId);

		/// <summary>
		/// Return the comparer for BitSet
		/// </summary>
		/// <param name="contextId">The current context.</param>
		/// <returns>Comparer.</returns>
		IComparer<BitSet> GetComparer(string contextId);
	}
}
