/*
 * Which edge navigation moves to, and which part of a span is meant.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public enum NavigationTarget
	{
		ToFrontEdge,
		ToBackEdge
	}

	public enum SpanPosition
	{
		WholeSpan,
		FrontEdge,
		BackEdge

	}
}
