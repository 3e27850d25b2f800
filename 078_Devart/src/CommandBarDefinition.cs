/*
 * Holds plain descriptions of command bars and their controls as a tree: each CommandBarDefinition
 * keeps a Children list that mixes nested bar definitions with control definitions. InsertSorted
 * keeps that list ordered from the highest to the lowest sort key.
 */
using System;
using System.Collections;
using Devart.Shell;

internal sealed class CommandBarDefinition
{
  public CommandBarType Type;
  public string Caption;
  public string Name;
  public string ToolTip;
  public string Group;
  public string Text;
  public int Order;
  public bool Visible;
  public Guid Id;
  public ArrayList Children;

  public CommandBarDefinition(CommandBarType type, string caption, string name, string toolTip,
    string group, string text, int order, bool visible, Guid id)
  {
    this.Type = type;
    this.Caption = caption;
    this.Name = name;
    this.ToolTip = toolTip;
    this.Group = group;
    this.Text = text;
    this.Order = order;
    this.Visible = visible;
    this.Id = id;
    this.Children = new ArrayList(); // CommandBarDefinition & CommandBarControlDefinition
  }

  /// <summary>
  /// The sort key is Order for bars and Priority for controls. A new item goes before the first
  /// child whose key is not larger, so the list stays descending and the new item precedes equal
  /// keys: keys 5,3,1 plus a new 3 give 5, the new 3, the old 3, then 1. An empty list, or a key
  /// smaller than all others, appends at the end.
  /// </summary>
  public void InsertSorted(object commandBar) // CommandBarDefinition & CommandBarControlDefinition
  {
    int i;
    for (i = 0; i < Children.Count; i++)
    {
      object obj = Children[i];
      int index2 = commandBar is CommandBarDefinition ? ((CommandBarDefinition)commandBar).Order : ((CommandBarControlDefinition)commandBar).Priority;
      int index1 = obj is CommandBarDefinition ? ((CommandBarDefinition)obj).Order : ((CommandBarControlDefinition)obj).Priority;
      if (index2 >= index1)
        break;
    }
    Children.Insert(i, commandBar);
  }
}

internal sealed class CommandBarControlDefinition
{
  public CommandBarControlType ControlType;
  public string Caption;
  public string Name;
  public string ToolTip;
  public int Priority;
  public string Text;
  public int Order;
  public bool Visible;

  public CommandBarControlDefinition(CommandBarControlType controlType, string caption, string name, string toolTip,
    int priority, string text, int order, bool visible)
  {
    this.ControlType = controlType;
    this.Caption = caption;
    this.Name = name;
    this.ToolTip = toolTip;
    this.Priority = priority;
    this.Text = text;
    this.Order = order;
    this.Visible = visible;
  }
}
