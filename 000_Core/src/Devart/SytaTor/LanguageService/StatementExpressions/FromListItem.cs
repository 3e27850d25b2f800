namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An item of a FROM list: a table's name (or a subquery), its alias and the text that follows it.</summary>
  public class FromListItem : Expression
  {
    public FromListItem(string text)
      : base(text)
    {
    }

    public string Alias { get; set; }

    public string PostOptions { get; set; }

    /// <summary>The alias with MarkAliases; else the name, without its schema with SkipWildCards.</summary>
    public override string GetIdentifier(IdentifierOptions options)
    {
      if ((options & IdentifierOptions.MarkAliases) != 0 && !string.IsNullOrEmpty(Alias))
        return Alias;
      if ((options & IdentifierOptions.SkipWildCards) != 0 && Text != null)
        return Text.Substring(Text.LastIndexOf('.') + 1);
      return Text;
    }
  }
}
