namespace VelneNo.Syntax
{
  /// <summary>
  /// A completion/member list (QC's ListMembersCollection; the lexer's alias bs): an item
  /// collection of IListMember entries with the show-fields/properties/inherited/descriptions
  /// switches. RegexLexerBase calls two members under obfuscated names: cu (show the methods:
  /// the list's Visible flag, which the list's serializer stores as ShowMethods) and cw (select
  /// an entry: SetSelectedIndex).
  /// </summary>
  public interface IListMembers : IItemCollection
  {
    IListMember GetMember(int index);

    IListMember CreateMember();

    IListMember AddMember();

    IListMember InsertMember(int index);

    IListMember GetItemAt(int index);

    void EnableDescriptions();

    void HideInherited();

    void EnableFields();

    void EnableProperties();

    bool GetShowFields();

    void SetShowFields(bool value);

    bool GetShowProperties();

    void SetShowProperties(bool value);

    bool GetShowInherited();

    void SetShowInherited(bool value);

    bool GetShowDescriptions();

    void SetShowDescriptions(bool value);

    /// <summary>Shows or hides the methods (the list's Visible flag).</summary>
    void cu(bool value);

    /// <summary>Selects the entry at <paramref name="index"/> (-1: none).</summary>
    void cw(int index);
  }
}
