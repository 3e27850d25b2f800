/*
 * Orders token ids by a per-context priority. contextPriorities maps a keywords context id to a
 * token-to-rank table. GetComparer wraps that table in a comparer that sorts lower ranks first and
 * unlisted tokens last.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    public class KeywordsPriorityManager : IKeywordsPriorityManager
    {
        private class PriorityComparer : IComparer<int>
        {
            private SortedList<int, int> myPriorities;

            public PriorityComparer(SortedList<int, int> priorities)
            {
                myPriorities = priorities;
            }

            private int GetPriority(int index)
            {
                int priority;
                // A token missing from the table gets int.MaxValue. For example, a token ranked 2
                // compared with an unlisted one gives 2 minus int.MaxValue, a negative result, so
                // the listed token sorts first.
                return !myPriorities.TryGetValue(index, out priority) ? int.MaxValue : priority;
            }

            public int Compare(int x, int y)
            {
                return GetPriority(x) - GetPriority(y);
            }
        }

        protected Dictionary<string, SortedList<int, int>> contextPriorities = new Dictionary<string, SortedList<int, int>>();

        protected SortedList<int, int> GetPrioritiesFromList(List<int> list)
        {
            var priorities = new SortedList<int, int>();

            // Each token's rank is its list index, and a duplicate keeps its last index. For
            // example, [5, 7, 5] gives 5→2 and 7→1.
            for (var i = 0; i < list.Count; i++)
                priorities[list[i]] = i;
            return priorities;
        }

        public IComparer<int> GetComparer(string keywordsContextId)
        {
            SortedList<int, int> priorities;
            // An unknown context id returns null rather than a comparer.
            return contextPriorities.TryGetValue(keywordsContextId, out priorities) ? new PriorityComparer(priorities) : null;
        }
    }
}
