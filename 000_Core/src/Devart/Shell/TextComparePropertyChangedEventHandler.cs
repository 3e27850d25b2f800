namespace Devart.Shell
{
	/// <summary>Tells which view settings of a text compare view changed.</summary>
	public delegate void TextComparePropertyChangedEventHandler(TextCompareControlProperties properties);
}
