using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// The base of the diagram option pages, written from 037's pages: a caption over a host panel that a page fills
  /// with its options control. The page's option group (named at creation) is taken out for editing when the page
  /// loads, handed to LoadToOptionsControl, and kept or dropped with the dialog; resetting the page resets its part
  /// of the group (ResetOptions) and shows it again.
  /// </summary>
  public abstract class OptionsPageBase : BaseOptionsControl
  {
    protected Label lbCaption;
    protected Panel pnlHost;
    private readonly string optionsGroupId;
    private bool editing;

    protected OptionsPageBase(string optionsGroupId)
    {
      this.optionsGroupId = optionsGroupId;
      pnlHost = new Panel { Name = "pnlHost", Dock = DockStyle.Fill };
      lbCaption = new Label { Name = "lbCaption", Dock = DockStyle.Top, AutoSize = false, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
      Controls.Add(pnlHost);
      Controls.Add(lbCaption);
    }

    public override string OptionGroupId
    {
      get { return optionsGroupId; }
    }

    public override bool CanResetPageDefaults
    {
      get { return true; }
    }

    public override bool CustomResetPageDefault
    {
      get { return true; }
    }

    protected abstract void LoadToOptionsControl(IOptionGroup optionGroup);

    protected abstract void ResetOptions(IOptionGroup optionGroup);

    public override void LoadToControls()
    {
      base.LoadToControls();
      IOptionGroup group = ServiceManager.Options.StartEditGroup(optionsGroupId);
      editing = group != null;
      if (editing)
        LoadToOptionsControl(group);
    }

    public override void UpdateFromGroup(IOptionGroup optionGroup)
    {
      LoadToOptionsControl(optionGroup);
    }

    public override void ResetPageToDefault(IOptionGroup optionGroup)
    {
      if (optionGroup == null)
        return;
      ResetOptions(optionGroup);
      LoadToOptionsControl(optionGroup);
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
      ServiceManager.Options.FinishEditGroup(optionsGroupId, keep);
      editing = false;
    }
  }
}
