using Devart.Shell;

/// <summary>
/// Represents a block state with its four side positions.
/// </summary>
internal sealed class BlockInfo
{
	public ComparisonState State;
	public TextPosition FirstSide;
	public TextPosition SecondSide;
	public TextPosition ThirdSide;
	public TextPosition FourthSide;

	public BlockInfo(ComparisonState state, TextPosition firstSide, TextPosition secondSide, TextPosition thirdSide, TextPosition fourthSide)
	{
		this.State = state;
		this.FirstSide = firstSide;
		this.SecondSide = secondSide;
		this.ThirdSide = thirdSide;
		this.FourthSide = fourthSide;
	}
}
