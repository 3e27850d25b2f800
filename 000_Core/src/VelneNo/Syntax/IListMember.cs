namespace VelneNo.Syntax
{
  /// <summary>
  /// An entry of a completion/member list (QC's ListMember): name, display name, label,
  /// description, image, category, tag, its owner list and its detail children. RegexLexerBase
  /// reads the name under the obfuscated name a7b (its sort comparer and item search; the
  /// lexer's alias bq stands for this interface).
  /// </summary>
  public interface IListMember
  {
    void Reset();

    string GetLabel(bool full);

    string GetSignatureText();

    IListMembers GetOwner();

    void SetOwner(IListMembers value);

    string GetName();

    void SetName(string value);

    /// <summary>The member's name (GetName), as RegexLexerBase calls it.</summary>
    string a7b();

    string GetDisplayName();

    void SetDisplayName(string value);

    string GetTypeName();

    void SetTypeName(string value);

    string GetDescription();

    void SetDescription(string value);

    int GetImageIndex();

    void SetImageIndex(int value);

    string GetCategory();

    void SetCategory(string value);

    object GetTag();

    void SetTag(object value);

    string GetLabel();

    void SetLabel(string value);

    IMemberDetail[] GetChildren();

    void SetChildren(IMemberDetail[] value);

    int GetDepth();

    void SetDepth(int value);

    bool GetHasDetails();

    void SetHasDetails(bool value);

    string GetSignature();

    void SetSignature(string value);

    int GetChildIndex();

    void SetChildIndex(int value);
  }
}
