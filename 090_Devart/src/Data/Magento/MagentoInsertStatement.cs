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
    /// CustomerAddresses is non-standard because its writes return only an id, so the full row is
    /// fetched back afterwards.
    /// </summary>
    protected override bool SupportsReturning
    {
      get { return !string.Equals(Table.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase); }
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert node)
    {
      return new MagentoInsertCursor(Connection, node);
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
        return MagentoQueryBuilder.BuildDmlRequest(Table, node, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        XDocument document = Connection.InsertData(Request, context);
        // Single() throws unless the response holds exactly one result element.
        string intResult = document.Descendants(XName.Get(Request.ResultName)).Single().Value;

        // For a generated address id, re-read the saved address so output columns reflect server
        // values. customer_id is taken from the request, since the info call's result is then
        // given it explicitly.
        if (string.Equals(Table.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && IsIdentity && !IsPrimaryKeySet)
        {
          ColumnInfoCollection filter = new ColumnInfoCollection();
          filter.Add("customer_id", "CustomerAddresses", "", DbType.String);

          ColumnBase getStringProcessor = new ColumnBase(Request.TypeInfo, filter, context);
          getStringProcessor.ProcessStringData();
          string actualId = getStringProcessor.GetString(0);

          MagentoXmlWriter writer = new MagentoXmlWriter();
          writer.ItemName = "info";
          writer.WriteSessionElement("customerAddressInfo", context.GetParameterIndex(":apiSessionId"), "q1");
          writer.WriteStartElement("addressId", "");
          writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
          writer.CloseStartElement();
          writer.WriteValue(intResult, DbType.String, null);
          writer.EndTag();
          writer.EndTag();

          List<XElement> addresses = new List<XElement>();
          EntityRecord.CollectElements("info", Connection.CallCustomerAddressInfo(writer, context).Nodes(), addresses);
          foreach (XElement address in addresses)
            address.Add(new XElement("customer_id", actualId));

          return new SetResult(new LoaderColumnCollection(Table, addresses, Columns), 1);
        }

        return CreateValueResult(intResult);
      }
    }
    #endregion
  }
  #endregion MagentoInsertStatement class
}
