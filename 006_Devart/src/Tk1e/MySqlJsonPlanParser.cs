/*
 * Turns MySQL's JSON EXPLAIN text into a tree of wk5w nodes, one per query block, table access,
 * join, set-operation result, sort, grouping, window or duplicate-removal step. Parse hands the
 * text to the base class's yk5m, and Fkxw reacts to the token the reader stands on. Property names
 * either record a field on the node at the top of pk5L through zk5i, or push a new node. Closing
 * braces and brackets pop a node and attach it to its parent through ak5E. A parallel bool stack
 * holds one entry per tracked object or array and decides whether its close attaches, while a
 * third stack carries the subquery role that the next query blocks receive.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.QueryProfiler.MySql;
using Newtonsoft.Json;

namespace Tk1e
{
    /// <summary>
    /// Builds on Pk50, using its node stack pk5L and its static lk5n helper, which is called here
    /// on array values. The NodeType values come from PlanOperations.
    /// </summary>
    internal sealed class MySqlJsonPlanParser : Pk50
    {
        /// <summary>
        /// Despite its name, the argument is the plan text. It goes to the base class's yk5m
        /// together with the fixed tag "V1", and the wk5w that yk5m returns is the result.
        /// </summary>
        public wk5w Parse(string reader)
        {
            return yk5m(reader, "V1");
        }

        /// <summary>
        /// Most property cases consume their value, either with a ReadAs* call, which moves the
        /// reader onto the value, or with Skip. Scalar fields always go to the node on top of pk5L,
        /// so they land on the most recently opened node that has not yet closed.
        /// </summary>
        protected override void Fkxw(JsonTextReader reader)
        {
            if (reader.TokenType == JsonToken.PropertyName)
            {
                // A null Value becomes a null switch subject, which matches no case and falls to
                // default.
                switch (reader.Value?.ToString())
                {
                    case "message":
                        // Example: a "table" object's "table_name" is read after that object's
                        // TABLE_SCAN node was pushed, so the name lands on the table node and not
                        // on the query block.
                        pk5L.Peek().zk5i("message", reader.ReadAsString());
                        break;
                    case "select_id":
                        pk5L.Peek().zk5i("select_id", reader.ReadAsString());
                        break;
                    case "table_name":
                        pk5L.Peek().zk5i("table_name", reader.ReadAsString());
                        break;
                    case "cost_info":
                        // ReadCostInfo reads the whole cost_info object, so its braces never reach
                        // the EndObject branch and it needs no attachOnClose entry.
                        ReadCostInfo(reader);
                        break;
                    case "key":
                        // The JSON name and the stored key can differ: "key" becomes "index_name",
                        // "attached_condition" becomes "lookup_condition" and "access_type"
                        // becomes "join_type".
                        pk5L.Peek().zk5i("index_name", reader.ReadAsString());
                        break;
                    case "attached_condition":
                        pk5L.Peek().zk5i("lookup_condition", reader.ReadAsString());
                        break;
                    case "access_type":
                        pk5L.Peek().zk5i("join_type", reader.ReadAsString());
                        break;
                    case "rows_produced_per_join":
                    case "rows":
                        // Both JSON names feed "actual_rows", so a node carrying both gets that
                        // key recorded twice, in document order. ReadAsDouble yields null for a
                        // JSON null.
                        pk5L.Peek().zk5i("actual_rows", reader.ReadAsDouble());
                        break;
                    case "using_temporary_table":
                        // ReadAsBoolean likewise yields a nullable bool, so a JSON null is passed
                        // on as null.
                        pk5L.Peek().zk5i("using_temporary_table", reader.ReadAsBoolean());
                        break;
                    case "using_filesort":
                        pk5L.Peek().zk5i("using_filesort", reader.ReadAsBoolean());
                        break;
                    case "ref":
                        // Read moves onto the value. Only an array is handed to lk5n; anything
                        // else is skipped whole.
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            pk5L.Peek().zk5i("ref", Pk50.lk5n(reader));
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "used_key_parts":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            // used_key_parts is recorded under "key_columns".
                            pk5L.Peek().zk5i("key_columns", Pk50.lk5n(reader));
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "insert":
                        // The token after the name is read but not examined or skipped. Any
                        // successful Read triggers the NodeType record, and the value's own tokens
                        // are left for later reads.
                        if (reader.Read())
                        {
                            // Uses the node LastOrDefault returns rather than the top one from
                            // Peek. When pk5L is empty, the ?. drops the record.
                            pk5L.LastOrDefault()?.zk5i("NodeType", PlanOperations.InsertStatement);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "update":
                        if (reader.Read())
                        {
                            pk5L.LastOrDefault()?.zk5i("NodeType", PlanOperations.UpdateStatement);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "delete":
                        if (reader.Read())
                        {
                            pk5L.LastOrDefault()?.zk5i("NodeType", PlanOperations.DeleteStatement);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "replace":
                        if (reader.Read())
                        {
                            pk5L.LastOrDefault()?.zk5i("NodeType", PlanOperations.ReplaceStatement);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "query_block":
                        // The value's StartObject is consumed here, so this case pushes the one
                        // attachOnClose entry that the block's closing brace will pop.
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            // Count is checked after the push. A count of 1 marks the outermost
                            // block as QUERY_BLOCK; any deeper block becomes SUBQUERY.
                            pk5L.Peek().zk5i("NodeType", pk5L.Count == 1 ? PlanOperations.QUERY_BLOCK : PlanOperations.SUBQUERY);
                            // The outermost block gets false, so its close leaves it on pk5L
                            // instead of popping it. A nested block gets true and is attached to
                            // the node beneath it when its brace closes.
                            attachOnClose.Push(pk5L.Count > 1);
                            // A nested block takes the role pushed by the nearest enclosing
                            // *_subqueries list or materialized_from_subquery object. For example,
                            // SQ_HAVING applies inside having_subqueries.
                            if (subqueryTypes.Count > 0)
                            {
                                pk5L.Peek().zk5i("subquery_type", subqueryTypes.Peek());
                                // A materialized role covers a single block and is popped now.
                                // List roles stay until the list's EndArray, so every block in the
                                // list gets them.
                                if (subqueryTypes.Peek() == SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY)
                                {
                                    subqueryTypes.Pop(); // subquery used to materialize FROM node if the FROM was materialized
                                }
                            }
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "table":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            // true makes this node's closing brace pop it and attach it to
                            // whatever node is then on top, such as an enclosing nested_loop join
                            // or the query block.
                            pk5L.Peek().zk5i("NodeType", PlanOperations.TABLE_SCAN);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // The join node closes on EndArray, whose true entry attaches it to its
                    // parent. Each element object brings its own false entry.
                    case "nested_loop":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            pk5L.Push(new wk5w());
                            // Example: in nested_loop [{"table":{...}},{"table":{...}}], the join
                            // is on top while each table is open, so each table's close attaches
                            // it to the join. The array's EndArray later attaches the join itself.
                            pk5L.Peek().zk5i("NodeType", PlanOperations.NESTED_LOOP_JOIN);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // The union, intersect, except and unary results all become APPEND nodes, and
                    // these four cases differ only in the JSON name.
                    case "union_result":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.APPEND);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "intersect_result":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.APPEND);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "except_result":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.APPEND);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "unary_result":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.APPEND);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // The ordering, grouping, windowing and duplicates_removal cases open SORT,
                    // GROUP, WINDOW and WEEDOUT nodes. Each works like table, so steps nested
                    // inside attach to them.
                    case "ordering_operation":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.SORT);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "grouping_operation":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.GROUP);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "windowing":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.WINDOW);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "duplicates_removal":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            pk5L.Push(new wk5w());
                            pk5L.Peek().zk5i("NodeType", PlanOperations.WEEDOUT);
                            attachOnClose.Push(true);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // Records the role here. The query_block inside creates the node and its own
                    // close does the attaching, so this object pushes a false entry.
                    case "materialized_from_subquery":
                        if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        {
                            // If the object holds no query_block, nothing pops this role here. It
                            // stays until an EndArray pops the subquery stack.
                            subqueryTypes.Push(SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY);
                            attachOnClose.Push(false);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // Pushes no node, only a false entry for the array's close, and each element
                    // object brings its own, so closes within the list do not attach or pop nodes
                    // belonging to the enclosing step. Subqueries inside attach themselves through
                    // their own query_block entry.
                    case "attached_subqueries":
                        if(reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // Handled like attached_subqueries: a false entry for the array and no role.
                    case "query_specifications":
                        if(reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    // Besides the balancing entry, pushes the role that the query blocks in
                    // this list will carry. The following *_subqueries cases differ only in that
                    // role.
                    case "order_by_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            // SQ_ORDER_BY stays on the stack for the whole array, so every
                            // query_block in it reads the same role. The EndArray branch pops it.
                            subqueryTypes.Push(SubqueryTypes.SQ_ORDER_BY);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "group_by_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_GROUP_BY);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "having_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_HAVING);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "select_list_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_SELECT_LIST);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "insert_values_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_INSERT_VALUES);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "insert_update_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_INSERT_UPDATE);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "update_value_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_UPDATE_VALUE);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    case "optimized_away_subqueries":
                        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
                        {
                            attachOnClose.Push(false);
                            subqueryTypes.Push(SubqueryTypes.SQ_OPTIMIZED_AWAY);
                        }
                        else
                        {
                            reader.Skip();
                        }
                        break;
                    default:
                        // Any other property is skipped together with its whole value. Nodes
                        // nested under an unrecognised key therefore never reach the tree, and
                        // their braces never touch the stacks.
                        reader.Skip();
                        break;
                }
            }
            else if (reader.TokenType == JsonToken.StartObject)
            {
                // An object that is an array element gets a false entry, so its closing brace only
                // balances the stack.
                string path = reader.Path;
                // Example: the path "query_block.nested_loop[1]" ends in "]" with '1' before it,
                // so the element gets false. A multi-digit index such as "[12]" matches the same
                // way. The root object has an empty path and fails the Length check, which also
                // keeps path[path.Length - 2] in range.
                if (path.Length > 1 && path.EndsWith("]") && char.IsDigit(path[path.Length - 2]))
                    attachOnClose.Push(false);
            }
            else if (reader.TokenType == JsonToken.EndObject)
            {
                // The Count guard lets a brace with no entry, such as the root object's, pass
                // without touching either stack.
                if (attachOnClose.Count > 0)
                {
                    // A true entry attaches only when a parent exists (Count > 1). The entry is
                    // popped either way, which keeps one entry per tracked open object or array.
                    if (pk5L.Count > 1 && attachOnClose.Peek())
                    {
                        var child = pk5L.Pop();
                        // ak5E is called on the new top, which is the node that was open when the
                        // child started, so the tree follows the JSON nesting.
                        pk5L.Peek().ak5E(child);
                    }
                    attachOnClose.Pop();
                }
            }
            else if (reader.TokenType == JsonToken.EndArray)
            {
                if (attachOnClose.Count > 0)
                {
                    // Same attach-and-pop rule as for objects. This is where a nested_loop join
                    // closes and joins its parent.
                    if (pk5L.Count > 1 && attachOnClose.Peek())
                    {
                        var child = pk5L.Pop();
                        pk5L.Peek().ak5E(child);
                    }
                    attachOnClose.Pop();
                }

                // Every EndArray that finds a role pops one, including arrays that pushed none,
                // such as nested_loop or attached_subqueries. A *_subqueries list relies on this
                // to drop its role.
                if (subqueryTypes.Count > 0)
                {
                    subqueryTypes.Pop();
                }
            }
        }

        /// <summary>
        /// Reads cost_info in one pass. After the opening brace, each property's value is read with
        /// ReadAs* or skipped. The loop stops on the first token that is not a property name,
        /// normally the closing brace, which is consumed here. The values go to the current top
        /// node, for example a table node's read_cost and prefix_cost.
        /// </summary>
        private void ReadCostInfo(JsonTextReader reader)
        {
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
                while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value?.ToString())
                    {
                        case "query_cost":
                            // query_cost is recorded as "total_cost", and data_read_per_join is
                            // recorded as a string under "data_size".
                            pk5L.Peek().zk5i("total_cost", reader.ReadAsDouble());
                            break;
                        case "eval_cost":
                            pk5L.Peek().zk5i("eval_cost", reader.ReadAsDouble());
                            break;
                        case "prefix_cost":
                            pk5L.Peek().zk5i("prefix_cost", reader.ReadAsDouble());
                            break;
                        case "read_cost":
                            pk5L.Peek().zk5i("read_cost", reader.ReadAsDouble());
                            break;
                        case "sort_cost":
                            pk5L.Peek().zk5i("sort_cost", reader.ReadAsDouble());
                            break;
                        case "data_read_per_join":
                            pk5L.Peek().zk5i("data_size", reader.ReadAsString());
                            break;
                        default:
                            // Skipping the value leaves the reader on its last token, so the next
                            // Read lands on the following property name.
                            reader.Skip();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// One entry per object or array whose close must be handled: true means pop the top node
        /// and attach it to its parent, and false means only balance the stack. Entries are pushed
        /// on open in Fkxw and popped on EndObject or EndArray, so each push must meet exactly one
        /// matching close.
        /// </summary>
        private readonly Stack<bool> attachOnClose = new Stack<bool>();
        /// <summary>
        /// Roles for upcoming query blocks, where Peek gives the innermost one.
        /// materialized_from_subquery and the *_subqueries cases push roles. query_block pops only
        /// the materialized role, and any EndArray pops one role.
        /// </summary>
        private readonly Stack<SubqueryTypes> subqueryTypes = new Stack<SubqueryTypes>();
    }
}
