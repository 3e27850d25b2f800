using Devart.Shell.Compare;
using Devart.Shell.Utils;
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a synchronize scrollbars action.
  /// </summary>
  public class SynchronizeScrollbarsAction : ILatchedAction
  {
    #region Fields
    private readonly TextCompareControl compareControl;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SynchronizeScrollbarsAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    public SynchronizeScrollbarsAction(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets a value indicating whether <see cref="SynchronizeScrollbarsAction"/> is enabled.
    /// </summary>
    /// <value><see langword="true"/> if enabled; otherwise, <see langword="false"/>.</value>
    public bool Enabled
    {
      get
      {
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          if (!(unit.Editor is IStubTextEditor))
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether <see cref="SynchronizeScrollbarsAction"/> is latched.
    /// </summary>
    /// <value><see langword="true"/> if latched; otherwise, <see langword="false"/>.</value>
    public bool Latched
    {
      // Shown as checked only when syncing is possible, a real editor is visible and syncing is
      // on.
      get { return compareControl.CanSynchronizeScrollbars && this.Enabled && compareControl.IsSynchronizeScrollbars; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string Description
    {
      get { return "Synchronize Scrollbars action"; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Executes a synchronize scrollbars action.
    /// </summary>
    /// <param name="args">The action arguments.</param>
    public bool Execute(params object[] args)
    {
      // Turning syncing on while it cannot be done shows a warning instead; turning it off is
      // always allowed.
      if (!Latched && !compareControl.CanSynchronizeScrollbars)
      {
        IMessageService messageService = compareControl.GetService<IMessageService>();
        if (messageService != null)
        {
          messageService.ShowMessage("Scrollbar synchronization is inaccessible when word wrap is on",
                                     string.Empty, System.Windows.Forms.MessageBoxIcon.Warning); 
        }
      }
      else
      compareControl.Options.EnableScrollSynchronization = !compareControl.IsSynchronizeScrollbars;
      return true;
    }
    #endregion
  }
}
