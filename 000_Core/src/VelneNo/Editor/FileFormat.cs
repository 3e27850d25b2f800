namespace VelneNo.Editor
{
  /// <summary>
  /// The form in which the editor writes or reads its text (plain text first).
  /// </summary>
  public enum FileFormat
  {
    a = 0,
    b = 1,
    c = 2,
    d = 3
  }
}
