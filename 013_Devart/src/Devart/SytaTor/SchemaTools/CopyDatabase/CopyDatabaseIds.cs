/*
 * Holds the fixed identifier of the copy-database operation.
 */
using System;

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
	internal static class CopyDatabaseIds
	{
		public static readonly Guid OperationId = new Guid("0A7C82A1-6407-4DDB-8F5C-CF70985BCB1E");
	}
}
