/*
 * Names the operation a task belongs to; None is 8, so the default value is Refresh.
 */
namespace Devart.SytaTor.SourceControl
{
	internal enum AlgorithmType
	{
		Refresh = 0,
		GetLatest = 1,
		Commit = 2,
		Undo = 3,
		Revert = 4,
		GetDependencies = 5,
		UpdateDf = 6,
		CleanDf = 7,
		None = 8
	}
}
