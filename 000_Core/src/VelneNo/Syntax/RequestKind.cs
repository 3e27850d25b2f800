namespace VelneNo.Syntax
{
  /// <summary>
  /// The kind of a request to a parser.
  /// </summary>
  public enum RequestKind
  {
    None = 0
  }
}
