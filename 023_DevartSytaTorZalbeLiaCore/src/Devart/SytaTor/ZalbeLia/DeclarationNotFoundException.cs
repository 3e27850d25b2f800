/*
 * Exception that the path lookup throws in place of any failure.
 */
using System;

namespace Devart.SytaTor.ZalbeLia;

public class DeclarationNotFoundException : Exception
{
    public DeclarationNotFoundException()
    {
    }
}
