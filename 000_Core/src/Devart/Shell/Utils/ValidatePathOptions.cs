using System;

namespace Devart.Shell.Utils
{
  /// <summary>What FileUtils.ValidatePath does beyond checking the path's form.</summary>
  [Flags]
  public enum ValidatePathOptions
  {
    None = 0,
    /// <summary>Creates the path's folder when it does not exist.</summary>
    EnsurePathExists = 1,
    /// <summary>Tells whether the file exists.</summary>
    CheckExists = 2
  }
}
