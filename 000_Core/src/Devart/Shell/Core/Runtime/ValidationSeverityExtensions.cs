namespace Devart.Shell.Core.Runtime
{
  public static class ValidationSeverityExtensions
  {
    /// <summary>Whether the finding makes the value unusable.</summary>
    public static bool IsError(this ValidationSeverity severity)
    {
      return severity == ValidationSeverity.Error;
    }
  }
}
