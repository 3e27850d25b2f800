/*
 * Fills a DevExpress SuperToolTip with the details of one MySQL plan node, laid out by
 * MySqlPlanHintProvider as a title property plus an ordered list of categories naming the
 * properties to show. One MySqlHintPropertyInfo instance is reused for the title and every
 * property, so its indent level carries across calls. Each property is first loaded through
 * Initialize, then routed by name to a condition, list or plain renderer. Category headers are
 * inserted only after a category's items are known, so categories with nothing to show leave no
 * trace.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.MySql;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using Devart.SytaTor.QueryProfiler.MySql.Diagram.Hints;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using DevExpress.Utils;

namespace ML
{
	internal class MySqlHintBuilder : IHintBuilder
	{
		public void Build(IPlanViewModel viewModel, SuperToolTip toolTip)
		{
			// A model that is not a PlanNode is passed on as null.
			BuildHint(viewModel as PlanNode, toolTip);
		}

		public void BuildHint(PlanNode viewModel, SuperToolTip toolTip)
		{
			PlanHint planHint = MySqlPlanHintProvider.GetHint(viewModel);
			// Clearing first means items from an earlier build do not remain.
			toolTip.Items.Clear();
			toolTip.AllowHtmlText = DefaultBoolean.True;
			toolTip.DistanceBetweenItems = 4;
			MySqlHintPropertyInfo p = new MySqlHintPropertyInfo();
			if (planHint.Title != null)
			{
				AddTitle(planHint, viewModel, p, toolTip);
			}
			if (planHint.Categories == null)
			{
				return;
			}
			for (int i = 0; i < planHint.Categories.Count; i++)
			{
				AddCategory(planHint.Categories[i], viewModel, p, toolTip);
			}
		}

		private static void AddTitle(PlanHint hint, PlanNode viewModel, HintPropertyInfo info, SuperToolTip toolTip)
		{
			// The title value is read from the node and cast to string.
			info.Initialize(hint.Title, viewModel);
			ToolTipTitleDiagram toolTipTitleDiagram = new ToolTipTitleDiagram((string)info.Value);
			toolTipTitleDiagram.Appearance.FontSizeDelta = 2;
			toolTipTitleDiagram.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
			toolTipTitleDiagram.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			toolTipTitleDiagram.Appearance.Options.UseTextOptions = true;
			toolTip.Items.Add(toolTipTitleDiagram);
			if (viewModel.HasProperty("operation"))
			{
				ToolTipCustomItem toolTipCustomItem = new ToolTipCustomItem(viewModel.GetProperty<string>("operation"));
				toolTipCustomItem.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
				toolTipCustomItem.Appearance.Options.UseTextOptions = true;
				toolTip.Items.Add(toolTipCustomItem);
			}
		}

		private static void AddCategory(HintCategory category, PlanNode viewModel, HintPropertyInfo info, SuperToolTip toolTip)
		{
			// The item count before the loop marks where this category's items start, so the
			// header can be inserted in front of them afterwards.
			int count = toolTip.Items.Count;
			for (int i = 0; i < category.Properties.Count; i++)
			{
				HintProperty property = category.Properties[i];
				// Properties that Initialize rejects for this node are skipped and add nothing.
				if (!info.Initialize(property, viewModel))
				{
					continue;
				}
				if (IsConditionProperty(info.Name))
				{
					AddConditionProperty(info, toolTip);
				}
				else if (IsListProperty(info.Name))
				{
					AddListProperty(info, toolTip);
				}
				else
				{
					AddProperty(info, toolTip, info.Name, info.Value);
				}
			}
			// Example: with 3 items present and two properties shown, items 3 and 4 are new, so
			// the header goes in at index 3.
			if (count < toolTip.Items.Count)
			{
				InsertCategoryHeader(category, toolTip, count);
			}
		}

		private static void InsertCategoryHeader(HintCategory category, SuperToolTip toolTip, int index)
		{
			ToolTipItemCollection items = toolTip.Items;
			// A spacer is inserted unless the category's first item already starts a block as a
			// spacer or a title line.
			if (!(items[index] is ToolTipEmptyItem) && !(items[index] is ToolTipTitleDiagram))
			{
				((System.Collections.IList)items).Insert(index, new ToolTipEmptyItem());
			}
			// The title is inserted at the same index as the spacer, which pushes the spacer down,
			// giving title, spacer, items; an untitled category such as the general one gets only
			// the spacer.
			if (!string.IsNullOrEmpty(category.Title))
			{
				((System.Collections.IList)items).Insert(index, new ToolTipTitleDiagram(category.Title, category.ForeColor));
			}
		}

		private static void AddProperty(HintPropertyInfo info, SuperToolTip toolTip, string name, object value)
		{
			// Nested property bags are shown as a nested block: a title line, then each entry recursively one
			// indent level deeper.
			if (value is PropertyBag)
			{
				info.Indent();
				toolTip.Items.Add(new ToolTipTitleDiagram(name)
				{
					LeftIndent = info.GetLeftIndent()
				});
				PropertyBag dictionary = value as PropertyBag;
				foreach (string current in dictionary.GetNames())
				{
					AddProperty(info, toolTip, current, dictionary.Get<object>(current));
				}
				// Unindent restores the shared indent level for the caller's following entries.
				info.Unindent();
				return;
			}
			// A null value of another kind throws here when no format is set.
			string text = (string.IsNullOrEmpty(info.ValueFormat) ? value.ToString() : string.Format(info.ValueFormat, value));
			toolTip.Items.Add(new ToolTipPropertyItem(info.GetDisplayName(name), text)
			{
				LeftIndent = info.GetLeftIndent(),
			});
		}

		private static void AddConditionProperty(HintPropertyInfo info, SuperToolTip toolTip)
		{
			ToolTipItemCollection items = toolTip.Items;
			items.Add(new ToolTipTitleDiagram(info.GetDisplayName()));
			// The value is cast to string, and CreateTextItem trims it before any format is
			// applied.
			items.Add(CreateTextItem((string)info.Value, info.ValueFormat));
		}

		private static ToolTipItem CreateTextItem(string text, string format)
		{
			text = (string.IsNullOrEmpty(format) ? text.Trim() : string.Format(format, text.Trim()));
			return new ToolTipCustomItem(text);
		}

		private static void AddListProperty(HintPropertyInfo info, SuperToolTip toolTip)
		{
			// Values of any other type add nothing, not even the title line.
			if (!(info.Value is System.Collections.Generic.List<string> list))
			{
				return;
			}
			ToolTipItemCollection items = toolTip.Items;
			items.Add(new ToolTipTitleDiagram(info.GetDisplayName()));
			foreach (string item in list)
			{
				items.Add(CreateTextItem(item, info.ValueFormat));
			}
		}

		private static bool IsConditionProperty(string name)
		{
			return name == "lookup_condition";
		}

		private static bool IsListProperty(string name)
		{
			// Three names are shown as lists: ref, key_columns and sort_fields.
			if (!(name == "ref") && !(name == "key_columns"))
			{
				return name == "sort_fields";
			}
			return true;
		}
	}
}
