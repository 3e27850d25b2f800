namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The steps around a wizard's run that a wizard may take part in (044's SytaTorWizard checks its connection's open
  /// transaction before, and commits or rolls it back after).
  /// </summary>
  public abstract partial class Wizard
  {
    /// <summary>Called before the run; false stops it. The base lets it run.</summary>
    protected virtual bool PreExecute()
    {
      return true;
    }

    /// <summary>Called when the run ended without failure and was not aborted.</summary>
    protected virtual void OnExecutionSucceeded()
    {
    }

    /// <summary>Called when the run failed or was aborted.</summary>
    protected virtual void OnExecutionFailed(bool aborted)
    {
    }
  }
}
