/*
 * Exposes a list of text colors supplied by the source.
 */
using System.Collections.Generic;
using Devart.SytaTor;

namespace TextColoring
{
    internal interface ITextColorSource
    {
        List<ZalbeLia.TextColor> TextColors { get; }
    }
}
