/*
 * Declares an internal class that has no members at all.
 */
using Devart.Shell;
using Devart.SytaTor.Utils;
namespace FoDi
{
    internal class ReservedType2
    {
    }
}
