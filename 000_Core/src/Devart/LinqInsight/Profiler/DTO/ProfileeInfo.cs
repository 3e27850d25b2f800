namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// The process and application domain that a message comes from.
	/// </summary>
	public sealed class ProfileeInfo
	{
		public int ProcessId { get; set; }
		public string ProcessName { get; set; }
		public int AppDomainId { get; set; }
		public string AppDomainName { get; set; }
	}
}
