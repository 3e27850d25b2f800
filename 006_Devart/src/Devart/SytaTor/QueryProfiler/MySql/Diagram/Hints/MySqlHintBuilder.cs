/*
 * Builds the contents of a DevExpress SuperToolTip for one MySQL plan diagram node. Build casts
 * the view model to wk5w and hands it to BuildHint. BuildHint gets the node's PlanHint layout from
 * MySqlPlanHintProvider, clears the tooltip, adds the title and then each category in order. A
 * single MySqlHintPropertyInfo is reused for every property, so each Initialize call overwrites
 * the previous property's name, value and format. Each category's header is inserted only after
 * its properties are added, and only if at least one item was added.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using Tk1e;

namespace Devart.SytaTor.QueryProfiler.MySql.Diagram.Hints
{
  internal class MySqlHintBuilder : IHintBuilder
  {
    public void Build(IPlanViewModel viewModel, SuperToolTip toolTip)
    {
      this.BuildHint(viewModel as wk5w, toolTip);
    }

    /// <summary>
    /// If the cast in Build failed, node is null here and is passed on to the provider unchanged.
    /// </summary>
    public void BuildHint(wk5w node, SuperToolTip toolTip)
    {
      PlanHint hint = MySqlPlanHintProvider.GetHint(node);
      // Clearing first lets the same tooltip object be rebuilt for another node without leftover
      // items.
      toolTip.Items.Clear();
      toolTip.AllowHtmlText = DefaultBoolean.True;
      toolTip.DistanceBetweenItems = 4;
      MySqlHintPropertyInfo propertyInfo = new MySqlHintPropertyInfo();
      if (hint.Title != null)
        MySqlHintBuilder.AddTitle(hint, node, (HintPropertyInfo) propertyInfo, toolTip);
      if (hint.Categories != null)
      {
        for (int index = 0; index < hint.Categories.Count; ++index)
          MySqlHintBuilder.AddCategory(hint.Categories[index], node, (HintPropertyInfo) propertyInfo, toolTip);
      }
    }

    private static void AddTitle(
      PlanHint hint,
      wk5w node,
      HintPropertyInfo propertyInfo,
      SuperToolTip toolTip)
    {
      // The title value is read from the node through the title HintProperty, whose name is
      // "NodeType" in the provider's layout.
      propertyInfo.Initialize(hint.Title, (IPlanViewModel) node);
      ToolTipTitleDiagram toolTipTitleDiagram = new ToolTipTitleDiagram((string) propertyInfo.Value);
      toolTipTitleDiagram.Appearance.FontSizeDelta = 2;
      toolTipTitleDiagram.Appearance.FontStyleDelta = FontStyle.Bold;
      toolTipTitleDiagram.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
      toolTipTitleDiagram.Appearance.Options.UseTextOptions = true;
      toolTip.Items.Add((BaseToolTipItem) toolTipTitleDiagram);
      // The centred operation line below the title appears only for nodes that carry an
      // "operation" property.
      if (!node.HasProperty("operation"))
        return;
      ToolTipCustomItem toolTipCustomItem = new ToolTipCustomItem(node.GetProperty<string>("operation"));
      toolTipCustomItem.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
      toolTipCustomItem.Appearance.Options.UseTextOptions = true;
      toolTip.Items.Add((BaseToolTipItem) toolTipCustomItem);
    }

    private static void AddCategory(
      HintCategory category,
      wk5w node,
      HintPropertyInfo propertyInfo,
      SuperToolTip toolTip)
    {
      // The item count is recorded before the properties are added, so it is the index of the
      // first item this category adds.
      int count = toolTip.Items.Count;
      for (int index = 0; index < category.Properties.Count; ++index)
      {
        HintProperty property = category.Properties[index];
        // Initialize returning false skips the property, so properties the node lacks add nothing.
        if (propertyInfo.Initialize(property, (IPlanViewModel) node))
        {
          if (MySqlHintBuilder.IsConditionProperty(propertyInfo.Name))
            MySqlHintBuilder.AddConditionProperty(propertyInfo, toolTip);
          else if (MySqlHintBuilder.IsListProperty(propertyInfo.Name))
            MySqlHintBuilder.AddListProperty(propertyInfo, toolTip);
          else
            MySqlHintBuilder.AddProperty(propertyInfo, toolTip, propertyInfo.Name, propertyInfo.Value);
        }
      }
      // A category that added no items gets no header, so empty categories leave no trace in the
      // tooltip.
      if (count >= toolTip.Items.Count)
        return;
      MySqlHintBuilder.InsertCategoryHeader(category, toolTip, count);
    }

    /// <summary>
    /// Both inserts use the same index, so the title ends up above the spacer. For example, with
    /// position 3 the empty item goes to 3, then the title goes to 3 and pushes the empty item to
    /// 4, giving title, spacer, properties.
    /// </summary>
    private static void InsertCategoryHeader(HintCategory category, SuperToolTip toolTip, int position)
    {
      ToolTipItemCollection items = toolTip.Items;
      BaseToolTipItem baseToolTipItem = items[position];
      // No spacer is added when the category's first item is already an empty item or a title,
      // which is what condition and list properties start with.
      if (!(baseToolTipItem is ToolTipEmptyItem) && !(baseToolTipItem is ToolTipTitleDiagram))
        items.Insert(position, (BaseToolTipItem) new ToolTipEmptyItem());
      if (string.IsNullOrEmpty(category.Title))
        return;
      items.Insert(position, (BaseToolTipItem) new ToolTipTitleDiagram(category.Title, category.ForeColor));
    }

    private static void AddProperty(
      HintPropertyInfo propertyInfo,
      SuperToolTip toolTip,
      string name,
      object value)
    {
      // A Uk5G value becomes a sub-heading, and each name from Ek5Z is rendered one indent level
      // deeper by recursion. Indent and Unindent bracket the recursion so the indent returns to
      // its previous level afterwards.
      Uk5G nested = value as Uk5G;
      if (nested != null)
      {
        propertyInfo.Indent();
        ToolTipItemCollection items = toolTip.Items;
        ToolTipTitleDiagram toolTipTitleDiagram = new ToolTipTitleDiagram(name);
        toolTipTitleDiagram.LeftIndent = propertyInfo.GetLeftIndent();
        items.Add((BaseToolTipItem) toolTipTitleDiagram);
        foreach (string nestedName in nested.Ek5Z())
          MySqlHintBuilder.AddProperty(propertyInfo, toolTip, nestedName, nested.Dk5s<object>(nestedName));
        propertyInfo.Unindent();
      }
      else
      {
        // Nested values reuse the ValueFormat of the property that was last initialized, because
        // propertyInfo is not re-initialized for them.
        string str = string.IsNullOrEmpty(propertyInfo.ValueFormat) ? value.ToString() : string.Format(propertyInfo.ValueFormat, value);
        ToolTipItemCollection items = toolTip.Items;
        ToolTipPropertyItem toolTipPropertyItem = new ToolTipPropertyItem(propertyInfo.GetDisplayName(name), str);
        toolTipPropertyItem.LeftIndent = propertyInfo.GetLeftIndent();
        items.Add((BaseToolTipItem) toolTipPropertyItem);
      }
    }

    private static void AddConditionProperty(HintPropertyInfo propertyInfo, SuperToolTip toolTip)
    {
      ToolTipItemCollection items = toolTip.Items;
      items.Add((BaseToolTipItem) new ToolTipTitleDiagram(propertyInfo.GetDisplayName()));
      items.Add((BaseToolTipItem) MySqlHintBuilder.CreateTextItem((string) propertyInfo.Value, propertyInfo.ValueFormat));
    }

    private static ToolTipItem CreateTextItem(string text, string format)
    {
      // The text is trimmed before formatting, so padding in the format string is kept but padding
      // in the value is not.
      text = string.IsNullOrEmpty(format) ? text.Trim() : string.Format(format, (object) text.Trim());
      return (ToolTipItem) new ToolTipCustomItem(text);
    }

    private static void AddListProperty(HintPropertyInfo propertyInfo, SuperToolTip toolTip)
    {
      // If the value is not a List<string>, nothing is added, not even the heading.
      if (!(propertyInfo.Value is List<string> stringList))
        return;
      ToolTipItemCollection items = toolTip.Items;
      items.Add((BaseToolTipItem) new ToolTipTitleDiagram(propertyInfo.GetDisplayName()));
      foreach (string text in stringList)
        items.Add((BaseToolTipItem) MySqlHintBuilder.CreateTextItem(text, propertyInfo.ValueFormat));
    }

    private static bool IsConditionProperty(string name) => name == "lookup_condition";

    private static bool IsListProperty(string name) => name == "ref" || name == "key_columns" || name == "sort_fields";
  }
}
