using System;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// A page of a project's properties: it shows one configuration of the project and tells when the user changed it.
  /// </summary>
  public class ProjectPropertyPage : UserControl
  {
    /// <summary>Set while the page shows a configuration, so that its controls' change events write nothing back.</summary>
    protected bool loading;

    /// <summary>The page's help topic.</summary>
    protected string helpKeyword;

    /// <summary>The page's help topic (its help keyword).</summary>
    public string HelpKeyword
    {
      get { return helpKeyword; }
    }

    /// <summary>Raised after the page wrote a change to its configuration.</summary>
    public event EventHandler PropertyChanged;

    /// <summary>Shows the configuration on the page.</summary>
    public virtual void LoadControls(IProjectConfiguration configuration)
    {
    }

    protected virtual void OnPropertyChanged()
    {
      EventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
