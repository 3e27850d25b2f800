/*
 * Lists the Win32 theme part size kinds, numbered 0 to 2.
 */
using System.Diagnostics.CodeAnalysis;

namespace Crownwood.DotNetMagic.Win32
{
    public enum THEMESIZE
    {
        TS_MIN,
        TS_TRUE,
        TS_DRAW
    }
}
