/*
 * Builds the request documents sent to the FreshBooks Classic API from parsed SQL statements, one
 * FreshBooksQuery per statement. Each request opens a request tag whose method attribute is the
 * object's ApiName plus an action (create, update, delete, get or list). Field tags follow,
 * holding either literals or ordinal placeholders that refer to command parameters. INSERT and
 * UPDATE write flat fields first and then fields nested under parent nodes, recursing one level at
 * a time. SELECT goes through the nested Visitor, which picks a get request for a primary-key
 * match and a paginated list request otherwise, and sends virtual objects to their parent object's
 * API. Each BeginTag or BeginTagValue is paired with an EndTag in nesting order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
    internal static class FreshBooksQueryGenerator
    {
        /// <summary>
        /// Creates a Visitor for this call only, walks the select once and returns the query it
        /// built.
        /// </summary>
        internal static FreshBooksQuery Perform(FreshBooksMetadataObject mdObject, SqlSelect select, IParameters parameters, TimeZoneInfo timeZone)
        {
            Visitor f = new Visitor(parameters, mdObject, timeZone);
            f.Visit(select);
            FreshBooksQuery query = f.GetQuery();
            return query;
        }

        /// <summary>
        /// Writes a create request: request tag, then a tag named after the object, then one tag
        /// per inserted column. Each value is a placeholder whose ordinal comes from the
        /// SqlParameter at the same position in Values.
        /// </summary>
        internal static FreshBooksQuery PerformInsert(FreshBooksMetadataObject mdObject, SqlInsert insert, IParameters parameters)
        {
            FreshBooksQuery query = new FreshBooksQuery();
            query.BeginTag("request", "");
            query.AppendAttributeValue("method", string.Format("{0}.create", mdObject.ApiName), DbType.String);
            query.StartTagBody();
            query.BeginTag(mdObject.ApiName, "");
            query.StartTagBody();

            // The index is the column's position, so stmt.Values[index] later gives that column's
            // value; every value must be a SqlParameter, or the casts below throw
            // InvalidCastException.
            var allFields = insert.Columns.Select((x, index) => new KeyValuePair<FreshBooksMetadataField, int>((FreshBooksMetadataField)mdObject.GetField(x.Name), index));
            var primitiveFields = allFields.Where(x => !x.Key.IsComplexType);
            var nestedFields = allFields.Where(x => x.Key.IsComplexType);

            // Flat fields go before nested ones, so the direct children of the object tag come
            // first in the document.
            AddCurrentFields(query, insert, parameters, primitiveFields);
            AddNestedFields(query, insert, parameters, nestedFields, 0, false);

            query.EndTag();
            query.EndTag();

            return query;
        }

        /// <summary>
        /// Same layout as PerformInsert, with the record id written as the first child of the
        /// object tag. The WHERE must be a single comparison of a column with a parameter; any
        /// other shape fails the casts below.
        /// </summary>
        internal static FreshBooksQuery PerformUpdate(FreshBooksMetadataObject mdObject, SqlUpdate update, IParameters parameters)
        {
            FreshBooksMetadataField updateId = null;

            FreshBooksQuery query = new FreshBooksQuery();
            query.BeginTag("request", "");
            query.AppendAttributeValue("method", string.Format("{0}.update", mdObject.ApiName), DbType.String);
            query.StartTagBody();
            query.BeginTag(mdObject.ApiName, "");
            query.StartTagBody();

            SqlBinary where = (SqlBinary)update.Where;
            SqlNode left = where.Left;
            SqlNode right = where.Right;

            updateId = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)left).Name);
            query.BeginTagValue(updateId.ApiName, "");
            query.StartTagBody();
            int ordinal = parameters.GetOrdinal(((SqlParameter)right).Name);
            query.AppendPlaceholder(ordinal);
            // The id's ordinal is recorded on the query separately, besides appearing as a
            // placeholder.
            query.AddIdIndex(ordinal);
            query.EndTag();

            var allFields = update.Columns.Select((x, index) => new KeyValuePair<FreshBooksMetadataField, int>((FreshBooksMetadataField)mdObject.GetField(x.Name), index));
            var primitiveFields = allFields.Where(x => !x.Key.IsComplexType);
            var nestedFields = allFields.Where(x => x.Key.IsComplexType);

            AddCurrentFields(query, update, parameters, primitiveFields);
            AddNestedFields(query, update, parameters, nestedFields, 0, true);

            query.EndTag();
            query.EndTag();

            return query;
        }

        /// <summary>
        /// Writes a delete request whose only child is the id tag, taken from a WHERE of the form
        /// column = parameter. Unlike create and update, there is no object tag around the id.
        /// </summary>
        internal static FreshBooksQuery PerformDelete(FreshBooksMetadataObject mdObject, SqlDelete delete, IParameters parameters)
        {
            FreshBooksMetadataField deleteId = null;

            FreshBooksQuery query = new FreshBooksQuery();
            query.BeginTag("request", "");
            query.AppendAttributeValue("method", string.Format("{0}.delete", mdObject.ApiName), DbType.String);
            query.StartTagBody();

            SqlBinary where = (SqlBinary)delete.Where;
            SqlNode left = where.Left;
            SqlNode right = where.Right;

            deleteId = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)left).Name);
            query.BeginTagValue(deleteId.ApiName, "");
            query.StartTagBody();
            query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)right).Name), deleteId);
            query.EndTag();

            query.EndTag();

            return query;
        }

        /// <summary>
        /// Writes one tag per field, named by its ApiName, directly inside the currently open tag;
        /// the pair's int selects the value from stmt.Values.
        /// </summary>
        private static void AddCurrentFields(FreshBooksQuery query, SqlUpdateStatementBase stmt, IParameters parameters, IEnumerable<KeyValuePair<FreshBooksMetadataField, int>> fileds)
        {
            foreach (KeyValuePair<FreshBooksMetadataField, int> prop in fileds)
            {
                query.BeginTagValue(prop.Key.ApiName, "");
                query.StartTagBody();
                // A field whose NativeType is 7 gets an array placeholder, built with the field's
                // ArrayObject.
                bool isArray = prop.Key.NativeType == 7;
                if (isArray)
                {
                    query.AppendArrayPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[prop.Value]).Name), prop.Key, prop.Key.ArrayObject);
                }
                else
                {
                    query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[prop.Value]).Name), prop.Key);
                }
                query.EndTag();
            }
        }

        /// <summary>
        /// Groups fields by their parent node at depth level and opens one tag per group. Fields
        /// whose ParentNodes end at this level are written inside it, and deeper ones recurse with
        /// level + 1. For example, ParentNodes ["lines","line"] at level 0 falls into the "lines"
        /// group; its length 2 exceeds 1, so it is written inside a "line" tag on the next call.
        /// </summary>
        private static void AddNestedFields(FreshBooksQuery query, SqlUpdateStatementBase stmt, IParameters parameters, IEnumerable<KeyValuePair<FreshBooksMetadataField, int>> fileds, int level, bool updateFlag)
        {
            foreach (var complex in fileds.GroupBy(x => x.Key.ParentNodes[level]))
            {
                // An autobill group is not written as tags here: every field in it, whatever its
                // depth, goes into a custom placeholder keyed by parameter ordinal, and updateFlag
                // is passed to it.
                if (complex.Key == "autobill")
                {
                    var autobill = new FreshBooksQuery.AutobillNodePlaceholder(updateFlag);
                    foreach (KeyValuePair<FreshBooksMetadataField, int> prop in complex)
                        autobill.FieldsMap.Add(parameters.GetOrdinal(((SqlParameter)stmt.Values[prop.Value]).Name), prop.Key);

                    query.AppendCustomNodePlaceholder(autobill);
                }
                else
                {
                    query.BeginTag(complex.Key, "");
                    query.StartTagBody();

                    var simpleFields = complex.Where(x => x.Key.ParentNodes.Length == level + 1);
                    var nestedFields = complex.Where(x => x.Key.ParentNodes.Length > level + 1);

                    foreach (KeyValuePair<FreshBooksMetadataField, int> prop in simpleFields)
                    {
                        query.BeginTagValue(prop.Key.ApiName, "");
                        query.StartTagBody();
                        query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)stmt.Values[prop.Value]).Name), prop.Key);
                        query.EndTag();
                    }

                    if (nestedFields.Count() > 0)
                        AddNestedFields(query, stmt, parameters, nestedFields, level + 1, updateFlag);

                    query.EndTag();
                }
            }
        }


        #region Visitor

        /// <summary>
        /// Translates one SELECT into a get or list request. The query field is created in Visit,
        /// so GetQuery returns null until Visit has run.
        /// </summary>
        sealed class Visitor
        {
            private FreshBooksQuery query;
            private FreshBooksMetadataObject mdObject;
            private IParameters parameters;
            private TimeZoneInfo timeZone;

            internal Visitor(IParameters parameters, FreshBooksMetadataObject mdObject, TimeZoneInfo timeZone)
            {
                this.parameters = parameters;
                this.mdObject = mdObject;
                this.timeZone = timeZone;
            }

            internal FreshBooksQuery GetQuery()
            {
                return query;
            }

            /// <summary>
            /// Only a WHERE that is a single Equals on a primary field yields a get; an id test
            /// combined by AND with other conditions yields a list with all conditions as filters.
            /// </summary>
            internal void Visit(SqlSelect select)
            {
                query = new FreshBooksQuery(this.timeZone);

                if (mdObject.Virtual)
                {
                    CreateVirtualQuery(select.Where);
                }
                else {
                    SqlBinary byIdCondition = GetFilterById((SqlBinary)select.Where);
                    if (byIdCondition != null)
                    {
                        query.BeginTag("request", "");
                        query.AppendAttributeValue("method", string.Format("{0}.get", mdObject.ApiName), DbType.String);
                        query.StartTagBody();
                        FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)byIdCondition.Left).Name);
                        query.BeginTagValue(field.ApiName, "");
                        query.StartTagBody();
                        FormatValue(byIdCondition.Right, field);
                        query.EndTag();
                    }
                    else
                    {
                        query.BeginTag("request", "");
                        query.AppendAttributeValue("method", string.Format("{0}.list", mdObject.ApiName), DbType.String);
                        query.StartTagBody();
                        if (select.Where != null)
                        {
                            VisitCondition((SqlBinary)select.Where);
                        }
                        // A get request receives no pagination tags, while every list request
                        // does.
                        SetPaginationParameters(query);
                    }

                    query.EndTag();
                }
            }

            /// <summary>
            /// A virtual object is read through its parent's API. An Equals on "&lt;Parent&gt;Id"
            /// anywhere in an AND chain selects a parent get, and a plain list is used otherwise.
            /// An Equals on "Id" is not sent in the request; SimulateGetById stores it on the query
            /// instead. Other WHERE conditions are not written.
            /// </summary>
            private void CreateVirtualQuery(SqlNode expr)
            {
                FreshBooksMetadataObject parentObject = (FreshBooksMetadataObject)mdObject.Metadata.GetObject(mdObject.Parent);

                SqlBinary byIdCondition = GetFilterBySpecificId(expr as SqlBinary, "Id");
                SqlBinary byParentColumn = GetFilterBySpecificId(expr as SqlBinary, parentObject.Name + "Id");
                if (byParentColumn != null)
                {
                    query.BeginTag("request", "");
                    query.AppendAttributeValue("method", string.Format("{0}.get", parentObject.ApiName), DbType.String);
                    query.StartTagBody();
                    FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)byParentColumn.Left).Name);
                    query.BeginTagValue(field.ApiName, "");
                    query.StartTagBody();
                    FormatValue(byParentColumn.Right, field);
                    query.EndTag();
                    if (byIdCondition != null) {
                        SimulateGetById(query, byIdCondition.Right);
                    }
                }
                else
                {
                    query.BeginTag("request", "");
                    query.AppendAttributeValue("method", string.Format("{0}.list", parentObject.ApiName), DbType.String);
                    query.StartTagBody();
                    if (byIdCondition != null)
                    {
                        SimulateGetById(query, byIdCondition.Right);
                    }
                    SetPaginationParameters(query);
                }
                query.EndTag();
            }

            /// <summary>
            /// Fixes the page size at 100 and adds a ":page" Int32 parameter, so each page's number
            /// can be bound to the same query by its ordinal.
            /// </summary>
            private void SetPaginationParameters(FreshBooksQuery query) {
                query.BeginTagValue("per_page", "");
                query.StartTagBody();
                query.AppendValue(100, DbType.String);
                query.EndTag();
                parameters.Add(":page", DbType.Int32);
                query.BeginTagValue("page", "");
                query.StartTagBody();
                query.AppendPlaceholder(parameters.GetOrdinal(":page"));
                query.EndTag();
            }

            /// <summary>
            /// Flattens an AND tree into sibling filter tags, left side first; the comparison
            /// operator is used only for the updated and date fields and ignored for others.
            /// </summary>
            private void VisitCondition(SqlBinary expr)
            {
                if (expr.Operation == BinaryOperation.And)
                {
                    VisitCondition((SqlBinary)expr.Left);
                    VisitCondition((SqlBinary)expr.Right);
                }
                else
                {
                    FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.GetField(((SqlColumn)expr.Left).Name);
                    string nodeName = field.ApiName;
                    // Range fields map to _from and _to tags. GreaterThanOrEquals gives _from, and
                    // any other non-Equals operator gives _to. For example, date >= :a writes
                    // date_from, and date <= :b writes date_to.
                    if (nodeName == "updated" || nodeName == "date")
                    {
                        if (expr.Operation != BinaryOperation.Equals)
                        {
                            if (expr.Operation == BinaryOperation.GreaterThanOrEquals)
                                nodeName = nodeName + "_from";
                            else
                                nodeName = nodeName + "_to";
                        }
                        else
                        {
                            // Equality is written as a range with both ends equal, so date = :d
                            // writes date_from and date_to with the same value.
                            string nodeName1 = nodeName + "_from";
                            string nodeName2 = nodeName + "_to";
                            query.BeginTagValue(nodeName1, "");
                            query.StartTagBody();
                            FormatValue(expr.Right, field);
                            query.EndTag();
                            nodeName = nodeName2;
                        }
                    }
                    query.BeginTagValue(nodeName, "");
                    query.StartTagBody();
                    FormatValue(expr.Right, field);
                    query.EndTag();
                }
            }

            /// <summary>
            /// A parameter becomes a placeholder by ordinal; any other node must be a SqlConstant,
            /// whose value is appended using the field's DbType.
            /// </summary>
            private void FormatValue(SqlNode expr, IMetadataField mdField)
            {
                if (expr.Type == SqlNodeType.Parameter)
                {
                    query.AppendPlaceholder(parameters.GetOrdinal(((SqlParameter)expr).Name), mdField);
                }
                else
                {
                    query.AppendValue(((SqlConstant)expr).Value, mdField.DbType, mdField);
                }
            }

            /// <summary>
            /// Looks only at the top node: a null or non-Equals WHERE, or one on a non-primary
            /// field, returns null.
            /// </summary>
            private SqlBinary GetFilterById(SqlBinary expr)
            {
                if (expr == null || (expr.Operation != BinaryOperation.Equals))
                    return null;

                return mdObject.GetField(((SqlColumn)expr.Left).Name).Primary ? expr : null;
            }

            /// <summary>
            /// Searches an AND tree depth-first, left before right, for an Equals whose field Name
            /// matches column exactly. Returns the first match, and null for any other operation.
            /// </summary>
            private SqlBinary GetFilterBySpecificId(SqlBinary expr, string column)
            {
                if (expr == null)
                    return null;

                if (expr.Operation == BinaryOperation.And)
                {
                    SqlBinary result = GetFilterBySpecificId((SqlBinary)expr.Left, column);
                    if (result == null)
                        result = GetFilterBySpecificId((SqlBinary)expr.Right, column);

                    return result;
                }

                if (expr.Operation == BinaryOperation.Equals)
                {
                    IMetadataField md = mdObject.GetField(((SqlColumn)expr.Left).Name);
                    return md.Name == column ? expr : null;
                }

                return null;
            }

            /// <summary>
            /// Stores either the parameter's ordinal or the constant as a string on the query,
            /// leaving the id match to be applied on the query side.
            /// </summary>
            private void SimulateGetById(FreshBooksQuery query, SqlNode expr)
            {
                if (expr.Type == SqlNodeType.Parameter)
                {
                    query.FilterIdParamIndex = parameters.GetOrdinal(((SqlParameter)expr).Name);
                }
                else
                {
                    query.FilterId = Convert.ToString(((SqlConstant)expr).Value);
                }
            }
        }

        #endregion // Visitor 
    }
}
