/*
 * Holds the single feature-name constant of the DbObjectUI module.
 */
namespace Devart.SytaTor.Features
{
	public static class DbObjectUI
	{
		public const string Module = "DbObjectUI";
	}
}
