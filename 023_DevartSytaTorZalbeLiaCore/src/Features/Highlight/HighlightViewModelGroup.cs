/*
 * Groups related highlighted text spans under one overall span and highlight type.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public sealed class HighlightViewModelGroup
	{
		public List<TextSpan> Items { get; set; }
		public TextSpan Span { get; set; }
		public HighlightType Type { get; set; }
	}
}
