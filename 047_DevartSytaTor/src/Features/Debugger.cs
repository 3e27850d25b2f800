/*
 * Feature-name constants for the debugger module and its SSMSDebugger extension.
 */
namespace Devart.SytaTor.Features
{
	public static class Debugger
	{
		public const string Module = "Debugger";

		public const string Extension = "SSMSDebugger";

	}
}
