using System;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// What a move to the next page implies, taken from the step being left: run the wizard, and
  /// whether the wizard is then done, cleanly or with errors.
  /// </summary>
  [Flags]
  public enum WizardNavigationFlags
  {
    None = 0,
    CallExecute = 1,
    WizardFinished = 2,
    WizardFinishedWithErrors = 4
  }
}
