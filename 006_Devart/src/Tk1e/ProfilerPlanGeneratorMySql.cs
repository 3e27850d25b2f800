/*
 * Turns query plan JSON, labelled "MariaDb", into a tree of wk5w nodes. ParsePlan in
 * JsonPlanParserBase reads the text token by token and hands each token to ProcessToken, which
 * MariaDbJsonPlanParser overrides. A recognised property either passes its value to zk5i on the
 * node atop the shared nodes stack or opens a container that may push a node. The parallel
 * nodeScopes stack records, per container, whether its close pops the top node into ak5E on the
 * node beneath. The bottom node is the root returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.MySql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tk1e
{
  sealed class MariaDbJsonPlanParser : JsonPlanParserBase
  {
    /// <summary>
    /// One entry per opened container, popped by its EndObject or EndArray; true means that close
    /// attaches the top node to its parent, while false only keeps the count balanced.
    /// </summary>
    private readonly Stack<bool> nodeScopes = new Stack<bool>();
    /// <summary>
    /// Types awaiting the next query_block; "materialized" pushes one, and that query_block or any
    /// later EndArray removes it.
    /// </summary>
    private readonly Stack<SubqueryTypes> subqueryTypes = new Stack<SubqueryTypes>();

    /// <summary>
    /// Returns null when no node was pushed, for example for empty text.
    /// </summary>
    public wk5w Parse(string json)
    {
      return ParsePlan(json, "MariaDb");
    }

    /// <summary>
    /// A handled property reads its own value or opening token, so the main loop never sees it; a
    /// container case therefore pushes its scope entry itself, and the close, read later by the
    /// main loop, pops it.
    /// </summary>
    protected override void ProcessToken(JsonTextReader reader)
    {
      if (reader.TokenType == JsonToken.PropertyName)
      {
        // Several names share a key, such as sort_key and r_strategy with operation, or the three
        // time fields, so the later one in a node is passed last.
        switch (reader.Value?.ToString())
        {
          case "operation":
          case "sort_key":
            // Peek runs before ReadAsString, so with no node yet it throws and ParsePlan records
            // the error; the value left unread is then a bare token that ProcessToken ignores.
            nodes.Peek().zk5i("operation", reader.ReadAsString());
            break;
          case "message":
            nodes.Peek().zk5i("message", reader.ReadAsString());
            break;
          case "select_id":
            nodes.Peek().zk5i("select_id", reader.ReadAsString());
            break;
          case "table_name":
            nodes.Peek().zk5i("table_name", reader.ReadAsString());
            break;
          case "cost":
            // An unconvertible number raises JsonReaderException, which escapes ParsePlan's
            // per-token catch and ends the parse.
            nodes.Peek().zk5i("cost", reader.ReadAsDouble());
            break;
          case "key":
            nodes.Peek().zk5i("index_name", reader.ReadAsString());
            break;
          case "attached_condition":
            nodes.Peek().zk5i("lookup_condition", reader.ReadAsString());
            break;
          case "access_type":
            nodes.Peek().zk5i("join_type", reader.ReadAsString());
            break;
          case "ref":
            if (reader.Read() && reader.TokenType == JsonToken.StartArray)
              nodes.Peek().zk5i("ref", ReadStringArray(reader));
            else
              reader.Skip();
            break;
          case "used_key_parts":
            if (reader.Read() && reader.TokenType == JsonToken.StartArray)
              nodes.Peek().zk5i("key_columns", ReadStringArray(reader));
            else
              reader.Skip();
            break;
          case "update":
            // The type goes to the root, not the node on top, since LastOrDefault on a Stack
            // returns its oldest item.
            if (reader.Read())
              nodes.LastOrDefault()?.zk5i("NodeType", PlanOperations.UpdateStatement);
            else
              reader.Skip();
            break;
          case "delete":
            if (reader.Read())
              nodes.LastOrDefault()?.zk5i("NodeType", PlanOperations.DeleteStatement);
            else
              reader.Skip();
            break;
          case "join_type":
            nodes.Peek().zk5i("join_type", reader.ReadAsString());
            break;
          case "rows":
            nodes.Peek().zk5i("estimated_rows", reader.ReadAsDouble());
            break;
          case "r_rows":
          case "r_output_rows":
            nodes.Peek().zk5i("actual_rows", reader.ReadAsDouble());
            break;
          case "r_total_time_ms":
          case "r_table_time_ms":
          case "r_filling_time_ms":
            nodes.Peek().zk5i("actual_total_time", reader.ReadAsDouble());
            break;
          case "r_strategy":
            nodes.Peek().zk5i("operation", reader.ReadAsString());
            break;
          case "r_loops":
            nodes.Peek().zk5i("actual_loops", reader.ReadAsInt32());
            break;
          case "r_buffer_size":
            nodes.Peek().zk5i("r_buffer_size", reader.ReadAsString());
            break;
          case "query_block":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              // Only the first node pushed is the statement; any later query_block, such as one
              // inside a subquery, is LATERAL.
              nodes.Peek().zk5i("NodeType", nodes.Count == 1 ? PlanOperations.SELECT_STATEMENT : PlanOperations.LATERAL);
              // The root's false entry means its close never hands it to a parent, so it stays at
              // the bottom.
              nodeScopes.Push(nodes.Count > 1);
              if (subqueryTypes.Count > 0)
              {
                nodes.Peek().zk5i("subquery_type", subqueryTypes.Peek());
                if (subqueryTypes.Peek() == SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY)
                  subqueryTypes.Pop();
              }
            }
            else
              reader.Skip();
            break;
          // This case, buffer, read_sorted_file and subquery_cache add no node; their false entry
          // lets nested nodes attach to the enclosing one.
          case "full-scan-on-null_key":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
              nodeScopes.Push(false);
            else
              reader.Skip();
            break;
          case "buffer":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
              nodeScopes.Push(false);
            else
              reader.Skip();
            break;
          case "table":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.TABLE_SCAN);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "range-checked-for-each-record":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.DYNAMIC_INDEX_RANGE_SCAN);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          // No read-ahead here: the brace reaches the main loop, whose path ends in rowid_filter
          // rather than an index, so no second entry is pushed.
          case "rowid_filter":
            nodes.Push(new wk5w());
            nodes.Peek().zk5i("NodeType", PlanOperations.FILTER);
            nodeScopes.Push(true);
            break;
          case "read_sorted_file":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
              nodeScopes.Push(false);
            else
              reader.Skip();
            break;
          case "filesort":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.SORT);
              nodes.Peek().zk5i("using_filesort", true);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "block-nl-join":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.BKA_JOIN);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "nested_loop":
            if (reader.Read() && reader.TokenType == JsonToken.StartArray)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.NESTED_LOOP_JOIN);
              // The node is opened by an array, so it closes on EndArray. Each element object
              // brings its own false entry; this true entry then attaches the join node when the
              // array ends.
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "recursive_union":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.APPEND);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "union_result":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.APPEND);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "temporary_table":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.TEMPTABLE_AGGREGATE);
              nodes.Peek().zk5i("using_temporary_table", true);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "window_functions_computation":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.WINDOW);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "duplicate_removal":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.WEEDOUT);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "subquery_cache":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
              nodeScopes.Push(false);
            else
              reader.Skip();
            break;
          // Pushes no node: the nested query_block takes the type and attaches itself to the
          // current node.
          case "materialized":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              subqueryTypes.Push(SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY);
              nodeScopes.Push(false);
            }
            else
              reader.Skip();
            break;
          case "materialization":
            if (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
              nodes.Push(new wk5w());
              nodes.Peek().zk5i("NodeType", PlanOperations.MATERIALIZE);
              nodeScopes.Push(true);
            }
            else
              reader.Skip();
            break;
          case "subqueries":
            if (reader.Read() && reader.TokenType == JsonToken.StartArray)
            {
              // One false entry, taken by the array's close; each element object brings its own
              // false entry. Each element's own nodes attach through their own true scopes.
              nodeScopes.Push(false);
            }
            else
              reader.Skip();
            break;
          case "query_specifications":
            if (reader.Read() && reader.TokenType == JsonToken.StartArray)
            {
              nodeScopes.Push(false);
            }
            else
              reader.Skip();
            break;
          // Skip on a property name passes its whole value, so unrecognised containers and any
          // names inside them never touch the stacks.
          default:
            reader.Skip();
            break;
        }
      }
      else if (reader.TokenType == JsonToken.StartObject)
      {
        // An object that is an array element gets a false entry, so its closing brace only
        // balances the stack.
        string path = reader.Path;
        // An element path such as query_block.nested_loop[1] ends in a digit and ']'; an object
        // under a property name ends in that name.
        if (path.Length > 1 && path.EndsWith("]") && char.IsDigit(path[path.Length - 2]))
          nodeScopes.Push(false);
      }
      else if (reader.TokenType == JsonToken.EndObject)
      {
        // Count > 1 keeps the root in place, and a close with an empty nodeScopes is ignored.
        if (nodeScopes.Count > 0)
        {
          if (nodes.Count > 1 && nodeScopes.Peek())
          {
            var node = nodes.Pop();
            nodes.Peek().ak5E(node);
          }
          nodeScopes.Pop();
        }
      }
      else if (reader.TokenType == JsonToken.EndArray)
      {
        // Trace for nested_loop:[{table:{}}]: the join pushes true, the element false and the
        // table true; the table's close hands it to the join, the element's close pops false, and
        // EndArray hands the join to the node beneath.
        if (nodeScopes.Count > 0)
        {
          if (nodes.Count > 1 && nodeScopes.Peek())
          {
            var node = nodes.Pop();
            nodes.Peek().ak5E(node);
          }
          nodeScopes.Pop();
        }

        // Any array close drops one pending type, so a type that no query_block took is discarded.
        if (subqueryTypes.Count > 0)
          subqueryTypes.Pop();
      }
    }
  }

  /// <summary>
  /// Owns the reading loop and the nodes stack; subclasses build nodes through ProcessToken and the
  /// base picks the root.
  /// </summary>
  abstract class JsonPlanParserBase
  {
    protected ErrorReportBuilder errorReport;
    protected readonly Stack<wk5w> nodes = new Stack<wk5w>();

    protected abstract void ProcessToken(JsonTextReader reader);

    /// <summary>
    /// json must not be null, since StringReader throws outside the try blocks; empty text returns
    /// null without Build.
    /// </summary>
    protected wk5w ParsePlan(string json, string format)
    {
      using (var reader = new StringReader(json))
      using (var jsonReader = new JsonTextReader(reader))
      {
        errorReport = new ErrorReportBuilder(jsonReader);
        try
        {
          while (jsonReader.Read())
          {
            // An error thrown by ProcessToken is recorded and reading goes on, but a
            // JsonReaderException, from Read or from ProcessToken's own reads, reaches the outer
            // catch and ends the loop.
            try
            {
              ProcessToken(jsonReader);
            }
            catch (Exception ex) when (!(ex is JsonReaderException))
            {
              errorReport.Add(ex);
            }
          }
        }
        catch (Exception ex)
        {
          errorReport.Add(ex);
        }
        finally
        {
          if (errorReport.HasErrors)
            errorReport.Build(json);
        }

        // A Stack enumerates top to bottom, so LastOrDefault yields the first node pushed, which
        // no close pops.
        var root = nodes.LastOrDefault();

        if (root == null)
        {
          // When non-empty text builds no node, Build is also called, even with no error recorded.
          if (json.Length > 0)
            errorReport.Build(json);
        }
        else
        {
          root.Format = format;
          root.Gkto = json;
        }

        return root;
      }
    }

    /// <summary>
    /// Expects the reader on a StartArray and stops at the first EndArray; only String tokens are
    /// kept, so numbers and nulls drop out and an empty array gives an empty list.
    /// </summary>
    protected static List<string> ReadStringArray(JsonReader reader)
    {
      List<string> values = new List<string>();
      while (reader.Read())
      {
        if (reader.TokenType == JsonToken.EndArray)
          break;
        if (reader.TokenType == JsonToken.String)
          values.Add(reader.Value?.ToString());
      }
      return values;
    }
  }
}
