/*
 * Produces the spans to highlight for a given highlight context.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using System.Collections.Generic;


namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public interface IHighlightOccurrencesDataProvider
	{
		IEnumerable<HighlightSpan> GetSpans(HighlightContext context);
	}
}
