namespace Devart.Shell
{
  /// <summary>How a wizard's run ended (WizardResult.State).</summary>
  public enum WizardResultState
  {
    Undefined = 0,
    Finish,
    Canceled,
    Failed
  }
}
