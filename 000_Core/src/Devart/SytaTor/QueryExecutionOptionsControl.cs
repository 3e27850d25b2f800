using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
  /// <summary>
  /// The general query execution options page of a provider: the options of its query execution group (named at
  /// creation) in an options editor, taken out for editing when the page loads and kept or dropped with the dialog.
  /// </summary>
  public class QueryExecutionOptionsControl : BaseOptionsControl
  {
    private readonly string optionGroupName;
    private readonly OptionsEditControl editControl = new OptionsEditControl { Dock = DockStyle.Fill };
    private bool editing;

    public QueryExecutionOptionsControl(string optionGroupName)
    {
      this.optionGroupName = optionGroupName;
      Controls.Add(editControl);
      editControl.BringToFront();
    }

    public override string OptionGroupId
    {
      get { return optionGroupName; }
    }

    public override void LoadToControls()
    {
      base.LoadToControls();
      IOptionGroup group = ServiceManager.Options.StartEditGroup(optionGroupName);
      editing = group != null;
      if (editing)
        editControl.LoadOptionsGroup(group, null);
    }

    public override void UpdateFromGroup(IOptionGroup optionGroup)
    {
      editControl.LoadOptionsGroup(optionGroup, null);
    }

    public override void ApplyChanges()
    {
      Finish(true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      Finish(false);
    }

    private void Finish(bool keep)
    {
      if (!editing)
        return;
      ServiceManager.Options.FinishEditGroup(optionGroupName, keep);
      editing = false;
    }
  }
}
