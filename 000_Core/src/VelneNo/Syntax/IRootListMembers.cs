namespace VelneNo.Syntax
{
  /// <summary>
  /// The top-level member list (QC's RootListMembers; the lexer's alias bu): ListBuilder keeps
  /// no duplicate table and no details for it, and its members wrap their display names while
  /// it is editable.
  /// </summary>
  public interface IRootListMembers : IListMembers
  {
  }
}
