namespace Devart.Shell
{
	/// <summary>A control that shows the compare of two texts (made by an engine that has one).</summary>
	public interface ITextCompareControl
	{
	}
}
