/*
 * Runs an UPDATE against Magento. The inner cursor builds a DML XML request from the SqlUpdate,
 * sends it through MagentoConnection2 and, when rows must be returned, finds the updated record's
 * id, either from the buffered row values or from the response element named by Result.ResultName.
 * For CustomerAddresses with no filter, each updated address is fetched again with a
 * customerAddressInfo request and given its customer_id. ReadResult handles one execution;
 * ExecuteReaderCore repeats the request for each parameter row and combines ids or address nodes
 * into one reader. GetPrimaryKeyColumns adds extra columns to the key set for two tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  #region MagentoUpdateStatement class
  internal sealed class MagentoUpdateStatement : UpdateCommand2<IDataCommand, MagentoXmlWriter>
  {
    internal MagentoUpdateStatement(IDataCommand source, SqlUpdate node)
      : base(source, node)
    {
    }

    /// <summary>
    /// RETURNING is turned off only for CustomerAddresses (case-insensitive match), the same rule
    /// the insert statement uses.
    /// </summary>
    protected override bool SupportsReturning
    {
      get { return !string.Equals(Table.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase); }
    }

    /// <summary>
    /// Besides the fields marked Primary, CustomerAddresses also returns customer_id, and
    /// Categories also returns default_sort_by, available_sort_by and include_in_menu. Table names
    /// are compared case-insensitively, while field names must match exactly.
    /// </summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      if (string.Equals(table.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
        return table.Fields.Where(item => item.Primary || (item.Name == "customer_id")).ToArray();
      if (string.Equals(table.Name, "Categories", StringComparison.InvariantCultureIgnoreCase))
      {
        return table.Fields.Where(item => item.Primary || (item.Name == "default_sort_by") || (item.Name == "available_sort_by") || (item.Name == "include_in_menu")).ToArray();
      }
      return base.GetPrimaryKeyColumns(table);
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate node)
    {
      return new MagentoUpdateCursor(GetConnection(), node);
    }

    #region MagentoUpdateCursor class
    private sealed class MagentoUpdateCursor : UpdateCommand2<IDataCommand, MagentoXmlWriter>.KeyFilterBase
    {
      internal MagentoUpdateCursor(IDataCommand source, SqlUpdate node)
        : base(source, node)
      {
      }

      protected override MagentoXmlWriter CreateResult(SqlUpdate node, IParameterCollection context)
      {
        return MagentoQueryBuilder.BuildDmlRequest(TargetTable, node, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        // The request is sent exactly once; the response document is used only when the id has to
        // come from the result element.
        XDocument document = ((MagentoConnection2)GetConnection()).Execute(Result, context);

        if (HasRowSource)
        {
          string actualId;
          // When the row's values are buffered, the id is read from them and not from the
          // response.
          if (Result.TypeInfo != null)
          {
            ColumnInfoCollection filter = new ColumnInfoCollection();
            // Single throws unless the table has exactly one Primary field, so tables with a
            // composite key or no key fail at this point.
            var primaryColumnName = TargetTable.Fields.Single(item => item.Primary);

            filter.AddColumn(primaryColumnName.Name, TargetTable.Name, "", primaryColumnName.DbType);
            // For CustomerAddresses the filter has two columns, so index 0 is the address id and
            // index 1 is customer_id.
            if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
              filter.AddColumn("customer_id", "CustomerAddresses", "", DbType.String);

            RowBufferReader getStringProcessor = new RowBufferReader(Result.TypeInfo, filter, context);
            getStringProcessor.NextResult();
            actualId = getStringProcessor.GetString(0);

            // The address is fetched again only when the update has no filter, with the same
            // customerAddressInfo request the insert path uses, and with this row's id in the
            // addressId element.
            if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !HasFilter)
            {
              string customerId = getStringProcessor.GetString(1);
              #region Get CustomerAddress data
              MagentoXmlWriter writer = new MagentoXmlWriter();
              writer.ItemName = "info";
              writer.WriteSessionElement("customerAddressInfo", context.IndexOf(":apiSessionId"), "q1");
              writer.StartInlineElement("addressId", "");
              writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
              writer.CloseTagHeader();
              writer.WriteValue(actualId, DbType.String, null);
              writer.EndTag();
              writer.EndTag();

              List<XElement> addresses = new List<XElement>();
              MagentoDataReader2.FindElements("info", ((MagentoConnection2)GetConnection()).ExecuteRaw(writer, context).Nodes(), addresses);
              foreach (XElement address in addresses)
                address.Add(new XElement("customer_id", customerId));
              // The wrapper reports one affected row, matching a single execution.
              return new RecordWrapper(new LoaderColumnCollection(TargetTable, addresses, ResultMapping), 1);
              #endregion
            }
          }
          else
            actualId = document.Descendants(XName.Get(Result.ResultName)).Single().Value;

          // One id gives a one-row result reader, built by the base's BuildReader.
          return BuildReader(new string[] { actualId });
        }

        // With no row source, only the count is returned: one execution means one affected row.
        return new ReaderRow(1);
      }

      /// <summary>
      /// Batch form of ReadResult: the request is sent once per loop pass while reader.IsReadOnly()
      /// returns true, with the reader itself as the parameter context, and the results of all
      /// passes are combined.
      /// </summary>
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection reader)
      {
        // The two lists collect different things: results gets one id per pass for BuildReader and
        // counting, and resultNodes gets address elements only for CustomerAddresses without a
        // filter.
        List<string> results = new List<string>();
        List<XElement> resultNodes = new List<XElement>();
        while (reader.IsReadOnly())
        {
          XDocument document = ((MagentoConnection2)GetConnection()).Execute(Result, reader);
          if (HasRowSource)
          {
            if (Result.TypeInfo != null)
            {
              ColumnInfoCollection filter = new ColumnInfoCollection();
              // The same single-Primary-field rule applies as in ReadResult; it is checked again
              // on every pass.
              var primaryColumnName = TargetTable.Fields.Single(item => item.Primary);

              filter.AddColumn(primaryColumnName.Name, TargetTable.Name, "", primaryColumnName.DbType);

              if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
                filter.AddColumn("customer_id", "CustomerAddresses", "", DbType.String);

              RowBufferReader getStringProcessor = new RowBufferReader(Result.TypeInfo, filter, reader);

              getStringProcessor.NextResult();
              results.Add(getStringProcessor.GetString(0));
              // Index 0 is added to results before this check, so the count of passes stays
              // correct even when address nodes are gathered as well.
              if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !HasFilter)
              {
                string customerId = getStringProcessor.GetString(1);

                #region Get CustomerAddress data
                MagentoXmlWriter writer = new MagentoXmlWriter();
                writer.ItemName = "info";
                writer.WriteSessionElement("customerAddressInfo", reader.IndexOf(":apiSessionId"), "q1");
                writer.StartInlineElement("addressId", "");
                writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
                writer.CloseTagHeader();
                writer.WriteValue(getStringProcessor.GetString(0), DbType.String, null);
                writer.EndTag();
                writer.EndTag();

                List<XElement> productIdNodes = new List<XElement>();
                MagentoDataReader2.FindElements("info", ((MagentoConnection2)GetConnection()).ExecuteRaw(writer, reader).Nodes(), productIdNodes);

                foreach (XElement address in productIdNodes)
                  address.Add(new XElement("customer_id", customerId));

                // Nodes from every pass are appended, so the final reader holds all fetched
                // addresses in the order the passes ran.
                resultNodes.AddRange(productIdNodes);
                #endregion
              }
            }
            else
              results.Add(document.Descendants(XName.Get(Result.ResultName)).Single().Value);
          }
          else
            results.Add("");
        }
        // Without a row source, each pass added an empty string, so the count equals the number of
        // passes: three parameter rows give ReaderRow(3).
        if (HasRowSource)
        {
          // The row count is the number of address elements found, which can differ from the
          // number of passes.
          if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !HasFilter)
            return new RecordWrapper(new LoaderColumnCollection(TargetTable, resultNodes, ResultMapping), resultNodes.Count);

          return BuildReader(results.ToArray());
        }
        return new ReaderRow(results.Count);
      }
    }
    #endregion
  }
  #endregion MagentoUpdateStatement class
}
