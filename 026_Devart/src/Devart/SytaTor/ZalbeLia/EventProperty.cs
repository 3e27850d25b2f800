namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Defines EventsChain property names.
	/// </summary>
	public static class EventProperty
	{
		/// <summary>
		/// When set forces CreateEventsChain to use MultiCycleEventsChain.
		/// </summary>
		public const string SnippetInserting = "SnippetInserting";

		/// <summary>
		/// Property name for the events chain, set while formatting is in progress.
		/// </summary>
		public const string FormatInProgress = "FormatInProgress";

		/// <summary>
		/// Property name for the events chain, marking that text changes should be ignored.
		/// </summary>
		public const string IgnoreTextChanges = "IgnoreTextChanges";
	}
}
