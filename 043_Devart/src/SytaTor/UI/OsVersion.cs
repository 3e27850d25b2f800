/*
 * Operating system version number, split into major, minor and build parts.
 */
namespace SytaTor.UI
{
	internal struct OsVersion
	{
		public uint MajorVersion;

		public uint MinorVersion;

		public uint BuildNumber;
	}
}
