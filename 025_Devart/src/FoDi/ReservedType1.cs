/*
 * Declares an empty internal class with no members or behavior.
 */
using Devart.Shell;
using Devart.Shell.UI;
using Devart.SytaTor.ZalbeLia;
namespace FoDi
{
    internal class ReservedType1
    {
    }
}
