/*
 * Orders identifiers by ascending priority and treats equal priorities as equal, whatever the
 * identifiers are.
 */
namespace Devart.Shell
{
	using System.Collections.Generic;

	/// <summary>
	/// Compares identifiers by priority.
	/// </summary>
	internal sealed class PrioritizedGuidComparer : IComparer<PrioritizedGuid>
	{
		public int Compare(PrioritizedGuid x, PrioritizedGuid y)
		{
			// Using < and > gives the right sign even for priorities near the int limits.
			if (x.Priority < y.Priority)
				return -1;
			if (x.Priority > y.Priority)
				return 1;
			return 0;
		}
	}
}
