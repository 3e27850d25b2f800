using System.Collections.Generic;
using Newtonsoft.Json;

namespace Devart.SytaTor.QueryProfiler.MySql.Internal
{
  /// <summary>
  /// Reads the nested JSON plan of MariaDB (EXPLAIN/ANALYZE FORMAT=JSON) and of MySQL's first JSON
  /// format: the root is the statement, each query block, table access, sort, temporary table, join
  /// and materialization a node under the node it stands in; the wrapping objects (buffers,
  /// subquery lists) are not. Access types and the ANALYZE figures are put under the names the
  /// second format's parser uses (NodeType, index_name, estimated_rows, actual_rows, cost).
  /// </summary>
  internal sealed class MariaDbJsonPlanParser : JsonPlanParserBase
  {
    private readonly string format;
    private readonly Stack<bool> scopes = new Stack<bool>();
    private PlanNode pending;

    public MariaDbJsonPlanParser() : this("MariaDb") { }

    public MariaDbJsonPlanParser(string format) { this.format = format; }

    public PlanNode Parse(string json)
    {
      scopes.Clear();
      pending = null;
      return ParsePlan(json, format);
    }

    private static readonly Dictionary<string, PlanOperations> NodeKeys = new Dictionary<string, PlanOperations>
    {
      { "query_block", PlanOperations.QueryBlock }, { "table", PlanOperations.TABLE_SCAN },
      { "filesort", PlanOperations.SORT }, { "temporary_table", PlanOperations.TEMPTABLE_AGGREGATE },
      { "nested_loop", PlanOperations.NESTED_LOOP_JOIN }, { "block-nl-join", PlanOperations.BKA_JOIN },
      { "materialization", PlanOperations.MATERIALIZE }, { "union_result", PlanOperations.APPEND },
      { "recursive_union", PlanOperations.APPEND }, { "window_functions_computation", PlanOperations.WINDOW },
      { "duplicate_removal", PlanOperations.WEEDOUT }, { "rowid_filter", PlanOperations.FILTER },
      { "range-checked-for-each-record", PlanOperations.DYNAMIC_INDEX_RANGE_SCAN },
    };

    private static readonly Dictionary<string, string> NumberKeys = new Dictionary<string, string>
    {
      { "rows", "estimated_rows" }, { "r_rows", "actual_rows" }, { "r_output_rows", "actual_rows" },
      { "r_total_time_ms", "actual_total_time" }, { "r_table_time_ms", "actual_total_time" },
      { "cost", "cost" }, { "query_cost", "cost" }, { "filtered", "filtered" }, { "r_filtered", "r_filtered" },
      { "r_loops", "actual_loops" },
    };

    private static readonly Dictionary<string, string> TextKeys = new Dictionary<string, string>
    {
      { "table_name", "table_name" }, { "key", "index_name" }, { "attached_condition", "lookup_condition" },
      { "message", "message" }, { "select_id", "select_id" }, { "sort_key", "operation" }, { "r_strategy", "operation" },
      { "join_type", "join_type" }, { "key_length", "key_length" },
    };

    protected override void ReadNode(JsonTextReader reader)
    {
      if (nodeStack.Count == 0)
      {
        var statement = new PlanNode();
        statement.SetProperty("NodeType", PlanOperations.SelectStatement);
        nodeStack.Push(statement);
      }
      switch (reader.TokenType)
      {
        case JsonToken.StartObject:
        case JsonToken.StartArray:
          scopes.Push(pending != null);
          if (pending != null)
            nodeStack.Push(pending);
          pending = null;
          break;
        case JsonToken.EndObject:
        case JsonToken.EndArray:
          if (scopes.Count > 0 && scopes.Pop() && nodeStack.Count > 1)
          {
            PlanNode node = nodeStack.Pop();
            nodeStack.Peek().AddChild(node);
          }
          break;
        case JsonToken.PropertyName:
          ReadProperty((string)reader.Value, reader);
          break;
      }
    }

    private void ReadProperty(string name, JsonTextReader reader)
    {
      PlanNode node = nodeStack.Peek();
      PlanOperations type;
      if (NodeKeys.TryGetValue(name, out type))
      {
        pending = new PlanNode();
        pending.SetProperty("NodeType", type);
        if (type == PlanOperations.SORT)
          pending.SetProperty("using_filesort", true);
        if (type == PlanOperations.TEMPTABLE_AGGREGATE)
          pending.SetProperty("using_temporary_table", true);
      }
      else if (name == "query_optimization" || name == "r_engine_stats")
        reader.Skip();
      else if (name == "access_type")
      {
        string access = reader.ReadAsString();
        node.SetProperty("join_type", access);
        node.SetProperty("NodeType", ParseAccessType(access));
      }
      else if (name == "update" || name == "delete")
      {
        reader.Skip();
        nodeStack.ToArray()[nodeStack.Count - 1].SetProperty("NodeType", name == "update" ? PlanOperations.UpdateStatement : PlanOperations.DeleteStatement);
      }
      else if (NumberKeys.ContainsKey(name))
        node.SetProperty(NumberKeys[name], reader.ReadAsDouble());
      else if (TextKeys.ContainsKey(name))
        node.SetProperty(TextKeys[name], ReadText(reader));
      else if (name == "used_key_parts" || name == "ref" || name == "possible_keys")
      {
        if (reader.Read() && reader.TokenType == JsonToken.StartArray)
          node.SetProperty(name == "used_key_parts" ? "key_columns" : name, ReadStringArray(reader));
        else
          reader.Skip();
      }
      else if (!(reader.Read() && (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)))
        return;
      else
        ReadNode(reader);
    }

    private static string ReadText(JsonTextReader reader)
    {
      reader.Read();
      if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
      {
        reader.Skip();
        return null;
      }
      return reader.Value == null ? null : System.Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static PlanOperations ParseAccessType(string access)
    {
      switch (access)
      {
        case "ALL": return PlanOperations.TABLE_SCAN;
        case "index": return PlanOperations.INDEX_SCAN;
        case "range": return PlanOperations.INDEX_RANGE_SCAN;
        case "ref": case "unique_subquery": case "index_subquery": return PlanOperations.REF;
        case "eq_ref": return PlanOperations.EQ_REF;
        case "ref_or_null": return PlanOperations.REF_OR_NULL;
        case "const": case "system": return PlanOperations.CONST_TABLE;
        case "index_merge": return PlanOperations.INDEX_MERGE;
        case "fulltext": return PlanOperations.FULL_TEXT_SEARCH;
        default:
          PlanTelemetry.AddOperationUnknown(access);
          return PlanOperations.Unknown;
      }
    }
  }
}
