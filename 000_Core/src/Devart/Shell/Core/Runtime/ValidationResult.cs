namespace Devart.Shell.Core.Runtime
{
  /// <summary>The outcome of checking a value: its severity and, for a finding, the text that tells it.</summary>
  public class ValidationResult
  {
    public static readonly ValidationResult OKResult = new ValidationResult(ValidationSeverity.None, null);

    public ValidationResult(ValidationSeverity severity, string description)
    {
      Severity = severity;
      Description = description;
    }

    public ValidationSeverity Severity { get; private set; }

    public string Description { get; private set; }

    public static ValidationResult CreateError(string description)
    {
      return new ValidationResult(ValidationSeverity.Error, description);
    }
  }
}
