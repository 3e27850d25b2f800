/*
 * Records one changed span as a state plus start and end positions in both source and target;
 * LexemItemsMap.MarkPart reads one side's pair as a half-open span.
 */
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LinePartInfo
{
	public LinePartInfo(ComparisonState state, LinePosition sourceStart, LinePosition sourceEnd, LinePosition targetStart, LinePosition targetEnd)
	{
		State = state;
		SourceStart = sourceStart;
		SourceEnd = sourceEnd;
		TargetStart = targetStart;
		TargetEnd = targetEnd;
	}

	public ComparisonState State;

	public LinePosition SourceStart;

	public LinePosition SourceEnd;

	public LinePosition TargetStart;

	public LinePosition TargetEnd;
}
