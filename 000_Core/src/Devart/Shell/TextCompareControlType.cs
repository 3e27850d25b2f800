namespace Devart.Shell
{
	/// <summary>The side of a text compare view that holds the focus.</summary>
	public enum TextCompareControlType
	{
		None,
		LeftEditor,
		RightEditor,
		/// <summary>The window of an external compare tool.</summary>
		GdiEditor
	}
}
