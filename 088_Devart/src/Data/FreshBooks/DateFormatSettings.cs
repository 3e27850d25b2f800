/*
 * Holds the date format used when writing an entity's payload, an SqlLiteralWriter, and the
 * parameter index of the ID column. Every instance starts with the format "yyyy-MM-dd HH:mm:ss".
 * The entity name "TimeEntry" switches it to a pattern with a T between date and time and a
 * trailing Z.
 */
using System;

namespace Devart.Data.FreshBooks
{
    class DateFormatSettings : JsonPayloadWriter, ItemSchemaPair
    {
        SqlLiteralWriter parameters;

        public DateFormatSettings()
        {
            this.SetDateFormat("yyyy-MM-dd HH:mm:ss");
            this.Parameters(new SqlLiteralWriter());
        }

        /// <summary>
        /// -1 means unset; GetId throws until SetIdColumnIndex supplies a real index.
        /// </summary>
        int idColumnIndex = -1;

        public DateFormatSettings(string entityName) : this()
        {
            // The match is exact and case-sensitive. Every other name keeps the default format set
            // by the chained constructor.
            if (entityName == "TimeEntry")
            {
                this.SetDateFormat("yyyy-MM-ddTHH:mm:ssZ");
            }
        }

        public SqlLiteralWriter Parameters()
        {
            return parameters;
        }

        void Parameters(SqlLiteralWriter value)
        {
            parameters = value;
        }

        protected override object GetDefaultValue(ColumnMetadata column)
        {
            // Gives null for every column, so no column gets a default value here.
            return null;
        }

        public void SetIdColumnIndex(int index)
        {
            idColumnIndex = index;
        }

        public T GetId<T>(IParameterCollection command)
        {
            if (idColumnIndex == -1)
            {
                throw new InvalidOperationException("Invalid parameter index for ID column.");
            }
            // Converts through Convert.ChangeType, so a string parameter "42" read as int gives
            // 42.
            return (T)Convert.ChangeType(command[idColumnIndex].Value, typeof(T));
        }
    }
}
