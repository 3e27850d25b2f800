namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The FROM list of a statement: its tables and subqueries.</summary>
  public class FromItemCollection : ExpressionCollection<FromListItem>
  {
    public FromItemCollection()
    {
    }

    public FromItemCollection(bool keepParents)
      : base(keepParents)
    {
    }

    /// <summary>The item the statement knows by this name (its alias, else its name with or without schema), case aside; null if none.</summary>
    public FromListItem GetByAlias(string alias)
    {
      foreach (FromListItem item in this)
        if (string.Equals(item.GetIdentifier(IdentifierOptions.MarkAliases), alias, System.StringComparison.OrdinalIgnoreCase)
            || string.Equals(item.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards), alias, System.StringComparison.OrdinalIgnoreCase))
          return item;
      return null;
    }

    /// <summary>The item whose identifier in these options is the given one, case aside; null if none.</summary>
    public FromListItem GetByIdentifier(string identifier)
    {
      return GetByIdentifier(identifier, IdentifierOptions.Id);
    }

    public FromListItem GetByIdentifier(string identifier, IdentifierOptions options)
    {
      foreach (FromListItem item in this)
        if (string.Equals(item.GetIdentifier(options), identifier, System.StringComparison.OrdinalIgnoreCase))
          return item;
      return null;
    }
  }
}
