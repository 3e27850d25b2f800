using System;
using System.Data;


namespace Devart.SytaTor
{
	/// <summary>
	/// Provides extension methods for <see cref="IDataReader"/> interface.
	/// </summary>
	public static class DataReaderExtensions
	{
		public static bool HasColumn(this IDataRecord reader, string name)
		{
			for (int i = 0; i < reader.FieldCount; i++)
			{
				// The column name match ignores case, so "Id" and "ID" are treated as the same
				// column.
				if (reader.GetName(i).Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
