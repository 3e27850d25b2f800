using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.Shell;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// SQL Server's parser as the completion's context collector (023's CodeContextCollector) runs it for a member
  /// list request: the studio's language service hands it out, and its clause actions give the context at the caret.
  /// </summary>
  public class SqlServerParserTests
  {
    // SELECT t.| (and t. in the other clauses of a statement with the alias t): the code context is that clause's,
    // so the list offers columns; the caret after FROM gives table sources instead.
    [Fact]
    public void AnAliasDotGivesTheColumnContextOfTheClauseTheCaretIsIn()
    {
      var options = new Mock<IOptionService>();
      options.Setup(o => o.GetOptionGroup("ZalbeLiaOptions")).Returns(new Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup(null));
      Guid languageId = typeof(ILanguageService).GUID;
      object previous = ServiceManager.GetService(typeof(IOptionService).GUID), features = ServiceManager.GetService(typeof(IFeaturesService).GUID);
      object language = ServiceManager.GetService(languageId);
      ServiceManager.AddService(typeof(IOptionService).GUID, options.Object);
      ServiceManager.AddService(typeof(IFeaturesService).GUID, new Mock<IFeaturesService>().Object);
      ServiceManager.AddService(languageId, new DataConnectionModule().GetService(languageId)); // as the start's registry names it
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var container = new IocContainer(Guid.NewGuid(), new IocContainer());
        container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
        ((IIocModuleRegistration)Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration"))).Register(container);
        var host = new Mock<IZalbeLiaWindowHost>();
        host.Setup(h => h.EditorSource).Returns(new Mock<IDbEditorSource>().Object);
        object collector = Activator.CreateInstance(typeof(ContextProcessData).Assembly.GetType("HZ.CodeContextCollector"), container, host.Object, CancellationToken.None);
        Func<string, CodeContext> contextAt = text =>
        {
          var caret = new Point(text.Length, 0);
          var data = new ContextProcessData(new ContextRequestData(ZalbeLiaFeature.MemberList, caret, 0), null) { RelativePosition = caret };
          data.Context = new EntireContext { SyntaxContext = new Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext(caret, new List<string> { "t" }) };
          var tokens = new SqlServerTokenSourceProvider();
          return (CodeContext)collector.GetType().GetMethod("GetCodeContext").Invoke(collector, new object[]
            { new TokenStream(tokens.GetTokens(text)), new TokenStream(tokens.GetTokens(" ")), data, new SqlScriptState(), StartParseRule.SqlScript });
        };

        CodeContext select = contextAt("SELECT a, t.");
        Assert.Equal(CodeContexts.SelectColumn, select.Id);
        Assert.True(select.TypeFilter.Contains(DeclarationType.Column));
        Assert.True(select.Keywords.IsIdentifierExpected);
        Assert.Equal(CodeContexts.Expression, contextAt("SELECT * FROM dbo.T t WHERE t.a = 1 AND t.").Id);
        Assert.Equal(CodeContexts.JoinCondition, contextAt("SELECT * FROM dbo.T t JOIN dbo.U u ON u.a = t.").Id);
        Assert.Equal(CodeContexts.OrderBy, contextAt("SELECT * FROM dbo.T t ORDER BY t.").Id);
        Assert.Equal(CodeContexts.TableSource, contextAt("SELECT t.a FROM ").Id);
        Assert.Equal(CodeContexts.SelectColumn, contextAt("SELECT * FROM (SELECT a FROM dbo.U) t WHERE t.a IN (SELECT t.").Id);
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
        if (previous != null)
          ServiceManager.AddService(typeof(IOptionService).GUID, previous);
        if (features != null)
          ServiceManager.AddService(typeof(IFeaturesService).GUID, features);
        if (language != null)
          ServiceManager.AddService(languageId, language);
      }
    }
  }
}
