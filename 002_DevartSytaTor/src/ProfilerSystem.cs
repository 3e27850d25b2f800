#region Using Directives


using Devart.Shell;
#endregion

namespace Devart.SytaTor
{
	#region Profiler interfaces

	/// <summary>
	/// Return ProfileDifference
	/// </summary>
	public enum ProfilerDifference
	{
		/// <summary>
		/// No difference
		/// </summary>
		Nonsignificant,
		/// <summary>
		/// X is greater than Y
		/// </summary>
		Greater,
		/// <summary>
		/// X is less than Y
		/// </summary>
		Lesser,
		/// <summary>
		/// Any difference
		/// </summary>
		Any,
		// The names the MySQL profiler's views and comparers give the same kinds.
		None = Nonsignificant,
		Equal = Nonsignificant,
		Less = Lesser,
		Different = Any,
		DurationMore = Greater,
		DurationLess = Lesser,
		DurationEqual = Any
	}

	/// <summary>
	/// A callback function used to implement a custom row comparer.
	/// </summary>
	/// <param name="keyColumnValue">A key column value.</param>
	/// <param name="x">First DataRow</param>
	/// <param name="y">Second DataRow</param>
	/// <returns>The difference between the rows.</returns>
	public delegate ProfilerDifference RowComparisonDelegate(object keyColumnValue, object x, object y);

	/// <summary>
	/// View that displays a profiler element.
	/// </summary>
	public interface IProfilerElementView : IClipboardUser
	{
		/// <summary>
		/// Each Can flag guards its action: call SelectAll only when CanSelectAll is true, and
		/// Print only when CanPrint is true.
		/// </summary>
		bool CanSelectAll { get; }

		bool CanPrint { get; }

		void Print();

		void SelectAll();

		/// <summary>
		/// Shows one element of a stored profiler result under the given header text.
		/// </summary>
		void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText);

		void OnDeactivate();
	}

	#endregion

	#region Enumerations

	/// <summary>
	/// Determines how query execution is to be timed.
	/// </summary>
	public enum TimingMode
	{
		/// <summary>
		/// Execution time is calculated by the Execute method of
		/// the IDbCommand interface.
		/// </summary>
		Execute,
		/// <summary>
		/// Time is calculated by the DataReader methods: 
		/// Read, NextResult, Close, GetSchemaTable.
		/// </summary>
		Fetch
	}

	#endregion
}
