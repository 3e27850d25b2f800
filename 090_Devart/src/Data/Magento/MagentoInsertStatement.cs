/*
 * Runs an INSERT against Magento. The inner cursor turns the SqlInsert into an XML request with
 * MagentoQueryBuilder, sends it through MagentoConnection2 and takes the single value named by
 * Result.ResultName from the response. CustomerAddresses is handled separately: RETURNING is
 * reported as unsupported, and when a result row is still expected, a second customerAddressInfo
 * request fetches the new address, and the customer_id from the inserted values is attached to it.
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
  #region MagentoInsertStatement class
  internal sealed class MagentoInsertStatement : InsertCommandBase<IDataCommand, MagentoXmlWriter>
  {
    internal MagentoInsertStatement(IDataCommand source, SqlInsert node)
      : base(source, node)
    {
    }

    /// <summary>
    /// The table name is compared case-insensitively, so "customeraddresses" also switches
    /// RETURNING off.
    /// </summary>
    protected override bool SupportsReturning
    {
      get { return !string.Equals(Table.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase); }
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert node)
    {
      return new MagentoInsertCursor(GetConnection(), node);
    }

    #region MagentoInsertCursor class
    private sealed class MagentoInsertCursor : InsertCommandBase<IDataCommand, MagentoXmlWriter>.InsertStatementBase
    {
      internal MagentoInsertCursor(IDataCommand source, SqlInsert node)
        : base(source, node)
      {
      }

      protected override MagentoXmlWriter CreateResult(SqlInsert node, IParameterCollection context)
      {
        return MagentoQueryBuilder.BuildDmlRequest(TargetTable, node, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        XDocument document = ((MagentoConnection2)GetConnection()).Execute(Result, context);
        // Single throws unless the response contains exactly one element with the result name, so
        // a missing or repeated id fails the insert.
        string intResult = document.Descendants(XName.Get(Result.ResultName)).Single().Value;

        // This path runs only for CustomerAddresses, when a result target exists but the regular
        // result is not enabled, which matches the table where SupportsReturning is false.
        if (string.Equals(TargetTable.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && HasResultTarget && !IsResultEnabled)
        {
          ColumnInfoCollection filter = new ColumnInfoCollection();
          filter.AddColumn("customer_id", "CustomerAddresses", "", DbType.String);

          // Reads the inserted row's buffered values through a one-column filter, so index 0 holds
          // customer_id.
          RowBufferReader getStringProcessor = new RowBufferReader(Result.TypeInfo, filter, context);
          getStringProcessor.NextResult();
          string actualId = getStringProcessor.GetString(0);

          // Builds the lookup request: a session element for customerAddressInfo, then an
          // addressId element typed xsd:int that holds the id returned by the insert.
          MagentoXmlWriter writer = new MagentoXmlWriter();
          writer.ItemName = "info";
          writer.WriteSessionElement("customerAddressInfo", context.IndexOf(":apiSessionId"), "q1");
          writer.StartInlineElement("addressId", "");
          writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
          writer.CloseTagHeader();
          writer.WriteValue(intResult, DbType.String, null);
          writer.EndTag();
          writer.EndTag();

          List<XElement> addresses = new List<XElement>();
          // Every "info" element in the raw response is collected, and each one gets a customer_id
          // child so that the returned rows carry that column.
          MagentoDataReader2.FindElements("info", ((MagentoConnection2)GetConnection()).ExecuteRaw(writer, context).Nodes(), addresses);
          foreach (XElement address in addresses)
            address.Add(new XElement("customer_id", actualId));

          // The wrapper reports one affected row, whatever number of info elements was found.
          return new RecordWrapper(new LoaderColumnCollection(TargetTable, addresses, ResultMapping), 1);
        }

        // Every other table, and CustomerAddresses when no result row is needed, passes the
        // returned id to the base class's Await.
        return Await(intResult);
      }
    }
    #endregion
  }
  #endregion MagentoInsertStatement class
}
