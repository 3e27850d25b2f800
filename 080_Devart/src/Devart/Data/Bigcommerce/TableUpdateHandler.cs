/*
 * Update command for Bigcommerce tables. It supplies a reader that builds the update request and
 * returns the keys of the updated rows, typed as string or int depending on the table. It adds one
 * extra key column for tables with an alias name. For some tables it also requests extra output
 * columns that depend on which columns the statement sets.
 */
using System.Collections.Generic;

using Devart.Data.Bigcommerce;
using Devart.Data.Expressions;
using System;
using System.Linq;

namespace Devart.Data.Bigcommerce
{
  internal sealed class TableUpdateHandler : UpdateCommand2<IBigcommerceConnection, JsonDataConverter>
  {
    #region Constructors

    internal TableUpdateHandler(IBigcommerceConnection command, SqlUpdate sqlUpdate)
      : base(command, sqlUpdate)
    {
    }
    #endregion

    #region Properties

    protected override bool TreatEmptyStringAsNull
    {
      get { return false; }
    }
    #endregion

    #region Progected Function
    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate sqlUpdate)
    {
      return new KeyUpdateReader(GetConnection(), sqlUpdate);
    }

    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      if (((BigcommerceTable)table).HasAliasName)
      {
        List<ColumnMetadata> listIdFields = new List<ColumnMetadata>(base.GetPrimaryKeyColumns(table));
        // Single requires exactly one field with SkipValidation set, and throws
        // InvalidOperationException when there are none or several.
        ColumnMetadata idFieldInfo = table.Fields.Single(field => (field as BigcommerceRequestOptions).SkipValidation);
        if (idFieldInfo != null)
          listIdFields.Add(idFieldInfo);
        return listIdFields.ToArray();
      }

      return base.GetPrimaryKeyColumns(table);
    }

    /// <summary>
    /// Returns null for every table not matched below. Table names are compared case-sensitively,
    /// while column names in the statement are compared ignoring case.
    /// </summary>
    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, SqlDmlStatement sqlStatement)
    {
      List<ColumnMetadata> extraOutputFields = null;
      if (table.Name == "ProductsBulkPricingRules")
      {
        extraOutputFields = new List<ColumnMetadata>(); 
        extraOutputFields.Add(table.GetTable("Type"));
        extraOutputFields.Add(table.GetTable("TypeValue"));
      }
      else
      if(table.Name == "BlogPosts")
      {
        extraOutputFields = new List<ColumnMetadata>();
        extraOutputFields.Add(table.GetTable("IsPublished"));
      }
      else
      if (table.Name == "Products")
      {
        List<SqlColumn> eventFields = (sqlStatement as SqlUpdate).Columns.FindAll(delegate(SqlColumn col)
        {
          return col.Name.Equals("EventDateStart", StringComparison.InvariantCultureIgnoreCase) ||
                 col.Name.Equals("EventDateEnd", StringComparison.InvariantCultureIgnoreCase) ||
                 col.Name.Equals("EventDateType", StringComparison.InvariantCultureIgnoreCase);
        });

        // Only a partial update of the event columns pulls in all three. For example, setting only
        // EventDateStart gives a count of 1, so Type, Start and End are all added, while setting
        // none or all three adds nothing.
        if (eventFields.Count > 0 && eventFields.Count < 3)
        {
          extraOutputFields = new List<ColumnMetadata>();
          extraOutputFields.Add(table.GetTable("EventDateType"));
          extraOutputFields.Add(table.GetTable("EventDateStart"));
          extraOutputFields.Add(table.GetTable("EventDateEnd"));
        }
      }
      else
      if (table.Name == "CustomerGroups")
      {
        SqlColumn categoryAccessCol = (sqlStatement as SqlUpdate).Columns.Find(delegate(SqlColumn col)
        {
          return col.Name.Equals("CategoryAccess_Type", StringComparison.InvariantCultureIgnoreCase) ||
                 col.Name.Equals("CategoryAccess_Categories", StringComparison.InvariantCultureIgnoreCase);
        });

        // Setting either category access column adds both of them.
        if (categoryAccessCol!=null)
        {
          extraOutputFields = new List<ColumnMetadata>();
          extraOutputFields.Add(table.GetTable("CategoryAccess_Type"));
          extraOutputFields.Add(table.GetTable("CategoryAccess_Categories"));
        }
      }
      return extraOutputFields;
    }
    #endregion

    #region KeyUpdateReader
    sealed class KeyUpdateReader : UpdateCommand2<IBigcommerceConnection, JsonDataConverter>.KeyFilterBase
    {
      #region Constructors

      internal KeyUpdateReader(IBigcommerceConnection command, SqlUpdate sqlUpdate)
        : base(command, sqlUpdate)
      {
      }
      #endregion

      #region Processing output internal row
      protected override JsonDataConverter CreateResult(SqlUpdate sqlUpdate, IParameterCollection internalRow)
      {
        // The request is built from the target table, the statement and the row, using the
        // connection's timeout.
        return RequestBuilder.BuildUpdate((BigcommerceTable)TargetTable, sqlUpdate, internalRow, GetConnection().Timeout);
      }
      #endregion

      #region Progected functions

      /// <summary>
      /// Wraps the single key in a one-row reader. String-id tables use the key as a string, and
      /// the others unbox it as a long and narrow it to Int32, so a key boxed as any other type
      /// throws InvalidCastException.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection row)
      {
        object innerObject = ReadKey(row);

        if (((BigcommerceTable)TargetTable).HasStringId)
          return BuildReader<string>(new string[] { innerObject as string });
        return BuildReader<Int32>(new Int32[] { (int)(long)innerObject});
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection rows)
      {
        List<Object> listObjects = new List<object>();

        // Reads one key per iteration for as long as IsReadOnly returns true, passing the same
        // collection, cast to IParameterCollection, to ReadKey each time.
        while (rows.IsReadOnly())
          listObjects.Add(ReadKey((IParameterCollection)rows));

        if (((BigcommerceTable)TargetTable).HasStringId)
          return BuildReader<string>(listObjects.Select(var => var as string).ToArray());
        return BuildReader<int>(listObjects.Select(var => (int)(long)var).ToArray());
      }
      #endregion

      #region Private

      /// <summary>
      /// Passes the result metadata's value and the result's value for the row, both as strings, to
      /// the connection's SetValue, and returns what it gives back as the key.
      /// </summary>
      private object ReadKey(IParameterCollection row)
      {
        return GetConnection().SetValue(Result.GetMetadata().GetValue(row) as string, Result.GetValue(row) as string);
      }

      #endregion
    }
    #endregion
  }
}
