using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.QueryProfiler.Diagram;

namespace Devart.SytaTor.QueryProfiler.MySql.Internal
{
  /// <summary>
  /// A node of a MySQL or MariaDB JSON plan, as the plan parsers build it and the profiler keeps it
  /// as a result's QueryPlan element: its properties by name (the parser's JSON keys, NodeType a
  /// <see cref="PlanOperations"/>), its children, and on the root the plan's format and text.
  /// </summary>
  internal class PlanNode : IPlanViewModel
  {
    private readonly PropertyBag properties = new PropertyBag();
    private readonly List<PlanNode> children = new List<PlanNode>();

    public PlanOperations NodeType => HasProperty("NodeType") ? GetProperty<PlanOperations>("NodeType") : PlanOperations.Unknown;

    public IList<PlanNode> Children => children;

    public PlanNode Parent { get; private set; }

    /// <summary>The statement's text as the server gives it back (on the root).</summary>
    public string QueryText { get; set; }

    /// <summary>The plan's JSON format: "V1", "V2" or "MariaDb" (on the root).</summary>
    public string Format { get; set; }

    /// <summary>The plan's JSON as the server gave it (on the root).</summary>
    public string PlanText { get; set; }

    /// <summary>The node's cost as a share of the root's, in percent.</summary>
    public double PercentCost
    {
      get
      {
        PlanNode root = this;
        while (root.Parent != null)
          root = root.Parent;
        double total = root.TotalCost;
        return total <= 0 ? 0 : GetProperty<double>("cost") / total * 100;
      }
    }

    /// <summary>The plan's cost below and with this node: its own cost where the server gave one, else the sum of its children's.</summary>
    public double TotalCost => HasProperty("cost") ? GetProperty<double>("cost") : children.Sum(child => child.TotalCost);

    /// <summary>True where the server gave the node no cost of its own, so that its total cost is summed from the nodes below.</summary>
    public bool IsTotalCostInexact() => !HasProperty("cost") && children.Count > 0;

    /// <summary>True for the node of a whole statement (SELECT, INSERT, UPDATE, DELETE, REPLACE), whose costs the diagram shows as the plan's total.</summary>
    public bool IsStatement => NodeType >= PlanOperations.SelectStatement && NodeType <= PlanOperations.ReplaceStatement;

    public void SetProperty(string name, object value) => properties.Set(name, value);

    public T GetProperty<T>(string propertyName)
    {
      if (propertyName == "ObjectInfoColumn" && !properties.Contains(propertyName))
        return (T)(object)GetObjectInfo();
      if (propertyName == PlanViewModelPropertyNames.NodeTypeDisplayName)
        return (T)(object)NodeTypeDisplayName;
      if (propertyName == PlanViewModelPropertyNames.TotalCost || propertyName == PlanViewModelPropertyNames.PercentCost)
        return (T)(object)(propertyName == PlanViewModelPropertyNames.TotalCost ? TotalCost : PercentCost);
      return properties.Get<T>(propertyName);
    }

    public bool HasProperty(string key) => properties.Contains(key);

    public IEnumerable<string> GetPropertyNames() => properties.GetNames();

    public void AddChild(PlanNode child)
    {
      child.Parent = this;
      children.Add(child);
    }

    public IEnumerable<IPlanViewModel> GetChildNodes() => children;

    public int GetImageIndex() => PlanNodeImages.Of(this);

    /// <summary>True where the node or one below it warns: a message, a file sort or a temporary table.</summary>
    public bool HasWarnings()
    {
      return HasProperty("message") || GetProperty<bool>("using_filesort") || GetProperty<bool>("using_temporary_table")
        || children.Any(child => child.HasWarnings());
    }

    /// <summary>True where the server gave the node a cost of any kind.</summary>
    public bool HasCost() => new[] { "total_cost", "cost", "sort_cost", "read_cost", "prefix_cost", "eval_cost" }.Any(HasProperty);

    /// <summary>True where the node has rows, actual (ANALYZE) or estimated.</summary>
    public bool HasActualRows() => HasProperty("actual_rows") || HasProperty("estimated_rows");

    /// <summary>The node's rows: the actual ones where ANALYZE gave them, else the estimated ones.</summary>
    public double GetActualRows() => GetProperty<double>(HasProperty("actual_rows") ? "actual_rows" : "estimated_rows");

    /// <summary>
    /// How a table is read, as the diagram writes it below an operation: by the join type of a table
    /// scan, else a group or sort through a temporary table; null for other nodes.
    /// </summary>
    public string GetAccessTypeDisplayName()
    {
      string joinType = GetProperty<string>("join_type");
      if (joinType == null)
        return (NodeType == PlanOperations.GROUP || NodeType == PlanOperations.SORT) && GetProperty<bool>("using_temporary_table") ? "Temporary Table" : null;
      if (NodeType == PlanOperations.TABLE_SCAN)
      {
        switch (joinType)
        {
          case "ref": case "ref_or_null": return "Non-Unique";
          case "eq_ref": case "const": return "Unique";
          case "range": return "Range";
          case "fulltext": return "FULLTEXT";
          case "ALL": case "index": return "Full";
          case "UNKNOWN": return "Dead Path";
        }
      }
      return joinType == "index_merge" ? string.Empty : joinType == "system" ? "Exactly One Row" : joinType;
    }

    private static readonly Dictionary<string, string> DisplayNames = new Dictionary<string, string>
    {
      { "SQ_MATERIALIZED_FROM_SUBQUERY", "Derived Table" }, { "SQ_SELECT_LIST", "Materialize" }, { "index_merge", "Index Merge" },
      { "const", "Single Row Lookup" }, { "ref", "Multiple Rows Lookup" }, { "ref_or_null", "Index Lookup" }, { "eq_ref", "Row Lookup" },
      { "range", "Index Scan" }, { "index", "Index Scan" }, { "fulltext", "Index Search" }, { "BNL", "Block Nested-Loop" }, { "BNLH", "Block Nested-Loop" },
      { "BKA", "Batched Key Access" }, { "BKAH", "Batched Key Access" }, { "REF", "Index Lookup" }, { "REF_OR_NULL", "Index Lookup" },
      { "EQ_REF", "Row Lookup" }, { "PUSHED_JOIN_REF", "Row Lookup" }, { "FULL_TEXT_SEARCH", "Fulltext Search" }, { "MRR", "Multi-Range Read" },
      { "ROWID_INTERSECTION", "Index Merge (Intersection)" }, { "ROWID_UNION", "Index Merge (Union)" }, { "FAKE_SINGLE_ROW", "Single Row" },
      { "ZERO_ROWS_AGGREGATED", "Zero Rows (Aggregated)" }, { "UNQUALIFIED_COUNT", "Count" }, { "CONST_TABLE", "Constant Table" }, { "NESTED_LOOP_JOIN", "Nested Loop" },
      { "NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL", "Nested Loop" }, { "TEMPTABLE_AGGREGATE", "Aggregate" },
      { "MATERIALIZE_INFORMATION_SCHEMA_TABLE", "Materialize (information_schema)" }, { "WEEDOUT", "Distinct" }
    };

    /// <summary>
    /// The node's name as the diagram's box and its hint title show it (the other version's names): a query block by its
    /// subquery type, a table scan and a block join by their join type, a group or sort through a file sort as such, a
    /// statement by its keyword; any other by the words of its kind ("Index Range Scan").
    /// </summary>
    public string NodeTypeDisplayName
    {
      get
      {
        string name, joinType = GetProperty<string>("join_type");
        switch (NodeType)
        {
          case PlanOperations.QueryBlock:
            return !HasProperty("subquery_type") ? "Query Block" : DisplayNames.TryGetValue(properties.Get<object>("subquery_type").ToString(), out name) ? name : Words(properties.Get<object>("subquery_type").ToString().Substring(3));
          case PlanOperations.TABLE_SCAN:
            return joinType != null && DisplayNames.TryGetValue(joinType, out name) ? name : "Table Scan";
          case PlanOperations.BKA_JOIN:
            return joinType == null ? "Batched Key Access" : DisplayNames.TryGetValue(joinType, out name) ? name : "Block Nested-Loop";
          case PlanOperations.GROUP:
          case PlanOperations.SORT:
            return (GetProperty<bool>("using_filesort") ? "File " : string.Empty) + Words(NodeType.ToString());
        }
        if (NodeType >= PlanOperations.SelectStatement && NodeType <= PlanOperations.ReplaceStatement)
          return NodeType.ToString().Replace("Statement", string.Empty).ToUpperInvariant();
        return DisplayNames.TryGetValue(NodeType.ToString(), out name) ? name : Words(NodeType.ToString());
      }
    }

    /// <summary>An upper case name in words: "INDEX_RANGE_SCAN" is "Index Range Scan".</summary>
    private static string Words(string name)
    {
      return string.Join(" ", name.Split('_').Select(w => w.Length == 0 ? w : w.Substring(0, 1) + w.Substring(1).ToLowerInvariant()));
    }

    /// <summary>The table a node reads, with its alias where that differs.</summary>
    private string GetObjectInfo()
    {
      string table = properties.Get<string>("table_name"), alias = properties.Get<string>("alias");
      return !string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(alias) && table != alias ? table + " " + alias : table ?? alias;
    }

    /// <summary>The nodes of the tree below and with this one, parents first.</summary>
    public IEnumerable<PlanNode> Descendants() => new[] { this }.Concat(children.SelectMany(child => child.Descendants()));

    public override string ToString() => NodeType.ToString();
  }
}
