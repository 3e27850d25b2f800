/*
 * Carries out DELETE statements against Salesforce. It collects record ids from parameter values
 * and passes them to the connection's CountRecords, whose return values are summed into the
 * affected-row count. DeleteExecutor handles one parameter set in ReadResult and a stream of sets
 * in ExecuteReaderCore, where ids are sent in batches of 200.
 */
using System;
using Devart.Data.Expressions;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
    internal sealed class SalesforceDeleteCommand : DeleteBuilderBase<ISalesforceClient, ConstraintBase>
    {
        internal SalesforceDeleteCommand(ISalesforceClient connection, SqlDelete command)
            : base(connection, command)
        {
        }

        protected override IDataReaderCore CreateSelectForStatement(SqlDelete command)
        {
            return new DeleteExecutor(GetConnection(), command);
        }

        private sealed class DeleteExecutor : DeleteBuilderBase<ISalesforceClient, ConstraintBase>.TableResolver
        {
            internal DeleteExecutor(ISalesforceClient connection, SqlDelete command) : base(connection, command)
            {
            }

            protected override ConstraintBase CreateResult(SqlDelete command, IParameterCollection parameters)
            {
                return new ConstraintBase(parameters);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection parameters)
            {
                // The id comes from the first parameter and must be a string or null, otherwise
                // the cast throws; it is sent as a one-element array.
                string params0 = (string)parameters[0].Value;
                string[] ids = new string[1];
                ids[0] = params0;
                int nRows = Execute(ids);
                return new ReaderRow(nRows);
            }

            /// <summary>
            /// Fills a 200-slot buffer with the first parameter value of each step, and each full
            /// buffer is sent and then reused. Example: 450 ids are sent as 200, 200 and a tail of
            /// 50, and the array is cut to 50 first so that ids left over from the previous batch
            /// are not resent.
            /// </summary>
            protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection generator)
            {
                const int BATCH_SIZE = 200;
                int total = 0;
                int n = 0;
                string[] ids = new string[BATCH_SIZE];

                while (generator.IsReadOnly())
                {
                    ids[n++] = (string)generator[0].Value;

                    if (n >= BATCH_SIZE)
                    {
                        n = 0;
                        total += Execute(ids);
                    }
                }

                if (n > 0)
                {
                    Array.Resize(ref ids, n);
                    total += Execute(ids);
                }

                return new ReaderRow(total);
            }

            #region #Utilities

            private int Execute(string[] ids)
            {
                return GetConnection().CountRecords(ids);
            }

            #endregion
        }
    }
}
