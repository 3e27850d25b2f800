using System;
using System.Reflection;
using Devart.Shell;
using Devart.SytaTor.Integration;
using EnvDTE;
using EnvDTE80;
using Moq;
using Xunit;

namespace Tests
{
  // Parts 029 and 030: the data and schema compare add-ins as their host (SSMS) loads them; part 013: the schema
  // export option group.
  public class SchemaToolsTests
  {
    class HostServices : IServiceProvider
    {
      public readonly DTE2 Dte;
      public readonly AddIn AddIn = new Mock<AddIn>().Object;

      public HostServices(string registryRoot)
      {
        var dte = new Mock<DTE2>();
        dte.SetupGet(d => d.RegistryRoot).Returns(registryRoot);
        dte.SetupGet(d => d.Version).Returns("2016");
        dte.SetupGet(d => d.Edition).Returns("Standard");
        Dte = dte.Object;
      }

      public object GetService(Type serviceType)
      {
        return serviceType == typeof(DTE2) ? Dte : serviceType == typeof(AddIn) ? (object)AddIn : null;
      }
    }

    static ShellBase LoadModule(string moduleType, HostServices host)
    {
      var module = (IntegrationModuleBase)Activator.CreateInstance(typeof(IntegrationModuleBase).Assembly.GetType(moduleType, true), true);
      return module.Initialize(new IntegratedServiceProvider(host));
    }

    [Fact]
    public void TheSchemaCompareModuleMakesItsShellForTheHostWithTheProductsLinks()
    {
      var host = new HostServices(@"Software\Microsoft\SQL Server Management Studio\13.0");
      ShellBase shell = LoadModule("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareModule", host);

      Assert.Equal("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareShell", shell.GetType().FullName);
      IProductInfo product = shell.ProductInfo;
      Assert.Equal("Devart.SytaTor.SqlSchemaCompare.Integration.SqlSchemaCompareProductInfo", product.GetType().FullName);
      Assert.EndsWith("sytator/sql/schemacompare//docs/index.html", product.GetString(ProductInfoString.Documentation));
      Assert.DoesNotContain(" ", product.GetString(ProductInfoString.Feedback));
    }

    [Fact]
    public void TheDataCompareModuleMakesItsShellForAnOlderManagementStudioAndRefusesAnotherHost()
    {
      ShellBase shell = LoadModule("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareModule",
        new HostServices(@"Software\Microsoft\Microsoft SQL Server\110\Tools\Shell"));
      Assert.Equal("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareShell", shell.GetType().FullName);
      Assert.EndsWith("sytator/sql/datacompare//docs/index.html", shell.ProductInfo.GetString(ProductInfoString.Documentation));
      // The compare window's links read the product's addresses under their *Url names.
      foreach (ProductInfoString link in new[] { ProductInfoString.DevartUrl, ProductInfoString.OnlineHelpUrl, ProductInfoString.SupportUrl,
        ProductInfoString.ForumUrl, ProductInfoString.BlogUrl, ProductInfoString.OrderUrl })
        Assert.Contains("vendor.example", shell.ProductInfo.GetString(link));

      Assert.Throws<InvalidOperationException>(() => LoadModule("Devart.SytaTor.SqlDataCompare.Integration.SqlDataCompareModule",
        new HostServices(@"Software\Vendor\OtherIde\1.0")));
    }

    [Fact]
    public void ADroppedDatabasesStateNeedsItsNameAndAServerThatAnswers()
    {
      MethodInfo getState = typeof(IntegrationModuleBase).Assembly.GetType("Devart.SytaTor.Integration.DatabaseHelper", true)
        .GetMethod("GetDatabaseState", BindingFlags.Public | BindingFlags.Static);
      Func<string, string, Exception> state = (connection, database) =>
        Assert.Throws<TargetInvocationException>(() => getState.Invoke(null, new object[] { connection, database })).InnerException;

      Assert.IsType<ArgumentException>(state("Data Source=127.0.0.1,1;Connect Timeout=1", ""));
      Exception unreachable = state("Data Source=127.0.0.1,1;Connect Timeout=1", "shop");
      Assert.IsType<InvalidOperationException>(unreachable);
      Assert.Equal("Cannot obtain database status.", unreachable.Message);
    }

    class ExportOptions : Devart.SytaTor.SchemaExportOptionGroup
    {
      public ExportOptions() : base(null) { }
    }

    [Fact]
    public void TheSchemaExportTriggerOptionAnswersUnderItsOlderNameToo()
    {
      var options = new ExportOptions();
      Assert.True(options.IncludeDMLTriggers);
      options.SetValue("ScriptDMLTriggers", false);
      Assert.False((bool)options.GetValue("IncludeDMLTriggers"));
      Assert.True(options.IsOptionSupported("ScriptDMLTriggers"));
    }
  }
}
