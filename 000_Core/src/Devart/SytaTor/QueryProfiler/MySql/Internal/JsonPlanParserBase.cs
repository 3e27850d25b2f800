using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Devart.SytaTor.QueryProfiler.MySql.Internal
{
  /// <summary>
  /// The JSON plan parsers' base: reads a plan token by token and hands each token to the parser's
  /// <see cref="ReadNode"/>, which pushes a node for an object it opens and, on its close, pops it
  /// into the node below. The bottom of the stack (the statement) is the plan's root.
  /// </summary>
  internal abstract class JsonPlanParserBase
  {
    protected readonly Stack<PlanNode> nodeStack = new Stack<PlanNode>();

    protected abstract void ReadNode(JsonTextReader reader);

    /// <summary>The root with its format and JSON set; null for an empty text or no node.</summary>
    protected PlanNode ParsePlan(string json, string format)
    {
      nodeStack.Clear();
      if (string.IsNullOrEmpty(json))
        return null;
      using (var reader = new JsonTextReader(new StringReader(json)))
      {
        while (reader.Read())
          ReadNode(reader);
      }
      PlanNode root = nodeStack.LastOrDefault();
      if (root != null)
      {
        root.Format = format;
        root.PlanText = json;
      }
      return root;
    }

    /// <summary>With the reader on StartArray: the array's strings, up to its EndArray.</summary>
    protected static List<string> ReadStringArray(JsonReader reader)
    {
      var values = new List<string>();
      while (reader.Read() && reader.TokenType != JsonToken.EndArray)
      {
        if (reader.TokenType == JsonToken.String)
          values.Add(reader.Value.ToString());
      }
      return values;
    }
  }
}
