namespace Devart.Shell.Common.Utils
{
  /// <summary>What FileUtils.ValidatePath found.</summary>
  public enum ValidatePathResult
  {
    /// <summary>The path is well formed (its file was not looked for).</summary>
    Valid,

    /// <summary>The path is well formed and its file exists.</summary>
    Exists,

    /// <summary>The path is well formed but no file stands there.</summary>
    NotExists,

    /// <summary>The path is empty or not a path.</summary>
    PathNotValid
  }
}
