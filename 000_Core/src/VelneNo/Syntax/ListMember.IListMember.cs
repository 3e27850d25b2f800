namespace VelneNo.Syntax
{
  /// <summary>
  /// ListMember under the name RegexLexerBase reads it by: a7b is the member's name.
  /// </summary>
  internal partial class ListMember
  {
    string IListMember.a7b()
    {
      return this.GetName();
    }
  }
}
