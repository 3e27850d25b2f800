/*
 * Exposes a list of TextColor values from the ZalbeLia namespace.
 */
using System.Collections.Generic;

namespace TextColoring
{
	internal interface ITextColorProvider
	{
		List<Devart.SytaTor.ZalbeLia.TextColor> TextColors { get; }
	}
}
