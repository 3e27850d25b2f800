/*
 * Base class for one queued query job. It holds a name, a connection, an optional group and a job
 * state. A subclass supplies GetQuery, which builds the SQL text from the server information, and
 * ReadRow, which is called once per result row. The static helpers build query text with the
 * invariant culture, quote literals and read typed columns that may be null. The group doubles as
 * the shared context, and subclasses cast it to their own context type to store what they read.
 */
using System;
using System.Data;
using System.Globalization;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
    internal abstract class NamedStatement : INamedStatement, INamedJob
    {
        public NamedStatement(string name, IDataConnectionSupport connectionSupport)
            : this(name, connectionSupport, null)
        {
        }

        public NamedStatement(string name, IDataConnectionSupport connectionSupport, IJobGroup jobGroup)
        {
            this.Name = name;
            this.ConnectionSupport = connectionSupport;
            // The group may be null when the two-argument constructor is used.
            this.Group = jobGroup;
        }

        #region INamedStatement Members

        public string Name
        {
            get;
            private set;
        }

        public virtual JobState State
        {
            get;
            set;
        }

        public virtual IJobGroup Group
        {
            get;
            private set;
        }

        public IDataConnectionSupport ConnectionSupport
        {
            get;
            private set;
        }

        #endregion

        protected static string Format(string pattern, params object[] args)
        {
            // The invariant culture keeps numbers such as positions and sizes free of
            // locale-specific separators in the SQL text.
            return string.Format(CultureInfo.InvariantCulture, pattern, args);
        }

        protected static string EscapeQuotes(string value)
        {
            // Doubling single quotes lets a value sit inside an N'...' literal. Null stays null,
            // and Format then renders it as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        protected static string WrapToSpExecute(string query, string databaseName)
        {
            query = NamedStatement.Format(query, RestoreQueries.DbNameParam);
            return NamedStatement.Format(RestoreQueries.ExecuteSql, query, EscapeQuotes(databaseName));
        }

        /// <summary>
        /// The column is looked up by name, then checked for DBNull. A null column yields
        /// defaultValue, which is default(T) unless given. Otherwise the typed getter reads the
        /// column at that ordinal.
        /// </summary>
        protected static T GetValue<T>(IDataReader reader, string columnName, Func<int, T> readValueFunc, T defaultValue = default(T))
        {
            int ordinal = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(ordinal))
            {
                return defaultValue;
            }

            return readValueFunc(ordinal);
        }

        public abstract string GetQuery(IServerInformation serverInformation);
        public abstract void ReadRow(IDataReader reader, IServerInformation serverInformation);
    }
}
