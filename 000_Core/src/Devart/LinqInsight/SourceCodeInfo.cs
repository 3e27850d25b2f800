using System.Collections.Generic;

namespace Devart.LinqInsight
{
	/// <summary>
	/// Where the query to analyse stands: the source file and caret, the method around it, the
	/// built assembly and the configuration files of the projects (assembly name or folder to path).
	/// </summary>
	public sealed class SourceCodeInfo
	{
		public string FilePath { get; set; }
		public int CaretLine { get; set; }
		public int CaretColumn { get; set; }
		public string MethodName { get; set; }
		public KnownLanguages Language { get; set; }
		public string AssemblyLocation { get; set; }
		public Dictionary<string, string> ConfigFiles { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// The analyser's own data for this source, such as the Roslyn adapter of the document.
		/// </summary>
		public object Tag { get; set; }
	}
}
