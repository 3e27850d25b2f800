using System;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Resources;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Global settings of code completion & header generation
  /// </summary>
  public static class GenerationSettingName
  {
    /// <summary>
    /// Generate as clause
    /// </summary>
    public const string GenerateAsClause = "GenerateAsClause";

    /// <summary>
    /// Local Owners - имена собственных schema - для формирования LocalOwner скоупа
    /// </summary>
    public const string LocalOwners = "LocalOwners";

    /// <summary>
    /// SyntaxContext - синтаксический контекст
    /// </summary>
    public const string SyntaxContext = "SyntaxContext";

    /// <summary>
    /// CodeContext - информация для эвристик
    /// </summary>
    public const string CodeContext = "CodeContext";

    /// <summary>
    /// Environment - информация об окружении - DbName DefaultSchemaName etc
    /// </summary>
    public const string Environment = "Environment";

    /// <summary>
    /// GenerateAlias - Controls the generation of table/view alias.
    /// </summary>
    public const string GenerateAlias = "GenerateAlias";

    /// <summary>
    /// ForceQuote - Controls the qualification of identifiers by default schema name.
    /// </summary>
    public const string ForceQuote = "ForceQuote";
    /// <summary>
    /// Key for the kind of quotes to put around identifiers.
    /// </summary>
    public const string QuotesKind = "QuotesKind";

    /// <summary>
    /// FullName - Controls the generation a fully qualified name of database objects (NewYork.HumanResources.Employees).
    /// </summary>
    public const string FullName = "FullName";

    /// <summary>
    /// The misspelled value is the stored key, so it has to stay as written.
    /// </summary>
    public const string AvaliableTypes = "AvaliableTypes";

    public const string ValidateTableVariable = "ValidateTableVariable";

    /// <summary>
    /// Key for the default owners map that is used to resolve names which are not qualified.
    /// </summary>
    public const string DefaultOwners = "DefaultOwners";
    
    /// <summary>
    /// InsertMode - the mode of insert completion item into text. Uses by ZalbeLiaExport.
    /// </summary>
    public const string InsertMode = "InsertMode";

    /// <summary>
    /// CharData - Available symbols that may be inserted in text after current. Uses by ZalbeLiaExport.
    /// </summary>
    public const string CharData = "CharData";
  }
}
