using System;

namespace Devart.Shell
{
  /// <summary>
  /// The buttons of a wizard's window, as flags: pages and wizards enable or disable several at
  /// once (IWizard.SetButtonsState), and the window applies each flag set to its own button.
  /// </summary>
  [Flags]
  public enum WizardButtons
  {
    None = 0,
    Next = 1,
    Prev = 2,
    Finish = 4,
    Cancel = 8,
    SaveTemplate = 16,
    SaveCommandLine = 32,
    /// <summary>The studio wizards' button that shows the script of the changes.</summary>
    Preview = 64,
    All = Next | Prev | Finish | Cancel | SaveTemplate | SaveCommandLine | Preview,

    /// <summary>The page-level names of the same buttons.</summary>
    NextButton = Next,
    BackButton = Prev,
    FinishButton = Finish,
    PreviewButton = Preview,
    Back = Prev,
    BackNext = Next | Prev,

    /// <summary>
    /// The button that runs the wizard once the page's file has been browsed and its content
    /// chosen (the import settings page ends the sequence with it): the Finish button.
    /// </summary>
    Browse = Finish,
    /// <summary>The names the test support's wizards give the Next and Finish buttons.</summary>
    Forward = Next,
    FINISH = Finish
  }
}
