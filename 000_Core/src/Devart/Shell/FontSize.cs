namespace Devart.Shell
{
	/// <summary>The font size chosen for a text compare view (its Small, Medium and Large font commands).</summary>
	public enum FontSize
	{
		Small,
		Medium,
		Large
	}
}
