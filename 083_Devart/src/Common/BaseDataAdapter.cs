/*
 * Fills tables through the select command and loads schemas, and gives names to result columns.
 * FillPage opens the select command's connection if it is closed and asks the command for a range
 * of records. It passes the reader to FillFromDataReader, which FillFromReader also calls, so an
 * override there covers both ways of filling. Both FillSchema overrides pass their tables through
 * RemoveMaxLengthLimits. MakeUniqueColumnNames renames empty and repeated names so that no two
 * results match when case is ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
    /// <summary>
    /// This object represents a DataAdapter intended to
    /// use with other components of the provider.
    /// </summary>
    internal abstract class BaseDataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapter

    {
        internal int FillFromReader(DataTable dataTable, IDataReader dataReader)
        {
            // The cast throws InvalidCastException for a reader that is not a DbDataReader.
            return FillFromDataReader(dataTable, (DbDataReader)dataReader);
        }

        protected virtual int FillFromDataReader(DataTable dataTable, DbDataReader dataReader)
        {
            return Fill(dataTable, dataReader);
        }

        public int FillPage(DataTable dataTable, int startRecord, int maxRecords)
        {
            CommandBehavior behavior = CommandBehavior.Default;
            CommandBase command = (CommandBase)(object)SelectCommand;
            // When this method opens the connection, CloseConnection makes closing the reader
            // close the connection again. A connection that was already open is left open.
            if (command.Connection != null && command.Connection.State == ConnectionState.Closed)
            {
                command.Connection.Open();
                behavior = CommandBehavior.CloseConnection;
            }
            DbDataReader reader;
            try
            {
                reader = command.ExecuteDataReaderRange(behavior, startRecord, maxRecords);
            }
            catch
            {
                // If execution fails no reader exists to close the connection, so it is closed
                // here.
                if (behavior == CommandBehavior.CloseConnection)
                    command.Connection.Close();
                throw;
            }
            try
            {
                return FillFromDataReader(dataTable, reader);
            }
            finally
            {
                // Runs even when filling throws, which also closes a connection opened above.
                reader.Close();
            }
        }

        protected override DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType, string srcTable, IDataReader dataReader)
        {
            DataTable[] result = base.FillSchema(dataSet, schemaType, srcTable, dataReader);
            RemoveMaxLengthLimits(result);
            return result;
        }

        protected override DataTable FillSchema(DataTable dataTable, SchemaType schemaType, IDataReader dataReader)
        {
            DataTable result = base.FillSchema(dataTable, schemaType, dataReader);
            // Limits are removed from the table passed in, whatever the base returns.
            RemoveMaxLengthLimits(new DataTable[] { dataTable });
            return result;
        }

        protected virtual void RemoveMaxLengthLimits(DataTable[] tables)
        {
            foreach (DataTable tableSchema in tables)
                foreach (DataColumn column in tableSchema.Columns)
                    column.MaxLength = -1;
        }

        /// <summary>
        /// Returns true only for Ignore. Add, AddWithKey and any other value return false, and
        /// Error throws.
        /// </summary>
        protected static bool HandleMissingColumn(string columnName, string tableName, MissingSchemaAction action)
        {
            switch (action)
            {
                case MissingSchemaAction.Add:
                case MissingSchemaAction.AddWithKey:
                    return false;
                case MissingSchemaAction.Error:
                    throw new InvalidOperationException(String.Format("Missing the DataColumn {0} in the DataTable {1}.", columnName, tableName));
                case MissingSchemaAction.Ignore:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Transforms the given list of names to unique names according
        /// to the DataColumn naming scheme.
        /// </summary>
        /// <param name="names">The list of names to transform.</param>
        /// <returns>The list of transformed unique names.</returns>
        protected internal static string[] MakeUniqueColumnNames(ICollection<string> names)
        {
            return MakeUniqueColumnNames(names, true);
        }

        /// <summary>
        /// Each name keeps its position. For {"Id", "", "id"} the result is {"Id", "Column1",
        /// "Id1"}.
        /// </summary>
        protected static string[] MakeUniqueColumnNames(ICollection<string> names, bool useFirstName)
        {
            int length = names.Count;

            List<string> usedNames = new List<string>(names);
            string[] result = new string[length];
            List<KeyValuePair<string, int>> namesToReplace = new List<KeyValuePair<string, int>>(length / 2);
            int i, j;
            for (i = 0; i < length; i++)
            {
                string name = usedNames[i];
                result[i] = name;

                // In a group of equal names each one flags the next, so the first stays and the
                // later ones are renamed. Empty names are always renamed.
                if (ConnectionHelper.IsNullOrEmpty(name))
                    namesToReplace.Add(new KeyValuePair<string,int>(name, i));
                else
                    for (j = i + 1; j < length; j++)
                        if (String.Compare(name, usedNames[j], StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // With useFirstName false the new name keeps the casing of the later
                            // name.
                            string originalName = useFirstName ? name : usedNames[j];

                            namesToReplace.Add(new KeyValuePair<string, int>(originalName, j));
                            break;
                        }
            }

            foreach (KeyValuePair<string, int> localKVP in namesToReplace)
            {
                string newNameBase = localKVP.Key;
                string newName = newNameBase;
                int i1 = 1;
                // Empty names start from "Column1" and count on with "Column2" and so on.
                if (ConnectionHelper.IsNullOrEmpty(newNameBase))
                {
                    newNameBase = "Column";
                    newName = "Column1";
                    i1 = 2;
                }

                int kvpj = localKVP.Value;
                
                // usedNames holds every input name and every name given so far, so a new name
                // never repeats either.
                while (ContainsName(usedNames, newName))
                {
                    newName = newNameBase + i1;
                    i1++;
                }

                result[kvpj] = newName;
                usedNames.Add(newName);
            }

            return result;
        }

        private static bool ContainsName(ICollection<string> names, string name)
        {
            foreach (string s in names)
                if (String.Compare(name, s, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;

            return false;
        }
    }
}
