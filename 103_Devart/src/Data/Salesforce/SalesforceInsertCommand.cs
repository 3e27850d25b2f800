/*
 * Carries out INSERT statements against Salesforce, one row per call. InsertExecutor turns the
 * parameters into a single sObject and saves it through GetObjectIds with an optional external id
 * field. It then reports the returned ids, the saved records queried again, or just the count.
 * Returning is reported as unsupported to the base, and the command keeps the executor it creates
 * so the external id field can be set on it.
 */
using System.Data;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
    internal sealed class SalesforceInsertCommand : InsertCommandBase<ISalesforceClient, ConstraintBase>
    {
        private InsertExecutor _generator;

        /// <summary>
        /// dbName reaches the executor only if CreateSelectForStatement has already run by the time
        /// the base constructor returns; otherwise _generator is still null and dbName is ignored.
        /// </summary>
        internal SalesforceInsertCommand(ISalesforceClient connection, SqlInsert command, string dbName) : base(connection, command)
        {
            if (_generator != null)
                _generator.SetExternalIdField(dbName);
        }

        protected override bool SupportsReturning
        {
            get { return false; }
        }

        /// <summary>
        /// True only for a returning select with exactly one column named Id, compared
        /// case-sensitively; Columns must be non-null.
        /// </summary>
        internal static bool HasOnlyIdColumn(SqlSelect returning)
        {
            if (returning.Columns.Count == 1)
                return returning.Columns[0].Name == "Id";
            return false;
        }

        protected override IDataReaderCore CreateSelectForStatement(SqlInsert command)
        {
            _generator = new InsertExecutor(GetConnection(), command);
            return _generator;
        }

        private sealed class InsertExecutor : InsertCommandBase<ISalesforceClient, ConstraintBase>.InsertStatementBase
        {
            private sObject[] objs;
            private string _dbName;
            private string _externalIdField;

            public void SetExternalIdField(string value)
            {
                _externalIdField = value;
            }

            public string GetExternalIdField()
            {
                return _externalIdField;
            }

            internal InsertExecutor(ISalesforceClient connection, SqlInsert command) : base(connection, command)
            {
            }

            protected override ConstraintBase CreateResult(SqlInsert command, IParameterCollection parameters)
            {
                objs = new sObject[1];

                // The distinct result column names, joined by commas (for example, Id, Name, Id
                // gives "Id,Name"), later serve as the field list for QueryRelated.
                if (HasResultTarget)
                    _dbName = string.Join(",", ResultMapping.Select(p => p.Name).Distinct().ToArray());

                return new ConstraintBase(parameters, TargetTable, command);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                objs[0] = Result.Generate(parameters);

                string[] ids = Save();

                // With a result target, either the saved ids themselves are returned or the saved
                // records are fetched again by id with the _dbName fields; without a result
                // target, only the number of ids is reported.
                if (HasResultTarget)
                {
                    if (IsResultEnabled)
                        return new ArrayDataReader<string>(ResultMapping, ids.Length, ids);

                    QueryResult r = GetConnection().QueryRelated(_dbName, TargetTable.Name, ids);
                    return new SalesforceDataReader(this.GetConnection(), ResultMapping, null, r, ids.Length);
                }

                return new ReaderRow(ids.Length);
            }

            private string[] Save()
            {
                return GetConnection().GetObjectIds(objs, GetExternalIdField());
            }
        }
    }
}
