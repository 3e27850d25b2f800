/*
 * Applies a compared block to the source or target side of a compare unit under a sync mode, or
 * resets that side.
 */
using Devart.SytaTor.TextComparer;
using Devart.Shell;

namespace ksqU
{
    internal interface ICompareUnitSynchronizer
    {
        void Synchronize(CompareUnit unit, bool isSource, IComparedBlockResult blockResult, SyncMode syncMode, bool option);

        void Reset(CompareUnit unit, bool isSource);
    }
}
