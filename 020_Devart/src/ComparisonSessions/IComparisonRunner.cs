/*
 * Declares what a comparison runner does with sets of ComparisonPair: prepare, include, exclude,
 * compare with a chosen algorithm, save to a file and cancel.
 */
namespace ComparisonSessions
{
	#region Using Directives

	using System.Collections.Generic;
	using Devart.SytaTor.SourceControl;
    using Devart.SytaTor.Compare;
	using ComparisonStates;
	using ComparisonTasks;
    #endregion

	internal interface IComparisonRunner
	{
		ITaskProgressListener Listener { get; set; }

		void SaveObjects(IEnumerable<ComparisonPair> objects, string fileName);

		void IncludeObjects(IEnumerable<ComparisonPair> objects);

		/// <summary>
		/// Returns the schema comparison objects produced for the included pairs.
		/// </summary>
		ICollection<ISchemaComparisonObject> CompareObjects(IEnumerable<ComparisonPair> includedObjects, AlgorithmType algorithm);

		void Prepare();

		void ExcludeObjects(IEnumerable<ComparisonPair> objects);

		void Cancel();
	}
}
