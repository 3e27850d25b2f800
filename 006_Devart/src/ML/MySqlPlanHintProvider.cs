/*
 * Builds the tooltip layout for a plan node and caches it per node type. A layout has the NodeType
 * property as its title and an untitled general category; nodes that are not statements also get
 * Costs, Timing, Buffers and a red Warnings category. Each category only names properties, in list
 * order, so which ones appear for a given node is left to the hint builder's per-property
 * Initialize check.
 */
using System.Collections.Generic;
using Devart.SytaTor.MySql;
using Devart.SytaTor.QueryProfiler.MySql;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;

namespace ML
{
	internal static class MySqlPlanHintProvider
	{
		/// <summary>
		/// Order here is display order; the hint builder renders ref, key_columns and sort_fields
		/// as lists and lookup_condition as a condition block.
		/// </summary>
		private static readonly List<string> GeneralProperties = new List<string>
		{
			"index_name", "join_type", "ObjectInfoColumn", "actual_rows", "actual_loops", "data_size", "estimated_rows", "ref",
			"key_columns", "sort_fields", "lookup_condition"
		};

		private static readonly List<string> CostProperties = new List<string>
		{
			"cost", "total_cost", "sort_cost", "prefix_cost", "eval_cost", "read_cost", "PercentCost"
		};

		private static readonly List<string> TimingProperties = new List<string>
		{
			"actual_first_row_ms", "actual_last_row_ms", "actual_total_time"
		};

		private static readonly List<string> BufferProperties = new List<string> { "r_buffer_size" };

		private static readonly List<string> WarningProperties = new List<string> { "message", "using_filesort", "using_temporary_table" };

		/// <summary>
		/// Entries are added on first request and never removed, so a layout is built once per node
		/// type for as long as the class is loaded.
		/// </summary>
		private static readonly IDictionary<PlanOperations, PlanHint> HintCache = new Dictionary<PlanOperations, PlanHint>();

		public static PlanHint GetHint(PlanNode viewModel)
		{
			// The cache key is the node type, which also decides IsStatement, so one hint serves every
			// node of a type.
			if (HintCache.TryGetValue(viewModel.NodeType, out var value))
			{
				return value;
			}
			value = CreateHint(viewModel);
			HintCache.Add(viewModel.NodeType, value);
			return value;
		}

		private static PlanHint CreateHint(PlanNode viewModel)
		{
			// A null title means InsertCategoryHeader adds no title line for this category, only a
			// spacer.
			HintCategory hintCategory = new HintCategory(null);
			hintCategory.Properties = new List<HintProperty>(GeneralProperties.Count);
			foreach (string item2 in GeneralProperties)
			{
				hintCategory.Properties.Add(new HintProperty
				{
					Name = item2
				});
			}
			PlanHint planHint = new PlanHint
			{
				Title = new HintProperty
				{
					Name = "NodeType"
				},
				Categories = new List<HintCategory> { hintCategory }
			};
			// When IsStatement is set, only the general category is built; costs, timing, buffers and
			// warnings are left out.
			if (viewModel.IsStatement)
			{
				return planHint;
			}
			HintCategory costsCategory = new HintCategory("Costs");
			costsCategory.Properties = new List<HintProperty>(CostProperties.Count);
			foreach (string item3 in CostProperties)
			{
				costsCategory.Properties.Add(new HintProperty
				{
					Name = item3
				});
			}
			// Categories appear in the tooltip in the order they are added here.
			planHint.Categories.Add(costsCategory);
			HintCategory timingCategory = new HintCategory("Timing");
			timingCategory.Properties = new List<HintProperty>(TimingProperties.Count);
			foreach (string item4 in TimingProperties)
			{
				timingCategory.Properties.Add(new HintProperty
				{
					Name = item4
				});
			}
			planHint.Categories.Add(timingCategory);
			HintCategory buffersCategory = new HintCategory("Buffers");
			buffersCategory.Properties = new List<HintProperty>(BufferProperties.Count);
			foreach (string item5 in BufferProperties)
			{
				buffersCategory.Properties.Add(new HintProperty
				{
					Name = item5
				});
			}
			planHint.Categories.Add(buffersCategory);
			// ForeColor is a colour name string passed to the title item that the builder inserts
			// for this category.
			HintCategory warningsCategory = new HintCategory("Warnings")
			{
				ForeColor = "SkinColors.Red"
			};
			warningsCategory.Properties = new List<HintProperty>(BufferProperties.Count);
			foreach (string item6 in WarningProperties)
			{
				warningsCategory.Properties.Add(new HintProperty
				{
					Name = item6
				});
			}
			planHint.Categories.Add(warningsCategory);
			return planHint;
		}
	}
}
