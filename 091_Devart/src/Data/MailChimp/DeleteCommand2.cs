/*
 * Turns a SQL DELETE into one API request and reports how many rows it removed. The command gives
 * its statement to a nested executor, which builds the request from the target table and
 * parameters and submits it through the connection. A "not found" reply counts as zero rows
 * instead of failing.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimp
{
    internal sealed class DeleteCommand2 : DeleteBuilderBase<IApiConnection, ExpressionBase>
    {
        internal DeleteCommand2(IApiConnection context, SqlDelete dmlStatement)
            : base(context, dmlStatement)
        {
        }
        #region Nested objects

        private sealed class DeleteStatementExecutor : DeleteBuilderBase<IApiConnection, ExpressionBase>.TableResolver
        {
            internal DeleteStatementExecutor(DeleteCommand2 owner, SqlDelete dmlStatement)
                : base(owner.GetConnection(), dmlStatement)
            {}

            protected override ExpressionBase CreateResult(SqlDelete dmlStatement, IParameterCollection context)
            {
                return RequestFactory.CreateDmlRequest(TargetTable, dmlStatement, context);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection context)
            {
                try
                {

                    // Result is the request built by CreateResult; the cast assumes it is a single
                    // ApiRequestSettings.
                    GetConnection().Submit((ApiRequestSettings)Result, context);
                }
                catch (MailChimpException ex)
                {
                    // Only this exact message is tolerated, and any other MailChimp error is
                    // rethrown unchanged.
                    if (ex.Message != "The requested resource could not be found.")
                        throw;
                    //The resource is already deleted or not found because of incorrect parameters
                    return new ReaderRow(0);
                }

                // A submit that returns normally is counted as exactly one affected row.
                return new ReaderRow(1);
            }
        }
        #endregion

        #region Methods

        protected override IDataReaderCore CreateSelectForStatement(SqlDelete dmlStatement)
        {
            return new DeleteStatementExecutor(this, dmlStatement);
        }

        protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider dmlObject)
        {
            List<ColumnMetadata> list;

            // For these two member tables the row key is the EmailHash field rather than the
            // fields flagged Primary.
            if ((dmlObject.Name == "ListMembers") || (dmlObject.Name == "StaticSegmentMembers"))
            {
                list = new List<ColumnMetadata>(dmlObject.Fields.Where(x => x.Name == "EmailHash"));
            }
            else
            {
                list = new List<ColumnMetadata>(dmlObject.Fields.Where(x => x.Primary));
            }
            
            // The field map's keys are appended after the key fields with no duplicate check; the
            // cast assumes dmlObject is an ApiTableInfo.
            list.AddRange(((ApiTableInfo)dmlObject).BuildFieldMap().Keys.ToArray<ApiFieldInfo>());
            return list.ToArray();
        }
        #endregion
    }
}
