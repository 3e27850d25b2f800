namespace Devart.Shell.Vs
{
	public enum DebugEventType
	{
		EVENT_ASYNCHRONOUS, // See IDebugEventCallback2 for asynchronous debug event information.
		EVENT_SYNCHRONOUS,
		EVENT_STOPPING = 2, // See IDebugEventCallback2 for stopping debug event information.
		/// <summary>
		/// Alias of EVENT_STOPPING, so both names compare equal and ToString may show either.
		/// </summary>
		EVENT_ASYNC_STOP = EVENT_STOPPING,
		EVENT_SYNC_STOP = 3, // See IDebugEventCallback2 for synchronous stop debug event information.
		EVENT_IMMEDIATE = 4, // Note that immediately before this event is considered UI Sync, the event is considered Asynchronous.
		EVENT_EXPRESSION_EVALUATION = 8,
	}


}
