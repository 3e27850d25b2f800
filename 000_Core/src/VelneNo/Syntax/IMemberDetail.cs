namespace VelneNo.Syntax
{
  /// <summary>
  /// One overload or detail line of a completion list member (QC's MemberDetail; a ListMember's
  /// children): modifiers, name, suffix, return type and the description built from them.
  /// </summary>
  public interface IMemberDetail
  {
    string GetSuffix();

    void SetSuffix(string value);

    string GetName();

    void SetName(string value);

    string GetReturnType();

    void SetReturnType(string value);

    string GetModifiers();

    void SetModifiers(string value);

    string GetDescription();

    void SetDescription(string value);

    MemberSource GetSource();

    void SetSource(MemberSource value);
  }
}
