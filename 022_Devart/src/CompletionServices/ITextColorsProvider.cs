/*
 * Exposes a read-only property whose list of text colors callers can still modify.
 */
using System.Collections.Generic;

namespace CompletionServices
{

    internal interface ITextColorsProvider
    {
        List<Devart.SytaTor.ZalbeLia.TextColor> TextColors { get; }
    }
}
