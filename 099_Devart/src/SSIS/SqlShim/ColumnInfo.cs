using System;

namespace Devart.SSIS.SqlShim
{
	/// <summary>
	/// Supplies the metadata of the input columns.
	/// </summary>
	public class ColumnInfo
	{
		/// <summary>
		/// Gets or sets the name of the column.
		/// </summary>
		public string ColumnName;

		/// <summary>
		/// Gets or sets the type of the column.
		/// </summary>
		public Type ClrType;

		/// <summary>
		/// Gets or sets the data type used in SSIS.
		/// </summary>
		public Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType DtsDataType;

		/// <summary>
		/// Gets or sets a value indicating whether the column allows null values.
		/// </summary>
		public bool IsNullable;

		/// <summary>
		/// Gets or sets the length of the column.
		/// </summary>
		public int MaxLength;

		/// <summary>
		/// Gets or sets the position of the column data.
		/// </summary>
		public int SourceOrdinal = -1;

		/// <summary>
		/// Gets or sets the position of the column in external metadata.
		/// </summary>
		public int ColumnOrdinal = -1;
	}
}
