using System;

namespace Devart.Shell.Common.Utils
{
  /// <summary>What FileUtils.ValidatePath checks besides the path's form.</summary>
  [Flags]
  public enum ValidatePathOptions
  {
    None = 0,

    /// <summary>Tell whether the file exists.</summary>
    CheckExists = 1
  }
}
