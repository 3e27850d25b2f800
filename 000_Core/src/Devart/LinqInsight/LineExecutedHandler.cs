namespace Devart.LinqInsight
{
	/// <summary>
	/// A click in the margin of a line of the query editor: the line's text and the margin's index.
	/// </summary>
	internal delegate void LineExecutedHandler(string lineText, int margin);
}
