/*
 * A mutable pair of integers held in public fields.
 */
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.Compare;

namespace ksqU
{
    internal struct IntPair
    {
        public int First;
        public int Second;
    }
}
