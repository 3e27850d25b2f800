/*
 * Integer codes for three kinds of file change: create, modify and delete.
 */
namespace Devart.SytaTor
{
	internal static class FileAction
	{
		public const int Create = 1;

		public const int Modify = 2;

		public const int Delete = 3;

	}
}
