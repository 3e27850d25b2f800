/*
 * Orders keyword token types by per-context priority lists. Each context ID maps a token type to a
 * priority, and a lower number sorts first. GetComparer wraps a context's map in a comparer, or
 * returns null when the context is unknown.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    public class KeywordsPriorityManager : IKeywordsPriorityManager
    {
        /// <summary>
        /// Nothing in this class adds entries; it only reads them.
        /// </summary>
        protected Dictionary<string, SortedList<int, int>> contextPriorities = new Dictionary<string, SortedList<int, int>>();

        private class KeywordsComparer : IComparer<int>
        {
            private SortedList<int, int> priorities;

            public KeywordsComparer(SortedList<int, int> priorities)
            {
                this.priorities = priorities;
            }

            private int GetPriority(int tokenType)
            {
                int priority;
                if (!this.priorities.TryGetValue(tokenType, out priority))
                {
                    // Tokens with no priority get int.MaxValue and so sort after every listed
                    // token.
                    return int.MaxValue;
                }
                return priority;
            }

            #region IComparer<int> Members

            public int Compare(int x, int y)
            {
                return this.GetPriority(x) - this.GetPriority(y);
            }

            #endregion
        }

        protected SortedList<int, int> GetPrioritiesFromList(List<int> list)
        {
            SortedList<int, int> result = new SortedList<int, int>();
            for (int i = 0; i < list.Count; i++)
            {
                // A token's priority is its index in the list, and a repeated token keeps its last
                // index: [5, 3, 5] gives 5 to 2 and 3 to 1.
                result[list[i]] = i;
            }
            return result;
        }

        public IComparer<int> GetComparer(string keywordsContextId)
        {
            SortedList<int, int> priorities;
            if (this.contextPriorities.TryGetValue(keywordsContextId, out priorities))
            {
                return new KeywordsComparer(priorities);
            }
            else
            {
                return null;
            }
        }
    }
}
