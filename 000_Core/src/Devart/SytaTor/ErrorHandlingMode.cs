using System;

namespace Devart.SytaTor
{
  /// <summary>What a backup or export does on an error (the "ErrorHandlingMode" option).</summary>
  public enum ErrorHandlingMode
  {
    Prompt,
    Ignore,
    IgnoreAll,
    StopOnError
  }
}
