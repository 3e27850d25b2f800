/*
 * Holds the ServiceControl module's feature name, whose value is ServiceContrl.
 */
namespace Devart.SytaTor.Features
{
	public static class ServiceControl
	{
		public const string Module = "ServiceContrl";
	}
}
