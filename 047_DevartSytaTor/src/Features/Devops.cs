/*
 * Holds one feature-name constant, DevopsSupport, for DevOps support.
 */
namespace Devart.SytaTor.Features
{
	public static class Devops
	{
		public const string Support = "DevopsSupport";
	}
}
