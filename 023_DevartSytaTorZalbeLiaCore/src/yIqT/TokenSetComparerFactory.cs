/*
 * For each TokenSetKind value, maps every token number in the schema's set to its 1-based position
 * in that set. It then hands out comparers that order token numbers by that position. A token
 * outside the set sorts after all members, and two such tokens compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace yIqT {
    internal sealed class TokenSetComparerFactory {
        private readonly Dictionary<TokenSetKind, SortedList<int, int>> _sets;

        public TokenSetComparerFactory(IIocContainer shell) {
            var schema = shell.Resolve<ISyntaxSchema>();
            var kinds = Enum.GetValues(typeof(TokenSetKind));
            _sets = new Dictionary<TokenSetKind, SortedList<int, int>>(kinds.Length);

            foreach (var kind in kinds.OfType<TokenSetKind>()) {
                _sets.Add(kind, CreateBackingList(schema.GetTokenSet(kind)));
            }
        }

        public IComparer<int> GetComparer(TokenSetKind kind) {
            SortedList<int, int> result;
            // Returns null for a kind that has no list.
            return !_sets.TryGetValue(kind, out result) ? null : new KeywordComparer(result);
        }

        private SortedList<int, int> CreateBackingList(IEnumerable<int> kinds) {
            var result = new SortedList<int, int>();
            int i = 0;
            // For example, the set [40, 7, 12] maps 40 to 1, 7 to 2 and 12 to 3. A repeated token
            // keeps its later, larger position.
            kinds.ForEach(keyword => result[keyword] = ++i);
            return result;
        }

        private class KeywordComparer : IComparer<int> {
            private readonly SortedList<int, int> _indexMap;

            public KeywordComparer(SortedList<int, int> indexMap) {
                _indexMap = indexMap;
            }

            private int GetIndex(int key) {
                int result;
                return !_indexMap.TryGetValue(key, out result) ? Int32.MaxValue : result;
            }

            public int Compare(int x, int y) {
                // Positions are at least 1, so subtracting from Int32.MaxValue cannot overflow.
                // For example, position 2 against a missing token gives 2 minus MaxValue, which is
                // negative, so the member sorts first.
                return GetIndex(x) - GetIndex(y);
            }
        }
    }
}
