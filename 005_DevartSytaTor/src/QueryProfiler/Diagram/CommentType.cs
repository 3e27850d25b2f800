/*
 * The kinds of comment text a query profiler diagram can carry.
 */
namespace Devart.SytaTor.QueryProfiler.Diagram
{
	public enum CommentType
	{
		Cost,
		OperationName,
		ObjectInfoText,
		Additional,
		Link,
		Triggers
	}
}
