namespace App.Resources
{
	/// <summary>
	/// The package's images, which were not shipped; the part's files name this namespace only in
	/// their using lines.
	/// </summary>
	internal static class Images
	{
	}
}
