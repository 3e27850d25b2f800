using System;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The start of an asynchronous run (a wizard whose DoExecuteInternal goes on after it returns tells when its work
  /// begins, as ExecutionDone tells when it ends) and a second run after a failed one.
  /// </summary>
  public abstract partial class Wizard
  {
    public event EventHandler ExecutionBegun;

    protected virtual void OnExecutionBegun(EventArgs e)
    {
      ExecutionBegun?.Invoke(this, e);
    }

    /// <summary>Lets the wizard run again (after a run that failed): not run, not aborted, the result cleared.</summary>
    public virtual void ExecuteAgain()
    {
      executed = false;
      aborted = false;
      wizardResult.Reset();
    }
  }
}
