using System;

namespace Devart.SytaTor
{
  /// <summary>What a backup or export does on an error (the "ErrorHandlingMode" option).</summary>
  public enum ErrorHandlingMode
  {
    Prompt,
    Ignore,
    IgnoreAll,
    StopOnError,

    // The names the error options page of the export wizards gives the same modes.
    ErrorPrompt = Prompt,
    ErrorIgnore = Ignore,
    ErrorAbort = StopOnError,
    Normal = Prompt, Abort = StopOnError // the names the copy database wizard and its command line give them
  }
}
