/*
 * Orders keyword numbers by per-context priority: contextPriorities maps a context id to keyword
 * positions, and GetComparer wraps that map in a comparer, or returns null for an unknown id.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

public class KeywordsPriorityManager : IKeywordsPriorityManager
{
	protected readonly Dictionary<string, SortedList<int, int>> contextPriorities = new ();
    
	protected SortedList<int, int> GetPrioritiesFromList(List<int> list)
	{
		SortedList<int, int> priorities = new SortedList<int, int>();
		for (int index = 0; index < list.Count; index++)
		{
			// A keyword's priority is its index; a repeated keyword keeps its last index, so [7,
			// 3, 7] gives 7→2 and 3→1.
			priorities[list[index]] = index;
		}
		return priorities;
	}
    
	public IComparer<int> GetComparer(string keywordsContextId)
	{
        SortedList<int, int> priorities;
        return contextPriorities.TryGetValue(keywordsContextId, out priorities) ? new PriorityComparer(priorities) : null;
	}

	private class PriorityComparer : IComparer<int>
	{
		private readonly SortedList<int, int> _priorities;
        
		public PriorityComparer(SortedList<int, int> priorities)
		{
			this._priorities = priorities;
		}

		private int GetPriority(int key)
		{
			int result;
			// Unlisted keys get int.MaxValue and sort after every listed one.
			return this._priorities.TryGetValue(key, out result) ? result : int.MaxValue;
		}

		public int Compare(int x, int y)
		{
			// Both priorities are non-negative, so the subtraction cannot overflow; two unlisted
			// keys compare as equal.
			return (this.GetPriority(x) - this.GetPriority(y));
		}
	}
}
