/*
 * The outcome of comparing one matched pair of line ranges. It holds the source and target scopes,
 * the per-block results assigned after construction, and a moved flag set from outside. State
 * folds the block states into one value, and the hash is derived from the two scopes.
 */
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class StructureResult
    {
        private readonly BlockScope scope;
        private readonly BlockScope referencedScope;
        private bool isMoved;
        private ITextCompareResults results;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StructureResult(BlockScope scope, BlockScope referencedScope)
        {
            this.scope = scope;
            this.referencedScope = referencedScope;
        }

        public BlockScope SourceScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return scope;
            }
        }

        public BlockScope TargetScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return referencedScope;
            }
        }

        public bool IsMoved
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isMoved;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isMoved = value;
            }
        }

        public ComparisonState State
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starts at Equal and takes on each block's state. Once a non-Equal state is held,
                // any block with a different state turns the result into NotEqual. Examples:
                // Equal, X, X gives X; Equal, X, Y gives NotEqual; no blocks gives Equal. Results
                // must be set before this is read, since the loop walks it.
                var state = ComparisonState.Equal;
                foreach (var textBlock in this.Results)
                {
                    if ((textBlock.State != state) && (state != ComparisonState.Equal))
                    {
                        state = ComparisonState.NotEqual;
                    }
                    else
                    {
                        state = textBlock.State;
                    }
                }

                return state;
            }
        }

        public ITextCompareResults Results
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return results;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                results = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("{0} - {1}", SourceScope, TargetScope);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Hashes the "s:e - s:e" text, so results with the same two scopes get the same hash.
            return ToString().GetHashCode();
        }
    }
}
