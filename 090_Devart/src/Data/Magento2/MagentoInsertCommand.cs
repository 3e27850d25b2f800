/*
 * Runs SQL INSERT statements against a Magento 2 store. The command hands each statement to a
 * private executor, which translates it with QueryFactory.TranslateDml and then runs the resulting
 * expression tree. Composite expressions run recursively: the head runs first, and values from its
 * response are passed on for the listed columns before each operand runs. With a result target,
 * the response is shaped into a JArray and read through MagentoPagedReader. Without one, a single
 * ReaderRow(1) is returned.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  internal sealed class MagentoInsertCommand : InsertCommandBase<StoreContext, ExpressionBase>
  {
    internal MagentoInsertCommand(
      StoreContext context,
      Devart.Data.Expressions.SqlInsert statement)
      : base (context, statement)
    { }

    protected override IDataReaderCore CreateSelectForStatement(Devart.Data.Expressions.SqlInsert statement)
    {
      return new MagentoInsertExecutor(GetConnection(), statement);
    }

    /// <summary>
    /// Always false. Separately, ReadResult rejects result targets for two specific tables through
    /// ValidateReturning.
    /// </summary>
    protected override bool SupportsReturning
    {
      get
      {
        return false;
      }
    }

    private sealed class MagentoInsertExecutor : InsertCommandBase<StoreContext, ExpressionBase>.InsertStatementBase
    {
      internal MagentoInsertExecutor(
        StoreContext context,
        Devart.Data.Expressions.SqlInsert statement)
        : base (context, statement)
      { }

      protected override ExpressionBase CreateResult(Devart.Data.Expressions.SqlInsert statement, Devart.Data.IParameterCollection sqlGenerator)
      {
        return QueryFactory.TranslateDml(TargetTable, (Devart.Data.Expressions.SqlDmlStatement)statement, sqlGenerator);
      }

      protected override Devart.Data.IDataRecordReader ReadResult(Devart.Data.IParameterCollection sqlGenerator)
      {
        // Validation runs before any request is sent, so a rejected RETURNING on CategoryProducts
        // or ConfigurableProductLinks inserts nothing.
        ValidateReturning();

        try
        {
          JToken item = this.GetResult(Result, sqlGenerator);

          if (HasResultTarget)
          {
            // These table names are compared case-sensitively, unlike in ValidateReturning. For
            // these tables the token is wrapped in an object under "class_id" for TaxClasses and
            // "id" otherwise, e.g. a response of 42 becomes {"id": 42}.
            if (TargetTable.Name == "ProductDownloadableLinks" ||
                TargetTable.Name == "ProductDownloadableLinkSamples" ||
                TargetTable.Name == "TaxClasses" ||
                TargetTable.Name == "ProductMedias" ||
                TargetTable.Name == "ConfigurableProductOptions")
            {
              JObject customItem = new JObject();
              customItem.Add(TargetTable.Name == "TaxClasses" ? "class_id" : "id", item);
              item = customItem;
            }

            // A non-array token becomes a one-element array, so the reader always receives a
            // JArray.
            JArray items = item as JArray;
            if (items == null)
            {
              items = new JArray();
              items.Add(item);
            }

            return new MagentoPagedReader(GetConnection(), TargetTable, ResultMapping, items);
          }
          else
            return new ReaderRow(1);
        }
        catch (Devart.Data.Magento.MagentoException ex)
        {
          // Messages starting with "No such entity" or ending with " doesn't exist" are reworded
          // as a missing parent object. The new exception carries ex.InnerException, not ex
          // itself. Any other error is rethrown with its stack intact.
          if (ex.Message.StartsWith("No such entity") || ex.Message.EndsWith(" doesn't exist"))
            throw new Devart.Data.Magento.MagentoException("One of the parent objects could not be found.", ex.InnerException);

          throw;
        }
      }

      /// <summary>
      /// Walks the expression tree depth-first and returns only the head's result. Operand results
      /// are discarded.
      /// </summary>
      private JToken GetResult(ExpressionBase command, Devart.Data.IParameterCollection sqlGenerator)
      {
        if (command is CompositeExpression)
        {
          CompositeExpression select = (CompositeExpression)command;
          JToken item = GetResult(select.Head, sqlGenerator);

          if (select.ColumnNames != null)
          {
            foreach (string parameterName in select.ColumnNames)
            {
              // Each column name must resolve to an ApiField on an EntityDefinition target,
              // otherwise the casts throw.
              ApiField column = (ApiField)((EntityDefinition)TargetTable).GetTable(parameterName);
              // The value is read from the head's response at the column's API name and keyed as
              // "@p_" plus the column's parameter name.
              sqlGenerator.fn("@p_" + column.GetParameterName()).br4(item[column.ApiName]);
            }
          }

          foreach (ExpressionBase commandSelect in select.Operands)
            GetResult(commandSelect, sqlGenerator);

          return item;
        }

        // Any non-composite node must be a MagentoRequestBuilder, otherwise the cast throws.
        return GetConnection().ExecuteRequest((MagentoRequestBuilder)command, sqlGenerator);
      }

      private void ValidateReturning()
      {
        if (HasResultTarget)
        {
          if (string.Equals(TargetTable.Name, "CategoryProducts", StringComparison.InvariantCultureIgnoreCase) || string.Equals(TargetTable.Name, "ConfigurableProductLinks", StringComparison.InvariantCultureIgnoreCase))
            throw new NotSupportedException(string.Format("Returning operation is not supported for table '{0}'.", TargetTable.Name));
        }
      }
    }
  }
}
