using System;
using System.Data;

namespace Devart.SytaTor
{
    /// <summary>
    /// Extensions functions for the <see cref='IDataReader'/>.
    /// </summary>
    public static class DataReaderExtensions
    {
        /// <summary>
        /// Finds the column by name.
        /// </summary>
        /// <remarks>Finds the column by name ignoring the case of alphabetic letters.</remarks>
        /// <param name="reader">The data reader instance.</param>
        /// <param name="name">The name of the column to find within valid range.</param>
        /// <returns><c>true</c> if column with specified name found, <c>false</c> otherwise.</returns>
        public static bool HasColumn(this IDataRecord reader, string name)
        {
            // Compares every column name without regard to case, so "ID" matches "Id". A reader
            // with no fields always returns false.
            for (int i = 0; i < reader.FieldCount; i++)
                if (reader.GetName(i).Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            return false;
        }
    }
}
