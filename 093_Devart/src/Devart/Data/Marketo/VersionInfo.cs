/*
 * Holds the short and full version strings as compile-time constants.
 */
namespace Devart.Data.Marketo
{
	internal class VersionInfo
	{
		public const string Version = "1.0.0";
		public const string FullVersion = "1.0.0.0";
		public VersionInfo()
		{
		}
	}
}
