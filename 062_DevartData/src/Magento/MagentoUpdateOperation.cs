/*
 * Runs SQL UPDATE statements against the Magento service, one Service.Update call per parameter
 * row. GetKeyFields widens the key columns for CustomerAddresses and Categories, and the nested
 * remote operation builds its query with PerformDml. With a RETURNING clause, the updated id comes
 * from the static returning values or, when there are none, from the response element named by
 * ReturningAttributeName. For CustomerAddresses with non-id returning, the address is fetched
 * again through customerAddressInfo and customer_id is added. Without RETURNING the result only
 * counts rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Devart.Common;
using Devart.Data.Expressions;
using SqlExpression = Devart.Data.Expressions.SqlExpression;

namespace Devart.Data.Magento
{
  internal sealed class MagentoUpdateOperation : UpdateOperation<IMagentoService, MagentoQuery>
  {
    internal MagentoUpdateOperation(IMagentoService service, Devart.Data.Expressions.SqlUpdate statement)
      : base(service, statement)
    {
    }

    /// <summary>
    /// Only CustomerAddresses, compared case-insensitively, answers false.
    /// </summary>
    protected override bool IsAggregateRefreshResult
    {
      get { return !string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase); }
    }

    protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
    {
      // CustomerAddresses adds customer_id to its primary fields. Categories adds default_sort_by,
      // available_sort_by and include_in_menu. Names are compared ignoring case, and any other
      // object uses the base key fields.
      if (string.Equals(mdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
        return mdObject.Fields.Where(x => x.Primary || x.Name == "customer_id").ToArray();
      else if (string.Equals(mdObject.Name, "Categories", StringComparison.InvariantCultureIgnoreCase))
        return mdObject.Fields.Where(x => x.Primary || x.Name == "default_sort_by" || x.Name == "available_sort_by" || x.Name == "include_in_menu").ToArray();
      return base.GetKeyFields(mdObject);
    }

    protected override IOperation CreateRemoteOperation(Devart.Data.Expressions.SqlUpdate statement)
    {
      return new RemoteOperation(Service, statement);
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IMagentoService service, Devart.Data.Expressions.SqlUpdate statement)
        : base(service, statement)
      {
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // The update call runs before any returning value is read, so a failure in the reads below
        // happens after the remote change.
        XDocument xDocument = Service.Update(Query, parameters);

        // Without RETURNING, one affected row is reported whatever the response holds.
        if (HasReturning)
        {
          string resultId;
          // With static returning values the key is read locally. The field list declares the
          // single primary field (Single throws if there are none or several) and, for
          // CustomerAddresses, customer_id as the second field.
          if (Query.StaticReturning != null)
          {
            FieldInfoCollection fields = new FieldInfoCollection();
            var mdPrimaryKey = MdObject.Fields.Single(p => p.Primary);
            fields.Add(mdPrimaryKey.Name, MdObject.Name, String.Empty, mdPrimaryKey.DbType);
            if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
              fields.Add("customer_id", "CustomerAddresses", String.Empty, System.Data.DbType.Int32);

            StaticRowsResultSet staticResultSet = new StaticRowsResultSet(Query.StaticReturning, fields, parameters);
            staticResultSet.Read();
            // Column 0 is the primary key and column 1, when declared, is the customer id,
            // matching the order of the fields.Add calls above.
            resultId = staticResultSet.GetString(0);
            if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !IsIdReturning)
            {
              string customerId = staticResultSet.GetString(1);
              // Same customerAddressInfo lookup as the insert path, keyed by the updated address
              // id; the wrapper reports one affected row.
              MagentoQuery getInfoQuery = new MagentoQuery();
              getInfoQuery.ResponseTag = "info";
              getInfoQuery.AppendMainMagentoHeader("customerAddressInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
              getInfoQuery.BeginTagValue("addressId", String.Empty);
              getInfoQuery.AppendAttributeValue("xsi:type", "xsd:int", System.Data.DbType.String, null);
              getInfoQuery.StartTagBody();
              getInfoQuery.AppendValue(resultId, System.Data.DbType.String, null);
              getInfoQuery.EndTag();
              getInfoQuery.EndTag();

              List<XElement> resultElements = new List<XElement>();
              MagentoResultSet.SearchItems("info", Service.Execute(getInfoQuery, parameters).Nodes(), resultElements);
              foreach (XElement item in resultElements)
                item.Add(new XElement("customer_id", customerId));
              return new ResultSetWrapper(new StaticMagentoXmlResultSet(MdObject, resultElements, Fields), 1);
            }
          }
          else
            resultId = xDocument.Descendants(XName.Get(Query.ReturningAttributeName)).Single().Value;
          // Both branches reach this point with the id in resultId. Without static values, that id
          // came from the single response element named by ReturningAttributeName.
          return CreateResultSet(resultId);
        }
        else
          return new StatisticsResultSet(1);
      }

      protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
      {
        // resultIds gets one entry per processed row, empty when there is no RETURNING, so its
        // Count is the row total. resultElements collects fetched CustomerAddresses rows across
        // all iterations.
        List<string> resultIds = new List<string>();
        List<XElement> resultElements = new List<XElement>();
        while (parameters.Next())
        {
          XDocument xDocument = Service.Update(Query, parameters);
          if (HasReturning)
          {
            if (Query.StaticReturning != null)
            {
              FieldInfoCollection fields = new FieldInfoCollection();
              // The field list and static reader are rebuilt for each row, because the static
              // returning values are read with the current row's parameters.
              var mdPrimaryKey = MdObject.Fields.Single(p => p.Primary);
              fields.Add(mdPrimaryKey.Name, MdObject.Name, String.Empty, mdPrimaryKey.DbType);
              if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase))
                fields.Add("customer_id", "CustomerAddresses", String.Empty, System.Data.DbType.Int32);
              StaticRowsResultSet staticResultSet = new StaticRowsResultSet(Query.StaticReturning, fields, parameters);
              staticResultSet.Read();
              resultIds.Add(staticResultSet.GetString(0));
              if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !IsIdReturning)
              {
                string customerId = staticResultSet.GetString(1);
                MagentoQuery getInfoQuery = new MagentoQuery();
                getInfoQuery.ResponseTag = "info";
                getInfoQuery.AppendMainMagentoHeader("customerAddressInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
                getInfoQuery.BeginTagValue("addressId", String.Empty);
                getInfoQuery.AppendAttributeValue("xsi:type", "xsd:int", System.Data.DbType.String, null);
                getInfoQuery.StartTagBody();
                // Reads column 0 again, the same value just added to resultIds.
                getInfoQuery.AppendValue(staticResultSet.GetString(0), System.Data.DbType.String, null);
                getInfoQuery.EndTag();
                getInfoQuery.EndTag();

                List<XElement> resultElement = new List<XElement>();
                MagentoResultSet.SearchItems("info", Service.Execute(getInfoQuery, parameters).Nodes(), resultElement);
                foreach (XElement item in resultElement)
                  item.Add(new XElement("customer_id", customerId));
                // In this case the rows returned come from resultElements, not from resultIds.
                resultElements.AddRange(resultElement);
              }
            }
            else
              resultIds.Add(xDocument.Descendants(XName.Get(Query.ReturningAttributeName)).Single().Value);
          }
          else
            resultIds.Add(String.Empty);
        }
        // Example with three rows: for CustomerAddresses with non-id returning and one info
        // element per lookup, the wrapper count is 3. With other RETURNING cases the three ids go
        // to CreateResultSet. Without RETURNING the count is 3, from three empty entries.
        if (HasReturning)
        {
          if (string.Equals(MdObject.Name, "CustomerAddresses", StringComparison.InvariantCultureIgnoreCase) && !IsIdReturning)
            return new ResultSetWrapper(new StaticMagentoXmlResultSet(MdObject, resultElements, Fields), resultElements.Count);
          return CreateResultSet(resultIds.ToArray());
        }
        return new StatisticsResultSet(resultIds.Count);
      }

      /// <summary>
      /// Builds the update query from the metadata object, the statement and the parameters with
      /// PerformDml.
      /// </summary>
      protected override MagentoQuery Prepare(Devart.Data.Expressions.SqlUpdate statement, IParameters parameters)
      {
        return MagentoQueryGenerator.PerformDml(MdObject, statement, parameters);
      }
    }
  }
}
