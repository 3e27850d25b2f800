namespace Devart.Shell.TextCompare
{
	/// <summary>An action that gives its own caption.</summary>
	public interface ICaptionProvider
	{
		string Caption { get; }
	}
}
