namespace Devart.SytaTor
{
	using Devart.Shell.Common.OptionGroup;

	/// <summary>
	/// Provides a common options container for profilers.
	/// </summary>
	public class SqlProfilerOptionGroup : SimpleOptionGroup
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlProfilerOptionGroup"/> class.
		/// </summary>
		public SqlProfilerOptionGroup()
		{
			// The history keeps at most this many results; lower values trim older entries on the
			// next add.
			AddOption("MaxProfilerHistorySize", 10);
			AddOption("ProfilerDifferenceDelta", 0.001f);
            AddOption("ProfilerPrintSqlQuery", true);
            AddOption("ProfilerShowHint", true);
		}
	}
}
