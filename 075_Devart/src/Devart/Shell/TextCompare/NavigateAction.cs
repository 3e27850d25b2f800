using System;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a navigate action.
  /// </summary>
  public abstract class NavigateAction : IAction
  {
    #region Fields

    private readonly TextCompareControl compareControl;
    private readonly bool next;
    private readonly bool onlyConflicts;

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigateAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    /// <param name="isNext">if set to <see langword="true"/> the is next.</param>
    /// <param name="onlyConflicts">if set to <see langword="true"/> the only conflicts.</param>
    public NavigateAction(TextCompareControl compareControl, bool isNext, bool onlyConflicts)
    {
      this.compareControl = compareControl;
      this.next = isNext;
      this.onlyConflicts = onlyConflicts;
    }
    #endregion

    #region Properties
    protected TextCompareControl CompareControl
    {
      get { return compareControl; }
    }

    /// <summary>
    /// Gets a value indicating whether <see cref="NavigateAction"/> is enabled.
    /// </summary>
    /// <value><see langword="true"/> if enabled; otherwise, <see langword="false"/>.</value>
    public bool Enabled
    {
      get { return IsEnabled; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string Description
    {
      get { return "Navigate Action"; }
    }
    /// <summary>
    /// Derived actions decide availability; Enabled only forwards to this.
    /// </summary>
    protected abstract bool IsEnabled { get;}
    #endregion

    #region Methods
    /// <summary>
    /// Executes a navigate action.
    /// </summary>
    /// <param name="args">The action arguments.</param>
    bool IAction.Execute(params object[] args)
    {
      // Without an active unit there is nothing to move in, and the action reports that it did not
      // run.
      if (compareControl.ActiveUnit != null)
      {        
        // Moves forward or back by the constructor flag, scrolling the target into view, and skips
        // plain changes when only conflicts are wanted.
        compareControl.ActiveUnit.NavigateHelper.NavigateWithScroll(next, true, onlyConflicts);      
        return true;
      }
      return false;
    }
    #endregion

  }
}
