/*
 * Holds the single feature-name constant, DbObjectRepository, for script support.
 */
namespace Devart.SytaTor.Features
{
	public static class ScriptSupport
	{
		public const string DbObjectRepository = "DbObjectRepository";
	}
}
