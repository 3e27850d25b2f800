/*
 * Wraps one node of a query execution plan as a view-model that a DevExpress virtual TreeList can
 * draw directly. Raw plan values are kept by name in a property store. GetProperty layers computed
 * names such as NodeType, ActualRows, TotalCost and PercentCost on top of that store. Nodes form a
 * tree only through AddChild, which sets both the parent link and the child list, so the cost and
 * warning properties can walk up to the root or down through the subtree. Display names, access
 * labels and image indices are chosen by switching on NodeType and then refining by the stored
 * join_type or subquery_type strings.
 */
namespace Tk1e;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.MySql;
using Devart.Shell;
using DevExpress.XtraTreeList;
using PlanOp = Devart.SytaTor.QueryProfiler.MySql.PlanOperations;

/// <summary>
/// Each instance is one plan node; nodes never passed to AddChild keep a null parent and act as
/// roots, so PercentCost returns 0 for them.
/// </summary>
internal sealed class PlanNodeViewModel : TreeList.IVirtualTreeListData, IPlanViewModel {
    /// <summary>
    /// Holds every raw value given to SetProperty; GetProperty also writes a computed
    /// ObjectInfoColumn here, so later reads come straight from the store.
    /// </summary>
    private readonly Uk5G properties = new Uk5G();
    /// <summary>
    /// Stays null until the first AddChild, which is why every reader checks for null or uses a
    /// Count pattern.
    /// </summary>
    private List<PlanNodeViewModel> children;
    private PlanNodeViewModel parent;
    private string planText;
    private string format;
    private string analyzeOutput;


    /// <summary>
    /// Goes through the computed ActualRows name in GetProperty, which reads actual_rows and falls
    /// back to estimated_rows.
    /// </summary>
    public double GetActualRows() => this.GetProperty<double>("ActualRows");
    /// <summary>
    /// Checks the raw names because HasProperty("ActualRows") is always true and would say nothing
    /// about real data.
    /// </summary>
    public bool HasActualRows() => this.HasProperty("actual_rows") || this.HasProperty("estimated_rows");

    /// <summary>
    /// With analyze output present, the value is summed over this node and all descendants; for
    /// example, 1.5 here plus children at 2.0 and 0.5 gives 4.0. Without it, only this node's own
    /// value is read.
    /// </summary>
    public double GetActualTotalTime() => HasAnalyzeOutput ? this.SumPropertyOverSubtree("actual_total_time") : this.GetProperty<double>("actual_total_time");

    [Browsable(false)]
    public bool HasAnalyzeOutput => !string.IsNullOrEmpty(AnalyzeOutput);

    /// <summary>
    /// A missing flag reads as default(bool), false, so only a message entry or a flag set to true
    /// raises a warning.
    /// </summary>
    public bool HasWarnings => this.HasProperty("message") || this.GetProperty<bool>("using_filesort") || this.GetProperty<bool>("using_temporary_table");

    /// <summary>
    /// Recursion stops at the first node in the subtree that has warnings, because of the
    /// short-circuiting || and Any.
    /// </summary>
    public bool HasWarningsInSubtree() => this.HasWarnings || (this.HasChildren() && children.Any(child => child.HasWarningsInSubtree()));

    /// <summary>
    /// Reads the stored NodeType value; the computed branch in GetProperty sends this name to the
    /// same store key.
    /// </summary>
    public PlanOperations NodeType => this.GetProperty<PlanOperations>("NodeType");

    /// <summary>
    /// QueryBlock, TABLE_SCAN and BKA_JOIN are refined by subquery_type or join_type. Every node
    /// type without an arm falls back to the enum member's name via ToString.
    /// </summary>
    public string NodeTypeDisplayName {
        get {
            return this.NodeType switch
            {
                PlanOp.QueryBlock => this.HasProperty("subquery_type") ? this.GetProperty<SubqueryTypes>("subquery_type") switch
                {
                    SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY => "Derived Table",
                    SubqueryTypes.SQ_GROUP_BY                   => "Group By",
                    SubqueryTypes.SQ_ORDER_BY                   => "Order By",
                    SubqueryTypes.SQ_INSERT_UPDATE              => "Insert Update",
                    SubqueryTypes.SQ_UPDATE_VALUE               => "Update Value",
                    SubqueryTypes.SQ_SELECT_LIST                => "Materialize",
                    SubqueryTypes.SQ_HAVING                     => "Having",
                    SubqueryTypes.SQ_INSERT_VALUES              => "Insert Values",
                    SubqueryTypes.SQ_OPTIMIZED_AWAY             => "Optimized Away",
                    _                                           => this.GetProperty<SubqueryTypes>("subquery_type").ToString()
                } : "Query Block",
                PlanOp.TABLE_SCAN => this.HasProperty("join_type") ? this.GetProperty<string>("join_type") switch
                {
                    "index_merge"             => "Index Merge",
                    "const"                   => "Single Row Lookup",
                    "ref"                     => "Multiple Rows Lookup",
                    "ref_or_null"             => "Index Lookup",
                    "eq_ref"                  => "Row Lookup",
                    "range" or "index"        => "Index Scan",
                    "fulltext"                => "Index Search",
                    "ALL" or "system" or null => "Table Scan",
                    _                         => "Table Scan"
                } : "Table Scan",
                PlanOp.SAMPLE_SCAN                                 => "Sample Scan",
                PlanOp.INDEX_SCAN                                  => "Index Scan",
                PlanOp.INDEX_DISTANCE_SCAN                         => "Index Distance Scan",
                PlanOp.REF                                         => "Index Lookup",
                PlanOp.REF_OR_NULL                                 => "Index Lookup",
                PlanOp.EQ_REF                                      => "Row Lookup",
                PlanOp.PUSHED_JOIN_REF                             => "Row Lookup",
                PlanOp.FULL_TEXT_SEARCH                            => "Fulltext Search",
                PlanOp.CONST_TABLE                                 => "Constant Table",
                PlanOp.MRR                                         => "Multi-Range Read",
                PlanOp.FOLLOW_TAIL                                 => "Follow Tail",
                PlanOp.INDEX_RANGE_SCAN                            => "Index Range Scan",
                PlanOp.INDEX_MERGE                                 => "Index Merge",
                PlanOp.ROWID_INTERSECTION                          => "Index Merge (Intersection)",
                PlanOp.ROWID_UNION                                 => "Index Merge (Union)",
                PlanOp.INDEX_SKIP_SCAN                             => "Index Skip Scan",
                PlanOp.GROUP_INDEX_SKIP_SCAN                       => "Group Index Skip Scan",
                PlanOp.DYNAMIC_INDEX_RANGE_SCAN                    => "Dynamic Index Range Scan",
                PlanOp.TABLE_VALUE_CONSTRUCTOR                     => "Table Value Constructor",
                PlanOp.FAKE_SINGLE_ROW                             => "Single Row",
                PlanOp.ZERO_ROWS                                   => "Zero Rows",
                PlanOp.ZERO_ROWS_AGGREGATED                        => "Zero Rows (Aggregated)",
                PlanOp.MATERIALIZED_TABLE_FUNCTION                 => "Materialized Table Function",
                PlanOp.UNQUALIFIED_COUNT                           => "Count",
                PlanOp.NESTED_LOOP_JOIN or PlanOp.NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL => "Nested Loop",
                PlanOp.BKA_JOIN => this.HasProperty("join_type") ? this.GetProperty<string>("join_type") switch
                {
                    "BNL"  => "Block Nested-Loop",
                    "BNLH" => "Block Nested-Loop",
                    "BKA"  => "Batched Key Access",
                    "BKAH" => "Batched Key Access",
                    _      => "Block Nested-Loop"
                } : "Batched Key Access",
                PlanOp.HASH_JOIN                 => "Hash Join",
                PlanOp.FILTER                    => "Filter",
                PlanOp.GROUP                     => this.GetProperty<bool>("using_filesort") ? "File Group" : "Group",
                PlanOp.SORT                      => this.GetProperty<bool>("using_filesort") ? "File Sort" : "Sort",
                PlanOp.AGGREGATE                 => "Aggregate",
                PlanOp.TEMPTABLE_AGGREGATE       => "Aggregate",
                PlanOp.LIMIT_OFFSET              => "Limit Offset",
                PlanOp.STREAM                    => "Stream",
                PlanOp.MATERIALIZE               => "Materialize",
                PlanOp.MATERIALIZE_INFORMATION_SCHEMA_TABLE => "Materialize (information_schema)",
                PlanOp.APPEND             => "Append",
                PlanOp.WINDOW             => "Window",
                PlanOp.WEEDOUT            => "Distinct",
                PlanOp.REMOVE_DUPLICATES  => "Remove Duplicates",
                PlanOp.REMOVE_DUPLICATES_ON_INDEX => "Remove Duplicates On Index",
                PlanOp.ALTERNATIVE        => "Alternative",
                PlanOp.CACHE_INVALIDATOR  => "Cache Invalidator",
                PlanOp.DELETE_ROWS        => "Delete Rows",
                PlanOp.UPDATE_ROWS        => "Update Rows",
                PlanOp.INSERT_VALUES      => "Insert Values",
                PlanOp.REPLACE_VALUES     => "Replace Values",
                PlanOp.SelectStatement    => "SELECT",
                PlanOp.DeleteStatement    => "DELETE",
                PlanOp.InsertStatement    => "INSERT",
                PlanOp.ReplaceStatement   => "REPLACE",
                PlanOp.UpdateStatement    => "UPDATE",
                _                       => this.NodeType.ToString()
            };
        }
    }

    /// <summary>
    /// Most labels apply only to TABLE_SCAN nodes; on other node types those strings fall through
    /// and return the raw join_type. index_merge becomes empty and system becomes "Exactly One Row"
    /// for any node type. With no join_type stored, GetProperty yields null and so does this
    /// method.
    /// </summary>
    public string GetJoinTypeDisplayName() => this.GetProperty<string>("join_type") switch
    {
        ("ref" or "ref_or_null") when this.NodeType == PlanOp.TABLE_SCAN  => "Non-Unique",
        ("eq_ref" or "const")    when this.NodeType == PlanOp.TABLE_SCAN  => "Unique",
        "range"                  when this.NodeType == PlanOp.TABLE_SCAN  => "Range",
        "fulltext"               when this.NodeType == PlanOp.TABLE_SCAN  => "FULLTEXT",
        ("ALL" or "index")       when this.NodeType == PlanOp.TABLE_SCAN  => "Full",
        "UNKNOWN"                when this.NodeType == PlanOp.TABLE_SCAN  => "Dead Path",
        "index_merge"                                                   => string.Empty,
        "system"                                                        => "Exactly One Row",
        _ => this.GetProperty<string>("join_type")
    };

    /// <summary>
    /// A stored join_type takes priority. Without one, only GROUP or SORT nodes that use a
    /// temporary table get a label, and every other case returns null.
    /// </summary>
    public string GetAccessTypeDisplayName() => this.HasProperty("join_type") ? this.GetJoinTypeDisplayName() : this.NodeType switch
    {
        PlanOp.GROUP when this.GetProperty<bool>("using_temporary_table") => "Temporary Table",
        PlanOp.SORT  when this.GetProperty<bool>("using_temporary_table") => "Temporary Table",
        _ => null
    };

    /// <summary>
    /// The share of this node's own cost in the whole plan's total cost, rounded to two decimals;
    /// for example, own cost 25 under a root total of 200 gives 12.5.
    /// </summary>
    public double PercentCost {
        get {
            // Roots and nodes without any cost property report 0 instead of dividing.
            if (this.parent == null || !HasCost())
                return 0;

            PlanNodeViewModel root = this.parent;

            // Climbs the parent links so the divisor is always the top node's total, whatever this
            // node's depth.
            while (root.parent != null)
                root = root.parent;

            // A root total of 0 makes this double division yield infinity or NaN, and Math.Round
            // passes that through unchanged.
            return Math.Round(GetOwnCost() * 100 / root.CalculateTotalCost(), 2);
        }
    }

    [Browsable(false)]
    public string PlanText {
        get => planText;
        set => planText = value;
    }

    [Browsable(false)]
    // ReSharper disable once ConvertToAutoProperty
    public string Format {
        get => format;
        set => format = value;
    }

    /// <summary>
    /// A non-empty value switches GetActualTotalTime from this node's own value to a sum over the
    /// subtree.
    /// </summary>
    [Browsable(false)]
    // ReSharper disable once ConvertToAutoProperty
    public string AnalyzeOutput {
        get => analyzeOutput;
        set => analyzeOutput = value;
    }

    /// <summary>
    /// Recomputed on every read, which walks the subtree unless total_cost is stored.
    /// </summary>
    public double TotalCost => this.CalculateTotalCost();

    /// <summary>
    /// True if any of the six names that GetOwnCost and CalculateTotalCost read is stored.
    /// </summary>
    public bool HasCost() => this.HasProperty("total_cost") || this.HasProperty("cost") || this.HasProperty("sort_cost") || this.HasProperty("read_cost") || this.HasProperty("prefix_cost") || this.HasProperty("eval_cost");
    public bool HasChildren() => this.children is { Count: > 0 };

    /// <summary>
    /// Leaves give an empty sequence rather than null, so callers can enumerate without checks.
    /// </summary>
    public IEnumerable<IPlanViewModel> GetChildNodes() => this.children?.Cast<IPlanViewModel>() ?? Enumerable.Empty<IPlanViewModel>();

    /// <summary>
    /// Reassigns the child's parent without removing it from an earlier parent's list, and adding
    /// the same child twice lists it twice.
    /// </summary>
    public void AddChild(PlanNodeViewModel child) {
        child.parent = this;

        if (this.children == null) {
            this.children = new List<PlanNodeViewModel>();
        }

        this.children.Add(child);
    }

    /// <summary>
    /// Picks an icon index by NodeType. Guarded arms for TABLE_SCAN and QueryBlock must come before
    /// their unguarded arms, or the join_type and subquery_type refinements would never be reached.
    /// Types without an arm, such as REPLACE_VALUES, get 2109.
    /// </summary>
    public int GetImageIndex() => this.NodeType switch
    {
        PlanOp.TABLE_SCAN when this.HasProperty("join_type") => this.GetProperty<string>("join_type") switch
        {
            "ALL" or "system" => 4553,
            "ref"             => 4567,
            "index"           => 4521,
            "eq_ref"          => 4541,
            "const"           => 4514,
            "UNKNOWN"         => 4584,
            _                 => 4521
        },
        PlanOp.TABLE_SCAN                                 => 4553,
        PlanOp.SAMPLE_SCAN                                => 4553,
        (PlanOp.INDEX_SCAN or PlanOp.INDEX_DISTANCE_SCAN)   => 4521,
        (PlanOp.REF or PlanOp.REF_OR_NULL)                 => 4567,
        (PlanOp.EQ_REF or PlanOp.PUSHED_JOIN_REF)          => 4541,
        PlanOp.FULL_TEXT_SEARCH                           => 4521,
        PlanOp.CONST_TABLE                                => 4514,
        PlanOp.MRR                                        => 4522,
        PlanOp.FOLLOW_TAIL                                => 2109,
        PlanOp.INDEX_RANGE_SCAN                           => 4521,
        PlanOp.INDEX_MERGE                                => 4508,
        PlanOp.ROWID_INTERSECTION                         => 4508,
        PlanOp.ROWID_UNION                                => 4513,
        PlanOp.INDEX_SKIP_SCAN                            => 2109,
        PlanOp.GROUP_INDEX_SKIP_SCAN                      => 2109,
        PlanOp.DYNAMIC_INDEX_RANGE_SCAN                   => 4521,
        PlanOp.TABLE_VALUE_CONSTRUCTOR                    => 4570,
        PlanOp.FAKE_SINGLE_ROW                            => 4570,
        PlanOp.ZERO_ROWS                                  => 4542,
        PlanOp.ZERO_ROWS_AGGREGATED                       => 4542,
        PlanOp.MATERIALIZED_TABLE_FUNCTION                => 4583,
        PlanOp.UNQUALIFIED_COUNT                          => 4542,
        PlanOp.NESTED_LOOP_JOIN                           => 4529,
        PlanOp.NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL=> 4529,
        PlanOp.BKA_JOIN => this.HasProperty("join_type") ? this.GetProperty<string>("join_type") switch
        {
            "BNL"  => 4529,
            "BNLH" => 4518,
            "BKA"  => 4531,
            "BKAH" => 4531,
            _      => 4529
        } : 4531,
        PlanOp.HASH_JOIN                  => 4518,
        PlanOp.FILTER                     => 4516,
        (PlanOp.GROUP or PlanOp.SORT)       => 4546,
        PlanOp.AGGREGATE                  => 4548,
        PlanOp.TEMPTABLE_AGGREGATE        => 4548,
        PlanOp.LIMIT_OFFSET               => 4526,
        PlanOp.STREAM                     => 4548,
        PlanOp.MATERIALIZE                => 4583,
        PlanOp.MATERIALIZE_INFORMATION_SCHEMA_TABLE => 4583,
        PlanOp.APPEND                     => 4513,
        PlanOp.WINDOW                     => 4554,
        PlanOp.WEEDOUT                    => 4550,
        PlanOp.REMOVE_DUPLICATES          => 2109,
        PlanOp.REMOVE_DUPLICATES_ON_INDEX => 2109,
        PlanOp.ALTERNATIVE                => 4562,
        PlanOp.CACHE_INVALIDATOR          => 2109,
        PlanOp.DELETE_ROWS                => 4581,
        PlanOp.UPDATE_ROWS                => 4555,
        PlanOp.INSERT_VALUES              => 4552,
        PlanOp.SelectStatement            => 4563,
        PlanOp.InsertStatement            => 4579,
        PlanOp.UpdateStatement            => 4580,
        PlanOp.DeleteStatement            => 4581,
        PlanOp.ReplaceStatement           => 4580,
        PlanOp.QueryBlock when this.HasProperty("subquery_type") => this.GetProperty<
                SubqueryTypes>("subquery_type") switch
        {
            SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY => 4583,
            SubqueryTypes.SQ_GROUP_BY                   => 4546,
            SubqueryTypes.SQ_ORDER_BY                   => 4546,
            SubqueryTypes.SQ_INSERT_UPDATE              => 4552,
            SubqueryTypes.SQ_UPDATE_VALUE               => 4555,
            SubqueryTypes.SQ_SELECT_LIST                => 4563,
            SubqueryTypes.SQ_HAVING                     => 4516,
            SubqueryTypes.SQ_INSERT_VALUES              => 4552,
            SubqueryTypes.SQ_OPTIMIZED_AWAY             => 4560,
            _                                           => 4570
        },
        PlanOp.QueryBlock => 4570,
        _               => 2109
    };

    /// <summary>
    /// Lookup order matters: a stored value is returned first and so shadows any computed name.
    /// Next, ObjectInfoColumn is built and cached. Then the computed names are resolved, and
    /// anything else yields default(T). The (T)(object) casts throw InvalidCastException when T
    /// does not match, for example GetProperty&lt;string&gt;("TotalCost").
    /// </summary>
    public T GetProperty<T>(string name) {
        if (this.properties.uk5D(name)) {
            return this.properties.Dk5s<T>(name);
        }

        if (name == "ObjectInfoColumn") {
            string objectInfo = this.GetObjectInfo();

            if (objectInfo != null) {
                // Only non-null results are cached, so a node with no table name or alias rebuilds
                // the value on every call.
                this.properties.Gk52(name, objectInfo);
            }

            return (T)(object)objectInfo;
        }

        return name switch
        {
            "ActualRows" => this.properties.uk5D("actual_rows") ? this.properties.Dk5s<T>("actual_rows") : this.properties.Dk5s<T>("estimated_rows"),
            "TotalCost" => (T)(object)this.TotalCost,
            "PercentCost" => (T)(object)this.PercentCost,
            "HasWarnings" => (T)(object)this.HasWarnings,
            "NodeType" => this.properties.Dk5s<T>("NodeType"),
            "NodeTypeDisplayName" => (T)(object)this.NodeTypeDisplayName,
            _ => default(T)
        };
    }

    /// <summary>
    /// Writes straight to the store, so setting a computed name such as "TotalCost" replaces its
    /// computed value in later GetProperty calls.
    /// </summary>
    public void SetProperty(string name, object value) => this.properties.Gk52(name, value);

    /// <summary>
    /// The six computed names report true even when nothing is stored. Callers that need real data
    /// must ask for the raw names.
    /// </summary>
    public bool HasProperty(string name) {
        switch (name) {
            case "NodeType" or "NodeTypeDisplayName" or "TotalCost" or "PercentCost" or "HasWarnings" or "ActualRows":
                return true;
            default:
                return this.properties.uk5D(name);
        }
    }

    public override string ToString() => this.NodeType.ToString();

    /// <summary>
    /// The column's Name is the property key. A List&lt;string&gt; is joined with ", ". Any other
    /// non-null value is cast directly to string, which works only for strings; a boxed double
    /// throws. A null value leaves CellData untouched.
    /// </summary>
    public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info) {
        object v = this.GetProperty<object>(info.Column.Name);

        if (v is List<string> columnList) {
            info.CellData = string.Join(", ", columnList);
        }
        else if (v != null) {
            info.CellData = (string)v;
        }
    }

    /// <summary>
    /// Leaves hand back null rather than an empty list.
    /// </summary>
    public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info) => info.Children = this.children is { Count: > 0 } ? this.children : null;

    /// <summary>
    /// Edits made in the tree are discarded, because nothing is written back.
    /// </summary>
    public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info) {
    }


    /// <summary>
    /// Combines the table name and alias into one label. For example, table "orders" with alias "o"
    /// gives "orders o". An alias equal to the table name gives just "orders". With no table name
    /// the alias alone is returned, which may be null.
    /// </summary>
    private string GetObjectInfo() {
        string tableObjectName = this.GetTableObjectName();
        string alias = this.GetProperty<string>("alias");

        if (!string.IsNullOrEmpty(tableObjectName) && !string.IsNullOrEmpty(alias) && tableObjectName != alias)
            return tableObjectName + " " + alias;

        return tableObjectName ?? alias;
    }

    /// <summary>
    /// Without table_name the result is null. An empty or missing schema gives the bare table name.
    /// Otherwise the name is built by the schema-object name converter resolved from the MySQL
    /// provider's service container, using the one-part-name format.
    /// </summary>
    private string GetTableObjectName() {
        string tableName = this.GetProperty<string>("table_name");

        if (tableName == null)
            return null;

        string schemaName = this.GetProperty<string>("schema_name");

        return string.IsNullOrEmpty(schemaName) ? tableName : ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>().Build(SchemaObjectNameFormat.OnePartName, schemaName, tableName);
    }

    /// <summary>
    /// A stored total_cost wins outright and the children are not visited. Otherwise this node's
    /// own cost is added to each child's total, recursively. For example, cost 10 with one child
    /// carrying total_cost 30 and a leaf child with cost 5 gives 45.
    /// </summary>
    private double CalculateTotalCost() {
        if (this.HasProperty("total_cost")) {
            return this.GetProperty<double>("total_cost");
        }

        double cost = this.GetOwnCost();

        if (this.children != null) {
            foreach (PlanNodeViewModel node in this.children) {
                cost += node.CalculateTotalCost();
            }
        }

        return cost;
    }

    /// <summary>
    /// Only the first present name in this order counts: cost, eval_cost, sort_cost, read_cost,
    /// prefix_cost. For example, eval_cost 2 with read_cost 8 gives 2. A node with none of them
    /// gives 0.
    /// </summary>
    private double GetOwnCost() {
        if (this.HasProperty("cost")) {
            return this.GetProperty<double>("cost");
        }

        if (this.HasProperty("eval_cost")) {
            return this.GetProperty<double>("eval_cost");
        }

        if (this.HasProperty("sort_cost")) {
            return this.GetProperty<double>("sort_cost");
        }

        if (this.HasProperty("read_cost")) {
            return this.GetProperty<double>("read_cost");
        }

        return this.HasProperty("prefix_cost") ? this.GetProperty<double>("prefix_cost") : 0;
    }

    /// <summary>
    /// Depth-first sum through GetProperty, where a node missing the name adds default(double), 0,
    /// unless the store returns something else for it.
    /// </summary>
    private double SumPropertyOverSubtree(string name) {
        double result = this.GetProperty<double>(name);

        if (this.children != null) {
            foreach (PlanNodeViewModel child in this.children) {
                result += child.SumPropertyOverSubtree(name);
            }
        }

        return result;
    }
}
