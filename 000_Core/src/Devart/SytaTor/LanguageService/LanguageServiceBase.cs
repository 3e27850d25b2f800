using System.IO;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// The base of a database language's service: it parses a query text, or a part of it, into the
  /// statement model that the query builder edits. The language's formatter, sources and name rules
  /// are its provider's.
  /// </summary>
  public abstract class LanguageServiceBase : IDbLanguageService
  {
    public abstract ICodeFormatter CreateFormatter();

    public abstract void GetDatabaseObjects(TextReader reader, DbObjectsInfo info);

    public abstract Devart.Shell.LanguageService.IEditorSource CreateSource();

    public abstract ISchemaObjectNameConverter NameConverter { get; }

    public abstract object GetExpression(string text, StartParseRule startRule, ISqlScriptState state);

    /// <summary>Parses the text as the given place of a statement takes it (a whole SELECT for Unknown).</summary>
    public virtual object GetExpression(string text, CodeContext codeContext)
    {
      return new StatementParser(this, text).Parse(codeContext);
    }
  }
}
