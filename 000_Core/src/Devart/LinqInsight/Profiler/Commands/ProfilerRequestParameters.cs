using System;
using System.Collections.Generic;
using System.Linq;
using Devart.LinqInsight.Profiler.DTO;

namespace Devart.LinqInsight.Profiler.Commands
{
	/// <summary>
	/// The stack filter sent with a profiler request: frames in the given namespaces (and the
	/// namespaces under them), of the given type names or of the given method names are the
	/// system's, not the program's.
	/// </summary>
	public class ProfilerRequestParameters
	{
		private List<string> namespaces = new List<string>();
		private List<string> typeNames = new List<string>();
		private List<string> methodNames = new List<string>();

		internal void SetFilter(IEnumerable<string> namespaceFilter, IEnumerable<string> typeNameFilter, IEnumerable<string> methodNameFilter)
		{
			namespaces = (namespaceFilter ?? new string[0]).ToList();
			typeNames = (typeNameFilter ?? new string[0]).ToList();
			methodNames = (methodNameFilter ?? new string[0]).ToList();
		}

		internal bool IsSystemFrame(StackFrameInfo frame)
		{
			string ns = frame.TypeNamespace ?? string.Empty;
			return namespaces.Any(n => ns == n || ns.StartsWith(n + ".", StringComparison.Ordinal))
				|| typeNames.Contains(frame.TypeName)
				|| methodNames.Contains(frame.MethodName);
		}
	}
}
