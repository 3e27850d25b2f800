namespace Devart.Shell.Core.Runtime
{
  /// <summary>How bad a validation's finding is.</summary>
  public enum ValidationSeverity
  {
    None,
    Warning,
    Error
  }
}
