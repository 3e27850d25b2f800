namespace Devart.Shell
{
	/// <summary>A block of lines of the source text and the block of the target text it was compared with.</summary>
	public interface ITextBlock
	{
		ComparisonState State { get; }

		int SourceStartLine { get; set; }

		int SourceEndLine { get; set; }

		int TargetStartLine { get; set; }

		int TargetEndLine { get; set; }
	}
}
