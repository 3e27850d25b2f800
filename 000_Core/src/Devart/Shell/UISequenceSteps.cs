using System;

namespace Devart.Shell
{
  /// <summary>
  /// What a wizard's current step means to its window (Wizard.Steps, from GetUISequenceStep): an
  /// ordinary step that goes on to the next page, a step that runs the wizard when left, a step
  /// whose running work updates it, and the final step after which the window closes.
  /// </summary>
  [Flags]
  public enum UISequenceSteps
  {
    None = 0,
    Next = 1,
    Execute = 2,
    Update = 4,
    UpdateExError = 8,
    Finish = 16,

    /// <summary>The sequence stops here: the final step.</summary>
    Stop = Finish
  }
}
