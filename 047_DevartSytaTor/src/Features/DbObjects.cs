/*
 * Feature-name constants for dependencies, refactoring, partitioning and object privileges of
 * database objects.
 */
namespace Devart.SytaTor.Features
{
	public static class DbObjects
	{
		public const string Dependencies = "Dependencies";

		public const string Refactoring = "DbObjectRefactoring";

		public const string Partitioning = "Partitioning";

		public const string ObjectPrivileges = "ObjectPrivileges";
	}
}
