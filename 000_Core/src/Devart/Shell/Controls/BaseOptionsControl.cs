using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The base of the options pages: a scalable user control that answers the options dialog
  /// (IOptionPage). A page overrides LoadToControls, ApplyChanges and DiscardChanges, and, to take
  /// part in resetting defaults, OptionGroupId, PageOptions, CanResetPageDefaults and
  /// UpdateFromGroup. The defaults here keep a page available, valid and free to close.
  /// </summary>
  public class BaseOptionsControl : ScalableControl, IOptionPage
  {
    /// <summary>
    /// The page's layout table, filling the page; a page fills in its columns, rows and controls
    /// and adds it to its Controls in its InitializeComponent.
    /// </summary>
    protected TableLayoutPanel tableLayoutPanel;

    /// <summary>
    /// Set by a page while it loads values into its controls, so that its change handlers do not
    /// take those assignments for the user's edits.
    /// </summary>
    protected bool loading;

    public BaseOptionsControl()
    {
      tableLayoutPanel = new TableLayoutPanel();
      tableLayoutPanel.Name = "tableLayoutPanel";
      tableLayoutPanel.Dock = DockStyle.Fill;
    }

    /// <summary>The size of a page in the host's options dialog (420 wide, as the pages' layout reads it).</summary>
    public static readonly System.Drawing.Size DefaultPageSize = new System.Drawing.Size(420, 290);

    public virtual string HelpKeyword
    {
      get { return string.Empty; }
    }

    public virtual string OptionGroupId
    {
      get { return null; }
    }

    public virtual IEnumerable<string> PageOptions
    {
      get { return null; }
    }

    public virtual bool CanResetPageDefaults
    {
      get { return false; }
    }

    public virtual bool CustomResetPageDefault
    {
      get { return false; }
    }

    public virtual bool IsPageAvailable
    {
      get { return true; }
    }

    public virtual bool HasRestrictions
    {
      get { return false; }
    }

    public virtual string NotificationText
    {
      get { return null; }
    }

    public Guid ContainerId { get; set; }

    public virtual void LoadToControls()
    {
    }

    /// <summary>Shows the given group's values instead of the stored ones.</summary>
    public virtual void LoadToControls(IOptionGroup optionGroup)
    {
      if (optionGroup == null)
        LoadToControls();
      else
        UpdateFromGroup(optionGroup);
    }

    public virtual void UpdateFromGroup(IOptionGroup optionGroup)
    {
    }

    /// <summary>
    /// Sets the page's options (PageOptions) in the group to their defaults; a page that lists no
    /// options resets the whole group.
    /// </summary>
    public virtual void ResetPageToDefault(IOptionGroup optionGroup)
    {
      if (optionGroup == null)
        return;
      IEnumerable<string> options = PageOptions;
      if (options == null)
      {
        optionGroup.SetDefaults();
        return;
      }
      foreach (string option in options)
        optionGroup.SetValue(option, optionGroup.GetDefaultValue(option));
    }

    public virtual void NavigateToItem(string itemPath)
    {
    }

    /// <summary>Opens the link in a new browser window.</summary>
    public virtual void PerformLinkAction(string linkId)
    {
      if (!string.IsNullOrEmpty(linkId))
        MiscUtils.OpenLinkNewWindow(linkId);
    }

    public virtual bool ValidateControls()
    {
      return true;
    }

    public virtual bool BeforeApplyChanges(IWin32Window owner)
    {
      return true;
    }

    public virtual bool BeforeDiscardChanges(IWin32Window owner)
    {
      return true;
    }

    public virtual void ApplyChanges()
    {
    }

    public virtual void DiscardChanges()
    {
    }
  }
}
