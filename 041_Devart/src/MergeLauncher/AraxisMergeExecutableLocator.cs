/*
 * Resolves the tool's executable path from a COM class id into a static field shared by all
 * instances.
 */
namespace MergeLauncher
{
	internal sealed class AraxisMergeExecutableLocator : ExecutableLocatorBase
	{
		private static string exePath;

		public AraxisMergeExecutableLocator()
		{
			ToolName = "AraxisMerge60";
		}

		internal static bool ResolveExecutablePath()
		{
			ExecutableLocatorBase.ResolvePathFromClassId(ref exePath, typeof(Araxis.Merge60.Application).GUID);
			// A null or empty path counts as not found.
			return !string.IsNullOrEmpty(exePath);
		}

		protected override string ExecutablePath
		{
			get { return exePath; }
		}
	}
}
