using System;
using System.IO;
using Devart.Shell.LanguageService;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// SQL Server's language service, registered in the SQL provider's container (037's
  /// IocModuleRegistration): the SQL document's editor source with T-SQL colours, the [ ] name rules, the formatter,
  /// and the statement model of a query text (LanguageServiceBase). As the studio's SQL language service
  /// (Devart.SytaTor.LanguageService.ILanguageService) it hands out SQL Server's parser, and the other parts of
  /// the language from the SQL provider's container.
  /// </summary>
  public class SqlServerLanguageService : LanguageServiceBase, Devart.Shell.LanguageService.ILanguageService, Devart.SytaTor.LanguageService.ILanguageService
  {
    private readonly SqlServerNameConverter nameConverter = new SqlServerNameConverter();

    public Guid Id
    {
      get { return Devart.Shell.Constants.SqlProviderId; }
    }

    public object SyntaxSchema
    {
      get { return null; }
    }

    public override IEditorSource CreateSource()
    {
      return new SqlServerSource(this);
    }

    public override ISchemaObjectNameConverter NameConverter
    {
      get { return this.nameConverter; }
    }

    /// <summary>The formatter of SQL Server's text: words in their text case, a text as written.</summary>
    public override ICodeFormatter CreateFormatter()
    {
      return new SqlServerCodeFormatter();
    }

    /// <summary>No parser of SQL Server's scripts into their objects is in the studio yet.</summary>
    public override void GetDatabaseObjects(TextReader reader, DbObjectsInfo info)
    {
      throw new NotSupportedException("No SQL Server script parser is in this build.");
    }

    /// <summary>A new SQL Server parser for the server; another part (none registered: null) from the SQL provider's container.</summary>
    public T Resolve<T>(IServerInformation serverInformation, params object[] args)
    {
      if (typeof(T) == typeof(ISqlParser))
        return (T)(object)new Devart.SytaTor.LanguageService.SqlServer.SqlServerParser(serverInformation);
      Devart.Shell.IIocContainer container = this.CreateScriptState();
      return container != null && container.IsRegistered<T>() ? container.Resolve<T>() : default(T);
    }

    /// <summary>A select statement (the query builder's rule) is parsed into the statement model.</summary>
    public override object GetExpression(string text, StartParseRule startRule, ISqlScriptState state)
    {
      return this.GetExpression(text, CodeContext.Unknown);
    }
  }
}
