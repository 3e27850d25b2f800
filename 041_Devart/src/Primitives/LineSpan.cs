/*
 * Plain pair of Start and End line values, with no behavior or checks.
 */
#pragma warning disable 108,162,219,429,437,464,649,693,8073
using System.Runtime.CompilerServices;

namespace Primitives
{
    internal struct LineSpan
    {
        public int Start;
        public int End;
    }
}
