/*
 * Comment kinds for plan diagram items, and animated link states.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
  internal enum CommentType
  {
    Cost,
    OperationName,
    ObjectTypeText,
    IndexText,
    LiveExecutionTime,
    LiveEstimatedRowCount,
    Link,
    ExecutionProgress
  }

  /// <summary>
  /// The explicit 2 on Stopped equals its implicit position.
  /// </summary>
  internal enum AnimatedLinkStates {Unstarted, Animating, Stopped = 2}
}
