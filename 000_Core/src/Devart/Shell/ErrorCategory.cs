namespace Devart.Shell
{
  /// <summary>
  /// The kind of an error list entry. Error, CriticalError and SyntaxError (1, 2 and 5) are the
  /// kinds that count as failures; the others are warnings and messages of the parts' own kinds.
  /// </summary>
  public enum ErrorCategory
  {
    None = 0,
    Error = 1,
    CriticalError = 2,
    Warning = 3,
    Message = 4,
    SyntaxError = 5,
    Critical,
    Fatal,
    FatalError,
    SevereError,
    Exception,
    Exceptoin,
    ExceptionMessage,
    ServerException,
    UserException,
    CompilerError,
    ParsingError,
    Parser,
    Syntax,
    Schema,
    Statement,
    ObjectResolution,
    MissingItem,
    ExpectedTokens,
    Runtime,
    RuntimeError,
    ProcedureError,
    Performance,
    Info,
    Information,
    Informational,
    Diagnostic,
    Debug,
    Background,
    Task
  }
}
