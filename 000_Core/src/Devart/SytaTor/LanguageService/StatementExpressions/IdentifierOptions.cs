using System;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>How an item of a statement answers its identifier (its name, or its alias with MarkAliases). The designer
  /// asks for the name it knows a FROM item by (the table model's identifier, a column's prefix) also as
  /// PrimaryOwnerAlias, TableAlias, Meta and DbObjectFullName: MarkAliases.</summary>
  [Flags]
  public enum IdentifierOptions
  {
    None = 0,
    SkipWildCards = 1,
    MarkAliases = 2,
    IdentifierQuotationOnDemand = 4,
    DotsInMultiIdentifier = 8,
    OmitQuotation = 16,
    RemoveDatabase = 32,
    /// <summary>004's editors ask for the name with its quotes and the alias in its case: the text as written keeps both.</summary>
    QuotedIdentifier = 64,
    KeepAliasCase = 128,
    PrimaryOwnerAlias = MarkAliases,
    TableAlias = MarkAliases,
    Meta = MarkAliases,
    DbObjectFullName = MarkAliases,
    /// <summary>The name a FROM item is known by (004's Id and Simple), an item's text as written with its quotes
    /// (PreserveQuotation, QualifiedValue), and PureIdentifier: a table's or column's own name, not its alias or qualifier.</summary>
    Id = MarkAliases,
    Simple = MarkAliases | SkipWildCards,
    PreserveQuotation = QuotedIdentifier,
    QualifiedValue = None,
    PureIdentifier = 256
  }
}
