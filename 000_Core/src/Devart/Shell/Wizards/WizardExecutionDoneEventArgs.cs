using System;

namespace Devart.Shell.Wizards
{
  /// <summary>Raised by a wizard when its run has ended; Close asks the window to close.</summary>
  public class WizardExecutionDoneEventArgs : EventArgs
  {
    private readonly bool close;
    private readonly Exception error;

    public WizardExecutionDoneEventArgs()
      : this(false)
    {
    }

    public WizardExecutionDoneEventArgs(bool close)
    {
      this.close = close;
    }

    /// <summary>The run ended with the error (null when it succeeded).</summary>
    public WizardExecutionDoneEventArgs(Exception error, bool close)
      : this(close)
    {
      this.error = error;
    }

    /// <summary>The error the run ended with; null when it succeeded.</summary>
    public Exception Error
    {
      get { return error; }
    }

    public bool Close
    {
      get { return close; }
    }
  }
}
