/*
 * Carries out UPDATE statements against Salesforce. UpdateExecutor turns each parameter set into
 * an sObject whose Id comes from the first key column, saves it through GetObjectErrors with an
 * optional external id field, and treats the returned strings as the affected records. A single
 * set is saved on its own and a stream of sets is saved in batches of 200. Executed then returns
 * the affected ids, those records fetched again, or only a count. The command keeps the executor
 * it creates so the external id field can be set on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
    internal sealed class SalesforceUpdateCommand : UpdateCommand2<ISalesforceClient, ConstraintBase>
    {
        private UpdateExecutor _generator;

        /// <summary>
        /// As in the insert command, dbName reaches the executor only if CreateSelectForStatement
        /// ran during the base constructor; otherwise it is ignored.
        /// </summary>
        internal SalesforceUpdateCommand(ISalesforceClient connection, SqlUpdate cmdText, string dbName) : base(connection, cmdText)
        {
            if (_generator != null)
                _generator.SetExternalIdField(dbName);
        }

        protected override IDataReaderCore CreateSelectForStatement(SqlUpdate command)
        {
            _generator = new UpdateExecutor(GetConnection(), command);
            return _generator;
        }

        protected override bool SupportsReturning
        {
            get { return false; }
        }

        private sealed class UpdateExecutor : UpdateCommand2<ISalesforceClient, ConstraintBase>.KeyFilterBase
        {
            private string id;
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

            internal UpdateExecutor(ISalesforceClient connection, SqlUpdate command) : base(connection, command)
            {
                // Each saved object's Id is read from the parameter named after the first key
                // column, so KeyColumnNames must have at least one entry or this line throws.
                id = this.KeyColumnNames[0];
            }

            protected override ConstraintBase CreateResult(SqlUpdate command, IParameterCollection parameters)
            {
                // _dbName stays null without a row source; with one, it is the comma-joined
                // distinct result column names, for example Name, Id, Name gives "Name,Id".
                if (HasRowSource)
                    _dbName = string.Join(",", ResultMapping.Select(p => p.Name).Distinct().ToArray());

                return new ConstraintBase(parameters, TargetTable, command);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                // The key parameter's value must be a string or null, and it overwrites any Id on
                // the generated object.
                sObject obj = Result.Generate(parameters);
                obj.Id = (string)parameters[id].Value;
                sObject[] objs = new sObject[1] { obj };
                string[] affectedRecords = Save(objs);
                return Executed(affectedRecords.Length, affectedRecords);
            }

            protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection generator)
            {
                const int BATCH_SIZE = 200;
                int total = 0;
                // Affected ids are collected only when a row source needs them; otherwise the list
                // stays null and only the count is kept.
                List<string> _affectedRecords = null;
                if (HasRowSource)
                    _affectedRecords = new List<string>();

                int n = 0;
                sObject[] objs = new sObject[BATCH_SIZE];

                // Each full 200-object buffer is saved and reused, and the tail is cut to its own
                // length before saving; for example, 250 rows are saved as 200 and then 50.
                while (generator.IsReadOnly())
                {
                    sObject obj = Result.Generate(generator);
                    obj.Id = (string)generator[id].Value;
                    objs[n++] = obj;

                    if (n >= BATCH_SIZE)
                    {
                        n = 0;
                        string[] affectedRecords = Save(objs);
                        if (HasRowSource)
                            _affectedRecords.AddRange(affectedRecords);
                        total += affectedRecords.Length;
                    }
                }

                if (n > 0)
                {
                    Array.Resize(ref objs, n);
                    string[] affectedRecords = Save(objs);
                    if (HasRowSource)
                        _affectedRecords.AddRange(affectedRecords);
                    total += affectedRecords.Length;
                }
                return Executed(total, _affectedRecords == null ? null : _affectedRecords.ToArray());
            }

            #region #Utilities

            /// <summary>
            /// Returns the strings GetObjectErrors reports for the batch; callers add up their
            /// count as affected rows.
            /// </summary>
            private string[] Save(sObject[] objs)
            {
                return GetConnection().GetObjectErrors(objs, GetExternalIdField());
            }

            /// <summary>
            /// Affected rows come back as data only when a row source exists and at least one id
            /// was returned: the ids themselves if no field list was built, otherwise those records
            /// queried again with the _dbName fields. Every other case gives a count row, which
            /// carries the result mapping when one exists.
            /// </summary>
            private IDataRecordReader Executed(int affectedRecords, string[] records)
            {
                if (HasRowSource && records != null && records.Length > 0)
                {
                    if (string.IsNullOrEmpty(_dbName))
                        return new ArrayDataReader<string>(this.ResultMapping, affectedRecords, records);

                    QueryResult r = GetConnection().QueryRelated(_dbName, TargetTable.Name, records);
                    return new SalesforceDataReader(this.GetConnection(), this.ResultMapping, null, r, affectedRecords);
                }
                else
                {
                    if (ResultMapping != null)
                        return new ReaderRow(affectedRecords, ResultMapping);
                    else
                        return new ReaderRow(affectedRecords);
                }
            }

            #endregion
        }
    }
}
