/*
 * Fluent helper for filling a KeywordPair collection: AddStart only captures the collection and
 * start tokens in a builder, and the builder's AddEnd adds the pair and returns the collection, so
 * calls chain as list.AddStart(a).AddEnd(b).AddStart(c).AddEnd(d).
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    public static class PairKeywordExtension
    {
        public static IKeywordPairCollectionConstructor AddStart(this ICollection<KeywordPair> parent, params int[] startTokens)
        {
            return new KeywordPairConstructor(parent, startTokens);
        }

        public interface IKeywordPairCollectionConstructor
        {
            ICollection<KeywordPair> AddEnd(params int[] endTokens);
        }

        private class KeywordPairConstructor : IKeywordPairCollectionConstructor
        {
            #region Fields (2)

            private ICollection<KeywordPair> parent;
            private int[]
                startTokens;

            #endregion Fields

            #region Constructors (1)

            public KeywordPairConstructor(ICollection<KeywordPair> parent, int[] startTokens)
            {
                this.parent = parent;
                this.startTokens = startTokens;
            }

            #endregion Constructors

            #region Methods (1)

            /// <summary>
            /// Each call adds a new pair, so calling AddEnd twice on one builder adds two pairs
            /// sharing one start array.
            /// </summary>
            public ICollection<KeywordPair> AddEnd(params int[] endTokens)
            {
                parent.Add(new KeywordPair(startTokens, endTokens));
                return parent;

            }
            #endregion Methods
        }
    }
}
