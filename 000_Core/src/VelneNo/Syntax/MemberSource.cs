namespace VelneNo.Syntax
{
  /// <summary>
  /// Where a member detail of a completion list comes from (MemberDetail.GetSource/SetSource).
  /// No file names a value of it; a fresh detail holds the default (0).
  /// </summary>
  public enum MemberSource
  {
  }
}
