/*
 * Exposes the fields of a CommandResult as parameters, one per field, named by its alias or else
 * its name. ReadRow copies the current field values into them and turns database nulls into null.
 */
namespace Devart.Data
{
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class ReaderParameters: ParameterCollection, DataReader, CommandContext, IEnumerable<IParameter>
    {
        private CommandResult reader;

        internal ReaderParameters(CommandResult reader)
        {
            this.reader = reader;
            foreach (ColumnDescriptor column in reader.GetFields())
                this.Add(column.Alias ?? column.Name, column.DbType, null);
        }

        /// <summary>
        /// Returns false without copying anything when IsEditable is false. Values are matched by
        /// GetName(i), ignoring case, so a field registered under an alias that differs from its
        /// name makes the indexer throw InvalidOperationException.
        /// </summary>
        public bool ReadRow()
        {
            if (this.reader.IsEditable())
            {
                for (int i = 0; i < this.reader.FieldCount; i++)
                {
                    this[this.reader.GetName(i)].Value = this.reader.IsDBNull(i) ? null : this.reader.GetValue(i);
                }
                return true;
            }
            return false;
        }
    }
}
