namespace VelneNo.Syntax
{
  /// <summary>
  /// Language's IScheme names that it does not declare itself: a4c() and Styles are its tokens,
  /// SetLanguage() and a39() set its name.
  /// </summary>
  internal partial class Language
  {
    IEntryCollection IScheme.a4c()
    {
      return this.Tokens();
    }

    IEntryCollection IScheme.Styles
    {
      get { return this.Tokens(); }
    }

    void IScheme.SetLanguage(string value)
    {
      this.SetName(value);
    }

    void IScheme.a39(string value)
    {
      this.SetName(value);
    }
  }
}
