/*
 * Feature-name constants for script execution, its command line and runs on multiple targets.
 */
namespace Devart.SytaTor.Features
{
	public static class ExecuteScript
	{
		public const string Module = "ExecuteScript";

		public const string CommandLine = "ExecuteScriptCmd";

		public const string RunScriptOnMultipleTargets = "RunScriptOnMultipleTargets";
	}
}
