using System;

namespace Devart.LinqInsight
{
	internal static class ProjectTypeChecker
	{
		private const string WebSiteProjectKind = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

		/// <summary>
		/// Whether the project is a web site (built by ASP.NET, not by MSBuild).
		/// </summary>
		internal static bool onRTn9Zgfq(EnvDTE.Project project)
		{
			return project != null && string.Equals(project.Kind, WebSiteProjectKind, StringComparison.OrdinalIgnoreCase);
		}
	}
}
