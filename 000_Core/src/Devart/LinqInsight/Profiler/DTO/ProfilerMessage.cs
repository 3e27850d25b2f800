using System;

namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// One ORM operation that the profiled program reported: its LINQ, the entities, the calls to
	/// the database provider it made, where it was called from and how it ended.
	/// </summary>
	public sealed class ProfilerMessage
	{
		public OrmOperationType Type { get; set; }
		public OrmInfo Orm { get; set; }
		public int ContextId { get; set; }
		public DateTime TimeStamp { get; set; }
		public TimeSpan Duration { get; set; }
		public int ThreadId { get; set; }
		public string ThreadName { get; set; }
		public string LINQ { get; set; }
		public string[] Entities { get; set; }
		public ChangeSetInfo Changes { get; set; }
		public AdoOperation[] AdoOperations { get; set; }
		public StackTraceInfo StackTrace { get; set; } = new StackTraceInfo();
		public ExceptionInfo Error { get; set; }
	}
}
