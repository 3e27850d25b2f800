/*
 * Feature-name constants for SQL documents: the document outline, their options and autocommit.
 */
namespace Devart.SytaTor.Features
{
	public static class SqlDocument
	{
		public const string DocumentOutline = "DocumentOutline";

		public const string Options = "SqlDocumentsOptions";

		public const string Autocommit = "Autocommit";
	}
}
