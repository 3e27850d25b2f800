namespace VelneNo.Syntax
{
  /// <summary>
  /// One rule (lexer state) of a highlighting scheme as the scheme and its sections see it
  /// (GroupItem implements it): a25() its name, a29() whether its words match case-sensitively,
  /// a3e() its index among the scheme's rules (the state number a section switches to).
  /// </summary>
  internal interface Group
  {
    string a25();

    bool a29();

    int a3e();
  }
}
