namespace Devart.LinqInsight.Profiler.DTO
{
	public sealed class StackTraceInfo
	{
		/// <summary>
		/// The innermost frame first.
		/// </summary>
		public StackFrameInfo[] Frames { get; set; } = new StackFrameInfo[0];
	}
}
