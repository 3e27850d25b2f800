/*
 * Runs SQL INSERT statements against the Magento service. It builds a MagentoQuery with
 * PerformDml, calls Service.Create and reads the new record's id from the response element named
 * by Query.ReturningAttributeName. For most objects that id goes to CreateResultSet. For
 * CustomerAddresses with a RETURNING clause that is not id-only, the new address is fetched with a
 * second customerAddressInfo call, and a customer_id taken from the statement's static returning
 * values is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Devart.Common;
using SqlExpression = Devart.Data.Expressions.SqlExpression;

namespace Devart.Data.Magento
{
  internal sealed class MagentoInsertOperation : InsertOperation<IMagentoService, MagentoQuery>
  {
    internal MagentoInsertOperation(IMagentoService service, Devart.Data.Expressions.SqlInsert statement)
      : base(service, statement)
    {
    }

    /// <summary>
    /// Only CustomerAddresses, compared case-insensitively, answers false; every other object
    /// answers true.
    /// </summary>
    protected override bool IsAggregateRefreshResult
    {
      get { return !string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase); }
    }

    protected override IOperation CreateRemoteOperation(Devart.Data.Expressions.SqlInsert statement)
    {
      return new RemoteOperation(Service, statement);
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {

      internal RemoteOperation(IMagentoService service, Devart.Data.Expressions.SqlInsert statement)
        : base(service, statement)
      {
      }

      protected override MagentoQuery Prepare(Devart.Data.Expressions.SqlInsert statement, IParameters parameters)
      {
        return MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        XDocument xDocument = Service.Create(Query, parameters);

        // Single throws unless the response holds exactly one element with the returning
        // attribute's name.
        string resultId = xDocument.Descendants(XName.Get(Query.ReturningAttributeName)).Single().Value;
        // Case-insensitive name match, like IsAggregateRefreshResult, so this branch and the false
        // refresh flag cover the same object.
        if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && HasReturning && !IsIdReturning)
        {
          FieldInfoCollection fields = new FieldInfoCollection();
          fields.Add("customer_id", "CustomerAddresses", String.Empty, System.Data.DbType.Int32);

          // customer_id is read from Query.StaticReturning as the one Int32 field declared above;
          // Read moves to the first row before GetString(0).
          StaticRowsResultSet staticResultSet = new StaticRowsResultSet(Query.StaticReturning, fields, parameters);
          staticResultSet.Read();
          string customerId = staticResultSet.GetString(0);

          MagentoQuery getInfoQuery = new MagentoQuery();
          getInfoQuery.ResponseTag = "info";
          // Builds a customerAddressInfo request that carries the new address id as an xsd:int
          // addressId value and uses the :apiSessionId parameter's ordinal for the session.
          getInfoQuery.AppendMainMagentoHeader("customerAddressInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
          getInfoQuery.BeginTagValue("addressId", String.Empty);
          getInfoQuery.AppendAttributeValue("xsi:type", "xsd:int", System.Data.DbType.String, null);
          getInfoQuery.StartTagBody();
          getInfoQuery.AppendValue(resultId, System.Data.DbType.String, null);
          getInfoQuery.EndTag();
          getInfoQuery.EndTag();

          List<XElement> resultElements = new List<XElement>();
          // Each info element found in the response gets a customer_id child, so the returned row
          // has the owner id next to the fetched address fields. The wrapper reports one affected
          // row.
          MagentoResultSet.SearchItems("info", Service.Execute(getInfoQuery, parameters).Nodes(), resultElements);
          foreach (XElement item in resultElements)
            item.Add(new XElement("customer_id", customerId));
          return new ResultSetWrapper(new StaticMagentoXmlResultSet(MdObject, resultElements, Fields), 1);
        }
        return CreateResultSet(resultId);
      }
    }
  }
}
