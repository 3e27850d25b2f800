using System.Collections.Generic;

namespace CwAZPtFXERK6jjBHTPK
{
	/// <summary>
	/// The stack filter that the project settings make (ProjectSettings.FilterSettings).
	/// </summary>
	internal sealed class FilterSnapshot : Devart.LinqInsight.Profiler.DTO.FilterSnapshot
	{
		internal void eIxhWRo1AB(List<string> namespaces, List<string> typeNames, List<string> methodNames)
		{
			SetFilter(namespaces, typeNames, methodNames);
		}
	}
}
