using System.Collections.Generic;

namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// How many entities of each type a SubmitChanges added, modified and deleted.
	/// </summary>
	public sealed class ChangeSetInfo
	{
		public Dictionary<string, int> Added { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, int> Modified { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, int> Deleted { get; set; } = new Dictionary<string, int>();
	}
}
