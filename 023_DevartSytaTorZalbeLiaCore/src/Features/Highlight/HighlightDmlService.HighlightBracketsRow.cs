/*
 * One highlight row: a leading span, followed by the separator spans gathered for it, which
 * GetAllSpans yields in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	internal class HighlightBracketsRow
	{
		private readonly TextSpan _bracketSpan;
		private readonly IEnumerable<TextSpan> _separatorSpans;

		public HighlightBracketsRow(TextSpan bracketSpan, IEnumerable<TextSpan> separatorSpans)
		{
			_bracketSpan = bracketSpan;
			// ToArray fixes the separators now, so a deferred query over lists that are still
			// being filled cannot change the row later.
			_separatorSpans = separatorSpans.ToArray();
		}

		public IEnumerable<TextSpan> GetAllSpans()
		{
			yield return _bracketSpan;

			foreach (TextSpan span in _separatorSpans)
				yield return span;
		}
	}
}
