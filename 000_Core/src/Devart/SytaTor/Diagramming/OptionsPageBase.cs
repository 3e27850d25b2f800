using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// The base of the diagram's option pages (page and print settings): a caption over a host panel that the page fills
  /// with its options control; the page loads the options group into that control and resets its part of the group.
  /// </summary>
  public abstract class OptionsPageBase : BaseOptionsControl
  {
    private readonly string optionsGroupId;

    protected LabelControl lbCaption;

    protected Panel pnlHost;

    protected OptionsPageBase(string optionsGroupId)
    {
      this.optionsGroupId = optionsGroupId;
      lbCaption = new LabelControl();
      lbCaption.Dock = DockStyle.Top;
      pnlHost = new Panel();
      pnlHost.Dock = DockStyle.Fill;
      Controls.Add(pnlHost);
      Controls.Add(lbCaption);
    }

    public override string OptionGroupId
    {
      get { return optionsGroupId; }
    }

    /// <summary>Shows the group's options in the page's options control.</summary>
    protected abstract void LoadToOptionsControl(IOptionGroup optionGroup);

    /// <summary>Sets the page's part of the group to its defaults.</summary>
    protected abstract void ResetOptions(IOptionGroup optionGroup);

    public override void UpdateFromGroup(IOptionGroup optionGroup)
    {
      base.UpdateFromGroup(optionGroup);
      LoadToOptionsControl(optionGroup);
    }

    public override void ResetPageToDefault(IOptionGroup optionGroup)
    {
      if (optionGroup == null)
        return;
      ResetOptions(optionGroup);
      LoadToOptionsControl(optionGroup);
    }
  }
}
