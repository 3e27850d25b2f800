/*
 * Contract for running source-control operations over sets of ComparisonObject items, with
 * progress reported to whatever listener is assigned to ProgressListener. GetDependentObjects is
 * told which AlgorithmType it serves, and Cancel is the one member that takes no arguments.
 */
using System.Collections.Generic;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Controls;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	internal interface ISourceControl
	{
		IProgressListener ProgressListener { get; set; }

		void Commit(IEnumerable<ComparisonObject> objects, string comment);

		void GetLatest(IEnumerable<ComparisonObject> objects);
		
		ICollection<ISchemaComparisonObject> GetDependentObjects(IEnumerable<ComparisonObject> includedObjects, AlgorithmType algorithmType);

		void Refresh();

		void Undo(IEnumerable<ComparisonObject> objects);

		void Cancel();
	}
}
