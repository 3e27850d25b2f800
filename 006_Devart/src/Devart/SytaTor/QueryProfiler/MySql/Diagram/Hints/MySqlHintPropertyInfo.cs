/*
 * Maps raw plan property keys, such as those listed by MySqlPlanHintProvider, to the labels shown
 * in node tooltips. It overrides GetDisplayNameInternal from HintPropertyInfo, which
 * MySqlHintBuilder reaches through GetDisplayName. Matching is exact and case-sensitive, so "Cost"
 * would not match "cost".
 */
using Devart.SytaTor.QueryProfiler.Diagram.Hints;

namespace Devart.SytaTor.QueryProfiler.MySql.Diagram.Hints
{
  public class MySqlHintPropertyInfo : HintPropertyInfo
  {
    protected override string GetDisplayNameInternal(string name)
    {
      string displayNameInternal;
      switch (name)
      {
        case "actual_first_row_ms":
          displayNameInternal = "Actual First Row";
          break;
        case "actual_last_row_ms":
          displayNameInternal = "Actual Last Row";
          break;
        case "actual_loops":
          displayNameInternal = "Actual Loops";
          break;
        case "actual_rows":
          displayNameInternal = "Actual Rows";
          break;
        case "actual_total_time":
          displayNameInternal = "Actual Total Time";
          break;
        case "alias":
          displayNameInternal = "Alias";
          break;
        case "cost":
          displayNameInternal = "Cost";
          break;
        case "data_size":
          displayNameInternal = "Size of Data";
          break;
        case "eval_cost":
          displayNameInternal = "Evaluation Cost";
          break;
        case "estimated_rows":
          displayNameInternal = "Estimated Rows";
          break;
        case "index_name":
          displayNameInternal = "Index";
          break;
        case "join_type":
          displayNameInternal = "Join Type";
          break;
        case "key_columns":
          displayNameInternal = "Key Columns";
          break;
        case "lookup_condition":
          displayNameInternal = "Lookup Condition";
          break;
        case "message":
          displayNameInternal = "Message";
          break;
        // ObjectInfoColumn and PercentCost are mixed-case keys and must match exactly as written.
        case "ObjectInfoColumn":
          displayNameInternal = "Object Name";
          break;
        case "PercentCost":
          displayNameInternal = "Percent of Total Cost";
          break;
        case "prefix_cost":
          displayNameInternal = "Prefix Cost";
          break;
        case "query":
          displayNameInternal = "Query Text";
          break;
        case "r_buffer_size":
          displayNameInternal = "Buffer Size";
          break;
        case "read_cost":
          displayNameInternal = "Read Cost";
          break;
        // "ref" is labelled "Columns" because MySqlHintBuilder renders it as a list of column
        // entries.
        case "ref":
          displayNameInternal = "Columns";
          break;
        case "schema_name":
          displayNameInternal = "Schema";
          break;
        case "sort_cost":
          displayNameInternal = "Sort Cost";
          break;
        case "sort_fields":
          displayNameInternal = "Sort Columns";
          break;
        case "subquery_type":
          displayNameInternal = "Subquery Type";
          break;
        case "table_name":
          displayNameInternal = "Table";
          break;
        case "total_cost":
          displayNameInternal = "Total Cost";
          break;
        case "using_filesort":
          displayNameInternal = "Using Filesort";
          break;
        case "using_temporary_table":
          displayNameInternal = "Using Temporary Table";
          break;
        // Any key without a case, including nested property names, is shown exactly as it was
        // given.
        default:
          displayNameInternal = name;
          break;
      }
      return displayNameInternal;
    }
  }
}
