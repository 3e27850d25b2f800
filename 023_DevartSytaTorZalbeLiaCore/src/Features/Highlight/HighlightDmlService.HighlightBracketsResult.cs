/*
 * Result returned by the DML highlighter: the rows of bracket and separator spans, together with
 * the span of the INSERT or MERGE statement that was parsed for them.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	internal class HighlightBracketsResult
	{
		private readonly IEnumerable<HighlightBracketsRow> _valueRows;
		private readonly TextSpan _statementSpan;

		public HighlightBracketsResult(IEnumerable<HighlightBracketsRow> valueRows, TextSpan statementSpan)
		{
			_valueRows = valueRows;
			_statementSpan = statementSpan;
		}

		public IEnumerable<HighlightBracketsRow> ValueRows => _valueRows;
		public TextSpan StatementSpan => _statementSpan;
	}
}
