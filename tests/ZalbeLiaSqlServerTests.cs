using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The SQL Server half of the code completion (027): its contexts' candidate kinds and the order
  /// of its keywords in the member list.
  /// </summary>
  public class ZalbeLiaSqlServerTests
  {
    private static object Create(string name, params object[] args) =>
      Activator.CreateInstance(typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer." + name), args);

    [Fact]
    public void TableNamesAreOfferedWithSchemasAsQualifiers()
    {
      // select * from |
      var context = (CodeContext)Create("TableSchemaContext", CodeContexts.TableSource);

      Assert.True(context.TypeFilter.Contains(DeclarationType.Table | DeclarationType.Database | DeclarationType.Schema));
      Assert.False(new TableContext(CodeContexts.TableSource).TypeFilter.Contains(DeclarationType.Schema));
    }

    [Fact]
    public void KeywordsComeBeforeCommandsEachInTextOrder()
    {
      var keywords = new List<KeywordItem>
      {
        new KeywordItem(1, "SELECT", TokenCategory.Command),
        new KeywordItem(2, "where", TokenCategory.Keyword),
        new KeywordItem(3, "DELETE", TokenCategory.Command),
        new KeywordItem(4, "as", TokenCategory.Keyword),
      };

      // The member list sorts its keywords with the provider's comparer (SortedKeywordList).
      keywords.Sort((IComparer<KeywordItem>)Create("SqlServerKeywordComparer"));

      Assert.Equal(new[] { "as", "where", "DELETE", "SELECT" }, keywords.Select(k => k.Text).ToArray());
    }

    // The SQL provider's registration, as the studio runs it into the provider's container: the
    // completion factory, one SQL Server types tree (schema objects under a database's schemas) and
    // the SQL Server search tree builder on it.
    [Fact]
    public void TheSqlProviderContainerGetsTheSqlServerCompletionClasses()
    {
      Type registration = typeof(CodeContext).Assembly.GetType("Devart.SytaTor.ZalbeLia.SqlServer.IocModuleRegistration");
      Func<Type, string> containerId = type => ((IocRegistrationAttribute)Attribute.GetCustomAttribute(type, typeof(IocRegistrationAttribute))).ContainerId;
      Assert.Equal(containerId(typeof(Devart.SytaTor.SqlServer.IocModuleRegistration)), containerId(registration)); // the SQL provider's
      var container = new IocContainer(Guid.NewGuid(), new IocContainer()); // a provider container is a child of the root
      ((IIocModuleRegistration)Activator.CreateInstance(registration)).Register(container);
      IServerTypesTree tree = container.Resolve<IServerTypesTree>();
      Assert.Same(tree, container.Resolve<IServerTypesTree>());
      Assert.Contains(tree.Database.Single(node => node.Type == DbObjectType.Schema), node => node.Type == DbObjectType.Table);
      Assert.Equal("SqlSearchTreeBuilder", container.Resolve<Devart.SytaTor.ZalbeLia.Core.Search.SearchTreeBuilder>().GetType().Name);
      Assert.True(container.IsRegistered<IZalbeLiaFactory>());
    }

    [Fact]
    public void FactoryExtendsTheColumnContextWithVariablesAndFallsBackToTheCore()
    {
      IServerTypesTree typesTree = CodeContext.TypesTree;
      try
      {
        var factory = (IZalbeLiaFactory)Create("SqlServerCompleteFactory", new Mock<IIocContainer>().Object);

        // update t set | = @x: columns, and variables too
        var columns = (CodeContext)factory.CreateContext(CodeContexts.CrudColumnListWithVariable);
        Assert.True(columns.TypeFilter.Contains(DeclarationType.Column | DeclarationType.Variable));
        Assert.False(((CodeContext)factory.CreateContext(CodeContexts.Column)).TypeFilter.Contains(DeclarationType.Variable));
        // a context with no SQL Server case is the core's
        Assert.IsType<TableContext>(factory.CreateContext(CodeContexts.TableSource));
      }
      finally
      {
        CodeContext.TypesTree = typesTree;
      }
    }
  }
}
