/*
 * Toggles synchronized scrolling of the compare panes and shows the toggle's state. When
 * synchronization is not possible, it shows a warning through the message service instead.
 */
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
  public class SynchronizeScrollbarsAction : ILatchedAction
  {
    private readonly TextCompareControl compareControl;

    public SynchronizeScrollbarsAction(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    #region ILatchedAction Members

    public bool Enabled
    {
      get
      {
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
          if (!(unit.Editor is IStubTextEditor))
            return true;
        return false;
      }
    }

    public bool Latched
    {
      get
      {
        // Needs synchronization to be possible, at least one editor that is not a stub, and the
        // option currently on.
        return compareControl.CanSynchronizeScrollbars && Enabled && compareControl.IsSynchronizeScrollbars;
      }
    }

    #endregion

    #region IAction Members

    public string Description
    {
      get { return "Synchronize Scrollbars action"; }
    }

    public bool Execute(params object[] args)
    {
      // Latched already requires CanSynchronizeScrollbars, so this branch runs exactly when
      // synchronization is possible, and it flips the option from its current state; otherwise the
      // warning appears only if a message service is available.
      if (Latched || compareControl.CanSynchronizeScrollbars)
      {        
        compareControl.Options.EnableScrollSynchronization = !compareControl.IsSynchronizeScrollbars;
      }
      else
      {
        IMessageService service = compareControl.GetService<IMessageService>();
        if (service != null)
          service.ShowMessage("Scrollbar synchronization is inaccessible when word wrap is on", string.Empty, MessageBoxIcon.Exclamation);
      }
      return true;
    }

    #endregion
  }
}
