/*
 * Runs a SQL INSERT as one or more API requests and can return the created record. The executor
 * asks RequestFactory for a request tree, and Execute walks it head first. It sends the head
 * request, copies named fields from the response into @p_ parameters, then runs the child
 * requests, which can use those values. When the statement wants a result, the head response is
 * handed to a reader; otherwise one affected row is reported. Empty strings stay as values instead
 * of becoming nulls.
 */
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
    internal sealed class InsertCommand2 : InsertCommandBase<IApiConnection, ExpressionBase>
    {
        internal InsertCommand2(IApiConnection context, Expressions.SqlInsert dmlStatement)
            : base(context, dmlStatement)
        {
            
        }

        #region Methods

        protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlInsert dmlStatement)
        {
            return new InsertStatementExecutor(GetConnection(), dmlStatement);
        }

        protected override bool TreatEmptyStringAsNull
        {
            get { return false; }
        }
        #endregion

        #region Nested objects

        private sealed class InsertStatementExecutor : InsertCommandBase<IApiConnection, ExpressionBase>.InsertStatementBase
        {
            internal InsertStatementExecutor(IApiConnection context, Expressions.SqlInsert dmlStatement)
                : base(context, dmlStatement)
            {
            }

            protected override ExpressionBase CreateResult(Expressions.SqlInsert dmlStatement, IParameterCollection context)
            {
                return RequestFactory.CreateDmlRequest(TargetTable, dmlStatement, context);
            }

            private JToken Execute(ExpressionBase data, IParameterCollection propertyValues)
            {
                // The head must run before the operands because its response fills parameters the
                // operands read.
                if (data is CompositeExpression)
                {
                    CompositeExpression childRequest = data as CompositeExpression;
                    JToken responseData = Execute(childRequest.Head, propertyValues);

                    if(childRequest.ColumnNames != null)
                        foreach (string propertyName in childRequest.ColumnNames)
                        {
                            // For example, a field named Id with ApiName id copies
                            // responseData["id"] into the parameter "@p_Id".
                            ApiFieldInfo jsonPath = (ApiFieldInfo)TargetTable.GetTable(propertyName);
                            propertyValues["@p_"+ jsonPath.Name].Value = responseData[jsonPath.ApiName];
                        }

                    // Child responses are discarded, and only the head's response is returned to
                    // the caller.
                    foreach (ExpressionBase childData in childRequest.Operands)
                        Execute(childData, propertyValues);

                    return responseData;
                }
                // A leaf is sent as is; the cast assumes every non-composite node is an
                // ApiRequestSettings.
                return GetConnection().SendQuery((ApiRequestSettings) data, propertyValues);
            }

            protected override IDataRecordReader ReadResult(IParameterCollection propertyValues)
            {
                try
                {
                    JToken responceData = Execute(Result, propertyValues);

                    if (HasResultTarget)
                    {
                        // ListMembers goes to SingleResultPager and every other table to
                        // PagedDataReader. In both cases a non-object token is placed in a new
                        // JObject, so the reader gets a one-item array.
                        if (TargetTable.Name == "ListMembers")
                            return new SingleResultPager(GetConnection(), TargetTable, ResultMapping,
                                new JArray((responceData is JObject) ? (JObject)responceData : new JObject(responceData)));
                        else
                            return new PagedDataReader(GetConnection(), TargetTable, ResultMapping,
                                new JArray((responceData is JObject) ? (JObject)responceData : new JObject(responceData)));
                    }

                    return new ReaderRow(1);
                }
                catch(MailChimpException ex)
                {
                    // During an insert, a not-found error is reworded to point at a missing parent
                    // object, keeping the original inner exception.
                    if (ex.Message == "The requested resource could not be found.")
                        throw new MailChimpException("One of the parent objects could not be found.", ex.InnerException);
                    throw;
                }
            }
        }
        #endregion
    }
}
