namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// An exception that an operation ended with, and its inner exceptions.
	/// </summary>
	public sealed class ExceptionInfo
	{
		public string Type { get; set; }
		public string Message { get; set; }
		public string Source { get; set; }
		public string Site { get; set; }
		public string StackTrace { get; set; }
		public ExceptionInfo Inner { get; set; }
	}
}
