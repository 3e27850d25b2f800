/*
 * Lists the values IHostManager.Mode takes: default, snippet editing, renaming.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public enum CompletionMode
	{
		Default,
		SnippetEditing,
		Renaming
	}
}
