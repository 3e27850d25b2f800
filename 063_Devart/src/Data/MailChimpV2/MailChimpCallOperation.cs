/*
 * Handles the one stored-procedure call this MailChimp provider recognizes, getfakedeleted, which
 * takes one string argument and answers with an empty id result set. MailChimpCallOperation tells
 * its base the procedure's input types and builds a nested RemoteOperation for the call.
 * RemoteOperation checks the name when it is constructed and rejects any other procedure. On
 * Execute it reads the table name from the first argument, finds that table's primary-key field in
 * the service metadata, and returns a result set with that single column and no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
    internal sealed class MailChimpCallOperation : CallOperation<IMailChimpService>
    {
        /// <summary>
        /// Compared against lower-cased procedure names, so a call matches regardless of how its
        /// name is cased.
        /// </summary>
        const string getFakeDeletedProc = "getfakedeleted";

        public MailChimpCallOperation(IMailChimpService service, SqlStoredProcedure statement)
            : base(service, statement)
        {
        }

        /// <summary>
        /// Gives getfakedeleted a single string input and returns null for every other procedure
        /// name.
        /// </summary>
        protected override List<DbType> GetProcedureInputTypes(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case getFakeDeletedProc:
                    return new List<DbType>() { DbType.String };

                default:
                    return null;
            }
        }

        protected override IOperation CreateRemoteOperation(SqlStoredProcedure statement)
        {
            IOperation result = new RemoteOperation(Service, statement);
            return result;
        }

        private sealed class RemoteOperation : OperationBase
        {
            private string name;
            private string[] parameterNames;

            private IMailChimpService service;

            internal RemoteOperation(IMailChimpService service, SqlStoredProcedure statement)
            {
                this.service = service;
                name = statement.Name.ToLower();
                // Each argument is cast to SqlParameter, and the names are kept in order so
                // Execute can fetch values by position, e.g. parameterNames[0] for the table name.
                parameterNames = statement.Arguments.Select(x => ((SqlParameter)x).Name).ToArray();
                if (name.ToLowerInvariant() != getFakeDeletedProc)
                  throw new NotSupportedException(String.Format("Stored procedure '{0}' clause is not supported.", name));
            }

            public override IResultSet Execute(IParameters parameters, OperationBehavior behavior)
            {
                switch (this.name.ToLowerInvariant())
                {
                    case getFakeDeletedProc:
                        string tableName = (string)parameters[parameterNames[0]].Value;
                        // Single throws if the table has no primary field or more than one.
                        IMetadataField idField = service.Metadata.GetObject(tableName).Fields.Single(x => x.Primary);
                        FieldInfoCollection fields = new FieldInfoCollection();
                        fields.Add(new FieldInfo(idField));
                        fields.Lock();
                        // The key column is present but the id array is empty, so callers always
                        // get zero rows.
                        int[] values = new int[0];
                        IResultSet result = new IdResultSet<int>(fields, 0, values);
                        return result;

                    default:
                        throw new InvalidOperationException(this.name);
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Only the service reference is released; the name and parameter names stay
                    // set.
                    this.service = null;
                }
        
        }
        }
    }
}
