using System;

namespace Devart.Shell.Wizards
{
  /// <summary>Raised by a wizard when its run has ended; Close asks the window to close.</summary>
  public class WizardExecutionDoneEventArgs : EventArgs
  {
    private readonly bool close;

    public WizardExecutionDoneEventArgs()
      : this(false)
    {
    }

    public WizardExecutionDoneEventArgs(bool close)
    {
      this.close = close;
    }

    public bool Close
    {
      get { return close; }
    }
  }
}
