/*
 * Feature-name constants for the execution listener, its execution warnings and its notifications.
 * Warnings and notifications each have a pair of options-page names, one with a SytaTorStudio
 * prefix and one with a ZalbeLia prefix. Apart from Module, each value equals its field name.
 */
namespace Devart.SytaTor.Features
{
	public static class ExecutionListener
	{
		public const string Module = "ExecutionListener";

		public const string ExecutionWarnings = "ExecutionWarnings";

		public const string ExecutionWarningsDynamicCategory = "ExecutionWarningsDynamicCategory";

		public const string ExecutionWarningsIgnoreCodeFragments = "ExecutionWarningsIgnoreCodeFragments";

		public const string SytaTorStudioExecutionWarningsOptionPage = "SytaTorStudioExecutionWarningsOptionPage";

		public const string ZalbeLiaExecutionWarningsOptionPage = "ZalbeLiaExecutionWarningsOptionPage";

		public const string SytaTorStudioNotificationsOptionsPage = "SytaTorStudioNotificationsOptionsPage";

		public const string ZalbeLiaNotificationsOptionsPage = "ZalbeLiaNotificationsOptionsPage";

		public const string Notifications = "Notifications";
	}
}
