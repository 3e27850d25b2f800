/*
 * Base class for the query jobs that Aplu runs. Each job carries a name, a state, an optional
 * parent object that receives its results, and the connection it queries. Subclasses supply vpqL,
 * the command text for a given server, and Ipqa, which Aplu calls once for each row of the result.
 * The static helpers format templates independently of culture, wrap a query for a named database,
 * and read nullable columns with a fallback value.
 */
using System;
using System.Globalization;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal abstract class Tp87 : pp8M, lp8a
    {
        private string name;

        /// <summary>
        /// Holds the default value of sp8L until VplJ sets it to Queued; DoWork later sets
        /// Completed or Failed.
        /// </summary>
        private sp8L state;

        /// <summary>
        /// This is the object that collects the job's results. Subclasses cast it to the type they
        /// fill, so each job must be given a parent of that type.
        /// </summary>
        private Jp8X parent;

        private Devart.SytaTor.IDataConnectionSupport connectionSupport;

        // constructors
        public Tp87(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport)
        :
            this(name, connectionSupport, null)
        {
        }
        /// <summary>
        /// The two-argument constructor arrives here with a null parent, which DoWork treats as
        /// having no parent to check.
        /// </summary>
        public Tp87(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, Jp8X parent)
        {
            Name = name;
            ConnectionSupport = connectionSupport;
            SetParent(parent);
        }

        // properties
        public string Name
        {
            get
            {
                return name;
            }
            private set
            {
                name = value;
            }
        }

        public virtual sp8L State
        {
            get
            {
                return state;
            }
        }

        public virtual void fpqS(sp8L value)
        {
            state = value;
        }

        public virtual Jp8X TpqN()
        {
            return parent;
        }

        private void SetParent(Jp8X value)
        {
            parent = value;
        }

        public Devart.SytaTor.IDataConnectionSupport ConnectionSupport
        {
            get
            {
                return connectionSupport;
            }
            private set
            {
                connectionSupport = value;
            }
        }

        // methods
        protected static string Up8B(string format, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        protected static string pp8W(string query, string databaseName)
        {
            // The query template's first placeholder is filled with upl9.Vplp, then the result and
            // the database name are placed into upl9.WplE.
            query = Up8B(query, new object[] {
			upl9.Vplp
		});
            return Up8B(upl9.WplE, new object[] {
			query,
			databaseName
		});
        }

        protected static T ip8j<T>(System.Data.IDataReader reader, string columnName, System.Func<int, T> getValue, T defaultValue = default)
        {
            int ordinal = reader.GetOrdinal(columnName);
            // A NULL column yields defaultValue without calling getValue; for example, a NULL
            // "position" in Tpla gives -1.
            if (!reader.IsDBNull(ordinal))
            {
                return getValue(ordinal);
            }

            return defaultValue;
        }

        /// <summary>
        /// ExecuteQuery calls this once, before it creates the command.
        /// </summary>
        public abstract string vpqL(Devart.SytaTor.IServerInformation serverInformation);

        public abstract void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation);
    }
}
