namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// A parameter of a command; Type is a DbType and Direction a ParameterDirection, as numbers.
	/// </summary>
	public sealed class ParameterInfo
	{
		public string Name { get; set; }
		public int Type { get; set; }
		public int Direction { get; set; }
		public bool Nullable { get; set; }
		public int Size { get; set; }
		public byte Precision { get; set; }
		public byte Scale { get; set; }
		public object Value { get; set; }
	}
}
