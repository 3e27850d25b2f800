/*
 * Describes which properties a MySQL plan node's tooltip shows and how they are grouped.
 * CreateHint turns the fixed name lists into a PlanHint whose title is the "NodeType" property and
 * whose categories are general, costs, timing, buffers and warnings. GetHint memoizes each result
 * per NodeType in a static dictionary shared by all callers. MySqlHintBuilder then checks each
 * listed name against the node and drops properties and categories the node does not have.
 */
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using Devart.SytaTor.QueryProfiler.MySql;
using System.Collections.Generic;
using Tk1e;

namespace Devart.SytaTor.QueryProfiler.MySql.Diagram.Hints
{
  internal static class MySqlPlanHintProvider
  {
    /// <summary>
    /// The order within each list is the display order inside its category.
    /// </summary>
    private static readonly List<string> GeneralProperties = new List<string>()
    {
      "index_name",
      "join_type",
      "ObjectInfoColumn",
      "actual_rows",
      "actual_loops",
      "data_size",
      "estimated_rows",
      "ref",
      "key_columns",
      "sort_fields",
      "lookup_condition"
    };
    private static readonly List<string> CostProperties = new List<string>()
    {
      "cost",
      "total_cost",
      "sort_cost",
      "prefix_cost",
      "eval_cost",
      "read_cost",
      "PercentCost"
    };
    private static readonly List<string> TimingProperties = new List<string>()
    {
      "actual_first_row_ms",
      "actual_last_row_ms",
      "actual_total_time"
    };
    private static readonly List<string> BufferProperties = new List<string>()
    {
      "r_buffer_size"
    };
    private static readonly List<string> WarningProperties = new List<string>()
    {
      "message",
      "using_filesort",
      "using_temporary_table"
    };
    /// <summary>
    /// The cache is keyed only by NodeType, so the hint built for the first node of a type is
    /// returned for every later node of that type, whatever its ok5c value.
    /// </summary>
    private static readonly IDictionary<PlanOperations, PlanHint> HintCache = (IDictionary<PlanOperations, PlanHint>) new Dictionary<PlanOperations, PlanHint>();

    public static PlanHint GetHint(wk5w node)
    {
      PlanHint cachedHint;
      // A cache hit returns the same PlanHint instance, so callers must not modify it.
      if (MySqlPlanHintProvider.HintCache.TryGetValue(node.NodeType, out cachedHint))
        return cachedHint;
      PlanHint hintItems = MySqlPlanHintProvider.CreateHint(node);
      MySqlPlanHintProvider.HintCache.Add(node.NodeType, hintItems);
      return hintItems;
    }

    private static PlanHint CreateHint(wk5w node)
    {
      // A null title leaves the general category without a header line; MySqlHintBuilder may still
      // add a spacer above its first item.
      HintCategory hintCategory1 = new HintCategory((string) null)
      {
        Properties = (IList<HintProperty>) new List<HintProperty>(MySqlPlanHintProvider.GeneralProperties.Count)
      };
      foreach (string str in MySqlPlanHintProvider.GeneralProperties)
      {
        string propertyName = str;
        hintCategory1.Properties.Add(new HintProperty()
        {
          Name = propertyName
        });
      }
      PlanHint planHint = new PlanHint()
      {
        Title = new HintProperty()
        {
          Name = "NodeType"
        },
        Categories = (IList<HintCategory>) new List<HintCategory>()
        {
          hintCategory1
        }
      };
      // When node.ok5c is true the hint ends here, with only the title and general category, and
      // the cost, timing, buffer and warning groups are left out.
      if (node.ok5c)
        return planHint;
      HintCategory hintCategory2 = new HintCategory("Costs")
      {
        Properties = (IList<HintProperty>) new List<HintProperty>(MySqlPlanHintProvider.CostProperties.Count)
      };
      foreach (string str in MySqlPlanHintProvider.CostProperties)
      {
        string propertyName = str;
        hintCategory2.Properties.Add(new HintProperty()
        {
          Name = propertyName
        });
      }
      planHint.Categories.Add(hintCategory2);
      HintCategory hintCategory3 = new HintCategory("Timing")
      {
        Properties = (IList<HintProperty>) new List<HintProperty>(MySqlPlanHintProvider.TimingProperties.Count)
      };
      foreach (string str in MySqlPlanHintProvider.TimingProperties)
      {
        string propertyName = str;
        hintCategory3.Properties.Add(new HintProperty()
        {
          Name = propertyName
        });
      }
      planHint.Categories.Add(hintCategory3);
      HintCategory hintCategory4 = new HintCategory("Buffers")
      {
        Properties = (IList<HintProperty>) new List<HintProperty>(MySqlPlanHintProvider.BufferProperties.Count)
      };
      foreach (string str in MySqlPlanHintProvider.BufferProperties)
      {
        string propertyName = str;
        hintCategory4.Properties.Add(new HintProperty()
        {
          Name = propertyName
        });
      }
      planHint.Categories.Add(hintCategory4);
      HintCategory hintCategory5 = new HintCategory("Warnings")
      {
        Properties = (IList<HintProperty>) new List<HintProperty>(MySqlPlanHintProvider.BufferProperties.Count),
        ForeColor = "SkinColors.Red"
      };
      foreach (string str in MySqlPlanHintProvider.WarningProperties)
      {
        string propertyName = str;
        hintCategory5.Properties.Add(new HintProperty()
        {
          Name = propertyName
        });
      }
      planHint.Categories.Add(hintCategory5);
      return planHint;
    }
  }
}
