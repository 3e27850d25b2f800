namespace VelneNo.Syntax
{
  /// <summary>
  /// ListMembersCollection under the names RegexLexerBase calls: cu shows the methods (the
  /// Visible flag that ListMembersSurrogate stores as ShowMethods), cw selects an entry.
  /// </summary>
  internal partial class ListMembersCollection
  {
    void IListMembers.cu(bool value)
    {
      this.SetVisible(value);
    }

    void IListMembers.cw(int index)
    {
      this.SetSelectedIndex(index);
    }
  }
}
