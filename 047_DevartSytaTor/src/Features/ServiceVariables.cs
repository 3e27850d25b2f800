/*
 * Holds the ServiceVariables module's feature name, whose value is ServiceVeribles.
 */
namespace Devart.SytaTor.Features
{
	public static class ServiceVariables
	{
		public const string Module = "ServiceVeribles";

	}
}
