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
        double total = root.GetProperty<double>("cost");
        return total <= 0 ? 0 : GetProperty<double>("cost") / total * 100;
      }
    }

    public void SetProperty(string name, object value) => properties.Set(name, value);

    public T GetProperty<T>(string propertyName) => properties.Get<T>(propertyName);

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

    /// <summary>The nodes of the tree below and with this one, parents first.</summary>
    public IEnumerable<PlanNode> Descendants() => new[] { this }.Concat(children.SelectMany(child => child.Descendants()));

    public override string ToString() => NodeType.ToString();
  }
}
