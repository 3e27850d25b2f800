/*
 * Runs UPDATE statements against MailChimp tables. The nested executor turns the update into a
 * request expression through RequestFactory, then ProcessRecord walks that expression. A composite
 * expression runs its head request first, copies the listed fields of the response into "@p_"
 * parameters, and then runs each operand in order. A leaf request goes straight to the
 * connection's UpdateMember. RETURNING is rejected, and GetPrimaryKeyColumns adds an extra key
 * column for some tables.
 */
using System;
using System.Linq;
using Devart.Data.MailChimp;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  #region MailChimpUpdateCommand

  internal sealed class MailChimpUpdateCommand : UpdateCommand2<IMailChimpConnection, ExpressionBase>
  {
    internal MailChimpUpdateCommand(IMailChimpConnection session, SqlUpdate update)
      : base(session, update)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate updateNode)
    {
      return new UpdateExecutor(this, updateNode);
    }

    private sealed class UpdateExecutor : UpdateCommand2<IMailChimpConnection, ExpressionBase>.KeyFilterBase
    {
      internal UpdateExecutor(MailChimpUpdateCommand decoder, SqlUpdate update)
      : base(decoder.GetConnection(), update)
      {
      }

      protected override ExpressionBase CreateResult(SqlUpdate updateNode, IParameterCollection outputParameters)
      {
        return RequestFactory.BuildRequest(TargetTable, (SqlDmlStatement)updateNode, outputParameters);      
      }

      protected override IDataRecordReader ReadResult(IParameterCollection outputParameters)
      {      
        if (HasRowSource)
          throw new NotSupportedException(string.Format("Returning operation is not supported for table '{0}'.", TargetTable.Name));      

        // A single execution with one parameter set always reports one affected row.
        ProcessRecord(Result, outputParameters);
        return new ReaderRow(1);
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection outputParametersArray)
      {
        if (HasRowSource)
          throw new NotSupportedException(string.Format("Returning operation is not supported for table '{0}'.", TargetTable.Name));
        
        int recordsAffected = 0;
        while (outputParametersArray.IsReadOnly())
        {
          ProcessRecord(Result, outputParametersArray);
          // Each pass of the loop counts as one affected row in the returned total.
          ++recordsAffected;
        }
        return new ReaderRow(recordsAffected);
      }

      private JToken ProcessRecord(ExpressionBase sqlStatementResult, IParameterCollection inputParams)
      {
        try
        {
          if (sqlStatementResult is CompositeExpression)
          {
            CompositeExpression statementManyResult = (CompositeExpression)sqlStatementResult;
            // The head must run before the operands, because its response fills parameters that
            // the operand requests read.
            JToken token = this.ProcessRecord(statementManyResult.Head, inputParams);
            if (statementManyResult.ColumnNames != null)
            {
              foreach (string parameterName in statementManyResult.ColumnNames)
              {
                MailChimpField column = (MailChimpField)TargetTable.GetTable(parameterName);
                // For example, a listed column whose Name is ListId sets @p_ListId from the
                // response property named by that column's ApiName.
                inputParams["@p_" + column.Name].Value = token[column.ApiName];
              }          
            }

            // Only the last operand's response is returned, and null is returned when there are no
            // operands.
            JToken childToken = null;
            foreach (ExpressionBase childStatementResult in statementManyResult.Operands)
              childToken = this.ProcessRecord(childStatementResult, inputParams);
            return childToken;
          }
          else
          {
            return GetConnection().UpdateMember((ApiRequestConfig)sqlStatementResult, inputParams);
          }
        }
        catch (MailChimpException e)
        {
          // The "email address ... does not belong to this list" error on ListMembers is replaced
          // by a clearer message that keeps the original as its inner exception. Every other error
          // is rethrown with its stack trace intact.
          if (TargetTable.Name == "ListMembers" && e.Message.StartsWith("The email address") && e.Message.EndsWith(" does not belong to this list"))
            throw new MailChimpException("This operation is not allowed for unsubscribed list members.", e);

          throw;
        }
      }
    }

    #region Overridden methods

    protected override bool SupportsReturning
    {
      get { return false; }
    }

    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      // Table names match case-insensitively. Folders adds Type to its primary columns, the four
      // list-scoped tables add ListId, and other tables use the base key.
      if (String.Equals(table.Name, "folders", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(column => column.Primary || ((MailChimpField)column).Name == "Type").ToArray();
      else if (String.Equals(table.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase) ||
        String.Equals(table.Name, "savedsegments", StringComparison.InvariantCultureIgnoreCase) ||
        String.Equals(table.Name, "staticsegments", StringComparison.InvariantCultureIgnoreCase) ||
        String.Equals(table.Name, "interestgroups", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(column => column.Primary || ((MailChimpField)column).Name == "ListId").ToArray();
      else
        return base.GetPrimaryKeyColumns(table);
    }

    #endregion Overridden methods
  }

  #endregion MailChimpUpdateCommand
}
