/*
 * Links one highlighted text span to its group through GroupId.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public sealed class HighlightViewModelItem
	{
		public int GroupId { get; set; }
		public TextSpan Span { get; set; }
	}
}
