namespace Devart.Shell.Utils
{
  /// <summary>What FileUtils.ValidatePath found.</summary>
  public enum ValidatePathResult
  {
    /// <summary>The path is valid and the file exists.</summary>
    Valid,
    /// <summary>The file exists (the same as Valid).</summary>
    Exists = Valid,
    /// <summary>The path is valid and its folder exists; the file does not exist.</summary>
    FileNotExisting,
    /// <summary>The path's folder did not exist and was created (EnsurePathExists).</summary>
    PathToFileAccepted,
    /// <summary>The path's folder does not exist.</summary>
    PathNotExisting,
    /// <summary>The path is not a valid file path.</summary>
    Invalid
  }
}
