/*
 * Flag values for member kinds that can be combined bitwise; None is zero.
 */
using System;

namespace Devart.Shell
{
    [Flags]
    public enum MemberModifier
    {
        None = 0,
        Instance = 1,
        Static = 2,
        Expression = 4
    }
}
