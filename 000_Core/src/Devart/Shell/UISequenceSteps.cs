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
    Stop = Finish,
    /// <summary>A page passed over in the list of steps.</summary>
    Skip = 32,
    /// <summary>The page after which the run starts.</summary>
    Start = 64,
    /// <summary>The page that shows the run's progress (updated by the running work).</summary>
    Progress = Update,
    /// <summary>The last page, shown when the run is over.</summary>
    Final = Finish,
    /// <summary>A page of the run's options.</summary>
    Options = 128,
    /// <summary>A page of what is imported.</summary>
    Import = 256,
    /// <summary>A page of the error handling options.</summary>
    Errors = 512,
    /// <summary>A page where the source (a connection, a file) is chosen.</summary>
    Choose = 1024,
    /// <summary>The names the test support's wizards give their target, progress and finish pages.</summary>
    EnableNext = Start,
    Data = Start,
    Configuration = Start,
    WorkingPage = Start,
    DisableCancel = Progress,
    Preview = Progress,
    Execution = Progress,
    ResultsPage = Progress,
    End = Final,
    Results = Final,

    /// <summary>The names 020's link wizard gives its link (the last page filled in), progress and finish pages.</summary>
    LinkPage = LastUserPageForImmediateExeution,
    ProgressPage = Progress,
    FinishPage = Final,

    /// <summary>The last page before the wizard generates its script and runs it: the run starts from it.</summary>
    AboveGenerate = 2048 | Execute,

    /// <summary>The last page the user fills in; the wizard runs from it at once.</summary>
    LastUserPageForImmediateExeution = 4096 | Execute,

    /// <summary>A page that the step count leaves out (the progress page).</summary>
    NonCountablePage = 8192,

    /// <summary>The schema export's steps that add objects (a project's) and that follow an export: 012's connection
    /// page keeps its template list as it is while a wizard runs in either.</summary>
    AddObjects = 16384,
    AfterExport = 32768
  }
}
