namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// The commands of the package's first command set.
	/// </summary>
	internal static class CommandIds
	{
		internal const uint RunQuery = 0x100;
		internal const uint ShowInteractiveWindow = 0x101;
		internal const uint ShowProfilerWindow = 0x102;
	}
}
