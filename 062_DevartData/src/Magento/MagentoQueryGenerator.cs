/*
 * Translates a parsed SQL SELECT, INSERT, UPDATE or DELETE against one Magento metadata object
 * into a Magento SOAP request, writing the XML element by element with parameter placeholders that
 * are looked up by ordinal. Each call builds a fresh Visitor. The visitor first flattens the WHERE
 * clause into a list of filters, then switches on the lowercased object name to choose the API
 * call. For objects whose rows come from a per-key detail call, an outer query is paired with that
 * detail call in an AggregateQuery. The outer query is either literal key rows taken from the
 * WHERE clause or a list call. The session id parameter is registered before any header is
 * written, because every header needs its ordinal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Metadata;
using Devart.Data.Transforms;
using System.Data;

namespace Devart.Data.Magento
{
  /// <summary>
  /// Both entry points create their own Visitor, so no filter list or query state carries over from
  /// one statement to the next.
  /// </summary>
  internal static class MagentoQueryGenerator
  {
    /// <summary>
    /// Returns whatever VisitSelect leaves in the visitor. For objects with a per-key detail call
    /// this is an AggregateQuery, and for list-only objects a plain MagentoQuery. An unknown object
    /// name throws NotSupportedException before anything is returned.
    /// </summary>
    internal static QueryBase PerformQuery(IMetadataObject metadata, SqlSelect select, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.VisitSelect(select);
      QueryBase result = visitor.GetQuery();
      return result;
    }

    /// <summary>
    /// Visit builds nothing for a statement type other than Insert, Update or Delete. In that case
    /// query stays null and the cast yields null. The three handled branches each store a
    /// MagentoQuery or throw, so the cast holds for them.
    /// </summary>
    internal static MagentoQuery PerformDml(IMetadataObject metadata, SqlDmlStatement stmt, IParameters parameters)
    {
      Visitor visitor = new Visitor(metadata, parameters);
      visitor.Visit(stmt);
      MagentoQuery result = (MagentoQuery)visitor.GetQuery();
      return result;
    }

    /// <summary>
    /// Single-use walker. Filters only ever grows and query is overwritten by whichever branch
    /// runs, so a second statement on the same instance would see the first statement's filters.
    /// </summary>
    private sealed class Visitor
    {
      /// <summary>
      /// One flattened WHERE predicate: the metadata field name, the operator string sent to
      /// Magento (eq, lteq, from, like, nin and so on), and the value nodes, which are parameters
      /// or constants.
      /// </summary>
      private class FilterValue
      {
        #region Privates
        private string _column;
        private string _operator;
        private SqlNode[] _values;
        #endregion

        /// <summary>
        /// Used for IS NULL, IS NOT NULL and IN. Values stays null here; for IN it is assigned
        /// afterwards, and AddFilters checks for null before iterating.
        /// </summary>
        public FilterValue(string column, string oper)
        {
          Column = column;
          Operator = oper;
        }

        /// <summary>
        /// Form used for comparisons and LIKE. The single node is wrapped in a one-element array so
        /// that every reader can iterate Values the same way.
        /// </summary>
        public FilterValue(string column, string oper, SqlNode value)
        {
          Column = column;
          Operator = oper;
          Values = new SqlNode[] { value };
        }

        #region Properties
        public string Column
        {
          get { return _column; }
          set { _column = value; }
        }

        public string Operator
        {
          get { return _operator; }
          set { _operator = value; }
        }

        public SqlNode[] Values
        {
          get { return _values; }
          set { _values = value; }
        }
        #endregion
      }

      #region Privates
      /// <summary>
      /// The built request. Every visit branch assigns it, and GetQuery hands it back.
      /// </summary>
      private QueryBase query;
      /// <summary>
      /// Shared with the caller. The visitor adds names to it (the session id and the per-key link
      /// parameters) and turns parameter names into the ordinals that placeholders store.
      /// </summary>
      private IParameters parameters;
      /// <summary>
      /// Filled by VisitCondition in the order predicates appear. AddFilters derives its SOAP ids
      /// from this order, and VisitUpdate relies on it when choosing between WHERE and SET entries.
      /// </summary>
      private List<FilterValue> filters = new List<FilterValue>();
      /// <summary>
      /// Cast once in the constructor. A metadata object of another type throws
      /// InvalidCastException there, before any visit.
      /// </summary>
      private MagentoMetadataObject mdObject;
      #endregion

      internal Visitor(IMetadataObject mdObject, IParameters parameters)
      {
        this.mdObject = (MagentoMetadataObject)mdObject;
        this.parameters = parameters;
      }

      #region Internals
      /// <summary>
      /// Returns null until one of the visit methods has assigned a query.
      /// </summary>
      internal QueryBase GetQuery()
      {
        return query;
      }

      internal void VisitSelect(SqlSelect expr)
      {
        // The WHERE clause must be flattened before the switch, because most cases inspect filters
        // to choose between the static-key path and a list call, and the list calls send those
        // filters.
        if (expr.Where != null)
          VisitCondition(expr.Where);

        // Registered with a null value before the switch, because every AppendMainMagentoHeader
        // below passes the ordinal of this name.
        parameters.Add(":apiSessionId", DbType.String, null);

        // The name is lowercased with the invariant culture, so table names match regardless of
        // case. Each case ends by assigning query.
        switch (mdObject.Name.ToLowerInvariant())
        {
          case "categories":
            // This is the only case using FirstOrDefault with no operator check. The first
            // condition of any kind on category_id selects the static path, and further
            // category_id conditions do not throw.
            FilterValue catfilter = filters.FirstOrDefault(f => mdObject.GetField(f.Column).Name == "category_id");
            // With a key condition, its value or values become rows of a StaticRowsQuery and no
            // tree call is made. Otherwise catalogCategoryTree is requested with only the session
            // id as argument.
            if (catfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, catfilter);
              query = sq;
            }
            else
            {
              MagentoQuery catquery = new MagentoQuery();
              catquery.AppendMainMagentoHeader("catalogCategoryTree", parameters.GetOrdinal(":apiSessionId"), "q1");
              catquery.EndTag();
              query = catquery;
            } 

            // Registered only after the outer query is built. The info call below uses its ordinal
            // as the body of categoryId, so this name is the single per-row input of that call.
            parameters.Add("@p_category_id", DbType.Int32, null);
            MagentoQuery catInfoQuery = new MagentoQuery();
            catInfoQuery.ResponseTag = "info";
            catInfoQuery.AppendMainMagentoHeader("catalogCategoryInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            // This step order opens categoryId, gives it xsi:type xsd:int, ends the start tag,
            // writes the placeholder as the body and closes the element. The second EndTag then
            // closes the catalogCategoryInfo header.
            catInfoQuery.BeginTagValue("categoryId", String.Empty);
            catInfoQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            catInfoQuery.StartTagBody();
            catInfoQuery.AppendPlaceholder(parameters.GetOrdinal("@p_category_id"));
            catInfoQuery.EndTag();
            catInfoQuery.EndTag();

            // Pairs the outer query with the info call. LinkKeyFields names the shared key, and
            // ForeignFields lists every other field of the object. For fields category_id, name
            // and is_active, ForeignFields becomes {name, is_active}.
            query = new AggregateQuery(query, catInfoQuery)
            {
              LinkKeyFields = new string[] { "category_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "category_id").Select(f => f.Name).ToArray()
            };

            break;

          case "products":
            // Only an equality on product_id takes the static path. SingleOrDefault throws
            // InvalidOperationException when two such filters exist, as in product_id = 1 AND
            // product_id = 2.
            FilterValue prodfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "product_id" && f.Operator == "eq");
            if (prodfilter != null)
            {
              // In this branch only the key values are used; any other collected filters are not
              // written into a request.
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, prodfilter);
              query = sq;
            }
            else
            {
              // Without a key equality the product list is requested, and every collected filter
              // is sent, including conditions on product_id with other operators.
              MagentoQuery prodquery = new MagentoQuery();
              prodquery.AppendMainMagentoHeader("catalogProductList", parameters.GetOrdinal(":apiSessionId"), "q1");
              // Only a reference to #id1 is placed inside the call. The element carrying id id1 is
              // appended by AddFilters after the header is closed, so the EndTag between the two
              // steps must stay in that order.
              if (filters.Count > 0)
              {
                prodquery.BeginSimpleTag("filters");
                prodquery.AppendAttributeValue("href", "#id1");
                prodquery.EndTag();
              }
              prodquery.EndTag();
              if (filters.Count > 0)
                AddFilters(prodquery);
              query = prodquery;
            }

            // Detail parameter for catalogProductInfo, typed Int32 and written as the xsd:int
            // productId argument.
            parameters.Add("@p_product_id", DbType.Int32, null);
            MagentoQuery prodInfoQuery = new MagentoQuery();
            prodInfoQuery.ResponseTag = "info";
            prodInfoQuery.AppendMainMagentoHeader("catalogProductInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            prodInfoQuery.BeginTagValue("productId", String.Empty);
            prodInfoQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            prodInfoQuery.StartTagBody();
            prodInfoQuery.AppendPlaceholder(parameters.GetOrdinal("@p_product_id"));
            prodInfoQuery.EndTag();
            prodInfoQuery.EndTag();

            // Combined like categories. Each product_id from the static rows or the list is the
            // link key, and every other field name is listed as foreign.
            query = new AggregateQuery(query, prodInfoQuery)
            {
              LinkKeyFields = new string[] { "product_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "product_id").Select(f => f.Name).ToArray()
            };

            break;

          case "customers":
            // customerCustomerList alone supplies the rows; there is no per-key detail call.
            // Filters use the same inline reference and trailing AddFilters block as products.
            MagentoQuery customerquery = new MagentoQuery();
            customerquery.AppendMainMagentoHeader("customerCustomerList", parameters.GetOrdinal(":apiSessionId"), "q1");
            if (filters.Count > 0)
            {
              customerquery.BeginSimpleTag("filters");
              customerquery.AppendAttributeValue("href", "#id1");
              customerquery.EndTag();
            }
            customerquery.EndTag();
            if (filters.Count > 0)
              AddFilters(customerquery);
            query = customerquery;
            break;

          case "customeraddresses":
            // Any operator on customer_id selects the static path here, but two or more
            // customer_id conditions make SingleOrDefault throw InvalidOperationException.
            FilterValue customerfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "customer_id");
            if (customerfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, customerfilter);
              query = sq;
            }
            else
            {
              // Without a customer_id condition every customer is listed, with no filters sent,
              // and each customer's id becomes a link key for the address call.
              MagentoQuery customerquery2 = new MagentoQuery();
              customerquery2.AppendMainMagentoHeader("customerCustomerList", parameters.GetOrdinal(":apiSessionId"), "q1");
              customerquery2.EndTag();
              query = customerquery2;
            }

            // Typed Int32 and written as the xsd:int customerId argument of customerAddressList.
            parameters.Add("@p_customer_id", DbType.Int32, null);
            MagentoQuery addressquery = new MagentoQuery();
            addressquery.AppendMainMagentoHeader("customerAddressList", parameters.GetOrdinal(":apiSessionId"), "q1");
            addressquery.BeginTagValue("customerId", String.Empty);
            addressquery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            addressquery.StartTagBody();
            addressquery.AppendPlaceholder(parameters.GetOrdinal("@p_customer_id"));
            addressquery.EndTag();
            addressquery.EndTag();
            
            // Address rows are combined with the outer customer rows through customer_id.
            // ForeignFields leaves out only that link field.
            query = new AggregateQuery(query, addressquery)
            {
              LinkKeyFields = new string[] { "customer_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "customer_id").Select(f => f.Name).ToArray()
            };

            break;

          case "regions":
            // Regions are keyed by country_id. Any operator on it selects the static path, and two
            // such conditions throw.
            FilterValue countryfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "country_id");
            if (countryfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, countryfilter);
              query = sq;
            }
            else
            {
              // With no country condition the full country list is fetched, and each country's id
              // becomes a link value for directoryRegionList.
              MagentoQuery customerquery2 = new MagentoQuery();
              customerquery2.AppendMainMagentoHeader("directoryCountryList", parameters.GetOrdinal(":apiSessionId"), "q1");
              customerquery2.EndTag();
              query = customerquery2;
            }

            // Registered as a String, matching the xsd:string type of the country argument below.
            parameters.Add("@p_country_id", DbType.String, null);

            MagentoQuery regionquery = new MagentoQuery();
            regionquery.AppendMainMagentoHeader("directoryRegionList", parameters.GetOrdinal(":apiSessionId"), "q1");
            regionquery.BeginTagValue("country", String.Empty);
            regionquery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            regionquery.StartTagBody();
            regionquery.AppendPlaceholder(parameters.GetOrdinal("@p_country_id"));
            regionquery.EndTag();
            regionquery.EndTag();

            query = new AggregateQuery(query, regionquery)
            {
              LinkKeyFields = new string[] { "country_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "country_id").Select(f => f.Name).ToArray()
            };

            break;

          case "productimages":
            // Images are keyed by product_id with any operator. Without such a condition every
            // product is listed unfiltered.
            FilterValue prodfilter2 = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "product_id");
            if (prodfilter2 != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, prodfilter2);
              query = sq;
            }
            else
            {
              MagentoQuery prodquery2 = new MagentoQuery();
              prodquery2.AppendMainMagentoHeader("catalogProductList", parameters.GetOrdinal(":apiSessionId"), "q1");
              prodquery2.EndTag();
              query = prodquery2;
            }

            // Registered as Int32 but written into an element typed xsd:string in
            // catalogProductAttributeMediaList.
            parameters.Add("@p_product_id", DbType.Int32, null);
            MagentoQuery prodimagequery = new MagentoQuery();
            prodimagequery.AppendMainMagentoHeader("catalogProductAttributeMediaList", parameters.GetOrdinal(":apiSessionId"), "q1");
            prodimagequery.BeginTagValue("product", String.Empty);
            prodimagequery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            prodimagequery.StartTagBody();
            prodimagequery.AppendPlaceholder(parameters.GetOrdinal("@p_product_id"));
            prodimagequery.EndTag();
            prodimagequery.EndTag();

            query = new AggregateQuery(query, prodimagequery)
            {
              LinkKeyFields = new string[] { "product_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "product_id").Select(f => f.Name).ToArray()
            };

            break;

          case "inventorystockitems":
            FilterValue stockfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "product_id");
            if (stockfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, stockfilter);
              query = sq;
            }
            else
            {
              MagentoQuery stockquery = new MagentoQuery();
              stockquery.AppendMainMagentoHeader("catalogProductList", parameters.GetOrdinal(":apiSessionId"), "q1");
              stockquery.EndTag();
              query = stockquery;
            }

            parameters.Add("@p_product_id", DbType.Int32, null);
            MagentoQuery stockitemquery = new MagentoQuery();
            stockitemquery.AppendMainMagentoHeader("catalogInventoryStockItemList", parameters.GetOrdinal(":apiSessionId"), "q1");
            stockitemquery.BeginSimpleTag("products");
            stockitemquery.AppendAttributeValue("href", "#id1");
            stockitemquery.EndTag();
            stockitemquery.EndTag();
            // The Array gets its own q2 prefix bound to the SOAP encoding namespace, which its
            // arrayType attribute uses.
            stockitemquery.BeginTag("Array", "q2");
            stockitemquery.AppendAttributeValue("id", "id1");
            // The array length is one, matching the single Item written below.
            stockitemquery.AppendAttributeValue("q2:arrayType", "xsd:string[1]");
            stockitemquery.AppendAttributeValue("xmlns:q2", "http://schemas.xmlsoap.org/soap/encoding/");
            stockitemquery.StartTagBody();

            // The single Item holds the product id placeholder, so each detail request asks for
            // exactly one product's stock item.
            stockitemquery.BeginTagValue("Item", String.Empty);
            stockitemquery.StartTagBody();
            stockitemquery.AppendPlaceholder(parameters.GetOrdinal("@p_product_id"));
            stockitemquery.EndTag();
            
            // Closes the Array. Nothing else follows before the AggregateQuery wraps the request.
            stockitemquery.EndTag();

            query = new AggregateQuery(query, stockitemquery)
            {
              LinkKeyFields = new string[] { "product_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "product_id").Select(f => f.Name).ToArray()
            };
            break;

          case "productattributesets":
            // No WHERE condition is sent; the full attribute set list is requested whatever
            // filters were collected.
            MagentoQuery catalogsetquery = new MagentoQuery();
            catalogsetquery.AppendMainMagentoHeader("catalogProductAttributeSetList", parameters.GetOrdinal(":apiSessionId"), "q1");
            catalogsetquery.EndTag();
            query = catalogsetquery;
            break;

          case "productattributes":
            // Nothing is appended to this MagentoQuery: it has no header and no session id
            // placeholder.
            query = new MagentoQuery();
          break;

          case "customergroups":
            // Unfiltered list call; collected filters are not written.
            MagentoQuery customergroupquery = new MagentoQuery();
            customergroupquery.AppendMainMagentoHeader("customerGroupList", parameters.GetOrdinal(":apiSessionId"), "q1");
            customergroupquery.EndTag();
            query = customergroupquery;
            break;

          case "countries":
            // Same plain list call as the outer query of regions, with no filters sent.
            MagentoQuery countryquery = new MagentoQuery();
            countryquery.AppendMainMagentoHeader("directoryCountryList", parameters.GetOrdinal(":apiSessionId"), "q1");
            countryquery.EndTag();
            query = countryquery;
            break;

          case "salesorders":
            // Orders are keyed by increment_id, and only equality takes the static path. Otherwise
            // salesOrderList is sent with every collected filter.
            FilterValue ordfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "increment_id" && f.Operator == "eq");
            if (ordfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, ordfilter);
              query = sq;
            }
            else
            {
              MagentoQuery ordquery = new MagentoQuery();
              ordquery.AppendMainMagentoHeader("salesOrderList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                ordquery.BeginSimpleTag("filters");
                ordquery.AppendAttributeValue("href", "#id1");
                ordquery.EndTag();
              }
              ordquery.EndTag();
              if (filters.Count > 0)
                AddFilters(ordquery);
              query = ordquery;
            }

            // Registered as Int32 although orderIncrementId below is written with xsi:type
            // xsd:string.
            parameters.Add("@p_increment_id", DbType.Int32, null);
            MagentoQuery ordinfoquery = new MagentoQuery();
            // Set to result here, as for invoices and shipments. The item variants below leave
            // ResponseTag unset on the same info calls.
            ordinfoquery.ResponseTag = "result";
            ordinfoquery.AppendMainMagentoHeader("salesOrderInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            ordinfoquery.BeginTagValue("orderIncrementId", String.Empty);
            ordinfoquery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            ordinfoquery.StartTagBody();
            ordinfoquery.AppendPlaceholder(parameters.GetOrdinal("@p_increment_id"));
            ordinfoquery.EndTag();
            ordinfoquery.EndTag();

            query = new AggregateQuery(query, ordinfoquery)
            {
              LinkKeyFields = new string[] { "increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesorderitems":
            // Order items are keyed by order_increment_id with equality. The outer rows otherwise
            // come from salesOrderList with the collected filters.
            FilterValue orditemfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "order_increment_id" && f.Operator == "eq");
            if (orditemfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, orditemfilter);
              query = sq;
            }
            else
            {
              MagentoQuery ordquery = new MagentoQuery();
              ordquery.AppendMainMagentoHeader("salesOrderList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                ordquery.BeginSimpleTag("filters");
                ordquery.AppendAttributeValue("href", "#id1");
                ordquery.EndTag();
              }
              ordquery.EndTag();
              if (filters.Count > 0)
                AddFilters(ordquery);
              query = ordquery;
            }

            // Link parameter for salesOrderInfo. The link field is order_increment_id, and every
            // other field is listed as foreign.
            parameters.Add("@p_order_increment_id", DbType.Int32, null);
            MagentoQuery orditeminfoquery = new MagentoQuery();
            orditeminfoquery.AppendMainMagentoHeader("salesOrderInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            orditeminfoquery.BeginTagValue("orderIncrementId", String.Empty);
            orditeminfoquery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            orditeminfoquery.StartTagBody();
            orditeminfoquery.AppendPlaceholder(parameters.GetOrdinal("@p_order_increment_id"));
            orditeminfoquery.EndTag();
            orditeminfoquery.EndTag();

            query = new AggregateQuery(query, orditeminfoquery)
            {
              LinkKeyFields = new string[] { "order_increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "order_increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesorderinvoices":
            // Invoices are keyed by increment_id with equality, on the same pattern as orders but
            // with the invoice list and info calls.
            FilterValue invfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "increment_id" && f.Operator == "eq");
            if (invfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, invfilter);
              query = sq;
            }
            else
            {
              MagentoQuery invquery = new MagentoQuery();
              invquery.AppendMainMagentoHeader("salesOrderInvoiceList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                invquery.BeginSimpleTag("filters");
                invquery.AppendAttributeValue("href", "#id1");
                invquery.EndTag();
              }
              invquery.EndTag();
              if (filters.Count > 0)
                AddFilters(invquery);
              query = invquery;
            }

            // The same parameter name as the orders case, used here for the xsd:int
            // invoiceIncrementId argument.
            parameters.Add("@p_increment_id", DbType.Int32, null);
            MagentoQuery invinfoquery = new MagentoQuery();
            invinfoquery.ResponseTag = "result";
            invinfoquery.AppendMainMagentoHeader("salesOrderInvoiceInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            invinfoquery.BeginTagValue("invoiceIncrementId", String.Empty);
            invinfoquery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            invinfoquery.StartTagBody();
            invinfoquery.AppendPlaceholder(parameters.GetOrdinal("@p_increment_id"));
            invinfoquery.EndTag();
            invinfoquery.EndTag();

            query = new AggregateQuery(query, invinfoquery)
            {
              LinkKeyFields = new string[] { "increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesorderinvoiceitems":
            // Invoice items are keyed by invoice_increment_id with equality. The detail call is
            // salesOrderInvoiceInfo with ResponseTag left unset.
            FilterValue invitemfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "invoice_increment_id" && f.Operator == "eq");
            if (invitemfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, invitemfilter);
              query = sq;
            }
            else
            {
              MagentoQuery invquery = new MagentoQuery();
              invquery.AppendMainMagentoHeader("salesOrderInvoiceList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                invquery.BeginSimpleTag("filters");
                invquery.AppendAttributeValue("href", "#id1");
                invquery.EndTag();
              }
              invquery.EndTag();
              if (filters.Count > 0)
                AddFilters(invquery);
              query = invquery;
            }

            parameters.Add("@p_invoice_increment_id", DbType.Int32, null);
            MagentoQuery invitems = new MagentoQuery();
            invitems.AppendMainMagentoHeader("salesOrderInvoiceInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            invitems.BeginTagValue("invoiceIncrementId", String.Empty);
            invitems.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            invitems.StartTagBody();
            invitems.AppendPlaceholder(parameters.GetOrdinal("@p_invoice_increment_id"));
            invitems.EndTag();
            invitems.EndTag();

            query = new AggregateQuery(query, invitems)
            {
              LinkKeyFields = new string[] { "invoice_increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "invoice_increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesordercreditmemos":
            // List-only object. Filters are sent when present, and there is no per-key detail
            // call.
            MagentoQuery creditmemoquery = new MagentoQuery();
            creditmemoquery.AppendMainMagentoHeader("salesOrderCreditmemoList", parameters.GetOrdinal(":apiSessionId"), "q1");
            if (filters.Count > 0)
            {
              creditmemoquery.BeginSimpleTag("filters");
              creditmemoquery.AppendAttributeValue("href", "#id1");
              creditmemoquery.EndTag();
            }
            creditmemoquery.EndTag();
            if (filters.Count > 0)
              AddFilters(creditmemoquery);
            query = creditmemoquery;
            break;

          case "salesordercreditmemoitems":
            // Credit memo items are keyed by creditmemo_increment_id with equality. Otherwise the
            // memo list is sent with the collected filters.
            FilterValue cmitemfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "creditmemo_increment_id" && f.Operator == "eq");
            if (cmitemfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, cmitemfilter);
              query = sq;
            }
            else
            {
              MagentoQuery cmquery = new MagentoQuery();
              cmquery.AppendMainMagentoHeader("salesOrderCreditmemoList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                cmquery.BeginSimpleTag("filters");
                cmquery.AppendAttributeValue("href", "#id1");
                cmquery.EndTag();
              }
              cmquery.EndTag();
              if (filters.Count > 0)
                AddFilters(cmquery);
              query = cmquery;
            }

            // Link parameter written as the xsd:int creditmemoIncrementId of
            // salesOrderCreditmemoInfo.
            parameters.Add("@p_creditmemo_increment_id", DbType.Int32, null);
            MagentoQuery cminfoquery = new MagentoQuery();
            cminfoquery.AppendMainMagentoHeader("salesOrderCreditmemoInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            cminfoquery.BeginTagValue("creditmemoIncrementId", String.Empty);
            cminfoquery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            cminfoquery.StartTagBody();
            cminfoquery.AppendPlaceholder(parameters.GetOrdinal("@p_creditmemo_increment_id"));
            cminfoquery.EndTag();
            cminfoquery.EndTag();

            query = new AggregateQuery(query, cminfoquery)
            {
              LinkKeyFields = new string[] { "creditmemo_increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "creditmemo_increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesordershipments":
            // Shipments are keyed by increment_id with equality; ResponseTag is result on the info
            // call below.
            FilterValue shpfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "increment_id" && f.Operator == "eq");
            if (shpfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, shpfilter);
              query = sq;
            }
            else
            {
              MagentoQuery shpquery = new MagentoQuery();
              shpquery.AppendMainMagentoHeader("salesOrderShipmentList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                shpquery.BeginSimpleTag("filters");
                shpquery.AppendAttributeValue("href", "#id1");
                shpquery.EndTag();
              }
              shpquery.EndTag();
              if (filters.Count > 0)
                AddFilters(shpquery);
              query = shpquery;
            }

            parameters.Add("@p_increment_id", DbType.Int32, null);
            MagentoQuery shpinfoquery = new MagentoQuery();
            shpinfoquery.ResponseTag = "result";
            shpinfoquery.AppendMainMagentoHeader("salesOrderShipmentInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            shpinfoquery.BeginTagValue("shipmentIncrementId", String.Empty);
            shpinfoquery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            shpinfoquery.StartTagBody();
            shpinfoquery.AppendPlaceholder(parameters.GetOrdinal("@p_increment_id"));
            shpinfoquery.EndTag();
            shpinfoquery.EndTag();

            query = new AggregateQuery(query, shpinfoquery)
            {
              LinkKeyFields = new string[] { "increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "increment_id").Select(f => f.Name).ToArray()
            };

            break;

          case "salesordershipmentitems":
            // Shipment items are keyed by shipment_increment_id with equality. The same shipment
            // info call is used with ResponseTag left unset.
            FilterValue shpitemfilter = filters.SingleOrDefault(f => mdObject.GetField(f.Column).Name == "shipment_increment_id" && f.Operator == "eq");
            if (shpitemfilter != null)
            {
              StaticRowsQuery sq = new StaticRowsQuery();
              InitStaticQuery(sq, shpitemfilter);
              query = sq;
            }
            else
            {
              MagentoQuery shpquery = new MagentoQuery();
              shpquery.AppendMainMagentoHeader("salesOrderShipmentList", parameters.GetOrdinal(":apiSessionId"), "q1");
              if (filters.Count > 0)
              {
                shpquery.BeginSimpleTag("filters");
                shpquery.AppendAttributeValue("href", "#id1");
                shpquery.EndTag();
              }
              shpquery.EndTag();
              if (filters.Count > 0)
                AddFilters(shpquery);
              query = shpquery;
            }

            parameters.Add("@p_shipment_increment_id", DbType.Int32, null);
            MagentoQuery shpitemsIq = new MagentoQuery();
            shpitemsIq.AppendMainMagentoHeader("salesOrderShipmentInfo", parameters.GetOrdinal(":apiSessionId"), "q1");
            shpitemsIq.BeginTagValue("shipmentIncrementId", String.Empty);
            shpitemsIq.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            shpitemsIq.StartTagBody();
            shpitemsIq.AppendPlaceholder(parameters.GetOrdinal("@p_shipment_increment_id"));
            shpitemsIq.EndTag();
            shpitemsIq.EndTag();

            query = new AggregateQuery(query, shpitemsIq)
            {
              LinkKeyFields = new string[] { "shipment_increment_id" },
              ForeignFields = mdObject.Fields.Where(f => f.Name != "shipment_increment_id").Select(f => f.Name).ToArray()
            };

            break;

          default:
            // Any object name not listed above is rejected before a query is stored.
            throw new NotSupportedException(String.Format("Query operation is not supported for table '{0}'.", mdObject.Name));
        }

      }

      internal void Visit(SqlDmlStatement stmt)
      {
        // Registered first, for the same reason as in VisitSelect: every DML header below passes
        // this ordinal.
        parameters.Add(":apiSessionId", DbType.String, null);

        // These are separate ifs rather than else-if, but a node has one Type, so at most one
        // branch runs. Any other type leaves query unset.
        if (stmt.Type == SqlNodeType.Insert)
          VisitInsert(stmt);

        if (stmt.Type == SqlNodeType.Update)
          VisitUpdate(stmt);

        if (stmt.Type == SqlNodeType.Delete)
          VisitDelete(stmt);
      }

      #region Visiting

      internal void VisitInsert(SqlDmlStatement stmt)
      {
        // Column i is paired with value i. Every value must be a SqlParameter, because a literal
        // fails the cast with InvalidCastException. The map keeps the order of the statement's
        // column list.
        List<KeyValuePair<MagentoMetadataField, string>> insmap = new List<KeyValuePair<MagentoMetadataField, string>>();
        for (int i = 0; i < ((SqlUpdateStatementBase)stmt).Columns.Count; i++)
        {
          MagentoMetadataField mdfield = (MagentoMetadataField)mdObject.GetField(((SqlUpdateStatementBase)stmt).Columns[i].Name);
          string paramName = ((SqlParameter)((SqlUpdateStatementBase)stmt).Values[i]).Name;
          insmap.Add(new KeyValuePair<MagentoMetadataField, string>(mdfield, paramName));
        }

        switch (mdObject.Name.ToLowerInvariant())
        {
          case "categories":

            MagentoQuery catQuery = new MagentoQuery();
            // The returning attribute is set only in this insert case, and for address deletes
            // below.
            catQuery.ReturningAttributeName = "attribute_id";
            catQuery.AppendMainMagentoHeader("catalogCategoryCreate", parameters.GetOrdinal(":apiSessionId"), "q1");
            catQuery.BeginTagValue("parentId", String.Empty);
            catQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            catQuery.StartTagBody();
            // First throws InvalidOperationException when no inserted column has ApiName
            // parent_id, so a category insert must supply a parent.
            AddFieldMappingItem(catQuery, insmap.First(v => v.Key.ApiName == "parent_id"));  // required
            catQuery.EndTag(); //</parentId>
            // categoryData is only a reference to #id1. The catalogCategoryEntityCreate element
            // that carries id id1 is written after the header closes.
            catQuery.BeginSimpleTag("categoryData");
            catQuery.AppendAttributeValue("href", "#id1");
            catQuery.EndTag();
            catQuery.EndTag(); // </ catalogCategoryCreate>
 
            catQuery.BeginTag("catalogCategoryEntityCreate", "q2");
            catQuery.AppendAttributeValue("id", "id1");
            catQuery.AppendAttributeValue("xsi:type", "q2:catalogCategoryEntityCreate");
            catQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            catQuery.StartTagBody();

            // These four fields are excluded because they are either sent as separate arguments
            // (parent_id) or written below as explicit elements with defaults; letting them
            // through would write them twice.
            foreach (var map in insmap.Where(map => map.Key.Name != "default_sort_by" && 
                                                    map.Key.Name != "is_active" && 
                                                    map.Key.Name != "parent_id" &&
                                                    map.Key.Name != "include_in_menu"))
            {
              // Only available_sort_by receives the extra argument of a JSON-style array holding
              // one empty string; every other field passes null there.
              catQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName, 
                map.Key.ApiName == "available_sort_by" ? "[\"\"]" : null);
            }

            // is_active is always written. A supplied value becomes a placeholder with 1 as the
            // extra argument; otherwise the literal true is sent.
            catQuery.BeginTagValue("is_active", String.Empty);
            catQuery.AppendAttributeValue("xsi:type", "xsd:boolean");
            catQuery.StartTagBody();
            if (insmap.Exists(f => f.Key.Name == "is_active"))
            {
              KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "is_active");
              catQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, 1);
            }
            else
            {
              catQuery.AppendValue(true, DbType.Boolean);
            }
            catQuery.EndTag(); // </is_active>

            // Empty string passed as the extra argument to the default_sort_by placeholder and
            // sent as the literal when the column is absent; it is reused for the array item
            // below.
            string default_sort_by_value = "";

            catQuery.BeginTagValue("default_sort_by", String.Empty);
            catQuery.AppendAttributeValue("xsi:type", "xsd:string");
            catQuery.StartTagBody();
            if (insmap.Exists(f => f.Key.Name == "default_sort_by"))
            {
              KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "default_sort_by");
              catQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, default_sort_by_value);
            }
            else
            {
              catQuery.AppendValue(default_sort_by_value, DbType.String);
            }
            catQuery.EndTag(); // </default_sort_by>

            // When the statement omits available_sort_by, a one-item string array is sent instead.
            // Its item repeats the default_sort_by input or the empty string, so both elements
            // carry the same sort key.
            if (!insmap.Exists(f => f.Key.Name == "available_sort_by"))
            {
              catQuery.BeginTag("available_sort_by", "");
              catQuery.AppendAttributeValue("SOAP-ENC:arrayType", "xsd:string[1]");
              catQuery.AppendAttributeValue("xsi:type", "ns1:ArrayOfString");
              catQuery.AppendAttributeValue("xmlns:ns1", "urn:Magento");
              catQuery.AppendAttributeValue("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
              catQuery.AppendAttributeValue("xmlns:SOAP-ENC", "http://schemas.xmlsoap.org/soap/encoding/");
              catQuery.StartTagBody();
              catQuery.BeginTagValue("item", String.Empty);
              catQuery.AppendAttributeValue("xsi:type", "xsd:string");
              catQuery.StartTagBody();
              if (insmap.Exists(f => f.Key.Name == "default_sort_by"))
              {
                KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "default_sort_by");
                catQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, default_sort_by_value);
              }
              else
              {
                catQuery.AppendValue(default_sort_by_value, DbType.String);
              }
              catQuery.EndTag(); // </item>
              catQuery.EndTag(); // </available_sort_by>
            }

            // include_in_menu is always written. A supplied value is a placeholder with 1 as the
            // extra argument; otherwise the literal true is sent.
            catQuery.BeginTagValue("include_in_menu", String.Empty);
            catQuery.AppendAttributeValue("xsi:type", "xsd:boolean");
            catQuery.StartTagBody();
            if (insmap.Exists(f => f.Key.Name == "include_in_menu"))
            {
              KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "include_in_menu");
              catQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, 1);
            }
            else
            {
              catQuery.AppendValue(true, DbType.Boolean);
            }
            catQuery.EndTag(); // </include_in_menu>

            catQuery.EndTag(); // </catalogCategoryEntityCreate>
            query = catQuery;

            break;

          case "products":
            MagentoQuery prodQuery = new MagentoQuery();
            prodQuery.AppendMainMagentoHeader("catalogProductCreate", parameters.GetOrdinal(":apiSessionId"), "q1");
            // The product type is always sent. A supplied value becomes a placeholder with
            // "simple" as the extra argument; otherwise the literal "simple" is sent.
            prodQuery.BeginTagValue("type", String.Empty);
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string");
            prodQuery.StartTagBody();
            if (insmap.Exists(f => f.Key.Name == "type"))
            {
              KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "type");
              prodQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, "simple");
            }
            else
            {                                                          
              prodQuery.AppendValue("simple", DbType.String);          
            }                                                          
            prodQuery.EndTag(); // </type>                             

            prodQuery.BeginTagValue("set", String.Empty);          
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string");      
            prodQuery.StartTagBody();
            // set and sku are required. First throws InvalidOperationException when either ApiName
            // is missing from the inserted columns.
            AddFieldMappingItem(prodQuery, insmap.First(v => v.Key.ApiName == "set"));
            prodQuery.EndTag(); // </set>

            prodQuery.BeginTagValue("sku", String.Empty);
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string");
            prodQuery.StartTagBody();
            AddFieldMappingItem(prodQuery, insmap.First(v => v.Key.ApiName == "sku"));
            prodQuery.EndTag(); // </sku>

            // productData references #id1, and the catalogProductCreateEntity written after the
            // header carries that id.
            prodQuery.BeginSimpleTag("productData");
            prodQuery.AppendAttributeValue("href", "#id1");
            prodQuery.EndTag(); // <productData href="#id1">
            prodQuery.EndTag(); // </catalogProductCreate>

            // Object
            prodQuery.BeginTag("catalogProductCreateEntity", "q2");
            prodQuery.AppendAttributeValue("id", "id1");
            prodQuery.AppendAttributeValue("xsi:type", "q2:catalogProductCreateEntity");
            prodQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            prodQuery.StartTagBody();

            // type, set and sku were sent as call arguments and status is written below, so all
            // four are left out of the generic field loop.
            foreach (var map in insmap.Where(map => map.Key.Name != "status" && 
                                                    map.Key.Name != "type" && 
                                                    map.Key.Name != "set" && 
                                                    map.Key.Name != "sku"))
            {
              prodQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            // status is always sent, as the string "1" when not supplied; a supplied value becomes
            // a placeholder with "1" as the extra argument.
            prodQuery.BeginTagValue("status", String.Empty);
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string");
            prodQuery.StartTagBody();
            if (insmap.Exists(f => f.Key.Name == "status"))
            {
              KeyValuePair<MagentoMetadataField, string> map = insmap.First(f => f.Key.Name == "status");
              prodQuery.AppendPlaceholder(parameters.GetOrdinal(map.Value), map.Key, "1");
            }
            else
            {
              prodQuery.AppendValue("1", DbType.String);
            }
            prodQuery.EndTag(); // </status>

            prodQuery.EndTag(); // </catalogProductCreateEntity>
            query = prodQuery;
            break;

          case "customers":

            MagentoQuery customerQuery = new MagentoQuery();
            customerQuery.AppendMainMagentoHeader("customerCustomerCreate", parameters.GetOrdinal(":apiSessionId"), "q1");
            // customerData references #id1, which the customerCustomerEntityToCreate element below
            // carries.
            customerQuery.BeginSimpleTag("customerData");
            customerQuery.AppendAttributeValue("href", "#id1");
            customerQuery.EndTag();
            customerQuery.EndTag(); // </ customerCustomerCreate>

            customerQuery.BeginTag("customerCustomerEntityToCreate", "q2");
            customerQuery.AppendAttributeValue("id", "id1");
            customerQuery.AppendAttributeValue("xsi:type", "q2:customerCustomerEntityToCreate");
            customerQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            customerQuery.StartTagBody();

            // Primary-key columns are dropped, so only non-key inserted columns are written into
            // the entity.
            foreach (var map in insmap.Where(map => !map.Key.Primary))
            {
              customerQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            customerQuery.EndTag(); // </customerCustomerEntityToCreate
            query = customerQuery;
            break;

          case "customeraddresses":
            MagentoQuery addrQuery = new MagentoQuery();
            addrQuery.AppendMainMagentoHeader("customerAddressCreate", parameters.GetOrdinal(":apiSessionId"), "q1");

            // customer_id is required: First throws InvalidOperationException when it is not among
            // the inserted columns.
            KeyValuePair<MagentoMetadataField, string> custfield = insmap.First(v => v.Key.ApiName == "customer_id");
            // The StaticReturning query gets one row with the customer_id placeholder, giving the
            // insert a returned row that carries the customer id.
            addrQuery.StaticReturning = new StaticRowsQuery();
            addrQuery.StaticReturning.NewRow();
            addrQuery.StaticReturning.AppendPlaceholder(parameters.GetOrdinal(custfield.Value), custfield.Key);


            addrQuery.BeginTagValue("customerId", String.Empty);
            addrQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            addrQuery.StartTagBody();
            AddFieldMappingItem(addrQuery, custfield);
            addrQuery.EndTag(); // </customerId>
            addrQuery.BeginSimpleTag("addressData");
            addrQuery.AppendAttributeValue("href", "#id1");
            addrQuery.EndTag(); // <addressData href="#id1">
            addrQuery.EndTag(); // </customerAddressCreate>

            addrQuery.BeginTag("customerAddressEntityCreate", "q2");
            addrQuery.AppendAttributeValue("id", "id1");
            addrQuery.AppendAttributeValue("xsi:type", "q2:customerAddressEntityCreate");
            addrQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            addrQuery.StartTagBody();

            // Every non-primary column is written, so customer_id appears both as the customerId
            // argument and inside the address entity unless it is a primary key.
            foreach (var map in insmap.Where(map => !map.Key.Primary))
            {
              addrQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            addrQuery.EndTag(); // </customerAddressEntityCreate>
            query = addrQuery;

            break;

          default:
            // Only categories, products, customers and customer addresses accept inserts.
            throw new NotSupportedException(String.Format("Object '{0}' doesn't support the Insert operation.", mdObject.Name));
        }
      }

      internal void VisitUpdate(SqlDmlStatement stmt)
      {
        // An UPDATE needs a WHERE clause: VisitCondition reads the Type of the node it receives
        // straight away.
        VisitCondition(((SqlUpdate)stmt).Where);
        List<KeyValuePair<MagentoMetadataField, string>> updmap = new List<KeyValuePair<MagentoMetadataField, string>>();

        // Only filters whose first value is a parameter are mapped, each resolved to its name in
        // the parameter collection. They are added before the SET columns, which decides what
        // First, Find and Last pick below.
        foreach (FilterValue f in filters.Where(f => f.Values.First().Type == SqlNodeType.Parameter))
        {
          updmap.Add(new KeyValuePair<MagentoMetadataField, string>((MagentoMetadataField)mdObject.GetField(f.Column),
                                                                    parameters[((SqlParameter)f.Values.First()).Name].Name));
        }

        // SET columns are appended after the WHERE entries, pairing column i with value i. A
        // literal value fails the SqlParameter cast with InvalidCastException.
        for (int i = 0; i < ((SqlUpdateStatementBase)stmt).Columns.Count; i++)
        {
          MagentoMetadataField mdfield = (MagentoMetadataField)mdObject.GetField(((SqlUpdateStatementBase)stmt).Columns[i].Name);
          string paramName = ((SqlParameter)((SqlUpdateStatementBase)stmt).Values[i]).Name;
          updmap.Add(new KeyValuePair<MagentoMetadataField, string>(mdfield, paramName));
        }

        MagentoQuery updQuery = new MagentoQuery();
        // NullAsEmpty is set only for updates.
        updQuery.NullAsEmpty = true;
        query = updQuery;

        // Because WHERE entries come first, this is the key from the WHERE clause when one is
        // there. With no primary-key entry at all, First throws InvalidOperationException.
        KeyValuePair<MagentoMetadataField, string> field = updmap.First(v => v.Key.Primary);
        // The returned row starts with the key placeholder, so the update can report which record
        // it changed.
        updQuery.StaticReturning = new StaticRowsQuery();
        updQuery.StaticReturning.NewRow();
        updQuery.StaticReturning.AppendPlaceholder(parameters.GetOrdinal(field.Value), field.Key);

        switch (mdObject.Name.ToLowerInvariant())
        {
          case "categories":

            updQuery.AppendMainMagentoHeader("catalogCategoryUpdate", parameters.GetOrdinal(":apiSessionId"), "q1");
            // The categoryId argument is the key found above, and categoryData points at the
            // entity element written after the header.
            updQuery.BeginTagValue("categoryId", String.Empty);
            updQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            updQuery.StartTagBody();
            AddFieldMappingItem(updQuery, field);
            updQuery.EndTag(); //</categoryId>
            updQuery.BeginSimpleTag("categoryData");
            updQuery.AppendAttributeValue("href", "#id1");
            updQuery.EndTag();
            updQuery.EndTag(); // </ catalogCategoryUpdate>

            updQuery.BeginTag("catalogCategoryEntityCreate", "q2");
            updQuery.AppendAttributeValue("id", "id1");
            updQuery.AppendAttributeValue("xsi:type", "q2:catalogCategoryEntityCreate");
            updQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            updQuery.StartTagBody();

            // The key travels as categoryId. The two sort fields and include_in_menu are handled
            // by the dependent and conditional elements below, so they are excluded here to avoid
            // duplicates.
            foreach (var map in updmap.Where(map => !map.Key.Primary && map.Key.Name != "default_sort_by" && 
                                                                        map.Key.Name != "available_sort_by" &&
                                                                        map.Key.Name != "include_in_menu"))
            {
              updQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            // available_sort_by, default_sort_by dependency
            KeyValuePair<MagentoMetadataField, string> alsbKVP = updmap.Last(v => v.Key.Name == "available_sort_by");
            // Last prefers the SET value of available_sort_by over a WHERE one, and it throws
            // InvalidOperationException when neither exists. Find returns the first
            // default_sort_by entry, or a default pair with a null key and value when there is
            // none.
            KeyValuePair<MagentoMetadataField, string> dsbKVP = updmap.Find(v => v.Key.Name == "default_sort_by");

            // The first of two available_sort_by entries. Both test the default_sort_by parameter
            // against "position" as a String; this one passes an array with one empty string.
            var defsort = updQuery.AppendDependentRecordValuePlaceholder(parameters.GetOrdinal(alsbKVP.Value), 
                            alsbKVP.Key, alsbKVP.Key.ApiName, "[\"\"]");
            defsort.ConditionParameterIndex = parameters.GetOrdinal(dsbKVP.Value);
            defsort.ConditionType = DbType.String;
            defsort.ConditionValue = "position";

            // Same field, parameter and condition as the entry above, but with Not set and the
            // list position, name, price, color. The two behave as opposite branches of the same
            // test.
            defsort = updQuery.AppendDependentRecordValuePlaceholder(parameters.GetOrdinal(alsbKVP.Value),
                            alsbKVP.Key, alsbKVP.Key.ApiName, "[\"position\", \"name\", \"price\", \"color\"]");
            defsort.ConditionParameterIndex = parameters.GetOrdinal(dsbKVP.Value);
            defsort.ConditionType = DbType.String;
            defsort.ConditionValue = "position";
            defsort.Not = true;

            // Last throws InvalidOperationException when default_sort_by is absent. This entry is
            // conditioned on the available_sort_by parameter, with a null ConditionValue,
            // "position" as CurrentConditionValue, and Not, UseConditionValue and UseDefault all
            // set.
            KeyValuePair<MagentoMetadataField, string> dsbKVP2 = updmap.Last(v => v.Key.Name == "default_sort_by");          
            defsort = updQuery.AppendDependentRecordValuePlaceholder(parameters.GetOrdinal(dsbKVP2.Value), dsbKVP2.Key, dsbKVP2.Key.ApiName, "");
            defsort.ConditionParameterIndex = parameters.GetOrdinal(updmap.Find(v => v.Key.Name == "available_sort_by").Value);
            defsort.ConditionType = DbType.String;
            defsort.ConditionValue = null;
            defsort.CurrentConditionValue = "position";
            defsort.UseConditionValue = true;
            defsort.Not = true;
            defsort.UseDefault = true;

            // include_in_menu is written only when name is updated or when it occurs more than
            // once in the map, for example once in WHERE and once in SET. LastOrDefault then takes
            // the SET entry.
            if (updmap.Exists(v => v.Key.Name == "name") || updmap.Count(map => map.Key.Name == "include_in_menu") > 1)
            {
              var includemenu = updmap.LastOrDefault(map => map.Key.Name == "include_in_menu");

              updQuery.BeginTagValue("include_in_menu", String.Empty);
              updQuery.AppendAttributeValue("xsi:type", "xsd:boolean");
              updQuery.StartTagBody();
              updQuery.AppendPlaceholder(parameters.GetOrdinal(includemenu.Value), includemenu.Key, includemenu.Key.ApiName);
              updQuery.EndTag();
            }

            updQuery.EndTag(); // </catalogCategoryEntityCreate>
            query = updQuery;
            break;

          case "products":

            updQuery.AppendMainMagentoHeader("catalogProductUpdate", parameters.GetOrdinal(":apiSessionId"), "q1");
            // The product argument is the key from WHERE or SET. The identifierType "ID" sent
            // below marks it as an id.
            updQuery.BeginTagValue("product", String.Empty);
            updQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            updQuery.StartTagBody();
            AddFieldMappingItem(updQuery, field);
            updQuery.EndTag(); // </product>

            updQuery.BeginTagValue("identifierType", String.Empty);
            updQuery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            updQuery.StartTagBody();
            // A fixed literal rather than a placeholder, so product updates always identify the
            // product by id.
            updQuery.AppendValue("ID", DbType.String);
            updQuery.EndTag(); // </identifierType>

            updQuery.BeginSimpleTag("productData");
            updQuery.AppendAttributeValue("href", "#id1");
            updQuery.EndTag(); // <productData href="#id1">
            updQuery.EndTag(); // </catalogProductUpdate>

            // Object
            updQuery.BeginTag("catalogProductCreateEntity", "q2");
            updQuery.AppendAttributeValue("id", "id1");
            updQuery.AppendAttributeValue("xsi:type", "q2:catalogProductCreateEntity");
            updQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            updQuery.StartTagBody();

            // Every non-key mapped field is written, including parameter-valued fields that came
            // from the WHERE clause.
            foreach (var map in updmap.Where(map => !map.Key.Primary))
            {
              updQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            updQuery.EndTag(); // </catalogProductCreateEntity>
            query = updQuery;
            break;

          case "customers":
            // Same layout as products without identifierType: the key goes into customerId, and
            // customerData points at the entity written after the header.
            updQuery.AppendMainMagentoHeader("customerCustomerUpdate", parameters.GetOrdinal(":apiSessionId"), "q1");
            updQuery.BeginTagValue("customerId", String.Empty);
            updQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            updQuery.StartTagBody();
            AddFieldMappingItem(updQuery, field);
            updQuery.EndTag(); // </customerId>

            updQuery.BeginSimpleTag("customerData");
            updQuery.AppendAttributeValue("href", "#id1");
            updQuery.EndTag(); // <customerData href="#id1">
            updQuery.EndTag(); // </customerCustomerUpdate>

            updQuery.BeginTag("customerCustomerEntityToCreate", "q2");
            updQuery.AppendAttributeValue("id", "id1");
            updQuery.AppendAttributeValue("xsi:type", "q2:customerCustomerEntityToCreate");
            updQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            updQuery.StartTagBody();
            
            // Non-key entries from both WHERE and SET go into the customer entity.
            foreach (var map in updmap.Where(map => !map.Key.Primary))
            {
              updQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }
 
            updQuery.EndTag(); // </customerCustomerEntityToCreate
            query = updQuery;
            break;

          case "customeraddresses":
            updQuery.AppendMainMagentoHeader("customerAddressUpdate", parameters.GetOrdinal(":apiSessionId"), "q1");

            // customer_id is required. First throws InvalidOperationException when it is in
            // neither WHERE nor SET.
            var custfield = updmap.First(v => v.Key.ApiName == "customer_id");
            // Adds customer_id as a second placeholder in the returned row created before the
            // switch, so that row holds both the address key and the customer id.
            updQuery.StaticReturning.AppendPlaceholder(parameters.GetOrdinal(custfield.Value), custfield.Key);

            updQuery.BeginTagValue("addressId", String.Empty);
            updQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            updQuery.StartTagBody();
            // The addressId argument takes the primary key chosen before the switch, not
            // customer_id.
            AddFieldMappingItem(updQuery, field);
            updQuery.EndTag(); // </addressId>
            updQuery.BeginSimpleTag("addressData");
            updQuery.AppendAttributeValue("href", "#id1");
            updQuery.EndTag(); // <addressData href="#id1">
            updQuery.EndTag(); // </customerAddressUpdate>

            updQuery.BeginTag("customerAddressEntityCreate", "q2");
            updQuery.AppendAttributeValue("id", "id1");
            updQuery.AppendAttributeValue("xsi:type", "q2:customerAddressEntityCreate");
            updQuery.AppendAttributeValue("xmlns:q2", "urn:Magento");
            updQuery.StartTagBody();

            // customer_id is written into the entity as well, unless it is a primary key.
            foreach (var map in updmap.Where(map => !map.Key.Primary))
            {
              updQuery.AppendRecordValuePlaceholder(parameters.GetOrdinal(map.Value), map.Key, map.Key.ApiName);
            }

            updQuery.EndTag(); // </customerAddressEntityCreate>
            query = updQuery;

            break;

          default:
            // Only the four objects above accept updates, and the query stored earlier is left
            // half-built when this throws.
            throw new NotSupportedException(String.Format("Object '{0}' doesn't support the Update operation.", mdObject.Name));
        }
      }

      internal void VisitDelete(SqlDmlStatement stmt)
      {
        // The WHERE clause must exist and is the only source of the key, because a DELETE has no
        // SET list.
        VisitCondition(((SqlDelete)stmt).Where);
        List<KeyValuePair<MagentoMetadataField, string>> delmap = new List<KeyValuePair<MagentoMetadataField, string>>();

        // Every filter's first value is cast to SqlParameter. A DELETE's WHERE may therefore
        // compare only against parameters, and a literal throws InvalidCastException.
        foreach (FilterValue f in filters)
        {
          delmap.Add(new KeyValuePair<MagentoMetadataField, string>((MagentoMetadataField)mdObject.GetField(f.Column),
                                                                    parameters[((SqlParameter)f.Values.First()).Name].Name));
        }

        switch (mdObject.Name.ToLowerInvariant())
        {
          case "categories":
            MagentoQuery catQuery = new MagentoQuery();
            // The primary key must appear in the WHERE clause; otherwise First throws
            // InvalidOperationException.
            KeyValuePair<MagentoMetadataField, string> field = delmap.First(v => v.Key.Primary);

            catQuery.AppendMainMagentoHeader("catalogCategoryDelete", parameters.GetOrdinal(":apiSessionId"), "q1");
            catQuery.BeginTagValue("categoryId", String.Empty);
            catQuery.AppendAttributeValue("xsi:type", "xsd:int", DbType.String);
            catQuery.StartTagBody();
            AddFieldMappingItem(catQuery, field);
            catQuery.EndTag(); //</categoryId>
            catQuery.EndTag(); // </ catalogCategoryDelete>
            query = catQuery;

            break;

          case "products":

            MagentoQuery prodQuery = new MagentoQuery();
            field = delmap.First(v => v.Key.Primary);

            prodQuery.AppendMainMagentoHeader("catalogProductDelete", parameters.GetOrdinal(":apiSessionId"), "q1");
            prodQuery.BeginTagValue("product", String.Empty);
            // Typed xsd:string here, unlike the xsd:int key of the update call; identifierType
            // "ID" follows just as in the update.
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            prodQuery.StartTagBody();
            AddFieldMappingItem(prodQuery, field);
            prodQuery.EndTag(); // </product>

            prodQuery.BeginTagValue("identifierType", String.Empty);
            prodQuery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            prodQuery.StartTagBody();
            prodQuery.AppendValue("ID", DbType.String);
            prodQuery.EndTag(); // </identifierType>
            prodQuery.EndTag(); // </catalogProductDelete>
            query = prodQuery;
 
            break;

          case "customers":
            MagentoQuery customerQuery = new MagentoQuery();
            field = delmap.First(v => v.Key.Primary);

            customerQuery.AppendMainMagentoHeader("customerCustomerDelete", parameters.GetOrdinal(":apiSessionId"), "q1");
            customerQuery.BeginTagValue("customerId", String.Empty);
            // customerId is written as xsd:string for deletes, while the update call writes it as
            // xsd:int.
            customerQuery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            customerQuery.StartTagBody();
            AddFieldMappingItem(customerQuery, field);
            customerQuery.EndTag(); // </customerId>
            customerQuery.EndTag(); // </customerCustomerDelete>
            query = customerQuery;
            break;

          case "customeraddresses":
            MagentoQuery addrQuery = new MagentoQuery();
            // Deleting an address sets the returning attribute to info; no other delete sets one.
            addrQuery.ReturningAttributeName = "info";
            field = delmap.First(v => v.Key.Primary);

            addrQuery.AppendMainMagentoHeader("customerAddressDelete", parameters.GetOrdinal(":apiSessionId"), "q1");
            addrQuery.BeginTagValue("addressId", String.Empty);
            addrQuery.AppendAttributeValue("xsi:type", "xsd:string", DbType.String);
            addrQuery.StartTagBody();
            AddFieldMappingItem(addrQuery, field);
            addrQuery.EndTag(); // </addressId >
            addrQuery.EndTag(); // </customerAddressDelete>
            query = addrQuery;
            break;
          default:
            // Only the four objects above accept deletes.
            throw new NotSupportedException(String.Format("Object '{0}' doesn't support the Delete operation.", mdObject.Name));
          }
      }

      private void AddFieldMappingItem(XmlQuery query, KeyValuePair<MagentoMetadataField, string> item)
      {
        // Writes a placeholder for the parameter named in the pair, carrying the field's metadata.
        // This is used wherever a single key or argument is inserted.
        query.AppendPlaceholder(parameters.GetOrdinal(item.Value), item.Key);
      }

      private void InitStaticQuery(StaticRowsQuery query, FilterValue filter)
      {
        // Turns one key filter into literal rows, one row per value. For product_id IN (7, @p)
        // there are two rows: the constant 7, and a placeholder for @p under the column
        // product_id. A comparison gives one row.
        MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(filter.Column);
        foreach (SqlNode value in filter.Values)
        {
          query.NewRow();
          // Parameters are stored by ordinal so their value can be supplied later, while constants
          // are copied from the SqlConstant node.
          if (value.Type == SqlNodeType.Parameter)
            query.AppendPlaceholder(mdField.Name, parameters.GetOrdinal(((SqlParameter)value).Name), mdField);
          else
            query.AppendValue(mdField.Name, ((SqlConstant)value).Value);
        }
      }

      /// <summary>
      /// Flattens a condition tree into filters, in left-to-right order. isNot is read only by the
      /// Like and In branches; the other branches ignore it.
      /// </summary>
      internal void VisitCondition(SqlNode expr, bool isNot = false)
      {
        // And and Or are handled alike: both sides are walked and appended to the same flat list,
        // and the children are visited without isNot.
        if (IsConditionGroup(expr))
        {
          VisitCondition(((SqlBinary)expr).Left);
          VisitCondition(((SqlBinary)expr).Right);
        }
        else if (expr.Type == SqlNodeType.Binary)
        {
          // The left side must be a column (the cast throws otherwise), and the right side is
          // stored as the single value. For price >= @p the filter is ("price", "gteq", @p); for a
          // Date field it becomes "from".
          SqlBinary binex = (SqlBinary)expr;
          MagentoMetadataField magentoField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)binex.Left).Name);
          string oper = ConvertBinaryOperatorToString(binex.Operation, (MagentoNativeType)magentoField.NativeType);
          FilterValue filter = new FilterValue(magentoField.Name, oper, binex.Right);
          filters.Add(filter);
        }
        else if (expr.Type == SqlNodeType.Unary)
        {
          SqlUnary unex = (SqlUnary)expr;
          // NOT passes isNot to its argument. NOT LIKE therefore becomes nlike and NOT IN becomes
          // nin.
          if (unex.Operation == UnaryOperation.Not)
          {
            VisitCondition(unex.Argument, true);
          }
          else
          {
            // Any other unary operation must apply to a column. IS NULL and IS NOT NULL map to
            // filters without values; other operations throw NotSupportedException.
            MagentoMetadataField magentoField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)unex.Argument).Name);
            string oper = ConvertUnaryOperatorToString(unex.Operation);
            FilterValue filter = new FilterValue(magentoField.Name, oper);
            filters.Add(filter);
          }
        }
        else if (expr.Type == SqlNodeType.Like)
        {
          // The pattern node itself, parameter or constant, is stored as the single value.
          SqlLike likex = (SqlLike)expr;
          MagentoMetadataField magentoField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)likex.Argument).Name);
          FilterValue filter = new FilterValue(magentoField.Name, isNot ? "nlike" : "like", likex.Pattern);
          filters.Add(filter);
        }
        else if (expr.Type == SqlNodeType.In)
        {
          // Every listed expression becomes a value, so IN (1, 2, 3) yields one filter with three
          // values, and AddFilters writes three value elements.
          SqlIn inex = (SqlIn)expr;
          MagentoMetadataField magentoField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)inex.Argument).Name);
          FilterValue filter = new FilterValue(magentoField.Name, isNot ? "nin" : "in");
          filter.Values = inex.Expressions.ToArray();
          filters.Add(filter);
        }
        else
          throw new InvalidOperationException(String.Format("Invalid Condition: '{0}'", expr.Type.ToString()));
      }

      /// <summary>
      /// Only And and Or binaries count as groups; comparison binaries are treated as leaf
      /// predicates.
      /// </summary>
      private static bool IsConditionGroup(SqlNode expr)
      {
        if (expr.Type == SqlNodeType.Binary && (((SqlBinary)expr).Operation == BinaryOperation.And
                                               || ((SqlBinary)expr).Operation == BinaryOperation.Or))
          return true;

        return false;
      }

      /// <summary>
      /// Maps SQL comparisons to Magento filter keys. For Date and DateTime fields, &lt;= becomes
      /// "to" and &gt;= becomes "from"; otherwise they are "lteq" and "gteq". Any other operation
      /// throws NotSupportedException.
      /// </summary>
      private static string ConvertBinaryOperatorToString(BinaryOperation oper, MagentoNativeType type)
      {
        switch (oper)
        {
          case BinaryOperation.Equals:              return "eq";
          case BinaryOperation.NotEquals:           return "neq";
          case BinaryOperation.LessThan:            return "lt";                                                                      
          case BinaryOperation.GreaterThan:         return "gt";                                                                  
          case BinaryOperation.LessThanOrEquals:    return type == MagentoNativeType.DateTime || type == MagentoNativeType.Date ? "to" : "lteq";  
          case BinaryOperation.GreaterThanOrEquals: return type == MagentoNativeType.DateTime || type == MagentoNativeType.Date ? "from" : "gteq";

          default:
            throw new NotSupportedException(oper.ToString());
        }
      }

      private static string ConvertUnaryOperatorToString(UnaryOperation oper)
      {
        switch (oper)
        {
          // Only the two null tests are supported here; they become filters without values.
          case UnaryOperation.IsNull:    return "null";
          case UnaryOperation.IsNotNull: return "notnull";
          default:
            throw new NotSupportedException(oper.ToString());
        }
      }

      /// <summary>
      /// Writes the SOAP-encoded filter graph that a list call's filters href="#id1" points at. It
      /// produces a filters element (id1), an Array (id2) of Item references, and then a
      /// complexFilter plus an associativeEntity for each filter.
      /// </summary>
      private void AddFilters(MagentoQuery query)
      {
        query.BeginTag("filters", "q2");
        query.AppendAttributeValue("id", "id1");
        query.AppendAttributeValue("xsi:type", "q2:filters");
        query.AppendAttributeValue("xmlns:q2", "urn:Magento");
        query.StartTagBody();
        query.BeginSimpleTag("complex_filter");
        query.AppendAttributeValue("href", "#id2");
        query.EndTag();
        query.EndTag();

        query.BeginTag("Array", "q3");
        query.AppendAttributeValue("id", "id2");
        // The declared length equals filters.Count, which matches the number of Item references
        // written by the loop below.
        query.AppendAttributeValue("q3:arrayType", String.Format("q4:complexFilter[{0}]", filters.Count));
        query.AppendAttributeValue("xmlns:q3", "http://schemas.xmlsoap.org/soap/encoding/");
        query.AppendAttributeValue("xmlns:q4", "urn:Magento");
        query.StartTagBody();

        // Ids 1 and 2 are taken by the filters element and the Array, so each filter uses two ids
        // from 3 upward. Two filters give Item references #id3 and #id5.
        int i = 3;
        foreach (var item in filters)
        {
          query.BeginSimpleTag("Item");
          query.AppendAttributeValue("href", String.Format("#id{0}", i));
          query.EndTag();
          i += 2;
        }

        query.EndTag();

        // The counter restarts at 3, so the k-th complexFilter gets the same id that the k-th Item
        // referenced above.
        i = 3;
        foreach (var item in filters)
        {
          MagentoMetadataField magentoField = (MagentoMetadataField)mdObject.GetField(item.Column);

          // Prefixes q1 to q4 are already used by the header, filters, Array and arrayType, so the
          // prefixes start at i+2. The first filter uses q5 and q6, the second q7 and q8.
          query.BeginTag("complexFilter", "q" + (i + 2));
          query.AppendAttributeValue("id", "id" + i);
          query.AppendAttributeValue("xsi:type", String.Format("q{0}:complexFilter", i + 2));
          query.AppendAttributeValue(String.Format("xmlns:q{0}", i + 2), "urn:Magento");
          query.StartTagBody();

          query.BeginTagValue("key", String.Empty);
          query.AppendAttributeValue("xsi:type", "xsd:string");
          query.StartTagBody();
          // The key sent is the field's API name, not the metadata column name.
          query.AppendValue(magentoField.ApiName, DbType.String);
          query.EndTag();

          query.BeginSimpleTag("value");
          query.AppendAttributeValue("href", String.Format("#id{0}", i + 1));
          query.EndTag();
          query.EndTag();

          // The value of complexFilter points at id i+1, the slot reserved between this filter and
          // the next. For the first filter, complexFilter id3 references associativeEntity id4.
          query.BeginTag("associativeEntity", "q" + (i + 3));
          query.AppendAttributeValue("id", "id" + (i + 1));
          query.AppendAttributeValue("xsi:type", String.Format("q{0}:associativeEntity", i + 3));
          query.AppendAttributeValue(String.Format("xmlns:q{0}", i + 3), "urn:Magento");
          query.StartTagBody();

          query.BeginTagValue("key", String.Empty);
          query.AppendAttributeValue("xsi:type", "xsd:string");
          query.StartTagBody();
          query.AppendValue(item.Operator, DbType.String);
          query.EndTag();

          // IS NULL and IS NOT NULL filters have no values, so only the operator key is written
          // for them.
          if (item.Values != null)
          {
            foreach (SqlNode value in item.Values)
            {
              query.BeginTagValue("value", String.Empty);
              query.AppendAttributeValue("xsi:type", "xsd:string");
              query.StartTagBody();
              // Parameters become placeholders typed by the field, and constants are written with
              // the field's DbType.
              if (value.Type == SqlNodeType.Parameter)
                query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)value).Name), magentoField);
              else
                query.AppendValue(((SqlConstant)value).Value, magentoField.DbType, magentoField);
              query.EndTag();
            }
          }
          query.EndTag();
          // The step of 2 keeps the ids in step with the Item references written in the first
          // loop.
          i+=2;
        }
      }
      #endregion
      #endregion
    }
  }
}
