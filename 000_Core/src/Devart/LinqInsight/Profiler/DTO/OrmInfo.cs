namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// The data context (of which ORM, of which type) that ran an operation.
	/// </summary>
	public sealed class OrmInfo
	{
		public KnownOrms Type { get; set; }
		public string TypeName { get; set; }
		public string TypeFullName { get; set; }
	}
}
