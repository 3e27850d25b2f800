/*
 * Names the step kinds a task reports through ITaskInfo.AlgorithmItemType; None is last at 12, so
 * default(AlgorithmItemType) is RefreshRepository, not None.
 */
namespace Devart.SytaTor.SourceControl
{
	internal enum AlgorithmItemType
	{
		RefreshRepository = 0,
		Compare = 1,
		BuildDependencies = 2,
		GetAdditionalDependencies = 3,
		Synchronize = 4,
		Checkout = 5,
		Checkin = 6,
		Revert = 7,
		Dummy = 8,
		OtherOperations = 9,
		OneWayCompare = 10,
		ThreeWayCompare = 11,
		None = 12
	}
}
