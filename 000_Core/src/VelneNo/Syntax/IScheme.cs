namespace VelneNo.Syntax
{
  /// <summary>
  /// A highlighting scheme as the highlighters and styles see it (Language implements it): its
  /// styles (Tokens()/a4c()/Styles), comment and string settings, name and file extension.
  /// SetLanguage()/a39() name the scheme's language.
  /// </summary>
  public interface IScheme
  {
    IEntryCollection Tokens();

    IEntryCollection a4c();

    IEntryCollection Styles { get; }

    void SetLineComment(string value);

    void SetStringDelimiter(string value);

    string FileExtension();

    void SetLanguage(string value);

    void a39(string value);
  }
}
