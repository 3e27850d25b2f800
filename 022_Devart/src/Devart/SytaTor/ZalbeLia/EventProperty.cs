/*
 * Event property keys whose string values match their constant names exactly.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public static class EventProperty
	{
		public const string SnippetInserting = "SnippetInserting";
		public const string FormatInProgress = "FormatInProgress";
		public const string IgnoreTextChanges = "IgnoreTextChanges";
	}
}
