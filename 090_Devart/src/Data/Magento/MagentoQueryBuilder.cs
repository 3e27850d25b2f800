/*
 * Translates a parsed SQL SELECT, INSERT, UPDATE or DELETE aimed at one Magento-backed table into
 * a SOAP-encoded request template built with MagentoXmlWriter calls. Each entry point creates a
 * fresh builder that holds the table, the shared parameter collection and a flat list of filter
 * conditions taken from the WHERE clause. That list is filled first and then read by a switch on
 * the lower-cased table name. Parameter values are not written in; placeholders refer to positions
 * in the parameter collection, so each name must be added there before IndexOf is called for it.
 * Detail tables yield a CompositeExpression that pairs a key source with a per-key request, and
 * tables the switch does not name throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Stateless front door: each call makes its own builder, so conditions and results from one
	/// statement cannot carry over into the next.
	/// </summary>
	internal static class MagentoQueryBuilder
	{
		/// <summary>
		/// The returned expression is a plain MagentoXmlWriter for single-call tables and a
		/// CompositeExpression for tables whose rows need a second request per key. Callers must
		/// handle both shapes.
		/// </summary>
		internal static ExpressionBase BuildSelectRequest(ISchemaProvider table, SqlSelect select, IParameterCollection context)
		{
			// The builder casts the schema provider to MagentoTable, so passing any other
			// ISchemaProvider fails here with InvalidCastException before any request is built.
			MagentoStatementBuilder builder = new MagentoStatementBuilder(table, context);
			builder.BuildSelect(select);
			return builder.GetResult();
		}

		/// <summary>
		/// Every DML branch stores a MagentoXmlWriter, so the cast holds for supported statements.
		/// If the statement type is not Insert, Update or Delete, no branch runs, result stays
		/// null, and casting null returns null rather than throwing.
		/// </summary>
		internal static MagentoXmlWriter BuildDmlRequest(ISchemaProvider table, SqlDmlStatement statement, IParameterCollection context)
		{
			MagentoStatementBuilder builder = new MagentoStatementBuilder(table, context);
			builder.BuildDml(statement);
			return (MagentoXmlWriter)builder.GetResult();
		}

		/// <summary>
		/// Single-use builder: ParseCondition appends to the conditions list and each Build method
		/// overwrites result, so building a second statement with the same instance would mix the
		/// first statement's conditions into it.
		/// </summary>
		private sealed class MagentoStatementBuilder
		{
			/// <summary>
			/// Null until one of the Build methods assigns it. GetResult hands back whatever was
			/// last stored, including null when nothing was built.
			/// </summary>
			private ExpressionBase result;

			private IParameterCollection context;

			/// <summary>
			/// Held as MagentoTable so that Name(), Fields() and GetTable() are available. GetTable
			/// turns the column strings stored in conditions and statements back into column
			/// metadata.
			/// </summary>
			private MagentoTable table;

			/// <summary>
			/// WHERE predicates in the order ParseCondition reaches them, left operand before
			/// right. BuildSelect uses them to choose lookup rows or write filters, and BuildUpdate
			/// and BuildDelete use them to find key values.
			/// </summary>
			private List<FilterCondition> conditions = new List<FilterCondition>();

			internal MagentoStatementBuilder(ISchemaProvider table, IParameterCollection context)
			{
				this.table = (MagentoTable)table;
				this.context = context;
			}

			/// <summary>
			/// Returns the stored expression without copying it. It is meaningful only after
			/// BuildSelect or BuildDml has run.
			/// </summary>
			internal ExpressionBase GetResult()
			{
				return result;
			}

			/// <summary>
			/// SELECT path: collect conditions, register the session parameter, then emit the
			/// request that matches the table. Tables with a per-row detail call pick their key
			/// source here: literal lookup rows when a qualifying key condition exists, otherwise a
			/// list call.
			/// </summary>
			internal void BuildSelect(SqlSelect select)
			{
				// The WHERE clause is parsed before anything else because the branches below
				// inspect conditions to choose a key source, and WriteFilters reads the same list.
				// A query without WHERE leaves the list empty, so no filters element is written.
				if (select.Where != null)
				{
					this.ParseCondition(select.Where, false);
				}
				// Registered before any branch runs, because every request below calls
				// IndexOf(":apiSessionId") for its session element.
				context.Add(":apiSessionId", DbType.String, null);
				string text = table.Name();
				// Table names are matched in lower case with the invariant culture, so "Products",
				// "products" and "PRODUCTS" all reach the same case whatever the current culture.
				string text2 = text.ToLowerInvariant();
				switch (text2)
				{
					// A single list call with no filters. Any WHERE conditions were collected
					// above but are not written into this request.
					case "productattributesets":
					{
						// Each branch opens its call with WriteSessionElement and closes it with
						// one EndTag. This shortest case shows the pairing the longer branches
						// keep.
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("catalogProductAttributeSetList", context.IndexOf(":apiSessionId"), "q1");
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "categories":
					{
						// Unlike the other detail tables, this uses FirstOrDefault and ignores the
						// operator. The first condition on category_id qualifies whatever its
						// comparison, and a second one does not throw.
						FilterCondition condition = conditions.FirstOrDefault(IsCategoryCondition);
						ParameterCollection2 source;
						// Declared as ParameterCollection2 so that either a RowBuffer of literal
						// keys or a list-call writer can serve as the composite's key source.
						if (condition != null)
						{
							// Lookup path: the condition's values become one row each. For WHERE
							// category_id IN (3, 7) the buffer holds rows 3 and 7, and no tree
							// request is sent.
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							// No key condition: the key source is the catalogCategoryTree call.
							// That call carries no filters element, so the full tree supplies the
							// keys.
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("catalogCategoryTree", context.IndexOf(":apiSessionId"), "q1");
							listWriter.EndTag();
							source = listWriter;
						}
						// Each composite pairs a key source with a per-key info request. That
						// request is bound to @p_ plus the column name in composite.ColumnNames, and
						// every table here follows that naming.
						context.Add("@p_category_id", DbType.String, null);
						// Per-key request: one catalogCategoryInfo call whose categoryId element
						// is a placeholder bound to @p_category_id, filled from each key row in
						// turn.
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// ItemName is set here, as it is for products, orders, invoices and
						// shipments. The address, region, image and stock detail calls leave it
						// unset.
						infoWriter.ItemName = "info";
						infoWriter.WriteSessionElement("catalogCategoryInfo", context.IndexOf(":apiSessionId"), "q1");
						// Writes the categoryId element with an xsd:int type attribute.
						// CloseTagHeader ends the start tag so the placeholder becomes its text.
						infoWriter.StartInlineElement("categoryId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_category_id"), null, null);
						// The first EndTag closes categoryId and the second closes the call
						// element opened by WriteSessionElement.
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						// The cast to ExpressionBase lets the writer or the RowBuffer serve as the
						// first operand. The info writer is the second.
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "category_id" };
						// Aliases lists every table field except the key column, in Fields()
						// order. For fields category_id, name, is_active the aliases are name and
						// is_active.
						composite.Aliases = table.Fields().Where(IsNotCategoryColumn).Select(GetCategoryColumnName).ToArray();
						result = composite;
						return;
					}
					case "products":
					{
						// SingleOrDefault with an "eq" test: only product_id = value (or = :param)
						// selects the lookup path. Two such equality conditions make
						// SingleOrDefault throw InvalidOperationException. A condition such as
						// product_id > 10 is left for the filters written below.
						FilterCondition condition = conditions.SingleOrDefault(IsProductEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("catalogProductList", context.IndexOf(":apiSessionId"), "q1");
							// The filters element only points to href "#id1". The block with that
							// id is written by WriteFilters after the call element closes, so this
							// check and the one below must stay in step or the reference dangles.
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							// Closes catalogProductList before the filters block, because
							// WriteFilters emits its blocks as siblings that follow the call
							// rather than inside it.
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								// Every collected condition is written as a filter, including any
								// on product_id whose operator is not "eq".
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						// Registered only after the key source is built, so in the list path its
						// ordinal comes after the session parameter and any parameters
						// WriteFilters refers to. Placeholders depend only on IndexOf, not on that
						// order.
						context.Add("@p_product_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.ItemName = "info";
						infoWriter.WriteSessionElement("catalogProductInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("productId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_product_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "product_id" };
						composite.Aliases = table.Fields().Where(IsNotProductColumn).Select(GetProductColumnName).ToArray();
						result = composite;
						return;
					}
					// Customers have no per-row detail call: one customerCustomerList request,
					// with filters when the WHERE clause produced conditions.
					case "customers":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						// The filters element and the WriteFilters block follow the same rules as
						// the products list path above.
						writer.WriteSessionElement("customerCustomerList", context.IndexOf(":apiSessionId"), "q1");
						if (conditions.Count > 0)
						{
							writer.StartEmptyElement("filters", "");
							writer.WriteAttribute("href", "#id1", DbType.String, null);
							writer.EndTag();
						}
						writer.EndTag();
						if (conditions.Count > 0)
						{
							this.WriteFilters(writer);
						}
						result = writer;
						return;
					}
					case "customeraddresses":
					{
						// Any operator on customer_id qualifies, but SingleOrDefault throws if two
						// conditions name customer_id, such as customer_id > 1 AND customer_id <
						// 9.
						FilterCondition condition = conditions.SingleOrDefault(IsCustomerCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							// Without a customer_id condition the keys come from an unfiltered
							// customer list. Other WHERE conditions are not written into this list
							// call.
							listWriter.WriteSessionElement("customerCustomerList", context.IndexOf(":apiSessionId"), "q1");
							listWriter.EndTag();
							source = listWriter;
						}
						context.Add("@p_customer_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// For each customer key, customerAddressList is called with that key as
						// customerId. No ItemName is set for this request.
						infoWriter.WriteSessionElement("customerAddressList", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("customerId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_customer_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "customer_id" };
						composite.Aliases = table.Fields().Where(IsNotCustomerColumn).Select(GetCustomerColumnName).ToArray();
						result = composite;
						return;
					}
					case "regions":
					{
						// A country_id condition with any operator becomes lookup rows. Otherwise
						// every country from directoryCountryList supplies a key.
						FilterCondition condition = conditions.SingleOrDefault(IsCountryCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("directoryCountryList", context.IndexOf(":apiSessionId"), "q1");
							listWriter.EndTag();
							source = listWriter;
						}
						context.Add("@p_country_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// Per-key request for regions. The country element is typed xsd:string,
						// unlike the xsd:int keys of the category and product calls.
						infoWriter.WriteSessionElement("directoryRegionList", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("country", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_country_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "country_id" };
						// The key column name is country_id, so the source rows must expose that
						// column for the @p_country_id binding.
						composite.Aliases = table.Fields().Where(IsNotCountryColumn).Select(GetRegionColumnName).ToArray();
						result = composite;
						return;
					}
					case "productattributes":
					{
						// The writer is stored without any session element or closing tag, so this
						// table's request carries only what an empty writer produces.
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						this.result = writer;
						return;
					}
					case "productimages":
					{
						// Any operator on product_id qualifies here, unlike the products table,
						// which requires "eq".
						FilterCondition condition = conditions.SingleOrDefault(IsImageProductCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("catalogProductList", context.IndexOf(":apiSessionId"), "q1");
							listWriter.EndTag();
							source = listWriter;
						}
						context.Add("@p_product_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// Per-product media request. The product element is typed xsd:string while
						// the key column is still product_id.
						infoWriter.WriteSessionElement("catalogProductAttributeMediaList", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("product", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_product_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "product_id" };
						composite.Aliases = table.Fields().Where(IsNotImageProductColumn).Select(GetImageColumnName).ToArray();
						result = composite;
						return;
					}
					case "inventorystockitems":
					{
						// Same key selection as product images: any single condition on product_id
						// becomes lookup rows, and more than one throws.
						FilterCondition condition = conditions.SingleOrDefault(IsStockProductCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("catalogProductList", context.IndexOf(":apiSessionId"), "q1");
							listWriter.EndTag();
							source = listWriter;
						}
						context.Add("@p_product_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// The stock call takes its products argument by reference. The element
						// points to "#id1", which the Array block below declares.
						infoWriter.WriteSessionElement("catalogInventoryStockItemList", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartEmptyElement("products", "");
						infoWriter.WriteAttribute("href", "#id1", DbType.String, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						// One-element SOAP-encoded string array, declared as xsd:string[1], whose
						// single Item holds the current product key. Each key row therefore
						// produces a request for exactly one product.
						infoWriter.StartBlockElement("Array", "q2");
						infoWriter.WriteAttribute("id", "id1", DbType.String, null);
						// The count in arrayType must match the number of Item elements written
						// below. Both are one here.
						infoWriter.WriteAttribute("q2:arrayType", "xsd:string[1]", DbType.String, null);
						infoWriter.WriteAttribute("xmlns:q2", "http://schemas.xmlsoap.org/soap/encoding/", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.StartInlineElement("Item", "");
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_product_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "product_id" };
						composite.Aliases = table.Fields().Where(IsNotStockProductColumn).Select(GetStockItemColumnName).ToArray();
						result = composite;
						return;
					}
					case "customergroups":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("customerGroupList", context.IndexOf(":apiSessionId"), "q1");
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "countries":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("directoryCountryList", context.IndexOf(":apiSessionId"), "q1");
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "salesorders":
					{
						// Only increment_id = value picks the lookup path. Otherwise
						// salesOrderList, filtered by every collected condition, supplies the
						// keys.
						FilterCondition condition = conditions.SingleOrDefault(IsOrderEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						// ItemName "result" is used by the order, invoice and shipment info calls.
						// Item-level tables reuse the same info calls without setting it.
						infoWriter.ItemName = "result";
						infoWriter.WriteSessionElement("salesOrderInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("orderIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						infoWriter.CloseTagHeader();
						// The orderIncrementId placeholder is bound per key row through
						// @p_increment_id, which matches the ColumnNames entry below.
						infoWriter.AddPlaceholder(context.IndexOf("@p_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "increment_id" };
						composite.Aliases = table.Fields().Where(IsNotOrderColumn).Select(GetOrderColumnName).ToArray();
						result = composite;
						return;
					}
					case "salesorderitems":
					{
						// The item table keys on order_increment_id = value. Its list path still
						// calls salesOrderList with the same filter block as orders.
						FilterCondition condition = conditions.SingleOrDefault(IsOrderItemEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						// The parameter name differs from the orders branch
						// (@p_order_increment_id) because it must be @p_ plus this composite's key
						// column name.
						context.Add("@p_order_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.WriteSessionElement("salesOrderInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("orderIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_order_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "order_increment_id" };
						composite.Aliases = table.Fields().Where(IsNotOrderItemColumn).Select(GetOrderItemColumnName).ToArray();
						result = composite;
						return;
					}
					case "salesorderinvoices":
					{
						// Invoices follow the orders pattern: increment_id = value gives lookup
						// rows, anything else goes to a filtered invoice list.
						FilterCondition condition = conditions.SingleOrDefault(IsInvoiceEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderInvoiceList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.ItemName = "result";
						infoWriter.WriteSessionElement("salesOrderInvoiceInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("invoiceIncrementId", "");
						// invoiceIncrementId is declared xsd:int here, while orderIncrementId
						// above is xsd:string.
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "increment_id" };
						composite.Aliases = table.Fields().Where(IsNotInvoiceColumn).Select(GetInvoiceColumnName).ToArray();
						result = composite;
						return;
					}
					case "salesorderinvoiceitems":
					{
						// Invoice items key on invoice_increment_id = value. In the list path,
						// WriteFilters renames a parent_id filter key to invoice_id for this
						// table.
						FilterCondition condition = conditions.SingleOrDefault(IsInvoiceItemEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderInvoiceList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_invoice_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.WriteSessionElement("salesOrderInvoiceInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("invoiceIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_invoice_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "invoice_increment_id" };
						composite.Aliases = table.Fields().Where(IsNotInvoiceItemColumn).Select(GetInvoiceItemColumnName).ToArray();
						result = composite;
						return;
					}
					// Credit memos have no per-row detail call: one list call with optional
					// filters, like customers.
					case "salesordercreditmemos":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("salesOrderCreditmemoList", context.IndexOf(":apiSessionId"), "q1");
						if (conditions.Count > 0)
						{
							writer.StartEmptyElement("filters", "");
							writer.WriteAttribute("href", "#id1", DbType.String, null);
							writer.EndTag();
						}
						writer.EndTag();
						if (conditions.Count > 0)
						{
							this.WriteFilters(writer);
						}
						this.result = writer;
						return;
					}
					case "salesordercreditmemoitems":
					{
						// Credit memo items key on creditmemo_increment_id = value, and the keys
						// come from the credit memo list otherwise.
						FilterCondition condition = conditions.SingleOrDefault(IsCreditmemoItemEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderCreditmemoList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_creditmemo_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.WriteSessionElement("salesOrderCreditmemoInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("creditmemoIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_creditmemo_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "creditmemo_increment_id" };
						composite.Aliases = table.Fields().Where(IsNotCreditmemoItemColumn).Select(GetCreditmemoItemColumnName).ToArray();
						result = composite;
						return;
					}
					case "salesordershipments":
					{
						// Shipments key on increment_id = value and fetch each shipment through
						// salesOrderShipmentInfo with ItemName "result".
						FilterCondition condition = conditions.SingleOrDefault(IsShipmentEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderShipmentList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.ItemName = "result";
						infoWriter.WriteSessionElement("salesOrderShipmentInfo", context.IndexOf(":apiSessionId"), "q1");
						infoWriter.StartInlineElement("shipmentIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "increment_id" };
						composite.Aliases = table.Fields().Where(IsNotShipmentColumn).Select(GetShipmentColumnName).ToArray();
						result = composite;
						return;
					}
					// Tracks and shipment items share one branch. They issue the same list and
					// info calls and differ only in the ItemName chosen below.
					case "salesordershipmenttracks":
					case "salesordershipmentitems":
					{
						// Both tables key on shipment_increment_id = value. SingleOrDefault throws
						// if the WHERE clause has two such equalities.
						FilterCondition condition = conditions.SingleOrDefault(IsShipmentDetailEqualsCondition);
						ParameterCollection2 source;
						if (condition != null)
						{
							RowBuffer lookup;
							lookup = new RowBuffer();
							this.WriteLookup(lookup, condition);
							source = lookup;
						}
						else
						{
							MagentoXmlWriter listWriter;
							listWriter = new MagentoXmlWriter();
							listWriter.WriteSessionElement("salesOrderShipmentList", context.IndexOf(":apiSessionId"), "q1");
							if (conditions.Count > 0)
							{
								listWriter.StartEmptyElement("filters", "");
								listWriter.WriteAttribute("href", "#id1", DbType.String, null);
								listWriter.EndTag();
							}
							listWriter.EndTag();
							if (conditions.Count > 0)
							{
								this.WriteFilters(listWriter);
							}
							source = listWriter;
						}
						context.Add("@p_shipment_increment_id", DbType.String, null);
						MagentoXmlWriter infoWriter;
						infoWriter = new MagentoXmlWriter();
						infoWriter.WriteSessionElement("salesOrderShipmentInfo", context.IndexOf(":apiSessionId"), "q1");
						// The table name is compared ignoring case to pick "tracks.item" for
						// SalesOrderShipmentTracks and "items.item" for shipment items. This is
						// the only branch that sets ItemName after WriteSessionElement.
						infoWriter.ItemName = string.Equals(table.Name(), "SalesOrderShipmentTracks", StringComparison.OrdinalIgnoreCase) ? "tracks.item" : "items.item";
						infoWriter.StartInlineElement("shipmentIncrementId", "");
						infoWriter.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						infoWriter.CloseTagHeader();
						infoWriter.AddPlaceholder(context.IndexOf("@p_shipment_increment_id"), null, null);
						infoWriter.EndTag();
						infoWriter.EndTag();
						CompositeExpression composite;
						composite = new CompositeExpression((ExpressionBase)source, infoWriter);
						composite.ColumnNames = new string[] { "shipment_increment_id" };
						composite.Aliases = table.Fields().Where(IsNotShipmentDetailColumn).Select(GetShipmentDetailColumnName).ToArray();
						this.result = composite;
						return;
					}
				}
				// Reached only when the lower-cased name matches no case label, because every case
				// returns.
				string text4 = "Query operation is not supported for table '{0}'.";
				string text5 = this.table.Name();
				string text6 = string.Format(text4, text5);
				throw new NotSupportedException(text6);
			}

			/// <summary>
			/// DML entry point: registers the session parameter, then runs the one builder whose
			/// statement type matches. The three checks are independent, but a statement has a
			/// single Type, so at most one runs.
			/// </summary>
			internal void BuildDml(SqlDmlStatement statement)
			{
				// Added before dispatch because each Insert, Update and Delete branch looks up
				// ":apiSessionId" for its session element.
				this.context.Add(":apiSessionId", DbType.String, null);
				bool flag = statement.Type == SqlNodeType.Insert;
				if (flag)
				{
					this.BuildInsert(statement);
				}
				bool flag2 = statement.Type == SqlNodeType.Update;
				if (flag2)
				{
					this.BuildUpdate(statement);
				}
				bool flag3 = statement.Type == SqlNodeType.Delete;
				if (flag3)
				{
					this.BuildDelete(statement);
				}
			}

			/// <summary>
			/// INSERT path: pairs each target column with the parameter name supplied for it, then
			/// writes the create call for the table. Columns with special handling are pulled out
			/// by predicate and given fixed defaults when missing.
			/// </summary>
			internal void BuildInsert(SqlDmlStatement statement)
			{
				// Columns and Values are read by the same index, so the statement must list
				// exactly one value per column.
				SqlUpdateStatementBase insert = (SqlUpdateStatementBase)statement;
				List<KeyValuePair<EntityColumn, string>> list = new List<KeyValuePair<EntityColumn, string>>();
				int index;
				// Pairs are built positionally. INSERT INTO Products (sku, set, name) VALUES (:a,
				// :b, :c) gives (sku, :a), (set, :b), (name, :c). Each value must be a
				// SqlParameter, because a literal fails the cast with InvalidCastException.
				for (index = 0; index < insert.Columns.Count; index++)
				{
					EntityColumn item;
					item = (EntityColumn)this.table.GetTable(insert.Columns[index].Name);
					string item2;
					item2 = ((SqlParameter)insert.Values[index]).Name;
					list.Add(new KeyValuePair<EntityColumn, string>(item, item2));
				}
				string text = this.table.Name();
				string text2 = text.ToLowerInvariant();
				switch (text2)
				{
					case "categories":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						// ResultName "attribute_id" is set only for this insert. The other inserts
						// leave it unset, and of the deletes only customeraddresses sets one.
						writer.ResultName = "attribute_id";
						writer.WriteSessionElement("catalogCategoryCreate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("parentId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						// First throws InvalidOperationException when no parent_id column was
						// inserted, so parent_id is required for a category insert.
						this.WriteParameter(writer, list.First(IsParentIdPair));
						writer.EndTag();
						// categoryData points by href to "#id1", the catalogCategoryEntityCreate
						// block written after the call element closes.
						writer.StartEmptyElement("categoryData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("catalogCategoryEntityCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:catalogCategoryEntityCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						// Plain data columns are written as value elements. Five columns are
						// excluded here because they are written by hand below: default_sort_by,
						// is_active, parent_id, include_in_menu and available_sort_by.
						foreach (KeyValuePair<EntityColumn, string> current in list.Where(IsCategoryDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current.Value), current.Key, current.Key.ElementName(), null);
						}
						writer.StartInlineElement("is_active", "");
						writer.WriteAttribute("xsi:type", "xsd:boolean", DbType.String, null);
						writer.CloseTagHeader();
						bool flag;
						// If is_active was supplied, its parameter is bound with 1 as the last
						// argument. Otherwise the literal true is written, so the element is
						// present either way.
						flag = list.Exists(IsActivePair);
						if (flag)
						{
							KeyValuePair<EntityColumn, string> keyValuePair = list.First(IsActivePair2);
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair.Value), keyValuePair.Key, 1);
						}
						else
						{
							((TagXmlWriter)writer).WriteValue(true, DbType.Boolean, null);
						}
						writer.EndTag();
						string text3;
						// Empty string used as the fallback text for default_sort_by and for the
						// available_sort_by item below.
						text3 = "";
						writer.StartInlineElement("default_sort_by", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						// default_sort_by is bound to its parameter when supplied, with "" passed
						// as the last argument. Otherwise an empty string is written.
						flag = list.Exists(IsDefaultSortPair);
						if (flag)
						{
							KeyValuePair<EntityColumn, string> keyValuePair2 = list.First(IsDefaultSortPair2);
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair2.Value), keyValuePair2.Key, text3);
						}
						else
						{
							((TagXmlWriter)writer).WriteValue(text3, DbType.String, null);
						}
						writer.EndTag();
						// The flag is inverted: this block runs when available_sort_by was not
						// supplied. It builds a one-element string array whose item repeats
						// default_sort_by, or "" when that is absent too.
						flag = !list.Exists(IsAvailableSortPair);
						if (flag)
						{
							writer.StartBlockElement("available_sort_by", "");
							// The array declares xsd:string[1] and exactly one item element
							// follows, so the declared length and the content agree.
							writer.WriteAttribute("SOAP-ENC:arrayType", "xsd:string[1]", DbType.String, null);
							writer.WriteAttribute("xsi:type", "ns1:ArrayOfString", DbType.String, null);
							writer.WriteAttribute("xmlns:ns1", "urn:Magento", DbType.String, null);
							writer.WriteAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", DbType.String, null);
							writer.WriteAttribute("xmlns:SOAP-ENC", "http://schemas.xmlsoap.org/soap/encoding/", DbType.String, null);
							writer.CloseTagHeader();
							writer.StartInlineElement("item", "");
							writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
							writer.CloseTagHeader();
							flag = list.Exists(IsDefaultSortItemPair);
							if (flag)
							{
								KeyValuePair<EntityColumn, string> keyValuePair3 = list.First(IsDefaultSortItemPair2);
								writer.AddPlaceholder(this.context.IndexOf(keyValuePair3.Value), keyValuePair3.Key, text3);
							}
							else
							{
								((TagXmlWriter)writer).WriteValue(text3, DbType.String, null);
							}
							writer.EndTag();
							writer.EndTag();
						}
						else
						{
							// available_sort_by was supplied: it is written as a value element
							// from its own parameter, with "[\"\"]" passed as the last argument.
							KeyValuePair<EntityColumn, string> keyValuePair4 = list.First(IsAvailableSortPair2);
							writer.AddValueElement(this.context.IndexOf(keyValuePair4.Value), keyValuePair4.Key, keyValuePair4.Key.ElementName(), "[\"\"]");
						}
						writer.StartInlineElement("include_in_menu", "");
						writer.WriteAttribute("xsi:type", "xsd:boolean", DbType.String, null);
						writer.CloseTagHeader();
						// include_in_menu follows the is_active rule: a bound parameter with 1 as
						// the last argument, or the literal true when the column is absent.
						flag = list.Exists(IsIncludeInMenuPair);
						if (flag)
						{
							KeyValuePair<EntityColumn, string> keyValuePair5 = list.First(IsIncludeInMenuPair2);
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair5.Value), keyValuePair5.Key, 1);
						}
						else
						{
							((TagXmlWriter)writer).WriteValue(true, DbType.Boolean, null);
						}
						writer.EndTag();
						// Closes the catalogCategoryEntityCreate block. The call element was
						// closed before the block was opened.
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "products":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("catalogProductCreate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("type", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						// Product type is optional and falls back to "simple": bound with "simple"
						// as the last argument when supplied, and written literally when not.
						bool flag = list.Exists(IsTypePair);
						if (flag)
						{
							KeyValuePair<EntityColumn, string> keyValuePair6 = list.First(IsTypePair2);
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair6.Value), keyValuePair6.Key, "simple");
						}
						else
						{
							((TagXmlWriter)writer).WriteValue("simple", DbType.String, null);
						}
						writer.EndTag();
						writer.StartInlineElement("set", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						// set and sku are required. First throws InvalidOperationException if
						// either column is missing from the insert.
						this.WriteParameter(writer, list.First(IsSetPair));
						writer.EndTag();
						writer.StartInlineElement("sku", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, list.First(IsSkuPair));
						writer.EndTag();
						writer.StartEmptyElement("productData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("catalogProductCreateEntity", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:catalogProductCreateEntity", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						// Every remaining column goes into catalogProductCreateEntity. status,
						// type, set and sku are skipped because they are written elsewhere in this
						// request.
						foreach (KeyValuePair<EntityColumn, string> current2 in list.Where(IsProductDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current2.Value), current2.Key, current2.Key.ElementName(), null);
						}
						writer.StartInlineElement("status", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						// status defaults to the string "1" when not supplied. The element itself
						// is always written.
						flag = list.Exists(IsStatusPair);
						if (flag)
						{
							KeyValuePair<EntityColumn, string> keyValuePair7 = list.First(IsStatusPair2);
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair7.Value), keyValuePair7.Key, "1");
						}
						else
						{
							((TagXmlWriter)writer).WriteValue("1", DbType.String, null);
						}
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customers":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						// Customer create carries no top-level key element. All columns for which
						// bps() is false go into the referenced entity block.
						writer.WriteSessionElement("customerCustomerCreate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartEmptyElement("customerData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("customerCustomerEntityToCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:customerCustomerEntityToCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						foreach (KeyValuePair<EntityColumn, string> current3 in list.Where(IsCustomerDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current3.Value), current3.Key, current3.Key.ElementName(), null);
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customeraddresses":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("customerAddressCreate", this.context.IndexOf(":apiSessionId"), "q1");
						// customer_id is required: First throws if the insert lacks it.
						KeyValuePair<EntityColumn, string> keyValuePair8 = list.First(IsCustomerIdPair);
						// TypeInfo gets a fresh RowBuffer with one row holding a placeholder for
						// the customer_id parameter, besides the customerId element written below.
						writer.TypeInfo = new RowBuffer();
						writer.TypeInfo.NewRow2();
						writer.TypeInfo.AddPlaceholder(this.context.IndexOf(keyValuePair8.Value), keyValuePair8.Key, null);
						writer.StartInlineElement("customerId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair8);
						writer.EndTag();
						writer.StartEmptyElement("addressData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("customerAddressEntityCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:customerAddressEntityCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						// Columns for which bps() is false become address fields. customer_id may
						// appear both here and as customerId above when bps() is false for it.
						foreach (KeyValuePair<EntityColumn, string> current4 in list.Where(IsAddressDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current4.Value), current4.Key, current4.Key.ElementName(), null);
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "salesordershipmenttracks":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("salesOrderShipmentAddTrack", this.context.IndexOf(":apiSessionId"), "q1");
						// shipment_increment_id, carrier_code and number are each required,
						// because First throws InvalidOperationException for any that is missing.
						// The same local is reused for each pair in turn.
						KeyValuePair<EntityColumn, string> keyValuePair9 = list.First(IsShipmentIncrementPair);
						writer.StartInlineElement("shipmentIncrementId", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair9);
						writer.EndTag();
						keyValuePair9 = list.First(IsCarrierCodePair);
						writer.StartInlineElement("carrier", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair9);
						writer.EndTag();
						keyValuePair9 = list.First(IsTrackNumberPair);
						writer.StartInlineElement("trackNumber", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair9);
						writer.EndTag();
						// title is optional: when the column is absent the whole title element is
						// left out rather than written empty.
						bool flag = list.Exists(IsTitlePair);
						if (flag)
						{
							keyValuePair9 = list.First(IsTitlePair2);
							writer.StartInlineElement("title", "");
							writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
							writer.CloseTagHeader();
							this.WriteParameter(writer, keyValuePair9);
							writer.EndTag();
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
				}
				string text4 = "Object '{0}' doesn't support the Insert operation.";
				string text5 = this.table.Name();
				string text6 = string.Format(text4, text5);
				throw new NotSupportedException(text6);
			}

			/// <summary>
			/// UPDATE path: WHERE pairs are collected first and SET pairs appended after them.
			/// First therefore prefers a WHERE value and Last prefers a SET value when a column
			/// appears in both.
			/// </summary>
			internal void BuildUpdate(SqlDmlStatement statement)
			{
				// The Where clause is cast to SqlBinary, so a single unary or IN predicate as the
				// whole clause fails the cast here.
				this.ParseCondition((SqlBinary)((SqlUpdate)statement).Where, false);
				List<KeyValuePair<EntityColumn, string>> list = new List<KeyValuePair<EntityColumn, string>>();
				// Only conditions whose first value is a parameter become pairs. A literal such as
				// category_id = 5 adds nothing, which can leave the key lookup below without a
				// match.
				foreach (FilterCondition condition in this.conditions.Where(HasParameterValue))
				{
					EntityColumn column = (EntityColumn)this.table.GetTable(condition.Column);
					// The parameter name is resolved through the collection, so the pair holds the
					// name stored there rather than the name in the SQL node.
					list.Add(new KeyValuePair<EntityColumn, string>(column, this.context[((SqlParameter)condition.Values.First<SqlNode>()).Name].Name));
				}
				SqlUpdateStatementBase update = (SqlUpdateStatementBase)statement;
				int index;
				// SET columns pair with their values by index, as in BuildInsert, and every value
				// must be a parameter.
				for (index = 0; index < update.Columns.Count; index++)
				{
					EntityColumn item;
					item = (EntityColumn)this.table.GetTable(update.Columns[index].Name);
					string item2;
					item2 = ((SqlParameter)update.Values[index]).Name;
					list.Add(new KeyValuePair<EntityColumn, string>(item, item2));
				}
				MagentoXmlWriter writer;
				writer = new MagentoXmlWriter();
				// UseArrayEncoding is turned on only for updates.
				writer.UseArrayEncoding = true;
				// result is assigned before the switch. An unsupported table still throws below,
				// so callers never see this partial writer through the public entry point.
				this.result = writer;
				KeyValuePair<EntityColumn, string> keyValuePair;
				// The key is the first pair for which bps() is true. Given the order above, a
				// parameterised WHERE on that column wins over a SET on it, and no match throws
				// InvalidOperationException.
				keyValuePair = list.First(IsKeyPair);
				// TypeInfo starts with one row holding the key placeholder. The customeraddresses
				// branch adds a second placeholder to the same row.
				writer.TypeInfo = new RowBuffer();
				writer.TypeInfo.NewRow2();
				writer.TypeInfo.AddPlaceholder(this.context.IndexOf(keyValuePair.Value), keyValuePair.Key, null);
				string text = this.table.Name();
				string text2 = text.ToLowerInvariant();
				switch (text2)
				{
					case "categories":
					{
						writer.WriteSessionElement("catalogCategoryUpdate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("categoryId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						// categoryId reuses the key pair, so the key column from WHERE appears as
						// the call's argument.
						this.WriteParameter(writer, keyValuePair);
						writer.EndTag();
						writer.StartEmptyElement("categoryData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("catalogCategoryEntityCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:catalogCategoryEntityCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						// Data columns exclude any column for which bps() is true, plus the three
						// sort and menu columns that are written with the conditional bindings
						// below.
						foreach (KeyValuePair<EntityColumn, string> current in list.Where(IsCategoryUpdateDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current.Value), current.Key, current.Key.ElementName(), null);
						}
						// Last throws InvalidOperationException unless available_sort_by appears
						// in WHERE or SET. When it appears in both, the SET parameter is used.
						KeyValuePair<EntityColumn, string> keyValuePair2 = list.Last(IsAvailableSortUpdatePair);
						TagXmlWriter.TypedElementValue binding;
						// The first binding writes available_sort_by with "[\"\"]" as its last
						// argument. Its ValueOrdinal points at the default_sort_by parameter, with
						// CustomValue "position".
						binding = writer.AddTypedValueElement(this.context.IndexOf(keyValuePair2.Value), keyValuePair2.Key, keyValuePair2.Key.ElementName(), "[\"\"]");
						// List.Find returns a default pair when nothing matches, so a missing
						// default_sort_by passes a null name to IndexOf here.
						binding.ValueOrdinal = this.context.IndexOf(list.Find(IsDefaultSortUpdatePair).Value);
						binding.ValueDbType = DbType.String;
						binding.CustomValue = "position";
						// A second binding for the same column, with the five-entry list string as
						// its last argument and InvertMatch set. Otherwise it has the same
						// ValueOrdinal and CustomValue as the first.
						binding = writer.AddTypedValueElement(this.context.IndexOf(keyValuePair2.Value), keyValuePair2.Key, keyValuePair2.Key.ElementName(), "[\"\", \"position\", \"name\", \"price\", \"color\"]");
						binding.ValueOrdinal = this.context.IndexOf(list.Find(IsDefaultSortUpdatePair2).Value);
						binding.ValueDbType = DbType.String;
						binding.CustomValue = "position";
						binding.InvertMatch = true;
						// Last throws unless default_sort_by appears in WHERE or SET, so a
						// category update needs both sort columns.
						KeyValuePair<EntityColumn, string> keyValuePair3 = list.Last(IsDefaultSortUpdatePair3);
						// The third binding writes default_sort_by and reads the available_sort_by
						// parameter as ValueOrdinal. It compares with "position" and uses a null
						// CustomValue, with UseCustomValue, InvertMatch and WritesXsiType all set.
						binding = writer.AddTypedValueElement(this.context.IndexOf(keyValuePair3.Value), keyValuePair3.Key, keyValuePair3.Key.ElementName(), "");
						binding.ValueOrdinal = this.context.IndexOf(list.Find(IsAvailableSortUpdatePair2).Value);
						binding.ValueDbType = DbType.String;
						binding.CustomValue = null;
						binding.CompareValue = "position";
						binding.UseCustomValue = true;
						binding.InvertMatch = true;
						binding.WritesXsiType = true;
						// include_in_menu is written when a name pair exists or include_in_menu
						// appears more than once. SET include_in_menu = :m WHERE include_in_menu =
						// :old gives two pairs, and LastOrDefault picks :m.
						if (list.Exists(IsNameUpdatePair) || list.Count(IsIncludeInMenuUpdatePair) > 1)
						{
							KeyValuePair<EntityColumn, string> keyValuePair4 = list.LastOrDefault(IsIncludeInMenuUpdatePair2);
							writer.StartInlineElement("include_in_menu", "");
							writer.WriteAttribute("xsi:type", "xsd:boolean", DbType.String, null);
							writer.CloseTagHeader();
							// The column's ElementName() is passed as the last argument of this
							// placeholder, rather than a literal fallback value.
							writer.AddPlaceholder(this.context.IndexOf(keyValuePair4.Value), keyValuePair4.Key, keyValuePair4.Key.ElementName());
							writer.EndTag();
						}
						// Closes the catalogCategoryEntityCreate block.
						writer.EndTag();
						return;
					}
					case "products":
					{
						// Product update names the product by the key pair and writes
						// identifierType "ID", so the key value is sent as a product ID.
						writer.WriteSessionElement("catalogProductUpdate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("product", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair);
						writer.EndTag();
						writer.StartInlineElement("identifierType", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						((TagXmlWriter)writer).WriteValue("ID", DbType.String, null);
						writer.EndTag();
						writer.StartEmptyElement("productData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("catalogProductCreateEntity", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:catalogProductCreateEntity", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						// Every pair for which bps() is false becomes product data. With WHERE
						// pairs first and SET pairs after, a column present in both yields two
						// elements.
						foreach (KeyValuePair<EntityColumn, string> current2 in list.Where(IsProductUpdateDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current2.Value), current2.Key, current2.Key.ElementName(), null);
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customers":
					{
						// Customer update: key as customerId, then all columns for which bps() is
						// false in the referenced entity block.
						writer.WriteSessionElement("customerCustomerUpdate", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("customerId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair);
						writer.EndTag();
						writer.StartEmptyElement("customerData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("customerCustomerEntityToCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:customerCustomerEntityToCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						foreach (KeyValuePair<EntityColumn, string> current3 in list.Where(IsCustomerUpdateDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current3.Value), current3.Key, current3.Key.ElementName(), null);
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customeraddresses":
					{
						writer.WriteSessionElement("customerAddressUpdate", this.context.IndexOf(":apiSessionId"), "q1");
						// customer_id must be present in WHERE or SET, because First throws
						// otherwise. Its placeholder joins the key in the TypeInfo row.
						KeyValuePair<EntityColumn, string> keyValuePair5 = list.First(IsAddressCustomerIdPair);
						writer.TypeInfo.AddPlaceholder(this.context.IndexOf(keyValuePair5.Value), keyValuePair5.Key, null);
						writer.StartInlineElement("addressId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						// addressId is the key pair, so the address row is chosen by the column
						// for which bps() is true.
						this.WriteParameter(writer, keyValuePair);
						writer.EndTag();
						writer.StartEmptyElement("addressData", "");
						writer.WriteAttribute("href", "#id1", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						writer.StartBlockElement("customerAddressEntityCreate", "q2");
						writer.WriteAttribute("id", "id1", DbType.String, null);
						writer.WriteAttribute("xsi:type", "q2:customerAddressEntityCreate", DbType.String, null);
						writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
						writer.CloseTagHeader();
						foreach (KeyValuePair<EntityColumn, string> current4 in list.Where(IsAddressUpdateDataPair))
						{
							writer.AddValueElement(this.context.IndexOf(current4.Value), current4.Key, current4.Key.ElementName(), null);
						}
						writer.EndTag();
						this.result = writer;
						return;
					}
				}
				string text4 = "Object '{0}' doesn't support the Update operation.";
				string text5 = this.table.Name();
				string text6 = string.Format(text4, text5);
				throw new NotSupportedException(text6);
			}

			/// <summary>
			/// DELETE path: every WHERE condition becomes a pair, then the table-specific key pairs
			/// are looked up in that list.
			/// </summary>
			internal void BuildDelete(SqlDmlStatement statement)
			{
				// As in BuildUpdate, the Where clause must be a binary node or the cast fails.
				this.ParseCondition((SqlBinary)((SqlDelete)statement).Where, false);
				List<KeyValuePair<EntityColumn, string>> list = new List<KeyValuePair<EntityColumn, string>>();
				// Unlike BuildUpdate, no parameter filter is applied. A literal such as
				// customer_id = 5 fails the SqlParameter cast, and a unary condition has no
				// values, so First throws.
				foreach (FilterCondition current in this.conditions)
				{
					EntityColumn column = (EntityColumn)this.table.GetTable(current.Column);
					list.Add(new KeyValuePair<EntityColumn, string>(column, this.context[((SqlParameter)current.Values.First<SqlNode>()).Name].Name));
				}
				string text = this.table.Name();
				string text2 = text.ToLowerInvariant();
				switch (text2)
				{
					case "categories":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						// The key is the first pair for which bps() is true. Deleting without that
						// column in WHERE throws InvalidOperationException.
						KeyValuePair<EntityColumn, string> keyValuePair = list.First(IsCategoryKeyPair);
						writer.WriteSessionElement("catalogCategoryDelete", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("categoryId", "");
						writer.WriteAttribute("xsi:type", "xsd:int", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair);
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "products":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						KeyValuePair<EntityColumn, string> keyValuePair2 = list.First(IsProductKeyPair);
						writer.WriteSessionElement("catalogProductDelete", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("product", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair2);
						writer.EndTag();
						// identifierType "ID" is written, as in the product update.
						writer.StartInlineElement("identifierType", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						((TagXmlWriter)writer).WriteValue("ID", DbType.String, null);
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customers":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						KeyValuePair<EntityColumn, string> keyValuePair3 = list.First(IsCustomerKeyPair);
						writer.WriteSessionElement("customerCustomerDelete", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("customerId", "");
						// customerId is typed xsd:string here, whereas the customer update types
						// it xsd:int.
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair3);
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "customeraddresses":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						// ResultName "info" is set only for the address delete.
						writer.ResultName = "info";
						KeyValuePair<EntityColumn, string> keyValuePair4 = list.First(IsAddressKeyPair);
						writer.WriteSessionElement("customerAddressDelete", this.context.IndexOf(":apiSessionId"), "q1");
						writer.StartInlineElement("addressId", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair4);
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
					case "salesordershipmenttracks":
					{
						MagentoXmlWriter writer;
						writer = new MagentoXmlWriter();
						writer.WriteSessionElement("salesOrderShipmentRemoveTrack", this.context.IndexOf(":apiSessionId"), "q1");
						// Both track_id and shipment_increment_id must be in WHERE, because First
						// throws for either one that is missing.
						KeyValuePair<EntityColumn, string> keyValuePair5 = list.First(IsTrackIdPair);
						writer.StartInlineElement("trackId", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair5);
						writer.EndTag();
						keyValuePair5 = list.First(IsShipmentIncrementKeyPair);
						writer.StartInlineElement("shipmentIncrementId", "");
						writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
						writer.CloseTagHeader();
						this.WriteParameter(writer, keyValuePair5);
						writer.EndTag();
						writer.EndTag();
						this.result = writer;
						return;
					}
				}
				string text4 = "Object '{0}' doesn't support the Delete operation.";
				string text5 = this.table.Name();
				string text6 = string.Format(text4, text5);
				throw new NotSupportedException(text6);
			}

			/// <summary>
			/// Binds an element's text to the pair's parameter ordinal with a null last argument.
			/// Most required key and value fields go through here.
			/// </summary>
			private void WriteParameter(TagXmlWriter writer, KeyValuePair<EntityColumn, string> pair)
			{
				writer.AddPlaceholder(this.context.IndexOf(pair.Value), pair.Key, null);
			}

			/// <summary>
			/// Turns one key condition into lookup rows, one row per value, so the composite can
			/// issue one detail request per key without a list call.
			/// </summary>
			private void WriteLookup(RowBuffer lookup, FilterCondition condition)
			{
				// condition.Column holds the bpm() string stored by ParseCondition. GetTable maps
				// it back to the column metadata.
				EntityColumn column = (EntityColumn)this.table.GetTable(condition.Column);
				foreach (SqlNode current in condition.Values)
				{
					lookup.NewRow2();
					// A parameter becomes a named column bound to the parameter's ordinal, and a
					// literal is stored as the cell value. WHERE product_id IN (4, :p) gives a row
					// holding 4 and a row bound to :p.
					if (current.Type == SqlNodeType.Parameter)
					{
						lookup.AddNamedColumn(column.bpm(), this.context.IndexOf(((SqlParameter)current).Name), column, null);
					}
					else
					{
						lookup.SetValue(column.bpm(), ((SqlConstant)current).Value);
					}
				}
			}

			/// <summary>
			/// Flattens a WHERE tree into FilterCondition entries appended to conditions. Anything
			/// other than comparisons, IS NULL and IS NOT NULL, LIKE and IN throws
			/// InvalidOperationException naming the node type.
			/// </summary>
			internal void ParseCondition(SqlNode node, bool negate = false)
			{
				// The operands of And and Or alike are visited left then right and appended to the
				// same flat list. The connective is not recorded, and negate is reset to false for
				// both sides.
				if (IsLogicalOperation(node))
				{
					this.ParseCondition(((SqlBinary)node).Left, false);
					this.ParseCondition(((SqlBinary)node).Right, false);
					return;
				}
				// The left operand must be a column and the right is kept as the single value. a =
				// :x gives ("a", "eq", [:x]).
				if (node.Type == SqlNodeType.Binary)
				{
					SqlBinary sqlBinary;
					sqlBinary = (SqlBinary)node;
					EntityColumn column;
					column = (EntityColumn)this.table.GetTable(((SqlColumn)sqlBinary.Left).Name);
					FilterCondition item;
					// The column's bqb() value, cast to MagentoNativeType, lets GetOperator choose
					// date-specific operators.
					item = new FilterCondition(column.bpm(), GetOperator(sqlBinary.Operation, (MagentoNativeType)column.bqb()), sqlBinary.Right);
					this.conditions.Add(item);
					return;
				}
				if (node.Type == SqlNodeType.Unary)
				{
					SqlUnary sqlUnary;
					sqlUnary = (SqlUnary)node;
					// NOT recurses with negate set. Only the LIKE and IN branches read the flag,
					// giving "nlike" and "nin".
					if (sqlUnary.Operation == UnaryOperation.Not)
					{
						this.ParseCondition(sqlUnary.Argument, true);
						return;
					}
					EntityColumn column;
					column = (EntityColumn)this.table.GetTable(((SqlColumn)sqlUnary.Argument).Name);
					FilterCondition item;
					// IS NULL and IS NOT NULL carry no value, so Values stays null. WriteFilters
					// then writes only the operator key.
					item = new FilterCondition(column.bpm(), GetUnaryOperator(sqlUnary.Operation));
					this.conditions.Add(item);
					return;
				}
				if (node.Type == SqlNodeType.Like)
				{
					SqlLike sqlLike;
					sqlLike = (SqlLike)node;
					EntityColumn column;
					column = (EntityColumn)this.table.GetTable(((SqlColumn)sqlLike.Argument).Name);
					string value;
					// NOT name LIKE 'a%' becomes ("name", "nlike", ['a%']), and the pattern node
					// is stored as the value.
					value = (negate ? "nlike" : "like");
					FilterCondition item;
					item = new FilterCondition(column.bpm(), value, sqlLike.Pattern);
					this.conditions.Add(item);
					return;
				}
				if (node.Type == SqlNodeType.In)
				{
					SqlIn sqlIn;
					sqlIn = (SqlIn)node;
					EntityColumn column2;
					column2 = (EntityColumn)this.table.GetTable(((SqlColumn)sqlIn.Argument).Name);
					string operator2;
					operator2 = (negate ? "nin" : "in");
					FilterCondition condition;
					// The two-argument constructor leaves Values null, so the IN list is assigned
					// afterwards. x IN (1, 2, 3) stores three value nodes.
					condition = new FilterCondition(column2.bpm(), operator2);
					condition.Values = sqlIn.Expressions.ToArray<SqlNode>();
					this.conditions.Add(condition);
					return;
				}
				string type;
				type = node.Type.ToString();
				string message;
				message = string.Format("Invalid Condition: '{0}'", type);
				throw new InvalidOperationException(message);
			}

			/// <summary>
			/// True only for a binary And or Or. Comparisons are also binary nodes and must not be
			/// split.
			/// </summary>
			private static bool IsLogicalOperation(SqlNode node)
			{
				if (node.Type == SqlNodeType.Binary)
				{
					if (((SqlBinary)node).Operation == BinaryOperation.And || ((SqlBinary)node).Operation == BinaryOperation.Or)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Maps a SQL comparison to a filter operator token. For Date and DateTime columns,
			/// &lt;= and &gt;= become "to" and "from", while other types use "lteq" and "gteq".
			/// created_at &gt;= :d on a DateTime column gives "from". Any other operation throws
			/// NotSupportedException with its name.
			/// </summary>
			private static string GetOperator(BinaryOperation operation, MagentoNativeType nativeType)
			{
				switch (operation)
				{
					case BinaryOperation.Equals:
						return "eq";
					case BinaryOperation.NotEquals:
						return "neq";
					case BinaryOperation.LessThan:
						return "lt";
					case BinaryOperation.GreaterThan:
						return "gt";
					case BinaryOperation.LessThanOrEquals:
						switch (nativeType)
						{
							case MagentoNativeType.DateTime:
							case MagentoNativeType.Date:
								return "to";
						}
						return "lteq";
					case BinaryOperation.GreaterThanOrEquals:
						switch (nativeType)
						{
							case MagentoNativeType.DateTime:
							case MagentoNativeType.Date:
								return "from";
						}
						return "gteq";
					default:
					{
						string text;
						text = operation.ToString();
						throw new NotSupportedException(text);
					}
				}
			}

			/// <summary>
			/// IsNull maps to "null" and IsNotNull to "notnull". Every other unary operation, Not
			/// included, throws NotSupportedException. Not never arrives here because
			/// ParseCondition handles it first.
			/// </summary>
			private static string GetUnaryOperator(UnaryOperation operation)
			{
				UnaryOperation unaryOperation;
				unaryOperation = operation;
				if (unaryOperation == UnaryOperation.IsNull)
				{
					return "null";
				}
				if (unaryOperation != UnaryOperation.IsNotNull)
				{
					string text;
					text = operation.ToString();
					throw new NotSupportedException(text);
				}
				return "notnull";
			}

			/// <summary>
			/// Writes the multi-reference filter graph that the list call's filters element points
			/// at: a filters block (id1), an array (id2) of hrefs, then a
			/// complexFilter/associativeEntity pair per condition. Ids and prefixes q1 to q4 are
			/// taken before the loop starts.
			/// </summary>
			private void WriteFilters(MagentoXmlWriter writer)
			{
				writer.StartBlockElement("filters", "q2");
				writer.WriteAttribute("id", "id1", DbType.String, null);
				writer.WriteAttribute("xsi:type", "q2:filters", DbType.String, null);
				writer.WriteAttribute("xmlns:q2", "urn:Magento", DbType.String, null);
				writer.CloseTagHeader();
				writer.StartEmptyElement("complex_filter", "");
				writer.WriteAttribute("href", "#id2", DbType.String, null);
				writer.EndTag();
				writer.EndTag();
				writer.StartBlockElement("Array", "q3");
				writer.WriteAttribute("id", "id2", DbType.String, null);
				// The declared array length is the condition count, which matches the number of
				// Item elements the first loop writes.
				writer.WriteAttribute("q3:arrayType", string.Format("q4:complexFilter[{0}]", this.conditions.Count), DbType.String, null);
				writer.WriteAttribute("xmlns:q3", "http://schemas.xmlsoap.org/soap/encoding/", DbType.String, null);
				writer.WriteAttribute("xmlns:q4", "urn:Magento", DbType.String, null);
				writer.CloseTagHeader();
				// Numbering starts at 3 after id1 and id2, and steps by 2 because each condition
				// uses two ids. Two conditions give Items #id3 and #id5.
				int i = 3;
				foreach (FilterCondition current in this.conditions)
				{
					writer.StartEmptyElement("Item", "");
					writer.WriteAttribute("href", string.Format("#id{0}", i), DbType.String, null);
					writer.EndTag();
					i += 2;
				}
				writer.EndTag();
				// The second loop restarts at 3 and walks the same list in the same order, so each
				// complexFilter id matches the Item href written for it.
				i = 3;
				foreach (FilterCondition current2 in this.conditions)
				{
					EntityColumn column = (EntityColumn)this.table.GetTable(current2.Column);
					// Prefixes are i+2 and i+3, so the first condition uses q5 and q6 and the
					// second q7 and q8, clear of q1 to q4 declared earlier.
					writer.StartBlockElement("complexFilter", "q" + (i + 2));
					writer.WriteAttribute("id", "id" + i, DbType.String, null);
					writer.WriteAttribute("xsi:type", string.Format("q{0}:complexFilter", i + 2), DbType.String, null);
					writer.WriteAttribute(string.Format("xmlns:q{0}", i + 2), "urn:Magento", DbType.String, null);
					writer.CloseTagHeader();
					writer.StartInlineElement("key", "");
					writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
					writer.CloseTagHeader();
					string value;
					value = column.ElementName();
					// The comparison is ordinal and case-sensitive, so the parent_id to invoice_id
					// rename applies only when Name() returns exactly SalesOrderInvoiceItems.
					if (value == "parent_id" && this.table.Name() == "SalesOrderInvoiceItems")
					{
						value = "invoice_id";
					}
					((TagXmlWriter)writer).WriteValue(value, DbType.String, null);
					writer.EndTag();
					writer.StartEmptyElement("value", "");
					// The value element refers to id i+1, which the associativeEntity written next
					// declares. For the first condition that is id4.
					writer.WriteAttribute("href", string.Format("#id{0}", i + 1), DbType.String, null);
					writer.EndTag();
					writer.EndTag();
					writer.StartBlockElement("associativeEntity", "q" + (i + 3));
					writer.WriteAttribute("id", "id" + (i + 1), DbType.String, null);
					writer.WriteAttribute("xsi:type", string.Format("q{0}:associativeEntity", i + 3), DbType.String, null);
					writer.WriteAttribute(string.Format("xmlns:q{0}", i + 3), "urn:Magento", DbType.String, null);
					writer.CloseTagHeader();
					writer.StartInlineElement("key", "");
					writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
					writer.CloseTagHeader();
					((TagXmlWriter)writer).WriteValue(current2.Operator, DbType.String, null);
					writer.EndTag();
					// Unary conditions have null Values and get only the key. An IN with three
					// values writes three value elements.
					if (current2.Values != null)
					{
						SqlNode[] values = current2.Values;
						for (int i2 = 0; i2 < values.Length; i2++)
						{
							SqlNode sqlNode = values[i2];
							writer.StartInlineElement("value", "");
							writer.WriteAttribute("xsi:type", "xsd:string", DbType.String, null);
							writer.CloseTagHeader();
							if (sqlNode.Type == SqlNodeType.Parameter)
							{
								writer.AddPlaceholder(this.context.IndexOf(((SqlParameter)sqlNode).Name), column, null);
							}
							else
							{
								((TagXmlWriter)writer).WriteValue(((SqlConstant)sqlNode).Value, column.bqa(), column);
							}
							writer.EndTag();
						}
					}
					writer.EndTag();
					// With the loop's two increments, i moves to the next unused id pair, so 3
					// becomes 5.
					i++;
					i++;
				}
			}

			/// <summary>
			/// Any operator on category_id counts, because the column name alone is tested.
			/// </summary>
			private bool IsCategoryCondition(FilterCondition condition)
			{
				ColumnMetadata column = this.table.GetTable(condition.Column);
				return column.Name == "category_id";
			}

			private static bool IsNotCategoryColumn(ColumnMetadata column)
			{
				return column.Name != "category_id";
			}

			/// <summary>
			/// Identity projection used to build Aliases from column names. The other
			/// Get*ColumnName helpers below do the same.
			/// </summary>
			private static string GetCategoryColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Requires both the product_id column and the "eq" operator, so only equality selects
			/// the lookup path for products.
			/// </summary>
			private bool IsProductEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = this.table.GetTable(condition.Column).Name == "product_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotProductColumn(ColumnMetadata column)
			{
				return column.Name != "product_id";
			}

			private static string GetProductColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Column name only, so any comparison on customer_id sends addresses through the
			/// lookup path.
			/// </summary>
			private bool IsCustomerCondition(FilterCondition condition)
			{
				ColumnMetadata column = this.table.GetTable(condition.Column);
				return column.Name == "customer_id";
			}

			private static bool IsNotCustomerColumn(ColumnMetadata column)
			{
				return column.Name != "customer_id";
			}

			private static string GetCustomerColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Column name only, so any comparison on country_id sends regions through the lookup
			/// path.
			/// </summary>
			private bool IsCountryCondition(FilterCondition condition)
			{
				ColumnMetadata column = this.table.GetTable(condition.Column);
				return column.Name == "country_id";
			}

			private static bool IsNotCountryColumn(ColumnMetadata column)
			{
				return column.Name != "country_id";
			}

			private static string GetRegionColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Image and stock detail tables accept any operator on product_id, unlike
			/// IsProductEqualsCondition.
			/// </summary>
			private bool IsImageProductCondition(FilterCondition condition)
			{
				ColumnMetadata column = this.table.GetTable(condition.Column);
				return column.Name == "product_id";
			}

			private static bool IsNotImageProductColumn(ColumnMetadata column)
			{
				return column.Name != "product_id";
			}

			private static string GetImageColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			private bool IsStockProductCondition(FilterCondition condition)
			{
				ColumnMetadata column = this.table.GetTable(condition.Column);
				return column.Name == "product_id";
			}

			private static bool IsNotStockProductColumn(ColumnMetadata column)
			{
				return column.Name != "product_id";
			}

			private static string GetStockItemColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Orders, invoices and shipments share increment_id as key column and each require
			/// "eq". Each table keeps its own predicate.
			/// </summary>
			private bool IsOrderEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = this.table.GetTable(condition.Column).Name == "increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotOrderColumn(ColumnMetadata column)
			{
				return column.Name != "increment_id";
			}

			private static string GetOrderColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Equality on order_increment_id, the key column of the order item composite.
			/// </summary>
			private bool IsOrderItemEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = (this.table.GetTable(condition.Column)).Name == "order_increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotOrderItemColumn(ColumnMetadata column)
			{
				return column.Name != "order_increment_id";
			}

			private static string GetOrderItemColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			private bool IsInvoiceEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = (this.table.GetTable(condition.Column)).Name == "increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotInvoiceColumn(ColumnMetadata column)
			{
				return column.Name != "increment_id";
			}

			private static string GetInvoiceColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Equality on invoice_increment_id, the key column of the invoice item composite.
			/// </summary>
			private bool IsInvoiceItemEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = this.table.GetTable(condition.Column).Name == "invoice_increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotInvoiceItemColumn(ColumnMetadata column)
			{
				return column.Name != "invoice_increment_id";
			}

			private static string GetInvoiceItemColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Equality on creditmemo_increment_id, the key column of the credit memo item
			/// composite.
			/// </summary>
			private bool IsCreditmemoItemEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = (this.table.GetTable(condition.Column)).Name == "creditmemo_increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotCreditmemoItemColumn(ColumnMetadata column)
			{
				return column.Name != "creditmemo_increment_id";
			}

			private static string GetCreditmemoItemColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			private bool IsShipmentEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = (this.table.GetTable(condition.Column)).Name == "increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotShipmentColumn(ColumnMetadata column)
			{
				return column.Name != "increment_id";
			}

			private static string GetShipmentColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Equality on shipment_increment_id, used by both the track and shipment item
			/// branches.
			/// </summary>
			private bool IsShipmentDetailEqualsCondition(FilterCondition condition)
			{
				bool flag;
				flag = (this.table.GetTable(condition.Column)).Name == "shipment_increment_id";
				bool flag2 = flag;
				if (flag2)
				{
					return condition.Operator == "eq";
				}
				return false;
			}

			private static bool IsNotShipmentDetailColumn(ColumnMetadata column)
			{
				return column.Name != "shipment_increment_id";
			}

			private static string GetShipmentDetailColumnName(ColumnMetadata column)
			{
				return column.Name;
			}

			/// <summary>
			/// Matches on ElementName(), while most pair predicates below compare bpm().
			/// </summary>
			private static bool IsParentIdPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "parent_id";
			}

			/// <summary>
			/// True for every column except the five category columns the insert writes by hand. A
			/// column missing here would be written twice.
			/// </summary>
			private static bool IsCategoryDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				if (pair.Key.bpm() != "default_sort_by" && pair.Key.bpm() != "is_active" && pair.Key.bpm() != "parent_id" && pair.Key.bpm() != "include_in_menu")
				{
					return pair.Key.bpm() != "available_sort_by";
				}
				return false;
			}

			/// <summary>
			/// This predicate and IsActivePair2 test the same column. One feeds Exists and the
			/// other First, so they must stay identical or First can throw after Exists succeeded.
			/// </summary>
			private static bool IsActivePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "is_active");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsActivePair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "is_active");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Paired with IsDefaultSortPair2 in the same Exists-then-First pattern as is_active.
			/// </summary>
			private static bool IsDefaultSortPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsDefaultSortPair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Used negated in BuildInsert: a false result for every pair selects the hand-built
			/// one-item array.
			/// </summary>
			private static bool IsAvailableSortPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "available_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Matches default_sort_by, not available_sort_by, so the generated available_sort_by
			/// item repeats the default sort value.
			/// </summary>
			private static bool IsDefaultSortItemPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsDefaultSortItemPair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Picks the supplied available_sort_by pair once IsAvailableSortPair has found one.
			/// </summary>
			private static bool IsAvailableSortPair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "available_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Paired with IsIncludeInMenuPair2 in the same Exists-then-First pattern.
			/// </summary>
			private static bool IsIncludeInMenuPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "include_in_menu");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsIncludeInMenuPair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "include_in_menu");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Paired with IsTypePair2. Together they decide between the bound type parameter and
			/// the "simple" fallback.
			/// </summary>
			private static bool IsTypePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "type");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsTypePair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "type");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Required match. First throws if no column named set was inserted.
			/// </summary>
			private static bool IsSetPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "set";
			}

			/// <summary>
			/// Required match. First throws if no sku column was inserted.
			/// </summary>
			private static bool IsSkuPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "sku";
			}

			/// <summary>
			/// Excludes the four product fields written outside catalogProductCreateEntity.
			/// </summary>
			private static bool IsProductDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				if (pair.Key.bpm() != "status" && pair.Key.bpm() != "type" && pair.Key.bpm() != "set")
				{
					return pair.Key.bpm() != "sku";
				}
				return false;
			}

			/// <summary>
			/// Paired with IsStatusPair2. Together they decide between the bound status parameter
			/// and the "1" fallback.
			/// </summary>
			private static bool IsStatusPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "status");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsStatusPair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "status");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// All columns for which bps() is false are customer data. The customer insert has no
			/// separate key element.
			/// </summary>
			private static bool IsCustomerDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				return !pair.Key.bps();
			}

			/// <summary>
			/// Required for an address insert. The value feeds both TypeInfo and the customerId
			/// element.
			/// </summary>
			private static bool IsCustomerIdPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "customer_id";
			}

			private static bool IsAddressDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				return !pair.Key.bps();
			}

			/// <summary>
			/// Matches on bpm(), while the carrier and number predicates below match on
			/// ElementName().
			/// </summary>
			private static bool IsShipmentIncrementPair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "shipment_increment_id");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsCarrierCodePair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "carrier_code";
			}

			private static bool IsTrackNumberPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "number";
			}

			private static bool IsTitlePair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "title";
			}

			private static bool IsTitlePair2(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "title";
			}

			/// <summary>
			/// Looks only at the first value. Conditions built without values (IS NULL and IS NOT
			/// NULL) have a null Values array.
			/// </summary>
			private static bool HasParameterValue(FilterCondition condition)
			{
				return condition.Values.First<SqlNode>().Type == SqlNodeType.Parameter;
			}

			/// <summary>
			/// bps() is the key test used for updates: the first pair for which it returns true
			/// supplies the key.
			/// </summary>
			private static bool IsKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bps();
			}

			/// <summary>
			/// Category update data: columns for which bps() is false, minus the sort and menu
			/// columns handled by the conditional bindings.
			/// </summary>
			private static bool IsCategoryUpdateDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				if (!pair.Key.bps() && pair.Key.bpm() != "default_sort_by" && pair.Key.bpm() != "available_sort_by")
				{
					return pair.Key.bpm() != "include_in_menu";
				}
				return false;
			}

			/// <summary>
			/// Used with Last, so a SET value for available_sort_by wins over one from WHERE.
			/// </summary>
			private static bool IsAvailableSortUpdatePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "available_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Used with List.Find, which returns the first match, so a WHERE value wins over one
			/// from SET.
			/// </summary>
			private static bool IsDefaultSortUpdatePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsDefaultSortUpdatePair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Used with Last for the element written from default_sort_by, so the SET value wins.
			/// </summary>
			private static bool IsDefaultSortUpdatePair3(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "default_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Used with Find to pick the available_sort_by parameter that the default_sort_by
			/// binding compares against.
			/// </summary>
			private static bool IsAvailableSortUpdatePair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "available_sort_by");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Presence of a name pair alone is enough to force the include_in_menu element into a
			/// category update.
			/// </summary>
			private static bool IsNameUpdatePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "name");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Counted rather than tested once: more than one include_in_menu pair also forces the
			/// element.
			/// </summary>
			private static bool IsIncludeInMenuUpdatePair(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "include_in_menu");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Used with LastOrDefault, so among several include_in_menu pairs the SET one is
			/// written.
			/// </summary>
			private static bool IsIncludeInMenuUpdatePair2(KeyValuePair<EntityColumn, string> pair)
			{
				bool flag;
				flag = (pair.Key.bpm() == "include_in_menu");
				bool flag2 = flag;
				if (!flag2)
				{
					return false;
				}
				return true;
			}

			private static bool IsProductUpdateDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				return !pair.Key.bps();
			}

			private static bool IsCustomerUpdateDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				return !pair.Key.bps();
			}

			/// <summary>
			/// Required for an address update. Its placeholder is added to the TypeInfo row next to
			/// the key.
			/// </summary>
			private static bool IsAddressCustomerIdPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "customer_id";
			}

			private static bool IsAddressUpdateDataPair(KeyValuePair<EntityColumn, string> pair)
			{
				return !pair.Key.bps();
			}

			/// <summary>
			/// Delete key predicates all test bps(), so each table's delete keys on its column for
			/// which bps() is true.
			/// </summary>
			private static bool IsCategoryKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bps();
			}

			private static bool IsProductKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bps();
			}

			private static bool IsCustomerKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bps();
			}

			private static bool IsAddressKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bps();
			}

			/// <summary>
			/// Matches on ElementName() for the track id, required for a track delete.
			/// </summary>
			private static bool IsTrackIdPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.ElementName() == "track_id";
			}

			/// <summary>
			/// Matches on bpm(), unlike the ElementName() test for track_id beside it.
			/// </summary>
			private static bool IsShipmentIncrementKeyPair(KeyValuePair<EntityColumn, string> pair)
			{
				return pair.Key.bpm() == "shipment_increment_id";
			}

			/// <summary>
			/// One flattened WHERE predicate: the column string stored from bpm(), the filter
			/// operator token, and the operand nodes, which may be parameters or constants.
			/// </summary>
			private class FilterCondition
			{
				/// <summary>
				/// The bpm() string of the filtered column, resolved back to metadata through
				/// GetTable.
				/// </summary>
				private string column;

				/// <summary>
				/// Filter token such as "eq", "from", "nlike", "nin" or "null". It is written as
				/// the associativeEntity key and tested by the equality predicates.
				/// </summary>
				private string operatorName;

				/// <summary>
				/// Null for IS NULL and IS NOT NULL. It holds one node for comparisons and LIKE and
				/// one node per list entry for IN.
				/// </summary>
				private SqlNode[] values;

				public string Column
				{
					get
					{
						return this.column;
					}
					set
					{
						this.column = value;
					}
				}

				public string Operator
				{
					get
					{
						return this.operatorName;
					}
					set
					{
						this.operatorName = value;
					}
				}

				public SqlNode[] Values
				{
					get
					{
						return this.values;
					}
					set
					{
						this.values = value;
					}
				}

				/// <summary>
				/// Leaves Values null. The IN branch fills it afterwards, while unary conditions
				/// keep it null.
				/// </summary>
				public FilterCondition(string column, string operatorName)
				{
					this.Column = column;
					this.Operator = operatorName;
				}

				/// <summary>
				/// Wraps the single right-hand operand in a one-element array, so readers can treat
				/// comparisons and IN lists alike.
				/// </summary>
				public FilterCondition(string column, string operatorName, SqlNode value)
				{
					this.Column = column;
					this.Operator = operatorName;
					SqlNode[] array = new SqlNode[1];
					array[0] = value;
					this.Values = array;
				}
			}
		}
	}
}
