/*
 * Translates parsed SQL SELECT, INSERT, UPDATE and DELETE trees into SOAP request bodies for a
 * partner web API, written through XmlPropertyFormatter. Each static entry point creates a
 * RequestWriter bound to one table description and the command's parameter collection, runs one
 * Write method and returns the formatter that method filled. Retrieve requests list the selected
 * columns as Properties and turn the WHERE tree into nested simple and complex filter parts. DML
 * requests write Objects elements whose values are either literal constants or placeholders keyed
 * by parameter index, and UPDATE and DELETE also record primary key values in the formatter's
 * Classification row buffer. Objects named SubscriberList and QueryDefinition get their own
 * request shapes.
 */
using Devart.Data;
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.ExactTarget
{
    /// <summary>
    /// Holds no state of its own; each call builds a fresh RequestWriter, so nothing carries over
    /// from one request to the next.
    /// </summary>
    internal static class ExactTargetRequestBuilder
    {
        /// <summary>
        /// XML namespace URI that each request root element below receives in its xmlns attribute.
        /// </summary>
        public const string PartnerApiNamespace = "http://exacttarget.com/wsdl/partnerAPI";
        
        /// <summary>
        /// Builds a Retrieve request for a SELECT. clientIds is a comma-separated list that scopes
        /// the request when non-empty. The parameters collection is only used to turn parameter
        /// names into indexes for placeholders, so it must hold every parameter the WHERE clause
        /// names.
        /// </summary>
        internal static XmlPropertyFormatter BuildRetrieveRequest(ISchemaProvider command, Expressions.SqlSelect select, IParameterCollection parameters, string clientIds)
        {
            RequestWriter writer = new RequestWriter(command, parameters);
            writer.WriteSelect(select, clientIds);
            return writer.GetResult();
        }

        /// <summary>
        /// Builds a Create, Update or Delete request for a DML statement. With objectsOnly the
        /// result holds just the Objects element, with no CreateRequest, UpdateRequest or
        /// DeleteRequest wrapper and none of the SubscriberList special cases.
        /// </summary>
        internal static XmlPropertyFormatter BuildDmlRequest(ISchemaProvider command, SqlDmlStatement statement, IParameterCollection parameters, bool objectsOnly = false)
        {
            RequestWriter writer = new RequestWriter(command, parameters);
            writer.WriteDml(statement, objectsOnly);
            return writer.GetResult();
        }
        
        /// <summary>
        /// Bound to one table and one parameter list; a single Write method fills request, and
        /// GetResult hands it back afterwards.
        /// </summary>
        sealed class RequestWriter
        {
            /// <summary>
            /// Output formatter; stays null until WriteSelect or WriteDml assigns it.
            /// </summary>
            XmlPropertyFormatter request;
            IParameterCollection parameters;

            /// <summary>
            /// Table description; column names are passed to its bo9 and the results cast to
            /// ExactTargetColumn, and bo5 supplies the full column list.
            /// </summary>
            ExactTargetTable objectInfo;

            internal RequestWriter(ISchemaProvider command, IParameterCollection parameters)
            {
                // The cast throws InvalidCastException if the schema provider is not an
                // ExactTargetTable.
                this.objectInfo = (ExactTargetTable)command;
                this.parameters = parameters;
            }

            /// <summary>
            /// Returns null if called before any Write method, or after WriteDml with objectsOnly
            /// false and a statement that is not Insert, Update or Delete.
            /// </summary>
            internal XmlPropertyFormatter GetResult() { return this.request; }

            /// <summary>
            /// Writes RetrieveRequestMsg containing RetrieveRequest, which holds ObjectType,
            /// optional ClientIDs and QueryAllAccounts, one Properties element per retrieved field
            /// and an optional Filter. A constant LIMIT count goes to Ordinal instead of into the
            /// XML.
            /// </summary>
            internal void WriteSelect(Expressions.SqlSelect select, string clientIds)
            {
                // A new formatter per call, so writing a second statement with the same writer
                // does not append to the first request.
                this.request = new XmlPropertyFormatter();
                this.request.Action = "Retrieve";
                this.request.StartBlockElement("RetrieveRequestMsg", "");
                
                this.request.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String);
                this.request.CloseTagHeader();

                this.request.StartBlockElement("RetrieveRequest", "");
                this.request.CloseTagHeader();

                this.request.StartInlineElement("ObjectType", "");
                this.request.CloseTagHeader();
                // When bo2() is true the name is wrapped, e.g. bov() returning "Orders" gives
                // "DataExtensionObject[Orders]"; otherwise the bov() value is written unchanged.
                this.request.WriteValue(this.objectInfo.bo2() ? string.Format("DataExtensionObject[{0}]", this.objectInfo.bov()) : this.objectInfo.bov(), System.Data.DbType.String);
                this.request.EndTag();

                // Null and empty both skip the block. Split(',') does not trim, so "1, 2" yields
                // the IDs "1" and " 2".
                if (!string.IsNullOrEmpty(clientIds))
                {
                    this.request.StartBlockElement("ClientIDs", "");
                    this.request.CloseTagHeader();

                    foreach (string clientId in clientIds.Split(','))
                    {
                        this.request.StartInlineElement("ID", "");
                        this.request.CloseTagHeader();
                        this.request.WriteValue(clientId, System.Data.DbType.String);
                        this.request.EndTag();
                    }
                    this.request.EndTag();

                    // QueryAllAccounts=true is only written together with a ClientIDs block.
                    this.request.StartInlineElement("QueryAllAccounts", "");
                    this.request.CloseTagHeader();
                    this.request.WriteValue(true, System.Data.DbType.Boolean);
                    this.request.EndTag();
                }

                // Tracks the columns actually written as Properties, so the checks after the loop
                // can decide whether another field must be added.
                var properties = new List<ExactTargetColumn>();
                bool hasAttributes = false;
                foreach (SqlColumn selectColumn in select.Columns)
                {
                    var column = (ExactTargetColumn)this.objectInfo.bo9(selectColumn.Name);
                    // When bo2() is false, columns for which bpd() is true are not requested as
                    // Properties; they only set hasAttributes. Every other column is written with
                    // its dotted path.
                    if (!this.objectInfo.bo2() && column.bpd())
                        hasAttributes = true;
                    else
                    {
                        properties.Add(column);
                        this.request.StartInlineElement("Properties", "");
                        this.request.CloseTagHeader();
                        // Same path as GetPropertyPath: a complex column with ParentFields
                        // ["Address"] and ApiName "City" gives "Address.City".
                        this.request.WriteValue(column.IsComplexType ? string.Join(".", column.ParentFields) + "." + column.ApiName : column.ApiName, System.Data.DbType.String);
                        this.request.EndTag();
                    }
                }
                // First throws InvalidOperationException if no column is primary. The primary
                // column is requested once in place of all skipped columns and is counted in
                // properties for the check below.
                if (hasAttributes)
                {
                    var primaryColumn = (ExactTargetColumn)this.objectInfo.bo5().First(c => c.Primary);
                    properties.Add(primaryColumn);

                    this.request.StartInlineElement("Properties", "");
                    this.request.CloseTagHeader();
                    this.request.WriteValue(primaryColumn.IsComplexType ? string.Join(".", primaryColumn.ParentFields) + "." + primaryColumn.ApiName : primaryColumn.ApiName, System.Data.DbType.String);
                    this.request.EndTag();
                }
                // When nothing was selected, or every written column satisfies bpg(), one more
                // field is added: the first non-primary column, and when bo2() is false only a
                // column whose Custom is false. If no column qualifies, no extra Properties
                // element is written.
                if (properties.Count == 0 || properties.All(c => c.bpg())) 
                {
                    var extraColumn = (ExactTargetColumn)this.objectInfo.bo5().FirstOrDefault(c => !c.Primary && (this.objectInfo.bo2() || !c.Custom));
                    if (extraColumn != null)
                    {
                        this.request.StartInlineElement("Properties", "");
                        this.request.CloseTagHeader();
                        this.request.WriteValue(extraColumn.IsComplexType ? string.Join(".", extraColumn.ParentFields) + "." + extraColumn.ApiName : extraColumn.ApiName, System.Data.DbType.String);
                        this.request.EndTag();
                    }
                }

                SqlNode condition = select.Where;

                // QueryDefinition retrieves exclude rows whose Status is "Inactive". The condition
                // Status <> 'Inactive' is used alone when there is no WHERE, otherwise ANDed to
                // the right of it: WHERE Name = @p becomes (Name = @p) AND (Status <> 'Inactive').
                if (this.objectInfo.bov() == "QueryDefinition")
                {
                    var statusColumn = this.objectInfo.bo9("Status");
                    SqlNode statusCondition = new SqlBinary()
                    {
                        Left = new SqlColumn() { Name = statusColumn.Name, TableName = statusColumn.Parent.Name },
                        Operation = BinaryOperation.NotEquals,
                        Right = new SqlConstant("Inactive", SqlDataType.String),
                    };

                    if (condition == null)
                        condition = statusCondition;
                    else
                        condition = new SqlBinary(BinaryOperation.And, condition, statusCondition);
                }

                // Without any condition no Filter element is written.
                if (condition != null)
                    this.WriteFilter(this.request, condition);

                // Closes RetrieveRequest, then RetrieveRequestMsg; the Filter sits inside
                // RetrieveRequest.
                this.request.EndTag();
                this.request.EndTag();
                
                // Only a constant LIMIT is used; a parameterised count leaves Ordinal as it was.
                // Convert.ToInt32 throws on a value that does not fit in an int.
                if (select.Limit != null && select.Limit.Count is SqlConstant)
                    this.request.Ordinal = Convert.ToInt32(((SqlConstant)select.Limit.Count).Value);
            }

            /// <summary>
            /// The root Filter's xsi:type must match the node kind, because WriteCondition writes
            /// LogicalOperator and Left/RightOperand children for ComplexFilterPart but Property,
            /// SimpleOperator and Value for SimpleFilterPart.
            /// </summary>
            internal void WriteFilter(XmlPropertyFormatter writer, SqlNode condition)
            {
                writer.StartBlockElement("Filter", "");
                if (!IsLogical(condition))
                    writer.WriteAttribute("xsi:type", "SimpleFilterPart", System.Data.DbType.String);
                else
                    writer.WriteAttribute("xsi:type", "ComplexFilterPart", System.Data.DbType.String);
                writer.CloseTagHeader();


                this.WriteCondition(writer, condition);

                writer.EndTag();
            }

            /// <summary>
            /// Recurses over the condition tree. AND/OR nodes become a LogicalOperator with Left
            /// and Right operands, each typed by whether that child is itself AND/OR; all other
            /// nodes need a bare column on the left or as argument, or the SqlColumn cast throws.
            /// E.g. a = 1 AND (b IS NULL OR c LIKE 'x%') gives Complex(AND, Simple a equals 1,
            /// Complex(OR, Simple b isNull, Simple c like)).
            /// </summary>
            internal void WriteCondition(XmlPropertyFormatter writer, SqlNode condition)
            {
                if (IsLogical(condition))
                {
                    writer.StartInlineElement("LogicalOperator", "");
                    writer.CloseTagHeader();
                    writer.WriteValue(GetLogicalOperator(((SqlBinary)condition).Operation), System.Data.DbType.String);
                    writer.EndTag();

                    writer.StartBlockElement("LeftOperand", "");
                    writer.WriteAttribute("xsi:type", IsLogical(((SqlBinary)condition).Left) ? "ComplexFilterPart" : "SimpleFilterPart", System.Data.DbType.String);
                    writer.CloseTagHeader();
                    this.WriteCondition(writer, ((SqlBinary)condition).Left);
                    writer.EndTag();

                    writer.StartBlockElement("RightOperand", "");
                    writer.WriteAttribute("xsi:type", IsLogical(((SqlBinary)condition).Right) ? "ComplexFilterPart" : "SimpleFilterPart", System.Data.DbType.String);
                    writer.CloseTagHeader();
                    this.WriteCondition(writer, ((SqlBinary)condition).Right);
                    writer.EndTag();
                }
                else if (condition.Type == SqlNodeType.Binary)
                {
                    var binary = (SqlBinary)condition;
                    var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)binary.Left).Name);
                    // Only the six comparison operators map to a filter operator; any other binary
                    // operation throws NotSupportedException from GetSimpleOperator.
                    this.WriteSimpleFilter(writer, column, GetSimpleOperator(binary.Operation), binary.Right);
                }
                else if (condition.Type == SqlNodeType.Unary)
                {
                    var unary = (SqlUnary)condition;
                    var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)unary.Argument).Name);
                    // Passing null makes the params array itself null, so no Value element is
                    // written for isNull and isNotNull.
                    this.WriteSimpleFilter(writer, column, GetSimpleOperator(unary.Operation), null);
                }
                else if (condition.Type == SqlNodeType.Like)
                {
                    var like = (SqlLike)condition;
                    var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)like.Argument).Name);
                    this.WriteSimpleFilter(writer, column, "like", like.Pattern);
                }
                else if (condition.Type == SqlNodeType.In)
                {
                    var inCondition = (SqlIn)condition;
                    var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)inCondition.Argument).Name);
                    // Each IN list item becomes its own Value element, in list order.
                    this.WriteSimpleFilter(writer, column, "IN", inCondition.Expressions.ToArray());
                }
                else if (condition.Type == SqlNodeType.Between)
                {
                    var between = (SqlBetween)condition;
                    var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)between.Argument).Name);
                    // Begin and End become two Value elements in that order.
                    this.WriteSimpleFilter(writer, column, "between", between.Begin, between.End);
                }
                else
                    throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", condition.Type.ToString()));
            }

            /// <summary>
            /// Writes Property with the dotted path, SimpleOperator, then zero or more Value
            /// elements. Parameters become placeholders keyed by the parameter's position in the
            /// command's collection; NULL and constants are written inline with the column's bpy()
            /// type. Any other value node fails the SqlConstant cast.
            /// </summary>
            void WriteSimpleFilter(XmlPropertyFormatter writer, ExactTargetColumn column, string simpleOperator, params SqlNode[] values)
            {
                writer.StartInlineElement("Property", "");
                writer.CloseTagHeader();
                writer.WriteValue(this.GetPropertyPath(column), System.Data.DbType.String);
                writer.EndTag();

                writer.StartInlineElement("SimpleOperator", "");
                writer.CloseTagHeader();
                writer.WriteValue(simpleOperator, System.Data.DbType.String);
                writer.EndTag();

                if (values != null)
                    foreach (SqlNode value in values)
                    {
                        writer.StartInlineElement("Value", "");
                        writer.CloseTagHeader();
                        if (value.Type == SqlNodeType.Parameter)
                            writer.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)value).Name), column);
                        else
                            if (value.Type == SqlNodeType.Null)
                                writer.WriteValue(null, column.bpy(), column);
                            else
                                writer.WriteValue(((SqlConstant)value).Value, column.bpy(), column);
                        writer.EndTag();
                    }
            }

            /// <summary>
            /// Only AND and OR binaries count as logical; every other node, including unary, LIKE,
            /// IN and BETWEEN, is written as a simple filter part.
            /// </summary>
            private static bool IsLogical(SqlNode node)
            {
                if (node.Type == SqlNodeType.Binary)
                    if (((SqlBinary)node).Operation == BinaryOperation.And || ((SqlBinary)node).Operation == BinaryOperation.Or)
                        return true;

                return false;
            }

            /// <summary>
            /// Maps AND and OR to upper-case operator names; other operations throw
            /// NotSupportedException.
            /// </summary>
            private static string GetLogicalOperator(Expressions.BinaryOperation operation)
            {
                switch (operation)
                {
                    case Devart.Data.Expressions.BinaryOperation.And:
                        return "AND";
                    case Devart.Data.Expressions.BinaryOperation.Or:
                        return "OR";
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }

            /// <summary>
            /// Comparison names are camel case, e.g. LessThanOrEquals gives "lessThanOrEqual";
            /// other binary operations throw NotSupportedException.
            /// </summary>
            private static string GetSimpleOperator(Expressions.BinaryOperation operation)
            {
                switch (operation)
                {
                    case Devart.Data.Expressions.BinaryOperation.Equals:
                        return "equals";
                    case Devart.Data.Expressions.BinaryOperation.NotEquals:
                        return "notEquals";
                    case Devart.Data.Expressions.BinaryOperation.LessThan:
                        return "lessThan";
                    case Devart.Data.Expressions.BinaryOperation.LessThanOrEquals:
                        return "lessThanOrEqual";
                    case Devart.Data.Expressions.BinaryOperation.GreaterThan:
                        return "greaterThan";
                    case Devart.Data.Expressions.BinaryOperation.GreaterThanOrEquals:
                        return "greaterThanOrEqual";
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }

            /// <summary>
            /// Only IS NULL and IS NOT NULL have a filter form; other unary operations throw.
            /// </summary>
            private static string GetSimpleOperator(Expressions.UnaryOperation operation)
            {
                switch (operation)
                {
                    case Devart.Data.Expressions.UnaryOperation.IsNull:
                        return "isNull";
                    case Devart.Data.Expressions.UnaryOperation.IsNotNull:
                        return "isNotNull";
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }

            /// <summary>
            /// With objectsOnly, only the Objects element is written and any type other than Insert
            /// or Update is treated as Delete. Otherwise each type is checked on its own, so an
            /// unlisted type leaves request unset.
            /// </summary>
            internal void WriteDml(SqlDmlStatement statement, bool objectsOnly = false)
            {
                if (objectsOnly)
                {
                    this.request = new XmlPropertyFormatter();
                    // E.g. SqlNodeType.Update gives Action "Update"; a type that is neither Insert
                    // nor Update gives "Delete".
                    this.request.Action = statement.Type == SqlNodeType.Insert ? "Create" : (statement.Type == SqlNodeType.Update ? "Update" : "Delete");
                    if (this.objectInfo.bo2())
                        this.WriteDataExtensionObject(this.request, statement);
                    else
                        this.WriteObject(this.request, statement);
                }
                else
                {
                    if (statement.Type == SqlNodeType.Insert)
                        this.request = this.BuildCreateRequest(statement);
                    if (statement.Type == SqlNodeType.Update)
                        this.request = this.BuildUpdateRequest(statement);
                    if (statement.Type == SqlNodeType.Delete)
                        this.request = this.BuildDeleteRequest(statement);
                }
            }

            /// <summary>
            /// Writes a CreateRequest root with the namespace. Its Objects content comes from
            /// WriteDataExtensionObject or WriteObject, except for SubscriberList, which is written
            /// as a Subscriber object attached to one list.
            /// </summary>
            private XmlPropertyFormatter BuildCreateRequest(SqlDmlStatement statement)
            {
                XmlPropertyFormatter writer = new XmlPropertyFormatter();
                writer.Action = "Create";
                writer.StartBlockElement("CreateRequest", "");
                writer.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String);
                writer.CloseTagHeader();

                // SubscriberList inserts carry a SaveOption with PropertyName "*" and SaveAction
                // "UpdateOnly" ahead of the Objects element.
                if (this.objectInfo.bov() == "SubscriberList")
                {
                    writer.StartBlockElement("Options", "");
                    writer.CloseTagHeader();

                    writer.StartBlockElement("SaveOptions", "");
                    writer.CloseTagHeader();

                    writer.StartBlockElement("SaveOption", "");
                    writer.CloseTagHeader();

                    writer.StartInlineElement("PropertyName", "");
                    writer.CloseTagHeader();
                    writer.WriteValue("*", System.Data.DbType.String);
                    writer.EndTag();

                    writer.StartInlineElement("SaveAction", "");
                    writer.CloseTagHeader();
                    writer.WriteValue("UpdateOnly", System.Data.DbType.String);
                    writer.EndTag();

                    writer.EndTag();
                    writer.EndTag();
                    writer.EndTag();

                    writer.StartBlockElement("Objects", "");

                    writer.WriteAttribute("xsi:type", "Subscriber", System.Data.DbType.String);
                    writer.CloseTagHeader();

                    // Pairs each inserted column with its value's parameter name; values must be
                    // parameters, as a constant fails the SqlParameter cast.
                    var values = new List<KeyValuePair<ExactTargetColumn, string>>();
                    for (int index = 0; index < ((SqlUpdateStatementBase)statement).Columns.Count; index++)
                    {
                        var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlUpdateStatementBase)statement).Columns[index].Name);
                        var parameterName = ((SqlParameter)((SqlUpdateStatementBase)statement).Values[index]).Name;
                        values.Add(new KeyValuePair<ExactTargetColumn, string>(column, parameterName));
                    }
                    // Every column except List_ID becomes a value element named without the
                    // "Subscriber_" prefix: Subscriber_EmailAddress is written as EmailAddress,
                    // while a name without the prefix is kept as is.
                    foreach (var pair in values.Where(v => v.Key.Name != "List_ID"))
                        writer.AddValueElement(this.parameters.IndexOf(pair.Value), pair.Key, pair.Key.Name.StartsWith("Subscriber_") ? pair.Key.Name.Substring("Subscriber_".Length) : pair.Key.Name);

                    writer.StartBlockElement("Lists", "");
                    writer.CloseTagHeader();

                    // The insert must include List_ID or First throws InvalidOperationException;
                    // its parameter becomes the placeholder inside Lists/ID.
                    var listValue = values.First(v => v.Key.Name == "List_ID");

                    writer.StartInlineElement("ID", "");
                    writer.CloseTagHeader();
                    writer.AddPlaceholder(this.parameters.IndexOf(listValue.Value), listValue.Key);
                    writer.EndTag();
                    writer.EndTag();

                    // Closes Objects; CreateRequest itself is closed after the if/else, for both
                    // branches.
                    writer.EndTag();
                }
                else
                {
                    if (this.objectInfo.bo2())
                        this.WriteDataExtensionObject(writer, statement);
                    else
                        this.WriteObject(writer, statement);
                }
                writer.EndTag();

                return writer;
            }

            /// <summary>
            /// Writes an UpdateRequest root whose Objects element carries the new values and the
            /// WHERE keys.
            /// </summary>
            private XmlPropertyFormatter BuildUpdateRequest(SqlDmlStatement statement)
            {
                XmlPropertyFormatter writer = new XmlPropertyFormatter();
                writer.Action = "Update";
                writer.StartBlockElement("UpdateRequest", "");
                writer.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String);
                writer.CloseTagHeader();
                if (this.objectInfo.bo2())
                    this.WriteDataExtensionObject(writer, statement);
                else
                    this.WriteObject(writer, statement);
                writer.EndTag();

                return writer;
            }

            /// <summary>
            /// Deleting a SubscriberList row is sent as an Update of the Subscriber with a Lists
            /// entry whose Action is "delete", not as a DeleteRequest.
            /// </summary>
            private XmlPropertyFormatter BuildDeleteRequest(SqlDmlStatement statement)
            {
                if (this.objectInfo.bov() == "SubscriberList")
                {
                    var writer = new XmlPropertyFormatter();
                    writer.Action = "Update";
                    writer.StartBlockElement("UpdateRequest", "");
                    writer.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String);
                    writer.CloseTagHeader();

                    // Options is written as an empty element and closed at once.
                    writer.StartEmptyElement("Options", "");
                    writer.EndTag();

                    writer.StartBlockElement("Objects", "");
                    writer.WriteAttribute("xsi:type", "Subscriber", System.Data.DbType.String);
                    writer.CloseTagHeader();

                    var keys = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                    // The WHERE must name Subscriber_ID and List_ID, each compared with a
                    // parameter; a missing one makes First throw and a constant fails the
                    // SqlParameter cast.
                    this.CollectConditions(((SqlDelete)statement).Where, ref keys);

                    var subscriberKey = keys.First(k => k.Key.Name == "Subscriber_ID");

                    writer.StartInlineElement("ID", "");
                    writer.CloseTagHeader();
                    writer.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)subscriberKey.Value).Name), subscriberKey.Key);
                    writer.EndTag();

                    writer.StartBlockElement("Lists", "");
                    writer.CloseTagHeader();

                    var listKey = keys.First(k => k.Key.Name == "List_ID");

                    writer.StartInlineElement("ID", "");
                    writer.CloseTagHeader();
                    writer.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)listKey.Value).Name), listKey.Key);
                    writer.EndTag();

                    writer.StartInlineElement("Action", "");
                    writer.CloseTagHeader();
                    writer.WriteValue("delete", System.Data.DbType.String);
                    writer.EndTag();

                    // These three EndTag calls close Lists, Objects and UpdateRequest in that
                    // order.
                    writer.EndTag();

                    writer.EndTag();

                    writer.EndTag();
                    return writer;
                }
                else
                {
                    // Other tables get a DeleteRequest whose Objects element carries only the
                    // WHERE keys.
                    var writer = new XmlPropertyFormatter();
                    writer.Action = "Delete";
                    writer.StartBlockElement("DeleteRequest", "");
                    writer.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String);
                    writer.CloseTagHeader();
                    if (this.objectInfo.bo2())
                        this.WriteDataExtensionObject(writer, statement);
                    else
                        this.WriteObject(writer, statement);
                    writer.EndTag();

                    return writer;
                }
            }

            /// <summary>
            /// Writes one Objects element typed with bov(). SET or VALUES columns split into plain
            /// properties and, where bpd() is true, attributes; WHERE comparisons supply keys. Keys
            /// and plain properties come first, then one-level complex fields grouped by parent,
            /// then one Attributes block per attribute.
            /// </summary>
            private void WriteObject(XmlPropertyFormatter writer, SqlDmlStatement statement)
            {
                var properties = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                var attributes = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                if (statement.Type != SqlNodeType.Delete)
                    for (int index = 0; index < ((SqlUpdateStatementBase)statement).Columns.Count; index++)
                    {
                        var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlUpdateStatementBase)statement).Columns[index].Name);
                        // Assigned values must be parameters, since the cast fails for constants;
                        // WHERE keys may still be constants.
                        var value = (SqlParameter)((SqlUpdateStatementBase)statement).Values[index];
                        if (!column.bpd())
                            properties.Add(new KeyValuePair<ExactTargetColumn, SqlNode>(column, value));
                        else
                            attributes.Add(new KeyValuePair<ExactTargetColumn, SqlNode>(column, value));
                    }


                var keys = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                if (statement.Type == SqlNodeType.Update)
                    this.CollectConditions(((SqlUpdate)statement).Where, ref keys);
                else if (statement.Type == SqlNodeType.Delete)
                    this.CollectConditions(((SqlDelete)statement).Where, ref keys);

                
                // xsi:type is the bov() name, e.g. an object named Subscriber gets
                // xsi:type="Subscriber".
                writer.StartBlockElement("Objects", "");
                writer.WriteAttribute("xsi:type", this.objectInfo.bov(), System.Data.DbType.String);
                writer.CloseTagHeader();
                // The Classification row buffer is filled only for Update and Delete, and only
                // when the formatter has none yet. It gets one new row holding each primary
                // column's value, as a placeholder for a parameter or the constant itself.
                if (writer.Classification == null)
                    if (statement.Type == SqlNodeType.Update ||
                        statement.Type == SqlNodeType.Delete)
                    {
                        if (writer.Classification == null)
                            writer.Classification = new RowBuffer();
                        writer.Classification.NewRow2();
                        foreach (var primaryColumn in this.objectInfo.bo5().Where(c => c.Primary))
                        {
                            // Matching is by reference to the column objects from bo5, so keys
                            // must be the same objects that bo9 returns for this table.
                            var key = keys.FirstOrDefault(k => object.ReferenceEquals(k.Key, primaryColumn));
                            if (key.Value.Type == SqlNodeType.Parameter)
                                writer.Classification.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)key.Value).Name), primaryColumn);
                            else
                                writer.Classification.SetValue(primaryColumn.Name, ((SqlConstant)key.Value).Value);
                        }
                    }
                // Complex columns nested one level are grouped by their single parent field name,
                // e.g. Address.City and Address.Zip end up in one Address block.
                var complexProperties = new Dictionary<string, List<KeyValuePair<ExactTargetColumn, SqlNode>>>();
                // Keys are written before SET values; Union drops any pair equal to one already
                // taken.
                foreach (var property in keys.Union(properties))
                {
                    var column = property.Key;
                    if (!column.IsComplexType)
                    {
                        if (property.Value.Type == SqlNodeType.Parameter)
                            writer.AddValueElement(this.parameters.IndexOf(((SqlParameter)property.Value).Name), property.Key, property.Key.ApiName);
                        else
                            writer.WriteValue(((SqlConstant)property.Value).Value, property.Key.bpy(), property.Key);
                    }
                    else if (column.ParentFields.Length == 1)
                    {
                        var parentField = column.ParentFields[0];
                        if (!complexProperties.ContainsKey(parentField))
                            complexProperties.Add(parentField, new List<KeyValuePair<ExactTargetColumn, SqlNode>>());
                        complexProperties[parentField].Add(property);
                    }
                }

                foreach (var group in complexProperties)
                {
                    // Each group is built in its own formatter with the same Action, then embedded
                    // whole through WriteValue(nestedWriter).
                    var nestedWriter = new XmlPropertyFormatter();
                    nestedWriter.Action = writer.Action;
                    nestedWriter.StartBlockElement(group.Key, "");
                    nestedWriter.CloseTagHeader();
                    foreach (var property in group.Value)
                        if (property.Value.Type == SqlNodeType.Parameter)
                            nestedWriter.AddValueElement(this.parameters.IndexOf(((SqlParameter)property.Value).Name), property.Key, property.Key.ApiName);
                        else
                            nestedWriter.WriteValue(((SqlConstant)property.Value).Value, property.Key.bpy(), property.Key);
                    nestedWriter.EndTag();
                    writer.WriteValue(nestedWriter);
                }
                
                // Each attribute gets its own Attributes block, holding the column Name rather
                // than its ApiName, and its value.
                foreach (var attribute in attributes)
                {
                    writer.StartBlockElement("Attributes", "");
                    writer.CloseTagHeader();
                    writer.StartInlineElement("Name", "");
                    writer.CloseTagHeader();
                    writer.WriteValue(attribute.Key.Name, System.Data.DbType.String);
                    writer.EndTag();

                    writer.StartInlineElement("Value", "");
                    writer.CloseTagHeader();
                    if (attribute.Value.Type == SqlNodeType.Parameter)
                        writer.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)attribute.Value).Name), attribute.Key);
                    else
                        writer.WriteValue(((SqlConstant)attribute.Value).Value, attribute.Key.bpy(), attribute.Key);
                    writer.EndTag();

                    writer.EndTag();
                }
                writer.EndTag();
            }

            /// <summary>
            /// Writes a DataExtensionObject Objects element: CustomerKey first, then Keys from the
            /// WHERE clause, then Properties from the SET or VALUES list. An empty key or property
            /// list writes no element, and unlike WriteObject no column is treated as an attribute.
            /// </summary>
            private void WriteDataExtensionObject(XmlPropertyFormatter writer, SqlDmlStatement statement)
            {
                var properties = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                if (statement.Type != SqlNodeType.Delete)
                    for (int index = 0; index < ((SqlUpdateStatementBase)statement).Columns.Count; index++)
                    {
                        var column = (ExactTargetColumn)this.objectInfo.bo9(((SqlUpdateStatementBase)statement).Columns[index].Name);
                        var value = (SqlParameter)((SqlUpdateStatementBase)statement).Values[index];
                        properties.Add(new KeyValuePair<ExactTargetColumn, SqlNode>(column, value));
                    }


                var keys = new List<KeyValuePair<ExactTargetColumn, SqlNode>>();
                if (statement.Type == SqlNodeType.Update)
                    this.CollectConditions(((SqlUpdate)statement).Where, ref keys);
                else if (statement.Type == SqlNodeType.Delete)
                    this.CollectConditions(((SqlDelete)statement).Where, ref keys);
                
                writer.StartBlockElement("Objects", "");
                writer.WriteAttribute("xsi:type", "DataExtensionObject", System.Data.DbType.String);
                writer.CloseTagHeader();

                writer.StartInlineElement("CustomerKey", "");
                writer.CloseTagHeader();
                writer.WriteValue(this.objectInfo.a(), System.Data.DbType.String);
                writer.EndTag();

                if (writer.Classification == null)
                    if (statement.Type == SqlNodeType.Update ||
                        statement.Type == SqlNodeType.Delete)
                    {
                        // Same primary key row as in WriteObject: one row, one entry per primary
                        // column.
                        writer.Classification = new RowBuffer();
                        writer.Classification.NewRow2();
                        foreach (var primaryColumn in this.objectInfo.bo5().Where(c => c.Primary))
                        {
                            var key = keys.FirstOrDefault(k => object.ReferenceEquals(k.Key, primaryColumn));
                            if (key.Value.Type == SqlNodeType.Parameter)
                                writer.Classification.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)key.Value).Name), primaryColumn);
                            else
                                writer.Classification.SetValue(primaryColumn.Name, ((SqlConstant)key.Value).Value);
                        }
                    }

                // Each key is a Key block with the column Name, not ApiName; e.g. WHERE Id = @p0
                // gives Name "Id" and a placeholder for @p0's index.
                if (keys.Count > 0)
                {
                    writer.StartBlockElement("Keys", "");
                    writer.CloseTagHeader();
                    foreach (var key in keys)
                    {
                        writer.StartBlockElement("Key", "");
                        writer.CloseTagHeader();

                        writer.StartInlineElement("Name", "");
                        writer.CloseTagHeader();
                        writer.WriteValue(key.Key.Name, System.Data.DbType.String);
                        writer.EndTag();

                        writer.StartInlineElement("Value", "");
                        writer.CloseTagHeader();
                        if (key.Value.Type == SqlNodeType.Parameter)
                            writer.AddPlaceholder(this.parameters.IndexOf(((SqlParameter)key.Value).Name), key.Key);
                        else
                            writer.WriteValue(((SqlConstant)key.Value).Value, key.Key.bpy(), key.Key);
                        writer.EndTag();

                        writer.EndTag();
                    }
                    writer.EndTag();
                }

                if (properties.Count > 0)
                {
                    writer.StartBlockElement("Properties", "");
                    writer.CloseTagHeader();

                    foreach (var property in properties)
                    {
                        // Parameter values use the AddValueElement overload without an element
                        // name; constants get an explicit Property block with Name and Value.
                        if (property.Value.Type == SqlNodeType.Parameter)
                            writer.AddValueElement(this.parameters.IndexOf(((SqlParameter)property.Value).Name), property.Key);
                        else
                        {
                            writer.StartBlockElement("Property", "");
                            writer.CloseTagHeader();

                            writer.StartInlineElement("Name", "");
                            writer.CloseTagHeader();
                            writer.WriteValue(property.Key.Name, System.Data.DbType.String);
                            writer.EndTag();

                            writer.StartInlineElement("Value", "");
                            writer.CloseTagHeader();
                            writer.WriteValue(((SqlConstant)property.Value).Value, property.Key.bpy(), property.Key);
                            writer.EndTag();

                            writer.EndTag();
                        }
                    }
                    writer.EndTag();
                }

                writer.EndTag();
            }

            /// <summary>
            /// Dotted path from outermost parent field to ApiName; ParentFields ["A","B"] with
            /// ApiName "C" give "A.B.C".
            /// </summary>
            private string GetPropertyPath(ExactTargetColumn column)
            {
                if (column.IsComplexType)
                    return string.Join(".", column.ParentFields) + "." + column.ApiName;
                else
                    return column.ApiName;
            }

            internal void CollectConditions(SqlNode condition, ref List<KeyValuePair<ExactTargetColumn, SqlNode>> conditions)
            {
                if (IsLogical(condition))
                {
                    this.CollectConditions(((SqlBinary)condition).Left, ref conditions);
                    this.CollectConditions(((SqlBinary)condition).Right, ref conditions);
                }
                else if (condition.Type == SqlNodeType.Binary)
                {
                    var binary = (SqlBinary)condition;
                    conditions.Add(new KeyValuePair<ExactTargetColumn, SqlNode>((ExactTargetColumn)this.objectInfo.bo9(((SqlColumn)binary.Left).Name), binary.Right));
                }
                else
                    throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", condition.Type.ToString()));
            }
        }
    }
}
