/*
 * Holds one fixed set of filters for a code context: type, owner-type and local-owner bit sets, a
 * keyword predicate and an Extend flag. The constructor sets every value once, and all setters are
 * private, so nothing changes afterwards. Apply uses the Extend flag to decide whether a bit set
 * of types is added to a source set or removed from it.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class CodeContextTypes
    {
        /// <summary>
        /// Stores each argument as given, with no null checks, so any filter may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CodeContextTypes(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter, bool extend)
        {
            TypesFilter = types;
            OwnerTypesFilter = ownerTypes;
            LocalOwnersFilter = localOwnersFilter;
            LocalOwnersMask = localOwnersMask;
            KeywordsFilter = keywordsFilter;
            Extend = extend;
        }

        /// <summary>
        /// Returns source unchanged when types is null; otherwise Extend chooses between union and
        /// removal. Example: source {A,B,C} with types {B} gives {A,B,C} when extending and {A,C}
        /// when not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BitSet Apply(BitSet source, BitSet types)
        {
            if (types == null)
            {
                return source;
            }
            // Without Extend, the given types are cleared from the source rather than added to it.
            if (!Extend)
            {
                return source & ~types;
            }
            return source | types;
        }
        /// <summary>
        /// Chosen at construction, this flag fixes whether Apply widens or narrows the source set.
        /// </summary>
        public bool Extend
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _extend;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _extend = value;
            }
        }
        private bool _extend;

        public BitSet TypesFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _typesFilter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _typesFilter = value;
            }
        }
        private BitSet _typesFilter;
        
        public BitSet OwnerTypesFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ownerTypesFilter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _ownerTypesFilter = value;
            }
        }
        private BitSet _ownerTypesFilter;

        public BitSet LocalOwnersFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _localOwnersFilter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _localOwnersFilter = value;
            }
        }
        private BitSet _localOwnersFilter;
        
        /// <summary>
        /// Passed in separately from LocalOwnersFilter; this class only stores both values.
        /// </summary>
        public BitSet LocalOwnersMask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _localOwnersMask;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _localOwnersMask = value;
            }
        }
        private BitSet _localOwnersMask;
        
        /// <summary>
        /// Kept exactly as passed in; this class never invokes it.
        /// </summary>
        public Predicate<KeywordItem> KeywordsFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _keywordsFilter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _keywordsFilter = value;
            }
        }
        private Predicate<KeywordItem> _keywordsFilter;       
    }
}
