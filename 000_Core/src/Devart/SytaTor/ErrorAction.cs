using System;

namespace Devart.SytaTor
{
  public enum ErrorAction
  {
    Abort,
    Retry,
    Resume,
    Ignore,
    Continue,
    IgnoreAll,
    Cancel,

    /// <summary>Go on past this error and every later one without asking again.</summary>
    Always,

    /// <summary>Stop the operation as failed.</summary>
    Fail,

    /// <summary>Stop at this error (013's SchemaWizard answers it for Yes).</summary>
    Break
  }
}
