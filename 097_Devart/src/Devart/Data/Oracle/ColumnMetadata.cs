/*
 * Holds a column's ordinal, set at construction, plus nullability, key and name fields.
 */
namespace Devart.Data.Oracle
{
	internal class ColumnMetadata
	{
		public short Ordinal;

		public bool IsNullable;

		public bool IsKey;

		public string Name;

		public ColumnMetadata(short A_0)
		{
			this.Ordinal = A_0;
		}
	}
}
