/*
 * Pairs a line range on one side of a comparison with the range it refers to on the other side.
 * Both ranges are fixed at construction, and the link can be flipped to view it from the other
 * side.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class ScopeLink : IComparable<ScopeLink>
    {
        private readonly BlockScope scope;
        private readonly BlockScope referencedScope;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScopeLink(BlockScope sourceScope, BlockScope targetScope)
        {
            scope = sourceScope;
            referencedScope = targetScope;
        }

        public BlockScope Scope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return scope;
            }
        }

        public BlockScope ReferencedScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return referencedScope;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScopeLink GetReferencedLink()
        {
            // Swaps the two roles and returns a new link. Flipping twice gives a link with the
            // original scopes.
            return new ScopeLink(referencedScope, scope);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(ScopeLink other)
        {
            // Null sorts before every link.
            if (other == null)
            {
                return 1;
            }

            var result = scope.StartLine.CompareTo(other.scope.StartLine);
            if (result == 0)
            {
                // Ties on the start line go to the larger end line first, unlike
                // BlockScope.CompareTo, so 3:9 sorts before 3:5. Only Scope takes part in the
                // order; ReferencedScope does not.
                result = other.scope.EndLine.CompareTo(scope.EndLine);
            }

            return result;
        }
    }
}
