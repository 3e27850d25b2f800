namespace Devart.Shell
{
  /// <summary>
  /// The outcome of a wizard's run: returned by IWizard.Execute, filled by the wizard while it
  /// runs (its finish page shows Description and Summary).
  /// </summary>
  public class WizardResult
  {
    private WizardResultState state;
    private string description;
    private string summary;

    public WizardResultState State
    {
      get { return state; }
      set { state = value; }
    }

    public string Description
    {
      get { return description; }
      set { description = value; }
    }

    public string Summary
    {
      get { return summary; }
      set { summary = value; }
    }

    /// <summary>Back to the state before a run.</summary>
    public void Reset()
    {
      state = WizardResultState.Undefined;
      description = null;
      summary = null;
    }
  }
}
