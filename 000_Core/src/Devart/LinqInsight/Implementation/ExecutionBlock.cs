using System.Collections.Generic;

namespace Devart.LinqInsight.Implementation
{
	/// <summary>
	/// What an analyser found for one query: the code to show and to run, its parameters, the
	/// data context it starts from and what it needs to compile.
	/// </summary>
	public sealed class ExecutionBlock
	{
		public string DisplayCode { get; set; }
		public string MainCode { get; set; }
		public string LocalsCode { get; set; }
		public IQueryProviderInfo Provider { get; set; }
		public string AppConfigPath { get; set; }
		public HashSet<string> Usings { get; set; } = new HashSet<string>();
		public List<QueryParameter> Parameters { get; set; } = new List<QueryParameter>();
		public HashSet<string> UsedTypes { get; set; }
		public List<string> References { get; set; }
	}
}
