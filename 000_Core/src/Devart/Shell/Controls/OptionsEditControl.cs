using System;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Edits the options of an option group in a property grid (each option a row, with its description below), with a
  /// button that gives every option its default value back.
  /// </summary>
  public class OptionsEditControl : UserControl
  {
    /// <summary>The buttons under the grid.</summary>
    public enum DefaultButtons
    {
      None,
      ResetAll
    }

    private readonly PropertyGrid grid = new PropertyGrid();
    private readonly Button resetButton = new Button();
    private IOptionGroup optionGroup;
    private DefaultButtons visibleButtons = DefaultButtons.ResetAll;

    public OptionsEditControl()
    {
      grid.Dock = DockStyle.Fill;
      grid.ToolbarVisible = false;
      grid.PropertyValueChanged += OnPropertyValueChanged;
      resetButton.Text = "Defaults";
      resetButton.Dock = DockStyle.Bottom;
      resetButton.Click += OnResetClick;
      Controls.Add(grid);
      Controls.Add(resetButton);
    }

    /// <summary>An option or group changed its value in the grid.</summary>
    public event EventHandler<SelectedItemChangedEventArgs> ValueChanged;

    public IOptionGroup OptionGroup
    {
      get { return optionGroup; }
    }

    /// <summary>The id of the option group being edited.</summary>
    public string OptionsId { get; set; }

    public DefaultButtons VisibleButtons
    {
      get { return visibleButtons; }
      set
      {
        visibleButtons = value;
        resetButton.Visible = value != DefaultButtons.None;
      }
    }

    /// <summary>Whether the grid shows its toolbar (sorting by category or name).</summary>
    public bool ShowFilter
    {
      get { return grid.ToolbarVisible; }
      set { grid.ToolbarVisible = value; }
    }

    public bool ShowDefaultButtons
    {
      get { return visibleButtons != DefaultButtons.None; }
      set { VisibleButtons = value ? DefaultButtons.ResetAll : DefaultButtons.None; }
    }

    public bool EnableDefaultButtons
    {
      get { return resetButton.Enabled; }
      set { resetButton.Enabled = value; }
    }

    public bool ShowDescription
    {
      get { return grid.HelpVisible; }
      set { grid.HelpVisible = value; }
    }

    /// <summary>Shows the options of a group; selects the named option when one is given.</summary>
    public void LoadOptionsGroup(IOptionGroup group, string selectedOption)
    {
      optionGroup = group;
      grid.SelectedObject = group;
      if (selectedOption == null || grid.SelectedGridItem == null)
        return;
      GridItem root = grid.SelectedGridItem;
      while (root.Parent != null)
        root = root.Parent;
      Select(root, selectedOption);
    }

    private bool Select(GridItem item, string name)
    {
      if (item.PropertyDescriptor != null && item.PropertyDescriptor.Name == name)
        return item.Select();
      foreach (GridItem child in item.GridItems)
      {
        if (Select(child, name))
          return true;
      }
      return false;
    }

    private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
    {
      GridItem item = e.ChangedItem;
      if (ValueChanged != null && item != null)
        ValueChanged(this, new SelectedItemChangedEventArgs(item.PropertyDescriptor != null ? item.PropertyDescriptor.Name : item.Label, item.GridItemType == GridItemType.Property));
    }

    private void OnResetClick(object sender, EventArgs e)
    {
      if (optionGroup == null)
        return;
      optionGroup.SetDefaults();
      grid.Refresh();
      if (ValueChanged != null)
        ValueChanged(this, new SelectedItemChangedEventArgs(OptionsId, false));
    }
  }
}
