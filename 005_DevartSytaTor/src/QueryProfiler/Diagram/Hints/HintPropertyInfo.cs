/*
 * Builds one name/value row of a node hint. Initialize reads the value from the plan view model
 * and applies the property's format. The display helpers then apply an optional name format and an
 * indent depth.
 */
using System;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class HintPropertyInfo
  {
    private int indentLevel;

    public string Name { get; private set; }

    public object Value { get; private set; }

    public string NameFormat { get; private set; }

    public string ValueFormat { get; private set; }

    public void Indent() => ++indentLevel;

    public void Unindent() => --indentLevel;

    public int GetLeftIndent()
    {
      // Levels 0 and 1 get no indent, and deeper levels get two units per level, so level 3 gives
      // 6.
      return indentLevel <= 1 ? 0 : 2 * indentLevel;
    }

    public string GetDisplayName(string name)
    {
      return !String.IsNullOrEmpty(NameFormat) ? string.Format(NameFormat, GetDisplayNameInternal(name)) : GetDisplayNameInternal(name);
    }

    public string GetDisplayName() => GetDisplayName(Name);

    protected virtual string GetDisplayNameInternal(string name) => name;

    public bool Initialize(HintProperty property, IPlanViewModel planModel)
    {
      // Name, value and both formats are reset so nothing from an earlier property remains;
      // indentLevel is not reset.
      Cleanup();
      Name = property.Name;
      // NodeType is read through NodeTypeDisplayName instead of under its own name.
      Value = property.Name == "NodeType" ? planModel.GetProperty<string>("NodeTypeDisplayName") : planModel.GetProperty<object>(property.Name);
      // Returns false when the plan model has no value, leaving Name set and Value null.
      if (Value == null)
        return false;
      if (!String.IsNullOrEmpty(property.Format))
        Value = string.Format(property.Format, Value);
      return true;
    }

    private void Cleanup()
    {
      Name = null;
      Value = null;
      NameFormat = null;
      ValueFormat = null;
    }
  }
}
