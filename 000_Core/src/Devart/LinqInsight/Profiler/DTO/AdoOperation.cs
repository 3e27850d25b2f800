using System;

namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// One call to the database provider made by an ORM operation; IsoLevel is an IsolationLevel
	/// and CommandType a CommandType, as numbers.
	/// </summary>
	public sealed class AdoOperation
	{
		public AdoOperationType Type { get; set; }
		public string ObjectTypeName { get; set; }
		public string ConnectionString { get; set; }
		public int IsoLevel { get; set; }
		public int CommandType { get; set; }
		public int CommandTimeout { get; set; }
		public string SQL { get; set; }
		public ParameterInfo[] Parameters { get; set; }
		public TimeSpan Duration { get; set; }
		public bool Failed { get; set; }
	}
}
