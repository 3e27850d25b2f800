/*
 * Creates the SQL data compare shell from the host's DTE2 and AddIn services together with a new
 * SqlDataCompareProductInfo, and adds no command mappings.
 */
using EnvDTE;
using EnvDTE80;
using Devart.SytaTor.SqlServer.Addin.Shell;

using Devart.SytaTor.Integration;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Integration;

// ReSharper disable once CheckNamespace
namespace Devart.SytaTor.SqlDataCompare.Integration
{
  internal class SqlDataCompareModule : IntegrationModuleBase
  {
    protected override ShellBase CreateShell(IIntegratedServiceProvider serviceProvider)
    {
      var dte = serviceProvider.GetService<DTE2>();
      return new SqlDataCompareShell(new AddInInitParameters(new SqlDataCompareProductInfo(), dte, serviceProvider.GetService<AddIn>()));
    }

    /// <summary>
    /// Left empty, so this module maps no commands.
    /// </summary>
    protected override void FillCommandMap(CommandMap commandMap)
    {
    }
  }
}
