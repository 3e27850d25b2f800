/*
 * Plugs the schema compare add-in into the integration host. CreateShell takes the IDE automation
 * object and the add-in from the service provider, builds the product info and returns the shell
 * built from them.
 */
using EnvDTE;
using EnvDTE80;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Integration;
using Devart.SytaTor.ZalbeLia.Integration;

namespace Devart.SytaTor.SqlSchemaCompare.Integration
{
    public class SqlSchemaCompareModule : IntegrationModuleBase
    {
#region Overrides
        protected override Devart.Shell.ShellBase CreateShell(IIntegratedServiceProvider serviceProvider)
        {
            DTE2 applicationObject = serviceProvider.GetService<DTE2>();

            SqlSchemaCompareProductInfo productInfo = new SqlSchemaCompareProductInfo();
            AddInInitParameters initParams = new AddInInitParameters(productInfo, applicationObject, serviceProvider.GetService<AddIn>());

            return new SqlSchemaCompareShell(initParams);
        }

        /// <summary>
        /// Adds no commands to the map.
        /// </summary>
        protected override void FillCommandMap(CommandMap commandMap)
        {
        }

#endregion
    }
}
