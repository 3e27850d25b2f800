using System;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database language's service: it makes the formatter of the language's SQL text and holds
  /// the rules of its object names.
  /// </summary>
  public interface IDbLanguageService
  {
    ICodeFormatter CreateFormatter();

    /// <summary>Parses the script into the objects it creates (info.DbObjects), telling whether it has syntax errors.</summary>
    void GetDatabaseObjects(System.IO.TextReader reader, DbObjectsInfo info);

    /// <summary>A new language source for a SQL editor.</summary>
    Devart.Shell.LanguageService.IEditorSource CreateSource();

    ISchemaObjectNameConverter NameConverter { get; }

    /// <summary>Parses the text from the given rule into its expression (a select statement answers an ISelectExpression).</summary>
    object GetExpression(string text, StartParseRule startRule, ISqlScriptState state);

    /// <summary>Parses the text into the statement model, as the given place of a statement takes it.</summary>
    object GetExpression(string text, Devart.SytaTor.LanguageService.StatementExpressions.CodeContext codeContext);
  }
}
