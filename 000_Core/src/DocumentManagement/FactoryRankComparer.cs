using System.Collections.Generic;

namespace DocumentManagement
{
	/// <summary>
	/// Orders factory ranks by ascending priority, as DocumentCollection keeps each extension's
	/// list when it merges an extension's ranks with the "*" ranks.
	/// </summary>
	internal sealed class FactoryRankComparer : IComparer<FactoryRank>
	{
		public int Compare(FactoryRank x, FactoryRank y)
		{
			return x.GetPriority().CompareTo(y.GetPriority());
		}
	}
}
