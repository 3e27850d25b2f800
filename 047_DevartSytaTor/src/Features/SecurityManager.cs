/*
 * Holds the single feature-name constant for the security manager module.
 */
namespace Devart.SytaTor.Features
{
	public static class SecurityManager
	{
		public const string Module = "SecurityManager";

	}
}
