namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Process priority levels.
	/// IntellisenseService could have different set of automatic expander processes, and each one
	/// is connected with a particular integer number (a priority level).
	/// When a user inputs character in Source View and some of the SQL
	/// Intellisense features are enabled,  IntellisenseService checks receives a signal,
	/// checks current conditions (SignalType), remembers the input position, and then
	/// activates tracking/expanding processes. The system waits until the process is finished
	/// or the user presses any key or clicks mouse button somewere. The signal to processes initiating
	/// is defined in the Intellisense settings.
	/// </summary>
	public static class ProcessPriority
	{
		/// <summary>
		/// No process.
		/// </summary>
		public const int None = 0;
		
		/// <summary>
		/// Low priority process level.
		/// </summary>
		public const int Low = 100;
		
		/// <summary>
		/// Below medium priority process level.
		/// </summary>
		public const int BelowMedium = 200;

		/// <summary>
		/// Medium priority process level.
		/// </summary>
		public const int Medium = 300;
		
		/// <summary>
		/// Above Medium priority process level.
		/// </summary>
		public const int AboveMedium = 400;
		
		/// <summary>
		/// High priority process level.
		/// </summary>
		public const int High = 500;
	}
}
