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

    /// <summary>The provider whose services (formatter, ...) stand in its container: the language's id where it has one.</summary>
    public virtual System.Guid ProviderId
    {
      get { Devart.Shell.LanguageService.ILanguageService language = this as Devart.Shell.LanguageService.ILanguageService; return language != null ? language.Id : System.Guid.Empty; }
    }

    /// <summary>The container a text of the language is formatted in (the provider's).</summary>
    public virtual Devart.Shell.IIocContainer CreateScriptState()
    {
      return Devart.Shell.ServiceManager.GetContainer(ProviderId);
    }

    /// <summary>Whether the builder designs INSERT, UPDATE and DELETE too (the parser reads SELECTs only).</summary>
    /// <summary>The dialect's syntax schema from the provider's container (null where it registers none).</summary>
    public virtual ISyntaxSchema SyntaxSchema
    {
      get { Devart.Shell.IIocContainer container = CreateScriptState(); return container != null && container.IsRegistered<ISyntaxSchema>() ? container.Resolve<ISyntaxSchema>() : null; }
    }

    public virtual bool SupportsDmlExpressions
    {
      get { return false; }
    }

    /// <summary>The analyzer that resolves a statement's names in the connection's tables.</summary>
    public virtual Devart.SytaTor.QueryBuilder.ISelectStatementAnalyzer CreateStatementAnalyzer(DesignStatementType statementType, IDataConnectionSupport connectionSupport)
    {
      return new Devart.SytaTor.QueryBuilder.SelectStatementAnalyzer(connectionSupport);
    }

    /// <summary>A new node of the statement model by its class name (a FROM item: its text set after).</summary>
    public virtual object CreateObject(string name)
    {
      return name == "FromListItem" ? new FromListItem(null) : null;
    }
  }
}
