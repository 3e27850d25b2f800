/*
 * Runs the three built-in procedures getupdated, getdeleted and getuserid, matched without regard
 * to case through ToLower. The outer class declares the expected argument types for each name and
 * builds a StoredProcedureExecutor. The executor fixes a one-column string Id result shape at
 * construction and, on Read, calls the matching connection method and returns the ids through an
 * ArrayDataReader. Any other name is rejected: GetArgumentTypes returns null and the executor
 * constructor throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Salesforce
{
    internal sealed class SalesforceStoredProcedure : StoredProcedureExecutor<ISalesforceClient>
    {
        public SalesforceStoredProcedure(ISalesforceClient connection, SqlStoredProcedure cmdText) : base(connection, cmdText)
        {
        }

        private const string GETUPDATED = "getupdated";
        private const string GETDELETED = "getdeleted";
        private const string GETUSERID = "getuserid";

        /// <summary>
        /// The two date-range procedures take an object type string followed by start and end
        /// DateTime values; getuserid uses the base's DefaultDbTypes.
        /// </summary>
        protected override List<DbType> GetArgumentTypes(string cmdText)
        {
            switch (cmdText.ToLower())
            {
                case GETUPDATED:
                case GETDELETED:
                    List<DbType> types = new List<DbType>();
                    types.Add(DbType.String);
                    types.Add(DbType.DateTime);
                    types.Add(DbType.DateTime);
                    return types;
                case GETUSERID:
                    return DefaultDbTypes;
            }
            return null;
        }

        protected override IDataReaderCore BuildCommand(SqlStoredProcedure command)
        {
            return new StoredProcedureExecutor(GetConnection(), command);
        }

        private sealed class StoredProcedureExecutor : DbCommandBase
        {
            private string _cmd;
            private string[] _propertyNames;
            private ISalesforceClient _connection;
            private ColumnInfoCollection _row;

            internal StoredProcedureExecutor(ISalesforceClient connection, SqlStoredProcedure command)
            {
                _connection = connection;
                // The name is lower-cased once so both switches can compare it with the lower-case
                // constants; ToLower follows the current culture.
                _cmd = command.Name.ToLower();

                // Only each argument's parameter name is kept, in order, so Read can find values
                // by position: 0 is the object type, 1 the start and 2 the end. Every argument
                // must be a SqlParameter or the cast throws InvalidCastException, and a null
                // argument list makes the query throw ArgumentNullException.
                _propertyNames = (
                    from cc in command.Arguments
                    select ((SqlParameter)cc).Name
                ).ToArray();

                // All three procedures share the same sealed result shape: a single string column
                // named Id.
                switch (_cmd)
                {
                    case GETUPDATED:
                    case GETDELETED:
                    case GETUSERID:
                        _row = new ColumnInfoCollection();
                        _row.AddColumn("Id", null, null, DbType.String);
                        _row.Seal();
                        break;
                    default:
                        throw new InvalidOperationException(_cmd);
                }
            }

            public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
            {
                switch (_cmd)
                {
                    case GETUPDATED:
                        {
                            // Each date-range branch passes the object type as a string and
                            // converts start and end with Convert.ToDateTime, which turns null
                            // into DateTime.MinValue and throws on values it cannot convert; the
                            // startDateUtc out value is not used.
                            System.DateTime startDateUtc = default(System.DateTime);
                            string sObjectType = (string)parameters[_propertyNames[0]].Value;
                            DateTime start = Convert.ToDateTime(parameters[_propertyNames[1]].Value);
                            DateTime end = Convert.ToDateTime(parameters[_propertyNames[2]].Value);
                            string[] ids = _connection.GetDeletedIds(sObjectType, start, end, out startDateUtc);
                            return new ArrayDataReader<string>(_row, 0, ids);
                        }
                    case GETDELETED:
                        {
                            DateTime startDateUtc = default(DateTime);
                            string sObjectType = (string)parameters[_propertyNames[0]].Value;
                            DateTime start = Convert.ToDateTime(parameters[_propertyNames[1]].Value);
                            DateTime end = Convert.ToDateTime(parameters[_propertyNames[2]].Value);
                            string[] ids = _connection.GetUpdatedIds(sObjectType, start, end, out startDateUtc);
                            return new ArrayDataReader<string>(_row, 0, ids);
                        }
                    case GETUSERID:
                        {
                            // A missing session gives an empty result instead of failing;
                            // otherwise the single UserId is returned.
                            UserSessionInfo session = _connection.GetSettings();
                            string[] ids = session == null ? new string[0] : new string[] { session.UserId };
                            return new ArrayDataReader<string>(_row, 0, ids);
                        }
                }

                // Reached only if _cmd is none of the three names, which the constructor already
                // prevents.
                throw new InvalidOperationException(_cmd);
            }

            /// <summary>
            /// The connection reference is cleared only on explicit disposal, not on finalization.
            /// </summary>
            protected override void ReleaseResources(bool disposing)
            {
                if (disposing)
                    _connection = null;
            }
        }
    }
}
