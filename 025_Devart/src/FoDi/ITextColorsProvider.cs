/*
 * Declares a source that exposes a list of text colors.
 */
using System.Collections.Generic;
using Devart.Shell.UI;
using Devart.SytaTor.ZalbeLia;
namespace FoDi
{
    internal interface ITextColorsProvider
    {
        List<Devart.SytaTor.ZalbeLia.TextColor> TextColors { get; }
    }
}
